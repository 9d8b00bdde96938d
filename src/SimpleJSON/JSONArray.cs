/*
 * Stores a JSON array as a list of child nodes, with indexing, removal, enumeration, text output
 * and binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable
	{
		private List<JSONNode> m_List = new List<JSONNode>();
		public override JSONNode this[int aIndex] 
		{ 
			get 
			{
				// Reads out of range return a lazy creator tied to this array instead of throwing,
				// and writes out of range append, so arr[-1] = x adds x at the end.
				if (aIndex<0 || aIndex >= m_List.Count)
					return new JSONLazyCreator(this);
				return m_List[aIndex]; 
			}
			set 
			{ 
				if (aIndex<0 || aIndex >= m_List.Count)
					m_List.Add(value);
				else
					m_List[aIndex] = value; 
			}
		}
		/// <summary>
		/// Keys have no meaning for an array: reads give a lazy creator, and writes or Add append
		/// while ignoring the key.
		/// </summary>
		public override JSONNode this[string aKey] 
		{ 
			get { return new JSONLazyCreator(this); }
			set { m_List.Add(value); }
		}	
		public override int Count
		{
			get { return m_List.Count; }
		}

        public override void Add(string aKey, JSONNode aItem)
		{ 
			m_List.Add(aItem); 
		}
		public override JSONNode Remove(int aIndex) 				
		{
			// An out-of-range index returns null, while Remove(JSONNode) always returns its
			// argument, found or not.
			if (aIndex < 0 || aIndex >= m_List.Count)
				return null;
			JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return tmp;
		}
		public override JSONNode Remove(JSONNode aNode)			
		{
			m_List.Remove(aNode);
			return aNode;
		}

        public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach(JSONNode N in m_List)
					yield return N;
			}
		}
		public IEnumerator GetEnumerator()
		{
			foreach(JSONNode N in m_List)
				yield return N;
		}
		public override string ToString()
		{
			string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
				// The opening "[ " is two characters, so a comma goes before every item but the
				// first, and two numbers give "[ 1, 2 ]".
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += N.ToString();
			}
			tmp += " ]";
			return tmp;
		}
		public override string ToString(string aPrefix)
		{
			string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += N.ToString(aPrefix+"   ");
			}
			tmp += "\n" + aPrefix + "]";
			return tmp;
		}

        public override void Serialize(System.IO.BinaryWriter aWriter)
		{
			// Written as a tag byte, a four-byte count, then each child in order.
			aWriter.Write((byte)JSONBinaryTag.Array);
			aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
				m_List[i].Serialize(aWriter);
			}
		}
	}
}
