using System;
using System.IO;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// A token whose name starts with '_'. The simulator skips it; its text is kept as one value.
	/// </summary>
	public class CommentToken : Value
	{
		public CommentToken(string name) : base(name, "")
		{
		}

		internal override void Write(TextWriter writer, string indent)
		{
			writer.Write( indent + name + " ( " + Quote(Val) + " )" );
		}
	}
}
