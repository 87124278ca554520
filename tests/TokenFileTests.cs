/*
 * Checks that TokenFile reads engine and wagon files into the token tree, writes them back
 * unchanged, and refuses malformed input. ENG is one .eng text holding the cases the reader must
 * handle: a lower-case token name, nested tokens, a commented-out token with parentheses inside,
 * and a quoted string split with '+'. Write puts each text into its own temporary file, which the
 * form tests also open.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

using GALDARA.MSTS.Tokens;
using GALDARA.MSTS.Tokens.D.File_;

namespace GALDARA.MSTS.FCalc.Tests
{
	public class TokenFileTests
	{
		/// <summary>
		/// Ends with the blank line that WriteFile puts after the signature, so written files start
		/// with it; the letter after JINX0 is D, which ReadFile turns into a D.File.
		/// </summary>
		internal const string SIGNATURE = "SIMISA@@@@@@@@@@JINX0D0t______\r\n\r\n";

		internal const string ENG = SIGNATURE +
			"Wagon ( \"GP38 UP\"\r\n" +
			"\ttype ( Engine )\r\n" +
			"\tSize ( 3.1m 4.6m 18.1m )\r\n" +
			"\tMass ( 113.4t )\r\n" +
			"\t_Lights ( 1 Light ( \"Head\" ) )\r\n" +
			"\tCoupling (\r\n\t\tType ( Automatic )\r\n\t\tSpring ( Stiffness ( 1e6N/m 5e6N/m ) )\r\n\t)\r\n" +
			"\tNumWheels ( 4 )\r\n" +
			"\tFriction ( 1N/m/s -0.1 1mph 1N/m/s 1.8 5.1N/rad/s 1 -1mph 0 1 )\r\n" +
			")\r\n" +
			"Engine ( \"GP38 UP\"\r\n" +
			"\tType ( Diesel )\r\n" +
			"\tMaxVelocity ( 65mph )\r\n" +
			"\tDescription ( \"A four axle \" +\r\n\t\t\"diesel (road) locomotive.\" )\r\n" +
			")\r\n";

		/// <summary>
		/// Writes a token file to a new temporary file and returns its path.
		/// </summary>
		internal static string Write(string text, Encoding encoding, string extension)
		{
			// A new GUID per call keeps the files of different tests apart.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + extension);
			File.WriteAllText(path, text, encoding);
			return path;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ReadsTheTree(bool unicode)
		{
			// With Unicode the byte-order mark is detected; with ASCII the text is read as plain.
			GALDARA.MSTS.Tokens.D.File file = (GALDARA.MSTS.Tokens.D.File)TokenFile.ReadFile(Write(ENG, unicode ? Encoding.Unicode : Encoding.ASCII, ".eng"));
			// Names are looked up without case, so "wagon" finds Wagon.
			Wagon wagon = (Wagon)file["wagon"];
			Engine engine = (Engine)file["Engine"];

			Assert.Equal("GP38 UP", wagon[0].ToString());
			Assert.Equal("Engine", ((SingleToken)wagon["Type"])[0].ToString());
			GALDARA.MSTS.Tokens.D.File_.Wagon_.Size size = (GALDARA.MSTS.Tokens.D.File_.Wagon_.Size)wagon["Size"];
			// Size names its three values by position through ValueName; values of other tokens
			// have null names.
			Assert.Equal("3.1m 4.6m 18.1m", size["width"] + " " + size["height"] + " " + size["length"]);
			Assert.Equal("1.8", ((Value)((SimpleToken)wagon["Friction"])[4]).Val);
			Token coupling = (Token)wagon["Coupling"];
			Assert.Equal("Automatic", ((Token)coupling["Type"])[0].ToString());
			Assert.Equal("5e6N/m", ((Token)((Token)coupling["Spring"])["Stiffness"])[1].ToString());
			Assert.Equal("65mph", ((SingleToken)engine["MaxVelocity"])[0].ToString());
			// The two quoted parts joined by '+' become one value, and the parentheses inside stay
			// text.
			Assert.Equal("A four axle diesel (road) locomotive.", ((Token)engine["Description"])[0].ToString());
			// The commented-out _Lights keeps its inner tokens as one text joined by single
			// spaces, with the quotes dropped.
			Assert.Equal("1 Light ( Head )", ((Value)wagon["_Lights"]).Val);
			Assert.Null(wagon["_FCalc"]);
			// _Lights is a wagon item, and names are compared with the underscore, so Lights is
			// found nowhere.
			Assert.Null(engine["Lights"]);
		}

		[Fact]
		public void SaveAsFCalcDoesReadsBack()
		{
			string path = Write(ENG, Encoding.Unicode, ".eng");
			// The first pass inserts an _FCalc comment just before Friction; the second finds it
			// and only changes its text, so the file ends up with one.
			for ( int save = 1; save <= 2; save++ ) {
				TokenFile file = TokenFile.ReadFile(path);
				Wagon wagon = (Wagon)file["Wagon"];
				SimpleToken friction = (SimpleToken)wagon["Friction"];
				((Value)friction[0]).Val = "1238.8N/m/s";
				((Value)friction[4]).Val = "1.844";
				CommentToken comment = (CommentToken)wagon["_FCalc"];
				if ( comment == null ) {
					comment = (CommentToken)wagon.LoadToken("_FCalc");
					wagon.Insert(wagon.IndexOf(friction), comment);
				}
				((Value)comment).Val = String.Format(" {0}mph Roller bearings Cd:1 ", save);
				file.WriteFile(path);
			}

			string text = File.ReadAllText(path, Encoding.Unicode);
			// Encoding.Unicode writes the little-endian byte-order mark FF FE first.
			Assert.Equal(0xFF, File.ReadAllBytes(path)[0]);
			Assert.StartsWith(SIGNATURE, text);
			Assert.Equal(text.IndexOf("_FCalc"), text.LastIndexOf("_FCalc"));

			Wagon read = (Wagon)TokenFile.ReadFile(path)["Wagon"];
			SimpleToken readFriction = (SimpleToken)read["Friction"];
			// Only the edited first and fifth values change; the rest of Friction is written back
			// as it was read.
			Assert.Equal("1238.8N/m/s -0.1 1mph 1N/m/s 1.844 5.1N/rad/s", readFriction[0] + " " + readFriction[1] + " " + readFriction[2] + " " + readFriction[3] + " " + readFriction[4] + " " + readFriction[5]);
			Assert.Equal(" 2mph Roller bearings Cd:1 ", ((Value)read["_FCalc"]).Val);
			Assert.Equal(read.IndexOf(readFriction) - 1, read.IndexOf(read["_FCalc"]));
			Assert.Equal("Automatic", ((Token)((Token)read["Coupling"])["Type"])[0].ToString());

			// Reading and writing again changes nothing
			TokenFile.ReadFile(path).WriteFile(path + "2");
			Assert.Equal(text, File.ReadAllText(path + "2", Encoding.Unicode));
		}

		/// <summary>
		/// The rows, in order, have a kind letter other than D, no signature line, a missing ')',
		/// an extra ')', a '(' without a token name, and an unclosed quote.
		/// </summary>
		[Theory]
		[InlineData("SIMISA@@@@@@@@@@JINX0s1t______\r\n\r\nshape ( )")]
		[InlineData("Wagon ( Box )")]
		[InlineData(SIGNATURE + "Wagon ( Box Type ( Freight )")]
		[InlineData(SIGNATURE + "Wagon ( Box ) )")]
		[InlineData(SIGNATURE + "Wagon ( ( Box ) )")]
		[InlineData(SIGNATURE + "Wagon ( \"Box )")]
		public void RefusesWhatIsNotAnEngOrWag(string text)
		{
			Assert.ThrowsAny<Exception>(delegate { TokenFile.ReadFile(Write(text, Encoding.Unicode, ".wag")); });
		}

		[Fact]
		public void RefusesAMissingFile()
		{
			// StreamReader throws for a path that does not exist.
			Assert.ThrowsAny<Exception>(delegate { TokenFile.ReadFile(Path.Combine(Path.GetTempPath(), "missing.wag")); });
		}
	}
}
