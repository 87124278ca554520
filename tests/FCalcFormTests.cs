/*
 * Tests the FCalc window end to end. Each test builds the form with command-line arguments,
 * presses its buttons and menu items, and reads back the texts, numbers and radio buttons of its
 * named controls. Each test starts a fresh form through Start, and Dispose closes it afterwards.
 * Expected Davis coefficients are worked out in the test itself and formatted to the decimals each
 * text box is expected to show. The file tests open token files written by TokenFileTests.Write,
 * and one test builds the form in a second application domain so that it reads its own
 * configuration file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALDARA.MSTS.FCalc.Tests
{
	/// <summary>
	/// Drives the FCalc window as Main creates it, through its controls and menus.
	/// </summary>
	public class FCalcFormTests : IDisposable
	{
		/// <summary>
		/// The window under test; it stays null until Start runs, as in the configuration test.
		/// </summary>
		private FCalcForm form;

		/// <summary>
		/// The arguments go in as Main's would; the file tests pass one token file path and expect
		/// its values in the controls.
		/// </summary>
		private void Start(params string[] args)
		{
			form = new FCalcForm(args);
			form.Show();
		}

		/// <summary>
		/// xUnit calls this after each test on that test's own instance, so every window is
		/// disposed even when an assertion fails.
		/// </summary>
		public void Dispose()
		{
			if ( form != null )
				form.Dispose();
		}

		/// <summary>
		/// Nested containers are searched too; indexing [0] throws when no control has the name, so
		/// a renamed control fails the test here.
		/// </summary>
		private Control Find(string name)
		{
			return form.Controls.Find(name, true)[0];
		}

		private string Text(string name)
		{
			return Find(name).Text;
		}

		private decimal Number(string name)
		{
			return ((NumericUpDown)Find(name)).Value;
		}

		private bool Checked(string name)
		{
			return ((RadioButton)Find(name)).Checked;
		}

		private void Click(string name)
		{
			((Button)Find(name)).PerformClick();
		}

		/// <summary>
		/// Menu and item are zero-based positions, so reordering menus breaks these tests: (0,3)
		/// selects US units, (0,4) metric, (0,1) is Save, (1,0) copies and (2,0) toggles editing of
		/// the Davis coefficients.
		/// </summary>
		private void Menu(int menu, int item)
		{
			form.Menu.MenuItems[menu].MenuItems[item].PerformClick();
		}

		/// <summary>
		/// The tests use index 0 for a locomotive, 1 for steam, 3 for a passenger car and 4 for
		/// freight.
		/// </summary>
		private void Select(int type)
		{
			((ComboBox)Find("Type")).SelectedIndex = type;
		}

		[Fact]
		public void CalculateGivesDavisCoefficientsAndFrictionLine()
		{
			Start();
			Select(0);	// locomotive, standard roller bearings, 100 km/h, 50 t, 4 axles, 10 m², Cd 1
			Click("Calculate");

			// With 50 t and 4 axles, A = 6.3743·50 + 128.988·4 = 318.715 + 515.952 = 834.667,
			// shown as 834.67; B = 16.4525 and C = 5.750100.
			Assert.Equal((6.3743*50 + 128.988*4).ToString("0.00"), Text("A"));
			Assert.Equal((0.32905*50).ToString("0.0000"), Text("B"));
			Assert.Equal((0.57501*1*10).ToString("0.000000"), Text("C"));
			// c1 is A for roller bearings, e1 is -0.1
			Assert.StartsWith("834.7N/m/s    -0.10    ", Text("FrictionValues"));
			// Only the shape of the error line is checked, since its figures depend on the fit.
			Assert.Matches(@"^Davis speed: \d+km/h,  RMS Error: [\d.]+N,  Max Error: [\d.]+N @ \d+km/h$", Text("DavisValues"));
		}

		[Fact]
		public void CalculateAsksForTypeAndBearing()
		{
			Start();
			Click("Calculate");
			Assert.Equal("Select type!", Text("FrictionValues"));

			Select(3);	// passenger car
			((RadioButton)Find("RollerBearing")).Checked = false;
			Click("Calculate");
			Assert.Equal("Select bearing!", Text("FrictionValues"));
			// A stays empty, so no coefficients are shown when the bearing check fails.
			Assert.Equal("", Text("A"));
		}

		[Fact]
		public void UsUnitsChangeLabelsAndConversions()
		{
			Start();
			// US units relabel every unit field before anything is calculated.
			Menu(0, 3);
			Assert.Equal("mph", Text("SpeedUnits"));
			Assert.Equal("US tons", Text("WeightUnit"));
			Assert.Equal("feet²", Text("AreaUnit"));
			Assert.Equal("feet", Text("LengthUnit"));

			// Only the weight term is scaled by 0.907185, not the axle term: (289.13 + 515.95) /
			// 4.448222 ≈ 180.99 lbf.
			Select(0);
			Click("Calculate");
			// Short tons and ft² go in; A is shown in lbf, C in lbf per mph²
			Assert.Equal(((6.3743*0.907185*50 + 128.988*4) / 4.448222).ToString("0.00"), Text("A"));
			Assert.Equal((0.57501*0.09290304*10 / 22.258386).ToString("0.000000"), Text("C"));
			Assert.Contains("mph,  RMS Error:", Text("DavisValues"));

			// Switching back to metric clears the coefficients instead of converting them.
			Menu(0, 4);
			Assert.Equal("km/h", Text("SpeedUnits"));
			Assert.Equal("", Text("A"));
		}
	
		/// <summary>
		/// Each row gives a type index, a bearing to check (null keeps the default), the expected
		/// exponent e1 and the range the third friction value must fall in.
		/// </summary>
		[Theory]
		[InlineData(4, "FrictionBearing", "-0.25", 5, 6)]
		[InlineData(3, "LowTorqueBearing", "-0.05", 1, 2)]
		[InlineData(5, null, "-0.10", 0.5, 3)]
		[InlineData(6, null, "0.00", 0.5, 1)]
		public void FitTakesExponentAndSpeedRangeFromBearingsAndType(int type, string bearing, string e1, double v2Min, double v2Max)
		{
			Start();
			Select(type);
			if ( bearing != null )
				((RadioButton)Find(bearing)).Checked = true;
			Click("Calculate");

			// Columns of the friction line are separated by runs of spaces, so empty entries are
			// dropped; the third value may carry an mph suffix, which is stripped before parsing.
			string[] values = Text("FrictionValues").Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(e1, values[1]);
			Assert.InRange(double.Parse(values[2].Replace("mph", ""), CultureInfo.InvariantCulture), v2Min, v2Max);
		}

		[Fact]
		public void StartReadsUnitsAndDavisFromConfig()
		{
			// AppDomainSetup.ConfigurationFile gives the new domain this file as its
			// configuration, so the form built there sees Units=US and Davis=Show.
			string config = Path.GetTempFileName();
			File.WriteAllText(config, "<configuration><appSettings><add key=\"Units\" value=\"US\" /><add key=\"Davis\" value=\"Show\" /></appSettings></configuration>");
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = config;
			AppDomain domain = AppDomain.CreateDomain("FCalc", null, setup);
			try {
				// StartWithConfig runs inside the new domain, so its result comes back as a string
				// through SetData and GetData.
				domain.DoCallBack(new CrossAppDomainDelegate(StartWithConfig));
				Assert.Equal("mph True", domain.GetData("started"));
			}
			finally {
				AppDomain.Unload(domain);
				File.Delete(config);
			}
		}

		/// <summary>
		/// Static, so the delegate needs no instance of this class in the other domain; the
		/// expected report is "mph True".
		/// </summary>
		private static void StartWithConfig()
		{
			FCalcForm form = new FCalcForm(new string[0]);
			Control units = form.Controls.Find("SpeedUnits", true)[0];
			Control recalc = form.Controls.Find("Recalc", true)[0];
			AppDomain.CurrentDomain.SetData("started", units.Text + " " + recalc.Enabled);
			form.Dispose();
		}

		[Fact]
		public void DavisCoefficientsRecalc()
		{
			Start();
			Select(0);
			// Menu (2,0) unlocks A, B and C, and Recalc then fits the friction line to the typed
			// values.
			Menu(2, 0);
			Assert.True(Find("A").Enabled);

			Find("A").Text = "1000";
			Find("B").Text = "10";
			Find("C").Text = "5";
			Click("Recalc");
			Assert.StartsWith("1000.0N/m/s    -0.10    ", Text("FrictionValues"));
			// The fitted line stays within 1 % of the Davis force at top speed (5136 N)
			string rms = Regex.Match(Text("DavisValues"), @"RMS Error: ([\d.]+)N").Groups[1].Value;
			// 5136 N is 1000 + 10·27.78 + 5·27.78², since the 100 km/h default is 27.78 m/s, so
			// 51.4 N is 1 % of it.
			Assert.InRange(double.Parse(rms), 0, 51.4);

			// A non-number in any coefficient replaces the friction line with a message.
			Find("C").Text = "five";
			Click("Recalc");
			Assert.Equal("Only numbers please in the Davis coefficients!", Text("FrictionValues"));

			// The second toggle locks the coefficients and Recalc again.
			Menu(2, 0);
			Assert.False(Find("A").Enabled);
			Assert.False(Find("Recalc").Enabled);
		}

		[Fact]
		public void CopyPutsFrictionLineOnClipboard()
		{
			Start();
			Select(0);
			Click("Calculate");
			Click("Copy");
			Assert.Equal(Text("FrictionValues"), Clipboard.GetText());
			// Putting other text on the clipboard first shows that the menu copy writes the
			// clipboard itself.
			Clipboard.SetText("x");
			Menu(1, 0);
			Assert.Equal(Text("FrictionValues"), Clipboard.GetText());
		}
	
		[Fact]
		public void OpenWagonTakesSettingsFromFCalcComment()
		{
			// The _FCalc comment gives speed, bearing and drag coefficient. Size 3m by 4m gives
			// the 12 m² area and 15m the length, Mass 30t the weight and NumWheels 4 the axles.
			Start(TokenFileTests.Write(TokenFileTests.SIGNATURE +
				"Wagon ( \"Box car\"\r\n\tType ( Freight )\r\n\tSize ( 3m 4m 15m )\r\n\tMass ( 30t )\r\n\tNumWheels ( 4 )\r\n" +
				"\t_FCalc ( \" 80km/h Friction bearings Cd:1.5 \" )\r\n\tFriction ( 1N/m/s -0.1 1mph 1N/m/s 1.8 0 0 0 0 0 )\r\n)\r\n", Encoding.Unicode, ".wag"));

			Assert.Equal("FCalc - Box car", form.Text);
			Assert.Equal(4, ((ComboBox)Find("Type")).SelectedIndex);
			Assert.Equal("80 30 4 12 15 1.5", String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
				Number("Speed"), Number("Weight"), Number("Axles"), Number("Area"), Number("Length"), Number("Drag")));
			Assert.True(Checked("FrictionBearing"));

			// Save writes only a fit of the inputs shown
			MenuItem save = form.Menu.MenuItems[0].MenuItems[1];
			// Save is disabled on opening, enabled by Calculate and disabled again once Speed
			// changes.
			Assert.False(save.Enabled);
			Click("Calculate");
			Assert.True(save.Enabled);
			((NumericUpDown)Find("Speed")).Value = 90;
			Assert.False(save.Enabled);
		}

		[Fact]
		public void OpenEngineTakesTypeAndSpeedFromEngine()
		{
			// Steam maps to type index 1, MaxVelocity 60mph arrives as 60·1.609344 = 96.56064
			// km/h, Mass 113.4t fills the driver weight, and with no _FCalc comment roller
			// bearings are expected.
			Start(TokenFileTests.Write(TokenFileTests.ENG.Replace("Diesel", "Steam").Replace("65mph", "60mph"), Encoding.Unicode, ".eng"));

			Assert.Equal("FCalc - GP38 UP", form.Text);
			Assert.Equal(1, ((ComboBox)Find("Type")).SelectedIndex);
			Assert.Equal(60*1.609344m, Number("Speed"));
			Assert.Equal(113.4m, Number("DriverWeight"));
			Assert.Equal(4m, Number("Axles"));
			Assert.True(Checked("RollerBearing"));
		}
	}
}
