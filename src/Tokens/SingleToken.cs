using System;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// A token that holds one value, such as Mass ( 80t ).
	/// </summary>
	public class SingleToken : SimpleToken
	{
		public SingleToken(string name) : base(name)
		{
		}
	}
}
