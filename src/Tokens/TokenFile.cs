using System;
using System.IO;
using System.Text;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// A whole token file: its signature line and the tokens after it. The subclass in the
	/// namespace of the file's kind knows which tokens it holds.
	/// </summary>
	public abstract class TokenFile : Token
	{
		private string signature;

		protected TokenFile() : base(null)
		{
		}

		/// <summary>
		/// Reads a token file, UTF-16 with a byte-order mark or plain text. Throws for a missing
		/// file, a signature other than SIMISA@@@@@@@@@@JINX0?0t______ and unbalanced parentheses.
		/// </summary>
		public static TokenFile ReadFile(string fileName)
		{
			string signature, text;
			StreamReader reader = new StreamReader( fileName, true );
			try {
				signature = reader.ReadLine();
				text = reader.ReadToEnd();
			}
			finally {
				reader.Close();
			}
			signature = (signature == null ? "" : signature.Trim());
			if ( signature.Length != 30 || !signature.StartsWith("SIMISA@@@@@@@@@@JINX0") || !signature.EndsWith("0t______") )
				throw new FormatException("Not a token file: " + fileName);

			// The letter after JINX0 is the kind of file
			TokenFile file;
			if ( signature[21] == 'D' )
				file = new D.File();
			else
				throw new FormatException("Unknown kind of token file: " + signature[21]);
			file.signature = signature;

			Lexer lexer = new Lexer(text);
			while ( !lexer.AtEnd )
				if ( !file.ReadItem(lexer, lexer.Next()) )
					throw new FormatException("Unexpected ')' in " + fileName);
			return file;
		}

		/// <summary>
		/// Writes the signature, a blank line and the tokens in UTF-16 with a byte-order mark.
		/// </summary>
		public void WriteFile(string fileName)
		{
			StreamWriter writer = new StreamWriter( fileName, false, Encoding.Unicode );
			writer.NewLine = "\r\n";
			try {
				writer.WriteLine(signature);
				writer.WriteLine();
				foreach ( Item item in items ) {
					item.Write( writer, "" );
					writer.WriteLine();
				}
			}
			finally {
				writer.Close();
			}
		}
	}
}
