using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;
using System.Linq;

namespace SimpleJSON
{
	/// <summary>
	/// Object node whose index-based members use the dictionary's enumeration order, and each
	/// ElementAt call walks that order from the start.
	/// </summary>
	public class JSONObject : JSONNode, IEnumerable
	{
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
				// A missing key yields a JSONLazyCreator tied to this object and key rather than
				// null, so chained lookups like node["a"]["b"] do not throw.
				return new JSONLazyCreator(this, aKey);
			}
			set
			{
				// Null is stored as JSONNull, so children are never null when serialized or
				// written.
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
				// An out-of-range index returns null, unlike the string indexer.
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set
			{
				if (value == null)
					value = new JSONNull();
				// Assigning to an out-of-range index is silently ignored.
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

			// A null or empty key gets a fresh Guid key, so the item is kept and never replaces an
			// existing entry.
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
				// First throws when nothing matches, and the catch turns that into a null result.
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

		public IEnumerator GetEnumerator()
		{
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
				yield return N;
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			// Binary layout is a type tag byte, then the entry count, then each key followed by
			// its value.
			aWriter.Write((byte)JSONNodeType.Object);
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
			// Inline forces Compact on this object and everything below it, because the mode is
			// passed down.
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

	/// <summary>
	/// The Main Class
	/// </summary>
public static class JSON 
{
	public static JSONNode Parse(string aJSON)
	{
		return JSONNode.Parse(aJSON);
	}
}
	public enum JSONTextMode
	{
		Compact,
		Indent
	}
}
