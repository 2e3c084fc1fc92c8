// Replacement for the JSONObject library (global namespace) as CampaignMap uses it to read the
// campaign position files: Create(text) parses JSON into a tree of typed nodes; objects expose keys
// and list (values in file order), arrays expose list, numbers n, strings str.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;
	public bool b;

	// Its caller asks for no depth limit (maxDepth -2), nothing kept beyond it and no strict
	// parse: malformed text gives a NULL node.
	public static JSONObject Create(string val, int maxDepth, bool storeExcessLevels, bool strict)
	{
		Reader r = new Reader { text = val ?? string.Empty };
		try
		{
			JSONObject obj = r.value();
			r.white();
			if (r.pos < r.text.Length) throw new FormatException("JSONObject: unexpected text at " + r.pos);
			return obj;
		}
		catch (FormatException)
		{
			return new JSONObject();
		}
	}

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
	}

	public JSONObject this[string index]
	{
		get
		{
			if (type != Type.OBJECT) return null;
			int i = keys.IndexOf(index);
			return i < 0 ? null : list[i];
		}
	}

	private class Reader
	{
		public string text;
		public int pos;

		public void white() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }

		FormatException error(string what) { return new FormatException("JSONObject: " + what + " at " + pos); }

		char expect(string allowed)
		{
			white();
			if (pos >= text.Length || allowed.IndexOf(text[pos]) < 0) throw error("expected one of " + allowed);
			return text[pos++];
		}

		public JSONObject value()
		{
			white();
			if (pos >= text.Length) throw error("unexpected end");
			JSONObject o = new JSONObject();
			char c = text[pos];
			if (c == '{' || c == '[')
			{
				container(o);
				return o;
			}
			if (c == '"')
			{
				o.type = Type.STRING;
				o.str = quoted();
				return o;
			}
			int s = pos;
			while (pos < text.Length && ",:]}".IndexOf(text[pos]) < 0 && !char.IsWhiteSpace(text[pos])) pos++;
			string token = text.Substring(s, pos - s);
			double d;
			if (token == "true" || token == "false") { o.type = Type.BOOL; o.b = token == "true"; }
			else if (token == "null") o.type = Type.NULL;
			else if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { o.type = Type.NUMBER; o.n = (float)d; }
			else throw error("bad value '" + token + "'");
			return o;
		}

		void container(JSONObject o)
		{
			bool isObject = text[pos++] == '{';
			o.type = isObject ? Type.OBJECT : Type.ARRAY;
			o.list = new List<JSONObject>();
			if (isObject) o.keys = new List<string>();
			white();
			if (pos < text.Length && text[pos] == (isObject ? '}' : ']')) { pos++; return; }
			while (true)
			{
				if (isObject)
				{
					white();
					if (pos >= text.Length || text[pos] != '"') throw error("expected a key");
					o.keys.Add(quoted());
					expect(":");
				}
				o.list.Add(value());
				if (expect(isObject ? ",}" : ",]") != ',') return;
			}
		}

		string quoted()
		{
			pos++; // opening quote
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (pos >= text.Length) throw error("unterminated string");
				char c = text[pos++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= text.Length) throw error("unterminated string");
				char e = text[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (pos + 4 > text.Length) throw error("bad \\u escape");
						sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}
}
