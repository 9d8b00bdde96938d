/*
 * A JSON object node backed by a string-keyed dictionary, a scalar node that stores every value as
 * text, and a static Parse entry point that hands off to JSONNode. An object prints itself
 * compactly or indented, and writes a binary form in which each node starts with a one-byte tag
 * and nested nodes are written recursively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable
	{
		private Dictionary<string,JSONNode> m_Dict = new Dictionary<string,JSONNode>();

		public override JSONNode this [string aKey] 
		{
			get
			{
				// Reading a missing key returns a JSONLazyCreator tied to this object and key,
				// instead of adding an entry.
				if (m_Dict.ContainsKey(aKey))
					return m_Dict[aKey];
				else
					return new JSONLazyCreator(this, aKey);
			}
			set
			{
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = value;
				else
					m_Dict.Add(aKey, value);
			}
		}
		
		public override JSONNode this [int aIndex] 
		{ 
			get 
			{
				// Index access follows dictionary enumeration order; an out-of-range index reads
				// as null and writes nothing.
				if (aIndex<0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			} 
			set 
			{
				if (aIndex<0 || aIndex >= m_Dict.Count)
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
			// A null or empty key gets a fresh GUID string, so keyless adds never overwrite each
			// other.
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
			JSONNode tmp = m_Dict[aKey];
			m_Dict.Remove(aKey);
			return tmp;
		}
		
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count)
				return null;
			var item = m_Dict.ElementAt(aIndex);
			m_Dict.Remove(item.Key);
			return item.Value;
		}
		
		public override JSONNode Remove(JSONNode aNode)
		{
			try
			{
				// First throws when nothing matches, and the catch turns that into a null result.
				var item = m_Dict.Where(k => k.Value == aNode).First();
				m_Dict.Remove(item.Key);
				return aNode;
			}
			catch
			{
				return null;
			}
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach(KeyValuePair<string, JSONNode> N in m_Dict)
					yield return N.Value;
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach(KeyValuePair<string, JSONNode> N in m_Dict)
				yield return N;
		}
		
		public override string ToString()
		{
			string result = "{";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
			{
				// Length stays 1 until the first pair is added, so a comma appears only between
				// pairs, as in {"a":"1", "b":"2"}.
				if (result.Length > 2)
					result += ", ";
				result += "\"" + Escape(N.Key) + "\":" + N.Value.ToString();
			}
			result += "}";
			return result;
		}
		
		public override string ToString(string aPrefix)
		{
			string result = "{ ";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
			{
				if (result.Length > 3)
					result += ", ";
				// Each pair starts on a new line indented three spaces past aPrefix, and the child
				// is printed with that deeper prefix.
				result += "\n" + aPrefix + "   ";
				result += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix+"   ");
			}
			result += "\n" + aPrefix + "}";
			return result;
		}

		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			// The pair count follows tag 2, so a reader knows how many key and node pairs come
			// next.
			aWriter.Write(m_Dict.Count);
			foreach (string K in m_Dict.Keys)
			{
				aWriter.Write(K);
				m_Dict[K].Serialize(aWriter);
			}
		}
	}
	
	public class JSONData : JSONNode
	{
		private string m_Data;
		
		public JSONData(string aData)
		{
			m_Data = aData;
		}
		
		public JSONData(float aData)
		{
			AsFloat = aData;
		}
		
		public JSONData(double aData)
		{
			AsDouble = aData;
		}

		public JSONData(bool aData)
		{
			AsBool = aData;
		}
		
		public JSONData(int aData)
		{
			AsInt = aData;
		}

		public override string Value
		{
			get { return m_Data;}
			set { m_Data = value; }
		}
		
		public override string ToString ()
		{
			// Scalars always print quoted, so numbers and booleans come out as JSON strings.
			return "\"" + Escape(m_Data) + "\"";
		}
		
		public override string ToString(string aPrefix)
		{
			return "\"" + Escape(m_Data) + "\"";
		}

		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			var tmp = new JSONData(string.Empty);
			
			// Each check sets a scratch node from this value's int, float, double or bool reading
			// and compares the resulting text with the stored text; the first exact match decides
			// the tag and binary form.
			tmp.AsInt = AsInt;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)4);
				aWriter.Write(AsInt);
				return;
			}
			tmp.AsFloat = AsFloat;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)7);
				aWriter.Write(AsFloat);
				return;
			}
			tmp.AsDouble = AsDouble;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)5);
				aWriter.Write(AsDouble);
				return;
			}

			tmp.AsBool = AsBool;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)6);
				aWriter.Write(AsBool);
				return;
			}
			// Text that matches none of the readings is written under tag 3 as a length-prefixed
			// string.
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
