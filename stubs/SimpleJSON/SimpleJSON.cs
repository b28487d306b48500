// Stand-in for the SimpleJSON library: a small JSON tree with a parser and a writer, only the members Tweakable.cs
// uses (JSON.Parse, JSONNode indexers, Value, As*, Count, Add, ToString, and the JSONData/JSONArray/JSONClass node
// kinds). ToString writes valid JSON: strings quoted, numbers and booleans bare, object keys in insertion order (a
// key added twice keeps its first place and takes the last value). Parse reads it back; a JSON null or a missing
// key or index gives a C# null. JSONBinaryTag stands in src/AnimationOrTween/Tile.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		// An empty or blank text gives null; malformed JSON throws a FormatException.
		public static JSONNode Parse(string json)
		{
			int pos = 0;
			if (json == null || SkipSpace(json, ref pos) == json.Length)
			{
				return null;
			}
			JSONNode node = ReadValue(json, ref pos);
			if (SkipSpace(json, ref pos) != json.Length)
			{
				throw Error(json, pos);
			}
			return node;
		}

		private static int SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
			return pos;
		}

		private static FormatException Error(string s, int pos)
		{
			return new FormatException("JSON: unexpected " + (pos < s.Length ? "'" + s[pos] + "'" : "end") + " at " + pos);
		}

		private static void Expect(string s, ref int pos, char c)
		{
			if (SkipSpace(s, ref pos) >= s.Length || s[pos] != c) throw Error(s, pos);
			pos++;
		}

		private static JSONNode ReadValue(string s, ref int pos)
		{
			if (SkipSpace(s, ref pos) >= s.Length) throw Error(s, pos);
			char c = s[pos];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				pos++;
				if (SkipSpace(s, ref pos) < s.Length && s[pos] == '}') { pos++; return obj; }
				while (true)
				{
					SkipSpace(s, ref pos);
					if (pos >= s.Length || s[pos] != '"') throw Error(s, pos);
					string key = ReadString(s, ref pos);
					Expect(s, ref pos, ':');
					obj.Add(key, ReadValue(s, ref pos));
					if (SkipSpace(s, ref pos) < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				pos++;
				if (SkipSpace(s, ref pos) < s.Length && s[pos] == ']') { pos++; return arr; }
				while (true)
				{
					arr.Add(ReadValue(s, ref pos));
					if (SkipSpace(s, ref pos) < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, ']');
					return arr;
				}
			}
			if (c == '"')
			{
				return new JSONData(ReadString(s, ref pos));
			}
			int start = pos;
			while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.')) pos++;
			string word = s.Substring(start, pos - start);
			double number;
			if (word == "null") return null;
			if (word == "true" || word == "false") return new JSONData(word == "true");
			if (word.Length > 0 && (word[0] == '-' || char.IsDigit(word[0]))
				&& double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return new JSONData(word, false);
			}
			throw Error(s, start);
		}

		private static string ReadString(string s, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			int start = pos++;
			while (pos < s.Length && s[pos] != '"')
			{
				char c = s[pos++];
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (pos >= s.Length) break;
				char e = s[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (pos + 4 > s.Length) throw Error(s, pos);
						sb.Append((char) int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			if (pos >= s.Length) throw Error(s, start);
			pos++;
			return sb.ToString();
		}

		internal static void WriteString(StringBuilder sb, string value)
		{
			sb.Append('"');
			foreach (char c in value)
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
						if (c < ' ') sb.Append("\\u").Append(((int) c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		internal static void WriteNode(StringBuilder sb, JSONNode node)
		{
			if (node == null) sb.Append("null");
			else node.Write(sb);
		}
	}

	public abstract class JSONNode
	{
		public virtual JSONNode this[int index] { get { return null; } }
		public virtual JSONNode this[string key] { get { return null; } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return string.Empty; } }

		/// <summary>
		/// This Add and the keyed one below throw for the wrong node kind, whereas in SimpleJSON
		/// the base JSONNode's Add methods are empty and the call is silently ignored.
		/// </summary>
		public virtual void Add(JSONNode item)
		{
			throw new InvalidOperationException("JSON: only an array takes items without a key");
		}

		public virtual void Add(string key, JSONNode item)
		{
			throw new InvalidOperationException("JSON: only an object takes keyed items");
		}

		public bool AsBool
		{
			get
			{
				bool b;
				// A Value that is not true or false counts as true here only if it parses as a
				// non-zero number, so "yes" gives false; SimpleJSON returns true for any non-empty
				// Value.
				return bool.TryParse(Value, out b) ? b : AsDouble != 0;
			}
		}

		public int AsInt
		{
			get
			{
				int i;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : (int) AsDouble;
			}
		}

		public float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
			}
		}

		public double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
			}
		}

		public JSONArray AsArray { get { return this as JSONArray; } }

		internal abstract void Write(StringBuilder sb);

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}
	}

	// A string, number or boolean.
	public class JSONData : JSONNode
	{
		private string _value;
		private bool _quoted;

		public JSONData(string value) : this(value ?? string.Empty, true) { }
		public JSONData(bool value) : this(value ? "true" : "false", false) { }
		public JSONData(int value) : this(value.ToString(CultureInfo.InvariantCulture), false) { }
		public JSONData(float value) : this(value.ToString("R", CultureInfo.InvariantCulture), float.IsNaN(value) || float.IsInfinity(value)) { }
		public JSONData(double value) : this(value.ToString("R", CultureInfo.InvariantCulture), double.IsNaN(value) || double.IsInfinity(value)) { }

		internal JSONData(string value, bool quoted)
		{
			_value = value;
			_quoted = quoted;
		}

		public override string Value { get { return _value; } }

		internal override void Write(StringBuilder sb)
		{
			if (_quoted) JSON.WriteString(sb, _value);
			else sb.Append(_value);
		}
	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> _items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return (index >= 0 && index < _items.Count) ? _items[index] : null; }
		}

		public override int Count { get { return _items.Count; } }

		public override void Add(JSONNode item)
		{
			_items.Add(item);
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				JSON.WriteNode(sb, _items[i]);
			}
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		private List<string> _keys = new List<string>();
		private Dictionary<string, JSONNode> _items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return _items.TryGetValue(key, out node) ? node : null;
			}
		}

		public override int Count { get { return _keys.Count; } }

		public override void Add(string key, JSONNode item)
		{
			if (!_items.ContainsKey(key)) _keys.Add(key);
			_items[key] = item;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < _keys.Count; i++)
			{
				if (i > 0) sb.Append(',');
				JSON.WriteString(sb, _keys[i]);
				sb.Append(':');
				JSON.WriteNode(sb, _items[_keys[i]]);
			}
			sb.Append('}');
		}
	}
}
