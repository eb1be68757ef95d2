/*
 * Parses JSON text into a tree of JsonNode objects, each holding a scalar string, a keyed map of
 * child nodes or a list of child nodes. The constructor looks at the first non-space character
 * and, for objects and arrays, repeatedly calls GetNextData to cut the next item off the remaining
 * text, then builds a new JsonNode from it. Strings and bare tokens such as numbers or true are
 * kept as text after Dequote resolves escapes; nothing is converted to numbers or booleans.
 * Callers read the tree through the indexers, Value and foreach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Wellara.FeedViewer
{
	#region JSON parser
	
	class JsonNode : IEnumerable {

		// members
		private string value;
		/// <summary>
		/// Each branch of the constructor sets only one of value, objectItems and arrayItems; the
		/// accessors throw when asked for a kind this node doesn't hold.
		/// </summary>
		private Dictionary<string, JsonNode> objectItems;
		private List<JsonNode> arrayItems;

		// constructor
		public JsonNode(string data) {
			// Empty or all-whitespace input makes data[0] throw IndexOutOfRangeException.
			data = data.TrimStart();
			if (data[0] == '{') {
				objectItems = new Dictionary<string, JsonNode>();
				// Cut.Value holds the text between the outer delimiters and Cut.Expression the
				// full delimited text, so {"a": 1} leaves "a": 1 to walk through.
				Cut file = GetNextData(data);
				data = file.Value;
				while (data.Length > 0) {
					if (data.StartsWith(",")) {
						data = data.Substring(1, data.Length - 1).TrimStart();
					}
					// For "a": 1 the key cut gives Value a without quotes and Left : 1; the colon
					// is then stripped and the value cut from 1.
					Cut pair = GetNextData(data);
					if (pair.Value!= null) {
						string key = pair.Value;
						data = pair.Left;
						if (data.StartsWith(":")) {
							data = data.Substring(1, data.Length - 1).TrimStart();
							pair = GetNextData(data);
							// Expression keeps the value's own delimiters so the recursive
							// JsonNode can tell its kind; a bare last value like 1 leaves Left
							// empty, ending the loop.
							if (pair.Expression != null && pair.Expression.Length > 0) {
								string part = pair.Expression;
								data = pair.Left;
								// Dictionary.Add throws on a repeated key.
								objectItems.Add(Dequote(key), new JsonNode(part));
							}
						}
					}
				}
			}
			else if (data[0] == '[') {
				arrayItems = new List<JsonNode>();
				Cut file = GetNextData(data);
				data = file.Value;
				while (data.Length > 0) {
					Cut part = GetNextData(data);
					if (part.Expression != null) {
						data = part.Left;
						arrayItems.Add(new JsonNode(part.Expression));
						// Only delimited items leave their comma in Left; a bare item's terminator
						// was already consumed by GetNextData.
						if (data.StartsWith(",")) {
							data = data.Substring(1, data.Length - 1).TrimStart();
						}
					}
				}
			}
			else if (data[0] == '"') {
				value = Dequote(GetNextData(data).Value);
			}
			else {
				// Bare tokens such as 12 or null are stored as their trimmed text.
				value = Dequote(data.Trim());
			}
		}
		
		// gets next data
		private static Cut GetNextData(string data) {
			string expression = null;
			string value = null;
			int first = 0;
			while (Char.IsWhiteSpace(data[first])) {
				first++;
			}
			char opening = data[first];
			char closing = GetClosing(data[first]);
			int i = 1;
			// GetClosing returns '\n' for any character that doesn't open a string, object or
			// array, marking a bare token.
			if (closing != '\n') {
				if (opening == closing) {
					for (; first+i < data.Length; i++) {
						// A string ends at the first matching quote not escaped by a backslash.
						if (IsReallyChar(data, first+i, opening, '\\')) {
							value = data.Substring(first, i + 1);
							expression = value.Substring(1, value.Length - 2);
							break;
						}
					}
				}
				else {
					// Depth starts at 1 for the opening bracket; brackets inside strings are
					// ignored, so in {"x":"}"} the quoted } is skipped and depth reaches 0 at the
					// last character.
					int count = 1;
					bool quote = false;
					for (; first + i < data.Length; i++) {
						char c = data[first + i];
						if (IsReallyChar(data, first+i, '"', '\\')) {
							quote = !quote;
						}
						else if (!quote && c == opening) {
							count++;
						}
						else if (!quote && c == closing) {
							count--;
						}
						if (count == 0) {
							value = data.Substring(first, i + 1);
							expression = value.Substring(1, value.Length - 2).Trim();
							break;
						}
					}
				}
			}
			else {
				char[] closings = GetClosings();
				// A bare value ending the text (last in an object or array) gets a terminator.
				if (data.IndexOfAny(closings) < 0) data += ",";
				for (; first + i < data.Length; i++) {
					char c = data[first + i];
					// The token stops before the first comma or closing bracket; Left starts after
					// that character, so the terminator is consumed.
					if (Contains(c, closings)) {
						expression = value = data.Substring(first, i);
						break;
					}
				}
			}
			// This throws when no closing delimiter is found in the rest of the text.
			if (expression == null) {
				throw new Exception();
			}
			// Left is the text after the cut item, trimmed at its start, ready for the caller's
			// next cut.
			return new Cut(expression, value, data.Substring(i + 1).TrimStart());
		}

		private static char GetClosing(char opening) {
			switch(opening) {
				case '{': return '}';
				case '[': return ']';
				case '"': return '"';
			}
			return '\n';
		}

		private static char[] GetClosings() {
			return new char[] { ',', ']', '}' };
		}

		/// <summary>
		/// Counts the backslashes directly before position: \" has one, so the quote is escaped and
		/// this returns false; \\" has two, so it returns true.
		/// </summary>
		private static bool IsReallyChar(string content, int position, char quotes, char backslash) {
			if (content[position] == quotes) {
				bool even = true;
				for (int p = 1; position - p >= 0; p++) {
					if (content[position - p] == backslash) {
						even = !even;
					}
					else {
						break;
					}
				}
				return even;
			}
			return false;
		}

		private static bool Contains(char needle, char[] haystack) {
			StringBuilder builder = new StringBuilder();
			foreach (char p in haystack) {
				builder.Append(p);
			}
			return builder.ToString().Contains(needle.ToString());
		}

		// returns object member
		public JsonNode this[string key] {
			get {
				if (objectItems == null) {
					// a single-element array is treated as its only element
					if (arrayItems != null && arrayItems.Count == 1) {
						// A single-element array is looked through, so [{"a":1}]["a"] works.
						return arrayItems[0][key];
					}
					throw new Exception("Tento prvek není asociativní pole.");
				}
				else if (!objectItems.ContainsKey(key)) {
					throw new Exception("Toto asociativní pole nemá hodnotu pod klíčem \"" + key + "\".");
				}
				return objectItems[key];
			}
		}

		// returns array member
		public JsonNode this[int index] {
			get {
				if (arrayItems == null) {
					throw new Exception("Tento prvek není pole.");
				}
				return arrayItems[index];
			}
		}

		// Value pseudoproperty
		public string Value {
			get {
				if (value == null) {
					throw new Exception("Tento prvek není hodnota.");
				}
				return value;
			}
		}

		// structure that holds the parts of a cut data item
		private struct Cut {
			private string value;
			private string expression;
			private string left;
			public Cut(string value, string expression, string left) {
				this.value = value;
				this.expression = expression;
				this.left = left;
			}
			public string Value {
				get {
					return value;
				}
			}
			public string Expression {
				get {
					return expression;
				}
			}
			public string Left {
				get {
					return left;
				}
			}
		}
		
		// foreach support
		IEnumerator IEnumerable.GetEnumerator() {
			if (arrayItems == null) {
				throw new Exception("Tento prvek není pole.");
			}
			return arrayItems.GetEnumerator();
		}
		
		// parses escape sequences, including Unicode escape sequences
		private static string Dequote(string input) {
			// Unknown escapes such as \" \\ \/ fall to the default case and yield the character
			// itself.
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < input.Length; i++) {
				char c = input[i];
				if (c == '\\') {
					i++;
					if (i == input.Length) {
						break; // error: "Invalid ecape sequence at end of string!";
					}
					c = input[i];
					switch (c) {
						case 'b': builder.Append('\b'); break;
						case 't': builder.Append('\t'); break;
						case 'n': builder.Append('\n'); break;
						case 'f': builder.Append('\f'); break;
						case 'r': builder.Append('\r'); break;
						case 'u':
							char[] hex = new char[4];
							for (int j = 0; j < 4; j++) {
								i++;
								if (i == input.Length) {
									break; // error: "Invalid Unicode escape sequence at end of string!";
								}
								c = input[i];
								hex[j] = c;
							}
							builder.Append((char)UInt16.Parse(new String(hex), System.Globalization.NumberStyles.HexNumber));
							break;
						default: builder.Append(c); break;
					}
				}
				else {
					builder.Append(c);
				}
			}
			return builder.ToString();
		}
	}
	#endregion
}
