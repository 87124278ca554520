using System;
using System.IO;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// A word or a quoted string of a token file.
	/// </summary>
	public class Value : Item
	{
		private string val;

		public Value(string name, string val)
		{
			this.name = name;
			this.val = val;
		}

		public string Val {
			get { return val; }
			set { val = value; }
		}

		public override string ToString()
		{
			return val;
		}

		internal override void Write(TextWriter writer, string indent)
		{
			writer.Write( indent + Quote(val) );
		}

		/// <summary>
		/// Puts quotes around a text that would not read back as one word.
		/// </summary>
		protected static string Quote(string text)
		{
			if ( text.Length > 0 && text != "+" && text.IndexOfAny( new char[] {' ', '\t', '\r', '\n', '(', ')', '"'} ) < 0 )
				return text;
			return "\"" + text + "\"";
		}
	}
}
