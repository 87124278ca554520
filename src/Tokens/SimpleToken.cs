using System;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// A token that holds values only, such as Friction.
	/// </summary>
	public class SimpleToken : Token
	{
		public SimpleToken(string name) : base(name)
		{
		}
	}
}
