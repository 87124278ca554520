using System;

namespace GALDARA.MSTS.Tokens.D
{
	/// <summary>
	/// A token file of kind D: engine (.eng) and wagon (.wag) files.
	/// </summary>
	public class File : TokenFile
	{
		public override Item LoadToken(string name)
		{
			switch ( name.ToLower() ) {
				case "wagon":
					return new File_.Wagon(name);
				case "engine":
					return new File_.Engine(name);
			}
			return base.LoadToken(name);
		}
	}
}

namespace GALDARA.MSTS.Tokens.D.File_
{
	/// <summary>
	/// Wagon ( name ... ), the part of a .eng or .wag file that every vehicle has.
	/// </summary>
	public class Wagon : Token
	{
		public Wagon(string name) : base(name)
		{
		}

		public override Item LoadToken(string name)
		{
			switch ( name.ToLower() ) {
				case "type":
				case "mass":
				case "numwheels":
					return new SingleToken(name);
				case "friction":
					return new SimpleToken(name);
				case "size":
					return new Wagon_.Size(name);
			}
			return base.LoadToken(name);
		}
	}

	/// <summary>
	/// Engine ( name ... ), the part of a .eng file for the locomotive's engine.
	/// </summary>
	public class Engine : Token
	{
		public Engine(string name) : base(name)
		{
		}

		public override Item LoadToken(string name)
		{
			switch ( name.ToLower() ) {
				case "type":
				case "maxvelocity":
					return new SingleToken(name);
			}
			return base.LoadToken(name);
		}
	}
}

namespace GALDARA.MSTS.Tokens.D.File_.Wagon_
{
	/// <summary>
	/// Size ( width height length ) of a wagon, the values named in that order.
	/// </summary>
	public class Size : SimpleToken
	{
		private static string[] names = { "width", "height", "length" };

		public Size(string name) : base(name)
		{
		}

		protected override string ValueName(int index)
		{
			return (index < names.Length ? names[index] : null);
		}
	}
}
