// Replacement for the SimpleJSON library (classic JSONNode/JSONArray/JSONClass/JSONData API):
// a lenient JSON parser and a small node tree. Scalars are kept as strings; a missing key gives a
// placeholder node that compares equal to null, reads as "" / 0 and attaches itself when written to.
// ToString() writes the classic form: every scalar quoted, members separated by ", ".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { } }
		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add(string.Empty, aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual JSONNode Remove(int aIndex) { return null; }
		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

		public virtual int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
				double d;
				// After int.TryParse fails, the value is read as a double and truncated toward
				// zero, so "3.7" gives 3 and "1e10", being out of range, gives 0; the classic
				// library's AsInt uses int.TryParse alone and returns 0 for "3.7".
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
					&& d > int.MinValue && d < int.MaxValue) return (int)d;
				return 0;
			}
		}
		public virtual float AsFloat { get { return (float)AsDouble; } }
		public virtual double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
			}
		}
		public virtual bool AsBool
		{
			get
			{
				string v = Value;
				bool b;
				if (bool.TryParse(v, out b)) return b;
				double d;
				// A number counts as true when it is not zero, so "0" gives false here. The
				// classic library goes from bool.TryParse straight to the non-empty test, so "0"
				// is true there.
				if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d != 0.0;
				return !string.IsNullOrEmpty(v);
			}
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public override string ToString() { return string.Empty; }

		// Placeholders (missing keys) count as null.
		static bool IsNullLike(object o) { return o == null || o is JSONLazyCreator; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (IsNullLike(a) && (object)b == null) return true;
			if ((object)a == null && IsNullLike(b)) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		internal static string Quote(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length + 2);
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
			return sb.ToString();
		}

		// A child as it appears inside a container's text: placeholders and nulls as "".
		internal static string ChildText(JSONNode n) { return IsNullLike(n) ? "\"\"" : n.ToString(); }
	}

	public class JSONData : JSONNode
	{
		string m_Data;
		public JSONData(string aData) { m_Data = aData ?? string.Empty; }
		public override string Value { get { return m_Data; } set { m_Data = value ?? string.Empty; } }
		public override string ToString() { return Quote(m_Data); }
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this, null); }
			set
			{
				if (aIndex >= 0 && aIndex < m_List.Count) m_List[aIndex] = value;
				else m_List.Add(value);
			}
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, null); }
			set { m_List.Add(value); }
		}
		public override int Count { get { return m_List.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return m_List.ToArray(); } }

		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count) return null;
			JSONNode n = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return n;
		}
		public override JSONNode Remove(JSONNode aNode)
		{
			for (int i = 0; i < m_List.Count; i++)
				if (ReferenceEquals(m_List[i], aNode)) { m_List.RemoveAt(i); return aNode; }
			return null;
		}

		// Typed enumerator, so `foreach (string s in array)` converts each element through Value.
		public IEnumerator<JSONNode> GetEnumerator() { return ((IEnumerable<JSONNode>)m_List.ToArray()).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(", ");
				sb.Append(ChildText(m_List[i]));
			}
			return sb.Append(']').ToString();
		}
	}

	public class JSONClass : JSONNode
	{
		public Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				if (aKey != null && m_Dict.TryGetValue(aKey, out n)) return n;
				return new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}
		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex >= 0 && aIndex < m_Dict.Count)
				{
					int i = 0;
					foreach (JSONNode n in m_Dict.Values) if (i++ == aIndex) return n;
				}
				return new JSONLazyCreator(this, null);
			}
			set
			{
				// An index past the end adds the value under a new Guid key, through Add with a
				// null key. The classic library ignores such a write.
				string key = KeyAt(aIndex);
				if (key != null) m_Dict[key] = value;
				else Add(null, value);
			}
		}
		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return new List<JSONNode>(m_Dict.Values); } }

		string KeyAt(int aIndex)
		{
			int i = 0;
			foreach (string k in m_Dict.Keys) if (i++ == aIndex) return k;
			return null;
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
			m_Dict[aKey] = aItem;
		}
		public override JSONNode Remove(string aKey)
		{
			JSONNode n;
			if (aKey == null || !m_Dict.TryGetValue(aKey, out n)) return null;
			m_Dict.Remove(aKey);
			return n;
		}
		public override JSONNode Remove(int aIndex) { string k = KeyAt(aIndex); return k == null ? null : Remove(k); }
		public override JSONNode Remove(JSONNode aNode)
		{
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
				if (ReferenceEquals(kv.Value, aNode)) { m_Dict.Remove(kv.Key); return aNode; }
			return null;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
			{
				if (!first) sb.Append(", ");
				first = false;
				sb.Append(Quote(kv.Key)).Append(':').Append(ChildText(kv.Value));
			}
			return sb.Append('}').ToString();
		}
	}

	// What a missing key or index gives: equal to null, empty when read, and when written to it
	// puts the written value into its parent (making the parent an object if it was a placeholder too).
	internal class JSONLazyCreator : JSONNode
	{
		JSONNode m_Node;
		string m_Key;

		public JSONLazyCreator(JSONNode aNode, string aKey) { m_Node = aNode; m_Key = aKey; }

		void Set(JSONNode aVal)
		{
			if (ReferenceEquals(m_Node, null)) return;
			if (m_Key == null) m_Node.Add(aVal);
			else m_Node.Add(m_Key, aVal);
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { JSONArray a = new JSONArray(); a.Add(value); Set(a); }
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { JSONClass c = new JSONClass(); c.Add(aKey, value); Set(c); }
		}
		public override void Add(string aKey, JSONNode aItem)
		{
			JSONClass c = new JSONClass();
			c.Add(aKey, aItem);
			Set(c);
		}
		public override void Add(JSONNode aItem)
		{
			JSONArray a = new JSONArray();
			a.Add(aItem);
			Set(a);
		}
		public override string Value { get { return string.Empty; } set { Set(new JSONData(value)); } }
		// An empty container that is not stored, so reading never changes the parent's text.
		public override JSONArray AsArray { get { return new JSONArray(); } }
		/// <summary>
		/// The classic library's placeholder stores the new container in its parent on these reads,
		/// so reading n["x"].AsArray adds "x" to n there. Here both getters hand back a throwaway
		/// container and leave the parent as it was.
		/// </summary>
		public override JSONClass AsObject { get { return new JSONClass(); } }
		public override string ToString() { return string.Empty; }
	}

	public static class JSON
	{
		// Parses any JSON text. Strings, numbers, true/false/null all become string scalars; keys may be
		// unquoted. Empty text gives a missing-value node (== null). Malformed text throws FormatException.
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null) return new JSONLazyCreator(null, null);
			int pos = 0;
			SkipWhite(aJSON, ref pos);
			if (pos >= aJSON.Length) return new JSONLazyCreator(null, null);
			JSONNode result = ParseValue(aJSON, ref pos);
			SkipWhite(aJSON, ref pos);
			if (pos < aJSON.Length) throw Error("unexpected text after the value", pos);
			return result;
		}

		static Exception Error(string what, int pos) { return new FormatException("JSON Parse: " + what + " at " + pos); }

		static void SkipWhite(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
		}

		static JSONNode ParseValue(string s, ref int pos)
		{
			SkipWhite(s, ref pos);
			if (pos >= s.Length) throw Error("unexpected end", pos);
			char c = s[pos];
			if (c == '{') return ParseObject(s, ref pos);
			if (c == '[') return ParseArray(s, ref pos);
			if (c == '"' || c == '\'') return new JSONData(ParseString(s, ref pos));
			string token = ParseBare(s, ref pos);
			if (token.Length == 0) throw Error("unexpected '" + c + "'", pos);
			return new JSONData(token);
		}

		static JSONClass ParseObject(string s, ref int pos)
		{
			JSONClass obj = new JSONClass();
			pos++; // {
			while (true)
			{
				SkipWhite(s, ref pos);
				if (pos >= s.Length) throw Error("unterminated object", pos);
				if (s[pos] == '}') { pos++; return obj; }
				string key;
				if (s[pos] == '"' || s[pos] == '\'') key = ParseString(s, ref pos);
				else
				{
					key = ParseBare(s, ref pos);
					if (key.Length == 0) throw Error("expected a key", pos);
				}
				SkipWhite(s, ref pos);
				if (pos >= s.Length || s[pos] != ':') throw Error("expected ':'", pos);
				pos++;
				// The value goes straight into the dictionary rather than through Add, so an empty
				// key stays "" and a repeated key keeps its last value. The classic parser adds
				// members through Add, which gives an empty key a Guid.
				obj.m_Dict[key] = ParseValue(s, ref pos);
				SkipWhite(s, ref pos);
				if (pos >= s.Length) throw Error("unterminated object", pos);
				if (s[pos] == ',') { pos++; continue; }
				if (s[pos] == '}') { pos++; return obj; }
				throw Error("expected ',' or '}'", pos);
			}
		}

		static JSONArray ParseArray(string s, ref int pos)
		{
			JSONArray arr = new JSONArray();
			pos++; // [
			while (true)
			{
				SkipWhite(s, ref pos);
				if (pos >= s.Length) throw Error("unterminated array", pos);
				if (s[pos] == ']') { pos++; return arr; }
				arr.Add(ParseValue(s, ref pos));
				SkipWhite(s, ref pos);
				if (pos >= s.Length) throw Error("unterminated array", pos);
				if (s[pos] == ',') { pos++; continue; }
				if (s[pos] == ']') { pos++; return arr; }
				throw Error("expected ',' or ']'", pos);
			}
		}

		static string ParseBare(string s, ref int pos)
		{
			int start = pos;
			while (pos < s.Length)
			{
				char c = s[pos];
				if (c == ',' || c == ':' || c == ']' || c == '}' || c == '[' || c == '{' || c == '"' || char.IsWhiteSpace(c)) break;
				pos++;
			}
			return s.Substring(start, pos - start);
		}

		static string ParseString(string s, ref int pos)
		{
			char quote = s[pos++];
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (pos >= s.Length) throw Error("unterminated string", pos);
				char c = s[pos++];
				if (c == quote) return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= s.Length) throw Error("unterminated string", pos);
				char e = s[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						int code;
						if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
							throw Error("bad \\u escape", pos);
						sb.Append((char)code);
						pos += 4;
						break;
					default: sb.Append(e); break; // \" \\ \/ \'
				}
			}
		}
	}
}
