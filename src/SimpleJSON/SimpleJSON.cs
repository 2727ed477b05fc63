/*
 * Parses JSON text into a tree of nodes and writes the tree back as text or binary. Parse runs a
 * recursive descent through ParseValue and ParseString. It builds a JSONObject (keyed dictionary),
 * a JSONArray (list), or a leaf node for a string, number, boolean or null. Reading a key or index
 * that a node lacks gives null, 0 or an empty enumeration, not an error. A missing object key
 * gives a JSONLazyCreator, which converts to null and 0. The implicit int and string conversions
 * let callers assign nodes straight to variables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;
using System.Linq;
using System.Globalization;

namespace SimpleJSON
{
	/// <summary>
	/// Node kinds; Serialize writes each value's byte as the node's tag. None marks a missing-key
	/// placeholder.
	/// </summary>
	public enum JSONNodeType
	{
		Array,
		Object,
		String,
		Number,
		NullValue,
		Boolean,
		None
	}

	// Base node: members a node type lacks do nothing and return null or 0.
	public abstract class JSONNode
	{
		public abstract JSONNodeType Tag { get; }
		public virtual bool IsObject { get { return false; } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual JSONNode Remove(int aIndex) { return null; }
		public virtual JSONNode Remove(JSONNode aNode) { return null; }
		public virtual IEnumerable<JSONNode> Children { get { yield break; } }
		// Text of a string, number or bool; null for the rest.
		public virtual string Value { get { return null; } }

		// Numbers sent as strings ("42") read as numbers too; anything unparsable reads as 0.
		public int AsInt
		{
			get
			{
				double d;
				// The cast truncates toward zero, so "3.9" reads as 3 and "-2.5" as -2; a null
				// Value fails TryParse and gives 0.
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
			}
		}

		/// <summary>
		/// Binary form: each node writes its JSONNodeType as one byte, followed by its payload.
		/// </summary>
		public abstract void Serialize(BinaryWriter aWriter);
		internal abstract void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode);

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Indent 0, step 0 and Compact mode give a single line with no spaces, for example
			// {"Grupos":[2,5]}.
			WriteToStringBuilder(sb, 0, 0, JSONTextMode.Compact);
			return sb.ToString();
		}

		/// <summary>
		/// A null node converts to 0 or null instead of throwing, so an out-of-range array item
		/// reads as an empty value.
		/// </summary>
		public static implicit operator int(JSONNode aNode) { return aNode == null ? 0 : aNode.AsInt; }
		public static implicit operator string(JSONNode aNode) { return aNode == null ? null : aNode.Value; }

		public static string Escape(string aText)
		{
			StringBuilder sb = new StringBuilder(aText.Length + 2);
			foreach (char c in aText)
			{
				int k = "\"\\\b\f\n\r\t".IndexOf(c);
				if (k >= 0)
					sb.Append('\\').Append("\"\\bfnrt"[k]);
				else if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		// Recursive descent parser; malformed input throws FormatException.
		public static JSONNode Parse(string aJSON)
		{
			int i = 0;
			JSONNode node = ParseValue(aJSON, ref i);
			// Only whitespace may follow the value, so "[1] x" fails here.
			if (Next(aJSON, ref i) != '\0')
				throw Error(i);
			return node;
		}

		static Exception Error(int i) { return new FormatException("JSON parse error at " + i); }

		// Skips whitespace and returns the current char, or '\0' at the end.
		static char Next(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
			return i < s.Length ? s[i] : '\0';
		}

		// After an element: true on ',', false on the closing bracket.
		static bool More(string s, ref int i, char aClose)
		{
			char c = Next(s, ref i);
			// Anything else, such as the space between items in "[1 2]", throws; in both cases the
			// separator is consumed.
			if (c != ',' && c != aClose)
				throw Error(i);
			i++;
			return c == ',';
		}

		static bool Word(string s, ref int i, string aWord)
		{
			// This is an ordinal match at i, and i moves past the word only on success, so a
			// failed try leaves i for the next check.
			if (string.CompareOrdinal(s, i, aWord, 0, aWord.Length) != 0)
				return false;
			i += aWord.Length;
			return true;
		}

		static JSONNode ParseValue(string s, ref int i)
		{
			char c = Next(s, ref i);
			if (c == '{')
			{
				JSONObject obj = new JSONObject();
				i++;
				// The empty object is handled first because the loop below requires a quoted key.
				if (Next(s, ref i) == '}')
				{
					i++;
					return obj;
				}
				do
				{
					if (Next(s, ref i) != '"')
						throw Error(i);
					// When a key repeats, the later value overwrites the earlier one through the
					// indexer.
					string key = ParseString(s, ref i);
					if (Next(s, ref i) != ':')
						throw Error(i);
					i++;
					// The indexer, not Add, so an empty key stays "".
					obj[key] = ParseValue(s, ref i);
				} while (More(s, ref i, '}'));
				return obj;
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++;
				if (Next(s, ref i) == ']')
				{
					i++;
					return arr;
				}
				// Items are appended in order; JSONArray.Add ignores the key.
				do
					arr.Add(null, ParseValue(s, ref i));
				while (More(s, ref i, ']'));
				return arr;
			}
			if (c == '"')
				return new JSONString(ParseString(s, ref i));
			if (Word(s, ref i, "true"))
				return new JSONBool(true);
			if (Word(s, ref i, "false"))
				return new JSONBool(false);
			if (Word(s, ref i, "null"))
				return new JSONNull();
			// Anything else is read as a number. The run of sign, digit, dot and exponent
			// characters is parsed, so "-1.5e3" gives -1500. An empty or malformed run, such as
			// "1-2", throws at its start.
			int start = i;
			while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0)
				i++;
			double d;
			if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw Error(start);
			return new JSONNumber(d);
		}

		// Reads a quoted string starting at its opening quote; unknown escapes keep the char.
		static string ParseString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			// i starts on the opening quote and, on return, points just past the closing quote.
			for (i++; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '"')
				{
					i++;
					return sb.ToString();
				}
				if (c == '\\' && ++i < s.Length)
				{
					c = s[i];
					int k = "bfnrt".IndexOf(c);
					if (k >= 0)
						c = "\b\f\n\r\t"[k];
					else if (c == 'u' && i + 4 < s.Length)
					{
						c = (char)int.Parse(s.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier);
						i += 4;
					}
				}
				sb.Append(c);
			}
			// Reaching the end of the text with no closing quote is an error.
			throw Error(i);
		}
	}

	public class JSONObject : JSONNode, IEnumerable
	{
		/// <summary>
		/// When set, this object and everything inside it is written compact, even during indented
		/// output.
		/// </summary>
		public bool inline;
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNodeType Tag { get { return JSONNodeType.Object; } }
		public override bool IsObject { get { return true; } }

		public override JSONNode this[string aKey]
		{
			get
			{
				if (m_Dict.ContainsKey(aKey))
					return m_Dict[aKey];
				// The placeholder is not stored, so reading a missing key leaves the object and
				// its Count unchanged.
				return new JSONLazyCreator(this, aKey);
			}
			set
			{
				if (value == null)
					value = new JSONNull();
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = value;
				else
					m_Dict.Add(aKey, value);
			}
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				// The index follows the dictionary's enumeration order, and ElementAt walks from
				// the start, so each access takes time linear in Count.
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set
			{
				if (value == null)
					value = new JSONNull();
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return;
				string key = m_Dict.ElementAt(aIndex).Key;
				m_Dict[key] = value;
			}
		}

		public override int Count
		{
			get { return m_Dict.Count; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aItem == null)
				aItem = new JSONNull();

			// A null or empty key is replaced by a fresh Guid string, so such an item can't be
			// reached by key afterwards.
			if (!string.IsNullOrEmpty(aKey))
			{
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = aItem;
				else
					m_Dict.Add(aKey, aItem);
			}
			else
				m_Dict.Add(Guid.NewGuid().ToString(), aItem);
		}

		public override JSONNode Remove(string aKey)
		{
			if (!m_Dict.ContainsKey(aKey))
				return null;
			JSONNode removed = m_Dict[aKey];
			m_Dict.Remove(aKey);
			return removed;
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count)
				return null;
			KeyValuePair<string, JSONNode> entry = m_Dict.ElementAt(aIndex);
			m_Dict.Remove(entry.Key);
			return entry.Value;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			try
			{
				// Matches by reference, since JSONNode defines no equality; when nothing matches,
				// First throws, which is caught and turned into null.
				KeyValuePair<string, JSONNode> entry = m_Dict.Where(k => k.Value == aNode).First();
				m_Dict.Remove(entry.Key);
				return aNode;
			}
			catch
			{
				return null;
			}
		}

		public override IEnumerable<JSONNode> Children
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> N in m_Dict)
					yield return N.Value;
			}
		}

		/// <summary>
		/// Enumerating the object itself yields key/value pairs, while Children yields only the
		/// values.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
				yield return N;
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONNodeType.Object);
			// The entry count comes before the key/value pairs, so a reader knows how many follow;
			// BinaryWriter length-prefixes each key.
			aWriter.Write(m_Dict.Count);
			foreach (string key in m_Dict.Keys)
			{
				aWriter.Write(key);
				m_Dict[key].Serialize(aWriter);
			}
		}

		internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
		{
			aSB.Append('{');
			bool first = true;
			if (inline)
				aMode = JSONTextMode.Compact;
			foreach (KeyValuePair<string, JSONNode> entry in m_Dict)
			{
				if (!first)
					aSB.Append(',');
				first = false;
				if (aMode == JSONTextMode.Indent)
					aSB.AppendLine();
				if (aMode == JSONTextMode.Indent)
					aSB.Append(' ', aIndent + aIndentInc);
				aSB.Append('"').Append(Escape(entry.Key)).Append('"');
				// Compact writes key:value. Indent puts each entry on its own line one step
				// deeper, with " : " between key and value and the closing brace at the parent's
				// indent.
				if (aMode == JSONTextMode.Compact)
					aSB.Append(':');
				else
					aSB.Append(" : ");
				entry.Value.WriteToStringBuilder(aSB, aIndent + aIndentInc, aIndentInc, aMode);
			}
			if (aMode == JSONTextMode.Indent)
				aSB.AppendLine().Append(' ', aIndent);
			aSB.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNodeType Tag { get { return JSONNodeType.Array; } }

		// Out-of-range reads give null and writes are ignored, as in JSONObject.
		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_List.Count ? null : m_List[aIndex]; }
			set
			{
				if (aIndex >= 0 && aIndex < m_List.Count)
					m_List[aIndex] = value ?? new JSONNull();
			}
		}

		public override int Count { get { return m_List.Count; } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem ?? new JSONNull()); }
		/// <summary>
		/// Hands out the backing list itself.
		/// </summary>
		public override IEnumerable<JSONNode> Children { get { return m_List; } }

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONNodeType.Array);
			aWriter.Write(m_List.Count);
			foreach (JSONNode N in m_List)
				N.Serialize(aWriter);
		}

		internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
		{
			aSB.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0)
					aSB.Append(',');
				if (aMode == JSONTextMode.Indent)
					aSB.AppendLine().Append(' ', aIndent + aIndentInc);
				m_List[i].WriteToStringBuilder(aSB, aIndent + aIndentInc, aIndentInc, aMode);
			}
			// An empty array stays [] even in Indent mode.
			if (aMode == JSONTextMode.Indent && m_List.Count > 0)
				aSB.AppendLine().Append(' ', aIndent);
			aSB.Append(']');
		}
	}

	public class JSONString : JSONNode
	{
		private string m_Data;
		public JSONString(string aData) { m_Data = aData; }
		public override JSONNodeType Tag { get { return JSONNodeType.String; } }
		public override string Value { get { return m_Data; } }

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONNodeType.String);
			aWriter.Write(m_Data);
		}

		internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
		{
			aSB.Append('"').Append(Escape(m_Data)).Append('"');
		}
	}

	public class JSONNumber : JSONNode
	{
		private double m_Data;
		public JSONNumber(double aData) { m_Data = aData; }
		public override JSONNodeType Tag { get { return JSONNodeType.Number; } }
		// Shortest round-trip text in the invariant culture, so 2.0 is written as "2".
		public override string Value { get { return m_Data.ToString("R", CultureInfo.InvariantCulture); } }

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONNodeType.Number);
			// Stores the double's eight bytes, not its text.
			aWriter.Write(m_Data);
		}

		internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
		{
			aSB.Append(Value);
		}
	}

	public class JSONBool : JSONNode
	{
		private bool m_Data;
		public JSONBool(bool aData) { m_Data = aData; }
		public override JSONNodeType Tag { get { return JSONNodeType.Boolean; } }
		public override string Value { get { return m_Data ? "true" : "false"; } }

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONNodeType.Boolean);
			aWriter.Write(m_Data);
		}

		internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
		{
			aSB.Append(Value);
		}
	}

	public class JSONNull : JSONNode
	{
		/// <summary>
		/// Value is inherited as null, so a JSON null converts to a null string and to 0.
		/// </summary>
		public override JSONNodeType Tag { get { return JSONNodeType.NullValue; } }

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONNodeType.NullValue);
		}

		internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
		{
			aSB.Append("null");
		}
	}

	// Stands in for a missing key: empty, 0 and null on read, written as null.
	public class JSONLazyCreator : JSONNull
	{
		/// <summary>
		/// Both arguments are ignored; the node is never attached, and the inherited indexer
		/// setters do nothing, so assigning through it changes no tree.
		/// </summary>
		public JSONLazyCreator(JSONNode aNode, string aKey) { }

		/// <summary>
		/// None lets a caller tell a missing key from an explicit null.
		/// </summary>
		public override JSONNodeType Tag { get { return JSONNodeType.None; } }
	}

	/// <summary>
	/// The Main Class
	/// </summary>
public static class JSON 
{
	/// <summary>
	/// Static entry point that forwards to JSONNode.Parse.
	/// </summary>
	public static JSONNode Parse(string aJSON)
	{
		return JSONNode.Parse(aJSON);
	}
}
	/// <summary>
	/// Chooses between single-line output and indented multi-line output in WriteToStringBuilder.
	/// </summary>
	public enum JSONTextMode
	{
		Compact,
		Indent
	}
}
