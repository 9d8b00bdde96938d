/*
 * What reading a missing child gives: a stand-in that compares equal to null and reads as empty,
 * but remembers its parent (and key), so that writing through it puts a real node there. A value
 * set makes a JSONData, a keyed write or Add with a key makes a JSONClass, an indexed write, a
 * keyless Add or AsArray makes a JSONArray. Later writes through the same creator go to the node
 * it made.
 */
namespace SimpleJSON
{
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node = null;
		private string m_Key = null;
		private JSONNode m_Made = null;

		public JSONLazyCreator(JSONNode aNode)
		{
			m_Node = aNode;
			m_Key = null;
		}

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private JSONNode Make(JSONNode aVal)
		{
			if (m_Made != null)
				return m_Made;
			// The parent may itself be a lazy creator, which then makes its own node first.
			if (m_Key == null)
				m_Node.Add(aVal);
			else
				m_Node.Add(m_Key, aVal);
			m_Made = aVal;
			return aVal;
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				if (m_Made != null)
					return m_Made[aKey];
				return new JSONLazyCreator(this, aKey);
			}
			set { Make(new JSONClass())[aKey] = value; }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (m_Made != null)
					return m_Made[aIndex];
				return new JSONLazyCreator(this);
			}
			set { Make(new JSONArray())[aIndex] = value; }
		}

		public override string Value
		{
			get
			{
				if (m_Made != null)
					return m_Made.Value;
				return string.Empty;
			}
			set
			{
				if (m_Made != null)
					m_Made.Value = value;
				else
					Make(new JSONData(value));
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey))
				Make(new JSONArray()).Add(aKey, aItem);
			else
				Make(new JSONClass()).Add(aKey, aItem);
		}

		public override JSONArray AsArray
		{
			get { return Make(new JSONArray()) as JSONArray; }
		}

		public override bool Equals(object obj)
		{
			return obj == null || object.ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
