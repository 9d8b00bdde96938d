/*
 * The base of every JSON node. Each member has a plain default body that the object, array and
 * scalar nodes override where they mean something: reads of a missing child give a
 * JSONLazyCreator, scalar readings (AsInt, AsFloat, AsDouble, AsBool) parse Value with the
 * invariant culture and fall back to 0 or false, and Parse turns JSON text into
 * JSONClass/JSONArray/JSONData nodes, every scalar kept as its text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { }
		}

		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public virtual void Add(JSONNode aItem)
		{
			// Forwards with an empty key, so a subclass that overrides only the keyed Add covers
			// this one too.
			Add(string.Empty, aItem);
		}

		public virtual JSONNode Remove(string aKey)
		{
			return null;
		}

		public virtual JSONNode Remove(int aIndex)
		{
			return null;
		}

		public virtual JSONNode Remove(JSONNode aNode)
		{
			return null;
		}

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public override string ToString()
		{
			// Quotes the escaped Value, so a Value of a"b prints as "a\"b" including the quotes.
			return "\"" + Escape(Value) + "\"";
		}

		public virtual string ToString(string aPrefix)
		{
			return ToString();
		}

		public virtual void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Value);
			// BinaryWriter.Write(string) throws on null, hence the fallback; the string goes out
			// length-prefixed after the one-byte tag.
			aWriter.Write(Value ?? string.Empty);
		}

		public virtual int AsInt
		{
			get
			{
				int v;
				// NumberStyles.Integer takes surrounding spaces and a sign but no decimal point or
				// exponent, so "3.5" and "1e3" give 0, as does "3000000000", which overflows int.
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
					return v;
				return 0;
			}
			// Invariant text keeps the value readable by the getters under any current culture:
			// 2.5 is stored as "2.5", never "2,5".
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v;
				// NumberStyles.Float accepts a decimal point and an exponent but no thousands
				// separator: "1e3" gives 1000, "1,000" gives 0.
				if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
					return v;
				return 0f;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual double AsDouble
		{
			get
			{
				double v;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
					return v;
				return 0.0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual bool AsBool
		{
			get
			{
				// "true"/"false" in any case; otherwise any nonzero number is true.
				bool b;
				if (bool.TryParse(Value, out b))
					return b;
				// Text that is neither a boolean nor a number, such as "yes", reads as 0 here and
				// so gives false.
				return AsDouble != 0.0;
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			// A JSONLazyCreator counts as null here too, so a missing key reads as a null string.
			return (d == null) ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			// a == null would call this operator again, hence ReferenceEquals; b is typed object,
			// so b == null below is a plain reference test. Distinct nodes never compare equal,
			// even with the same Value: new JSONData("1") == new JSONData("1") is false.
			if (object.ReferenceEquals(a, b))
				return true;
			if (object.ReferenceEquals(a, null))
				return b is JSONLazyCreator;
			if (b == null)
				return a is JSONLazyCreator;
			return false;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static string Escape(string aText)
		{
			if (aText == null)
				return string.Empty;
			StringBuilder result = new StringBuilder(aText.Length + 8);
			foreach (char c in aText)
			{
				switch (c)
				{
					case '"': result.Append("\\\""); break;
					case '\\': result.Append("\\\\"); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default:
						if (c < ' ')
							result.Append("\\u").Append(((int)c).ToString("x4"));
						else
							result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

		// Empty or blank text gives null; malformed text throws FormatException.
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null)
				return null;
			int i = 0;
			// Blank input returns null here; after the one value only whitespace may follow, so "1
			// 2" throws "expected end of text at 2, found '2'".
			SkipSpace(aJSON, ref i);
			if (i >= aJSON.Length)
				return null;
			JSONNode result = ParseElement(aJSON, ref i);
			SkipSpace(aJSON, ref i);
			if (i < aJSON.Length)
				throw Error(aJSON, i, "end of text");
			return result;
		}

		private static JSONNode ParseElement(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length)
				throw Error(s, i, "a value");
			char c = s[i];
			// The first character picks the kind; anything other than a brace, bracket or quote is
			// read as a literal.
			if (c == '{')
				return ParseObject(s, ref i);
			if (c == '[')
				return ParseArray(s, ref i);
			if (c == '"')
				return new JSONData(ParseString(s, ref i));
			return new JSONData(ParseLiteral(s, ref i));
		}

		private static JSONClass ParseObject(string s, ref int i)
		{
			JSONClass result = new JSONClass();
			i++;
			SkipSpace(s, ref i);
			if (i < s.Length && s[i] == '}')
			{
				i++;
				return result;
			}
			while (true)
			{
				SkipSpace(s, ref i);
				// A comma must be followed by another key, so {"a":1,} fails here with "a quoted
				// key".
				if (i >= s.Length || s[i] != '"')
					throw Error(s, i, "a quoted key");
				string key = ParseString(s, ref i);
				SkipSpace(s, ref i);
				Expect(s, ref i, ':');
				// A repeated key keeps the last value.
				result[key] = ParseElement(s, ref i);
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ',')
					i++;
				else
				{
					Expect(s, ref i, '}');
					return result;
				}
			}
		}

		private static JSONArray ParseArray(string s, ref int i)
		{
			JSONArray result = new JSONArray();
			i++;
			SkipSpace(s, ref i);
			if (i < s.Length && s[i] == ']')
			{
				i++;
				return result;
			}
			while (true)
			{
				// A trailing comma, as in [1,], reaches ParseElement at ']', whose empty literal
				// throws "expected a value".
				result.Add(ParseElement(s, ref i));
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ',')
					i++;
				else
				{
					Expect(s, ref i, ']');
					return result;
				}
			}
		}

		private static string ParseString(string s, ref int i)
		{
			StringBuilder result = new StringBuilder();
			i++;
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '"')
					return result.ToString();
				if (c != '\\')
				{
					result.Append(c);
					continue;
				}
				if (i >= s.Length)
					break;
				char e = s[i++];
				switch (e)
				{
					case '"': result.Append('"'); break;
					case '\\': result.Append('\\'); break;
					case '/': result.Append('/'); break;
					case 'b': result.Append('\b'); break;
					case 'f': result.Append('\f'); break;
					case 'n': result.Append('\n'); break;
					case 'r': result.Append('\r'); break;
					case 't': result.Append('\t'); break;
					case 'u':
						int code;
						if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							throw Error(s, i, "four hex digits");
						result.Append((char)code);
						i += 4;
						break;
					default:
						throw Error(s, i - 1, "an escape character");
				}
			}
			throw Error(s, i, "a closing quote");
		}

		// A number, true, false or null, kept as the text it was written with.
		private static string ParseLiteral(string s, ref int i)
		{
			int start = i;
			// Nothing checks the token's shape, and char.IsLetterOrDigit takes any Unicode letter,
			// so it stays as written: 1e-5 keeps "1e-5", and null becomes a JSONData whose Value
			// is "null".
			while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.'))
				i++;
			string token = s.Substring(start, i - start);
			if (token.Length > 0)
				return token;
			throw Error(s, start, "a value");
		}

		private static void SkipSpace(string s, ref int i)
		{
			// char.IsWhiteSpace also accepts Unicode spaces such as the no-break space, beyond
			// JSON's four whitespace characters.
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}

		private static void Expect(string s, ref int i, char c)
		{
			if (i >= s.Length || s[i] != c)
				throw Error(s, i, "'" + c + "'");
			i++;
		}

		/// <summary>
		/// Only builds the exception for callers to throw; the message reads like "JSON: expected
		/// ':' at 5, found '1'".
		/// </summary>
		private static FormatException Error(string s, int i, string expected)
		{
			string found = i < s.Length ? "'" + s[i] + "'" : "end of text";
			return new FormatException("JSON: expected " + expected + " at " + i + ", found " + found);
		}
	}
}
