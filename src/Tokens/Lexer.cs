using System;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// Splits the text of a token file into "(", ")", words and quoted strings (quotes kept).
	/// </summary>
	internal class Lexer
	{
		private string text;
		private int pos = 0;

		public Lexer(string text)
		{
			this.text = text;
		}

		public bool AtEnd {
			get {
				while ( pos < text.Length && Char.IsWhiteSpace(text[pos]) )
					pos++;
				return pos == text.Length;
			}
		}

		public string Next()
		{
			if ( AtEnd )
				throw new FormatException("Unexpected end of file, a ')' is missing");
			int start = pos;
			if ( text[pos] == '(' || text[pos] == ')' )
				pos++;
			else if ( text[pos] == '"' ) {
				// A backslash keeps the next character, so \" stays inside the string
				for ( pos++; pos < text.Length && text[pos] != '"'; pos++ )
					if ( text[pos] == '\\' )
						pos++;
				if ( pos >= text.Length )
					throw new FormatException("Unexpected end of file in a quoted string");
				pos++;
			}
			else
				while ( pos < text.Length && !Char.IsWhiteSpace(text[pos]) && text[pos] != '(' && text[pos] != ')' && text[pos] != '"' )
					pos++;
			return text.Substring( start, pos - start );
		}

		public string Peek()
		{
			int start = pos;
			string lexeme = AtEnd ? null : Next();
			pos = start;
			return lexeme;
		}

		public static string Unquote(string lexeme)
		{
			if ( lexeme.StartsWith("\"") )
				return lexeme.Substring( 1, lexeme.Length - 2 );
			return lexeme;
		}
	}
}
