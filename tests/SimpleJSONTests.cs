using System.Collections.Generic;
using SimpleJSON;
using Xunit;

namespace Quiz.Tests
{
	public class SimpleJSONTests
	{
		[Fact]
		public void ParsesReadsAndWritesJson()
		{
			// Options round trip: the empty list must come back byte for byte.
			JSONNode ba = JSON.Parse("{\"Grupos\":[]}");
			Assert.Equal("{\"Grupos\":[]}", ba.ToString());
			ba["Grupos"] = JSON.Parse("[2,5]");
			Assert.Equal("{\"Grupos\":[2,5]}", ba.ToString());
			List<int> ids = new List<int>();
			for (int i = 0; i < ba["Grupos"].Count; i++)
				ids.Add(ba["Grupos"][i]);
			Assert.Equal(new[] { 2, 5 }, ids);
			Assert.Equal(5, ba["Grupos"][1].AsInt);

			// Escapes are decoded on read and re-escaped on write; é stays literal.
			JSONNode esc = JSON.Parse("{\"k\\\"\\\\\" : \"a\\nb\\u00e9\\/\"}");
			Assert.Equal("a\nbé/", (string)esc["k\"\\"]);
			Assert.Equal("{\"k\\\"\\\\\":\"a\\nbé/\"}", esc.ToString());

			// A missing key reads as empty, 0 and null, one level further down too.
			Assert.Equal(0, ba["Nope"].Count);
			Assert.Equal(0, (int)ba["Nope"]);
			Assert.Null((string)ba["Nope"]["deeper"]);

			// A score sent as a string still reads as an int; the other literals parse too.
			JSONNode rank = JSON.Parse(" {\"Score\":\"42\",\"x\":[true,false,null,-1.5e1]} ");
			Assert.Equal(42, rank["Score"].AsInt);
			Assert.Equal(42, (int)rank["Score"]);
			Assert.Equal("{\"Score\":\"42\",\"x\":[true,false,null,-15]}", rank.ToString());
		}
	}
}
