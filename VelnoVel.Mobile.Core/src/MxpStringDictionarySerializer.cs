/*
 * Converts a string dictionary to and from text such as 'a'='1';'b'='2'. Write single-quotes each
 * key and value with backslash escapes and joins the pairs with semicolons. Read uses MvxParser's
 * ReadValue to parse each token back, accepting a null value but requiring string keys.
 */
using System.Collections.Generic;
using System.Text;
using MvvmCross.Base;
namespace VelnoVel.Mobile.Core
{
	public class MxpStringDictionarySerializer : MvxParser
	{
		public IDictionary<string, string> Read(string text)
		{
			base.Reset(text);
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// After each pair, whitespace and semicolons are skipped, so stray separators are
			// ignored and empty text yields an empty dictionary.
			while (!base.IsComplete)
			{
				this.ParseNextKeyValuePair(dictionary);
				base.SkipWhitespaceAndCharacters(new char[]
				{
					';'
				});
			}
			return dictionary;
		}
		public string Write(IDictionary<string, string> dictionary)
		{
			// A null or empty dictionary gives an empty string rather than any quoted text.
			if (dictionary == null || dictionary.Count == 0)
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, string> current in dictionary)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(";");
				}
				stringBuilder.AppendFormat("{0}={1}", this.Enquote(current.Key), this.Enquote(current.Value));
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Wraps the input in single quotes and backslash-escapes quotes and backslashes, so it's
		/// becomes 'it\'s' and a\b becomes 'a\\b'. Null becomes the bare word null; the extra 32
		/// characters of capacity leave room for escapes.
		/// </summary>
		private string Enquote(string input)
		{
			if (input == null)
			{
				return "null";
			}
			StringBuilder stringBuilder = new StringBuilder(input.Length + 32);
			stringBuilder.Append('\'');
			for (int i = 0; i < input.Length; i++)
			{
				char c = input[i];
				if (c != '\'')
				{
					if (c != '\\')
					{
						stringBuilder.Append(c);
					}
					else
					{
						stringBuilder.Append("\\\\");
					}
				}
				else
				{
					stringBuilder.Append("\\'");
				}
			}
			stringBuilder.Append('\'');
			return stringBuilder.ToString();
		}
		private void ParseNextKeyValuePair(IDictionary<string, string> dictionary)
		{
			base.SkipWhitespace();
			if (base.IsComplete)
			{
				return;
			}
			object key = base.ReadValue();
			if (!(key is string))
			{
				throw new MxpException("Unexpected {0} object in key at position {1}", new object[]
				{
					key.GetType().Name,
					base.CurrentIndex
				});
			}
			base.SkipWhitespace();
			if (base.CurrentChar != '=')
			{
				throw new MxpException("Unexpected character {0} at position {1}", new object[]
				{
					base.CurrentChar,
					base.CurrentIndex
				});
			}
			// Steps past the '=' before reading the value.
			base.MoveNext(1u);
			base.SkipWhitespace();
			object value = base.ReadValue();
			if (value != null && !(value is string))
			{
				throw new MxpException("Unexpected {0} object in value for key {1} at position {2}", new object[]
				{
					value.GetType().Name,
					key,
					base.CurrentIndex
				});
			}
			// Indexer assignment means a repeated key keeps its last value instead of throwing.
			dictionary[(string)key] = (string)value;
		}
	}
}
