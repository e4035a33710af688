/*
 * Reads and writes JSON with one node class per shape. A plain JsonNode leaf keeps scalar text,
 * JsonArray keeps an ordered list, and JsonObject keeps keys in first-insertion order beside a
 * dictionary. Parse drains IterativeParse, a single-pass reader that keeps a stack of open
 * containers and a pending object key. ToString writes back through the virtual write methods.
 * Every leaf comes out quoted, numbers and booleans included, and a JSON null is held as a C# null
 * reference.
 */
using System.Collections.Generic;
using System.Text;

namespace Util {
	/// <summary>
	/// A JSON tree in which every value is a string: numbers and booleans keep their text, and
	/// callers parse them. A leaf holds its string; JsonArray and JsonObject hold children in order.
	/// A missing key reads as null.
	/// </summary>
	public class JsonNode {
		string value_;

		public JsonNode() {}

		public JsonNode(string value) {
			value_ = value;
		}

		/// <summary>
		/// Leaves have no keys: reading gives null and writing is ignored. JsonObject overrides
		/// both.
		/// </summary>
		public virtual JsonNode this[string key] {
			get { return null; }
			set {}
		}

		public virtual int Count { get { return 0; } }

		public virtual IEnumerable<JsonNode> Children { get { yield break; } }

		public virtual void Add(JsonNode item) {}

		public static implicit operator JsonNode(string s) {
			return s == null ? null : new JsonNode(s);
		}

		/// <summary>
		/// On a container this gives null, since only leaves are built with a value.
		/// </summary>
		public static implicit operator string(JsonNode n) {
			return ReferenceEquals(n, null) ? null : n.value_;
		}

		/// <summary>
		/// A node equals null when it is missing, and equals a string only when it is a leaf
		/// holding that string; otherwise nodes compare by reference.
		/// </summary>
		public static bool operator ==(JsonNode a, object b) {
			// ReferenceEquals avoids calling this operator again.
			if (ReferenceEquals(a, null)) {
				return b == null;
			}
			return a.Equals(b);
		}

		public static bool operator !=(JsonNode a, object b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			string s = obj as string;
			if (s != null) {
				// The type check keeps a JsonArray or JsonObject from equaling any string.
				return GetType() == typeof(JsonNode) && value_ == s;
			}
			return ReferenceEquals(this, obj);
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			write(sb);
			return sb.ToString();
		}

		internal virtual void write(StringBuilder sb) {
			WriteString(sb, value_);
		}

		internal static void WriteString(StringBuilder sb, string s) {
			sb.Append('"');
			foreach (char c in s) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') {
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					} else {
						sb.Append(c);
					}
					break;
				}
			}
			sb.Append('"');
		}

		public static JsonNode Parse(string json) {
			JsonNode root = null;
			// Only the last item yielded is the root; the earlier ones are the null step markers.
			foreach (JsonNode n in IterativeParse(json)) {
				root = n;
			}
			return root;
		}

		const int PARSE_STEP_CHARS = 1024;

		/// <summary>
		/// Parses in steps: yields null after each PARSE_STEP_CHARS characters, then the root once.
		/// </summary>
		public static IEnumerable<JsonNode> IterativeParse(string json) {
			Stack<JsonNode> open = new Stack<JsonNode>();
			JsonNode root = null;
			string key = null;
			int nextYield = PARSE_STEP_CHARS;
			int i = 0;
			while (i < json.Length) {
				// With the 1024 step, a 3000-character text yields null at positions 1024 and 2048
				// before the root.
				if (i >= nextYield) {
					nextYield += PARSE_STEP_CHARS;
					yield return null;
				}
				char c = json[i];
				// Separators are skipped wherever they appear, so [1,,2] reads as two items.
				if (char.IsWhiteSpace(c) || c == ',' || c == ':') {
					i++;
					continue;
				}
				if (c == '}' || c == ']') {
					if (open.Count == 0) {
						throw new System.FormatException("JSON: unexpected '" + c + "' at " + i);
					}
					open.Pop();
					i++;
					continue;
				}
				// In an object with no pending key, a string is the next key; the value that
				// follows consumes it.
				if (c == '"' && open.Count > 0 && open.Peek() is JsonObject && key == null) {
					key = ReadString(json, ref i);
					continue;
				}
				JsonNode node;
				if (c == '{') {
					node = new JsonObject();
					i++;
				} else if (c == '[') {
					node = new JsonArray();
					i++;
				} else if (c == '"') {
					node = new JsonNode(ReadString(json, ref i));
				} else {
					int start = i;
					while (i < json.Length && ",:}] \t\r\n".IndexOf(json[i]) < 0) {
						i++;
					}
					string literal = json.Substring(start, i - start);
					// Bare text up to a separator or closer becomes a leaf, so true and -1.5e3
					// keep their text; only the word null becomes a null reference.
					node = literal == "null" ? null : new JsonNode(literal);
				}
				// A null root is never recorded, so text that is just null ends in the end-of-text
				// error.
				if (open.Count == 0) {
					if (root != null) {
						throw new System.FormatException("JSON: more than one root value");
					}
					root = node;
				} else if (open.Peek() is JsonObject) {
					// A value with no pending key, as in {5}, reaches the indexer with a null key,
					// which Dictionary rejects with an exception.
					open.Peek()[key] = node;
					key = null;
				} else {
					open.Peek().Add(node);
				}
				if (node is JsonObject || node is JsonArray) {
					open.Push(node);
				}
			}
			// Also fails on empty or whitespace-only text, where no root was read.
			if (open.Count > 0 || ReferenceEquals(root, null)) {
				throw new System.FormatException("JSON: unexpected end of text");
			}
			yield return root;
		}

		static string ReadString(string json, ref int i) {
			StringBuilder sb = new StringBuilder();
			i++;
			while (i < json.Length && json[i] != '"') {
				char c = json[i++];
				// Escapes other than n, r, t, b, f and u stand for the character itself, which
				// covers \" and \\.
				if (c == '\\' && i < json.Length) {
					char e = json[i++];
					switch (e) {
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						// Reads exactly four hex digits; if fewer remain in the text, Substring
						// throws.
						sb.Append((char)System.Convert.ToInt32(json.Substring(i, 4), 16));
						i += 4;
						break;
					default: sb.Append(e); break;
					}
				} else {
					sb.Append(c);
				}
			}
			// Reaching the end without a closing quote is an error, including after a trailing
			// backslash.
			if (i >= json.Length) {
				throw new System.FormatException("JSON: unterminated string");
			}
			i++;
			return sb.ToString();
		}
	}

	public class JsonArray : JsonNode {
		List<JsonNode> items_ = new List<JsonNode>();

		public override int Count { get { return items_.Count; } }

		public override IEnumerable<JsonNode> Children { get { return items_; } }

		public override void Add(JsonNode item) {
			items_.Add(item);
		}

		internal override void write(StringBuilder sb) {
			sb.Append('[');
			for (int i = 0; i < items_.Count; i++) {
				if (i > 0) {
					sb.Append(',');
				}
				WriteValue(sb, items_[i]);
			}
			sb.Append(']');
		}

		internal static void WriteValue(StringBuilder sb, JsonNode n) {
			if (ReferenceEquals(n, null)) {
				sb.Append("null");
			} else {
				n.write(sb);
			}
		}
	}

	public class JsonObject : JsonNode {
		List<string> keys_ = new List<string>();
		Dictionary<string, JsonNode> values_ = new Dictionary<string, JsonNode>();

		public override JsonNode this[string key] {
			get {
				JsonNode n;
				return values_.TryGetValue(key, out n) ? n : null;
			}
			// A repeated key keeps its first position but takes the latest value, so
			// {"a":1,"b":2,"a":3} writes back as {"a":"3","b":"2"}.
			set {
				if (!values_.ContainsKey(key)) {
					keys_.Add(key);
				}
				values_[key] = value;
			}
		}

		public override int Count { get { return keys_.Count; } }

		public override IEnumerable<JsonNode> Children {
			get {
				foreach (string key in keys_) {
					yield return values_[key];
				}
			}
		}

		internal override void write(StringBuilder sb) {
			sb.Append('{');
			for (int i = 0; i < keys_.Count; i++) {
				if (i > 0) {
					sb.Append(',');
				}
				WriteString(sb, keys_[i]);
				sb.Append(':');
				JsonArray.WriteValue(sb, values_[keys_[i]]);
			}
			sb.Append('}');
		}
	}
}
