using System;
using System.IO;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// An item of a token: a value, or a token of its own. Values of some tokens have names too.
	/// </summary>
	public abstract class Item
	{
		protected string name;

		public string Name {
			get { return name; }
		}

		/// <summary>
		/// Writes the item as it stands in a token file, starting at the given indent.
		/// </summary>
		internal abstract void Write(TextWriter writer, string indent);
	}
}
