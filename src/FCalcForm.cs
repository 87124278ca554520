/*
 * Works out train running resistance for a chosen vehicle type and fits it into a five-value
 * friction set that can be written back into an ENG/WAG token file. The type and subtype handlers
 * enable only the inputs that the chosen formulas read. CalculateClick turns the inputs into Davis
 * coefficients A, B and C and hands them to RecalcClick, which picks the low-speed exponent and
 * the search range and calls Optimize. Optimize keeps its best fit in the fields c1, c2, v2 and e2
 * and shows it. OpenFile fills the inputs and the fileName and tokenFile fields, and MenuSaveClick
 * later writes the fit and an _FCalc comment through tokenFile. Inputs entered in US units are
 * turned into metric before the formulas run, and the coefficients are turned back afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Configuration;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using GALDARA.MSTS.Tokens;
using GALDARA.MSTS.Tokens.D.File_;

namespace GALDARA.MSTS.FCalc
{
	public class FCalcForm : Form
	{
		private Label labelType;
		private Label label4;
		private Panel LengthPanel;
		private Label WeightUnit;
		private Label labelWeight;
		private MenuItem menuUS;
		private System.Windows.Forms.NumericUpDown Drag;
		private ComboBox Subtype;
		private Label SpeedUnits;
		private MenuItem menuAbout;
		private TextBox A;
		private Label DriverWeightUnit;
		private TextBox C;
		private MenuItem menuItem4;
		private ComboBox Type;
		private Label labelLength;
		private MenuItem menuEdit;
		private MenuItem menuExit;
		private RadioButton RollerBearing;
		private MainMenu mainMenu;
		private TextBox B;
		private MenuItem menuSave;
		private TextBox FrictionValues;
		private Label LengthUnit;
		private System.Windows.Forms.NumericUpDown Weight;
		private MenuItem menuText;
		private MenuItem menuDavis;
		private Label labelSpeed;
		private System.Windows.Forms.NumericUpDown Length;
		private MenuItem menuHelp;
		private ProgressBar ProgressBar;
		private MenuItem menuMetric;
		private Panel DriverWeightPanel;
		private Label label12;
		private Label label10;
		private Label label11;
		private Label labelDrag;
		private System.Windows.Forms.NumericUpDown DriverWeight;
		private TextBox DavisValues;
		private System.Windows.Forms.RadioButton LowTorqueBearing;
		private MenuItem menuCopy;
		private OpenFileDialog openFileDialog;
		private Label AreaUnit;
		private System.Windows.Forms.RadioButton FrictionBearing;
		private SaveFileDialog saveFileDialog;
		private MenuItem menuFile;
		private System.Windows.Forms.NumericUpDown Area;
		private Button Recalc;
		private MenuItem menuXls;
		private Button Calculate;
		private MenuItem menuItem3;
		private System.Windows.Forms.NumericUpDown Axles;
		private Button Copy;
		private System.Windows.Forms.NumericUpDown Speed;
		private Label labelDriverWeight;
		private MenuItem menuItem6;
		private MenuItem menuItem5;
		private Label labelArea;
		private Label labelAxles;
		private MenuItem menuView;
		private Label labelBearings;
		private MenuItem menuOpen;
		private ToolTip toolTip;

		/// <summary>
		/// Form heights with the Davis coefficient rows cut off (HIDEHEIGHT) or shown (SHOWHEIGHT);
		/// MenuDavisClick switches between them.
		/// </summary>
		const int HIDEHEIGHT = 266;
		const int SHOWHEIGHT = 376;

		/// <summary>
		/// Indexes into the Type combo, in the same order as its items, so Type.SelectedIndex can
		/// be switched on directly.
		/// </summary>
		const int LOCOMOTIVE = 0;
		const int STEAMENGINE = 1;
		const int RAILCAR = 2;
		const int PASSENGER = 3;
		const int FREIGHT = 4;
		const int HST = 5;
		const int MAGLEV = 6;

		/// <summary>
		/// Railcar subtype indexes, matching the "Leading car", "Middle car", "End car" items added
		/// when RAILCAR is chosen.
		/// </summary>
		const int FRONT = 0;
		const int MIDDLE = 1;
		const int END = 2;

		/// <summary>
		/// HST subtype index for "Engine"; index 1 is the passenger car.
		/// </summary>
		const int ENGINE = 0;

		/// <summary>
		/// Freight subtype indexes in the order of the freight items. The code relies on their
		/// order: indexes below AUTORACK allow friction bearings, and indexes below TOFC use the
		/// frontal area.
		/// </summary>
		const int STANDARD = 0;
		const int HOPPER = 1;
		const int AUTORACK = 2;
		const int TOFC = 3;
		const int SPINE = 4;
		const int CONTAINER = 5;

		private System.ComponentModel.Container components = null;
	
		/// <summary>
		/// Reads the Units and Davis settings, sets up tooltips, and adds one Help item per .txt
		/// file and one View item per .xls file beside the program. It opens a file only when
		/// exactly one argument is given.
		/// </summary>
		public FCalcForm(string[] args)
		{
			InitializeComponent();

			// Change menu items to previous states
			string units = ConfigurationSettings.AppSettings["Units"];
			if ( "US".Equals(units) ) {
				menuUS.Checked = true;
				menuMetric.Checked = false;
				SpeedUnits.Text = "mph";
				WeightUnit.Text = "US tons";
				DriverWeightUnit.Text = "US tons";
				AreaUnit.Text = "feet²";
				LengthUnit.Text = "feet";
			}

			// MenuDavisClick toggles the panel, and menuDavis starts unchecked, so calling it once
			// here checks it and sets SHOWHEIGHT.
			string davis = ConfigurationSettings.AppSettings["Davis"];
			if ( !"Show".Equals(davis) )
				Height = HIDEHEIGHT;
			else
				MenuDavisClick(this, EventArgs.Empty);

			// Reduce the height by 16 because the panel has artifically become wider
			Height -= 16;

			// Setup tooltip
			toolTip.SetToolTip(labelType, "Type of engine/wagon");
			toolTip.SetToolTip(labelBearings, "Type of bearings");
			toolTip.SetToolTip(labelSpeed, "Maximum speed");
			toolTip.SetToolTip(labelWeight, "Total weight");
			toolTip.SetToolTip(labelAxles, "Total number of axles");
			toolTip.SetToolTip(labelDriverWeight, "Total weight over driver wheels");
			toolTip.SetToolTip(labelLength, "Total length");
			toolTip.SetToolTip(labelArea, "Frontal area (width * height)");
			toolTip.SetToolTip(labelDrag, "Drag coefficient (use 1 if unsure)");
			toolTip.SetToolTip(Calculate, "Calculate friction values based on input");
			toolTip.SetToolTip(Copy, "Copy friction values to clipboard");
			toolTip.SetToolTip(Recalc, "Recalculate friction values based on Davis coefficients");
			toolTip.Active = true;
			toolTip.ShowAlways = true;

			DirectoryInfo dirInfo = new DirectoryInfo( Application.StartupPath );
			FileInfo[] textFiles = dirInfo.GetFiles("*.txt");
			foreach (FileInfo fileInfo in textFiles) {
				// Each clone is inserted at the hidden template's current index, which moves the
				// template down by one, so the visible items keep GetFiles order just above it.
				MenuItem newMenu = menuText.CloneMenu();
				// The stem is everything before the last dot, e.g. "Guide.txt" gives "Guide".
				// MenuTextClick and MenuXlsClick add the extension back.
				newMenu.Text = fileInfo.Name.Substring( 0, fileInfo.Name.LastIndexOf('.') );
				newMenu.Visible = true;
				menuHelp.MenuItems.Add( menuText.Index, newMenu );
			}

			FileInfo[] xlsFiles = dirInfo.GetFiles("*.xls");
			foreach (FileInfo fileInfo in xlsFiles) {
				MenuItem newMenu = menuXls.CloneMenu();
				newMenu.Text = fileInfo.Name.Substring( 0, fileInfo.Name.LastIndexOf('.') );
				newMenu.Visible = true;
				menuView.MenuItems.Add( menuXls.Index, newMenu );
			}

			if ( args.Length == 1 )
				OpenFile( args[0] );
		}

		/// <summary>
		/// Windows Forms and the clipboard call in MenuCopyClick need a single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main(string[] args) {
			Application.Run(new FCalcForm(args));
		}

		/// <summary>
		/// Builds the layout and wires every input's change event to ValueChanged. The decimal
		/// arrays with 65536 or 131072 in the last slot have scale 1 or 2, so Area and Length step
		/// by 0.1 and Drag by 0.01. Subtype, both panels, the progress bar and the menuText and
		/// menuXls templates start hidden, and A, B, C, Recalc and Save start disabled.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof(FCalcForm));
			this.labelType = new System.Windows.Forms.Label();
			this.Type = new System.Windows.Forms.ComboBox();
			this.labelBearings = new System.Windows.Forms.Label();
			this.RollerBearing = new System.Windows.Forms.RadioButton();
			this.FrictionBearing = new System.Windows.Forms.RadioButton();
			this.LowTorqueBearing = new System.Windows.Forms.RadioButton();
			this.Subtype = new System.Windows.Forms.ComboBox();
			this.labelSpeed = new System.Windows.Forms.Label();
			this.Speed = new System.Windows.Forms.NumericUpDown();
			this.SpeedUnits = new System.Windows.Forms.Label();
			this.labelWeight = new System.Windows.Forms.Label();
			this.Weight = new System.Windows.Forms.NumericUpDown();
			this.WeightUnit = new System.Windows.Forms.Label();
			this.labelAxles = new System.Windows.Forms.Label();
			this.Axles = new System.Windows.Forms.NumericUpDown();
			this.labelArea = new System.Windows.Forms.Label();
			this.Area = new System.Windows.Forms.NumericUpDown();
			this.AreaUnit = new System.Windows.Forms.Label();
			this.labelDrag = new System.Windows.Forms.Label();
			this.Drag = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.Calculate = new System.Windows.Forms.Button();
			this.Copy = new System.Windows.Forms.Button();
			this.FrictionValues = new System.Windows.Forms.TextBox();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuOpen = new System.Windows.Forms.MenuItem();
			this.menuSave = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuUS = new System.Windows.Forms.MenuItem();
			this.menuMetric = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuCopy = new System.Windows.Forms.MenuItem();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.menuDavis = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuXls = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuText = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.DriverWeightPanel = new System.Windows.Forms.Panel();
			this.labelDriverWeight = new System.Windows.Forms.Label();
			this.DriverWeight = new System.Windows.Forms.NumericUpDown();
			this.DriverWeightUnit = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.A = new System.Windows.Forms.TextBox();
			this.B = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.C = new System.Windows.Forms.TextBox();
			this.Recalc = new System.Windows.Forms.Button();
			this.DavisValues = new System.Windows.Forms.TextBox();
			this.LengthPanel = new System.Windows.Forms.Panel();
			this.labelLength = new System.Windows.Forms.Label();
			this.Length = new System.Windows.Forms.NumericUpDown();
			this.LengthUnit = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Speed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Weight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Axles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Area)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Drag)).BeginInit();
			this.DriverWeightPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.DriverWeight)).BeginInit();
			this.LengthPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Length)).BeginInit();
			this.SuspendLayout();
			// 
			// labelType
			// 
			this.labelType.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelType.Location = new System.Drawing.Point(8, 16);
			this.labelType.Name = "labelType";
			this.labelType.TabIndex = 0;
			this.labelType.Text = "Type:";
			// 
			// Type
			// 
			this.Type.Items.AddRange(new object[] {
															"Locomotive (diesel/electric)",
															"Steam engine",
															"Railcar (DMU/EMU)",
															"Passenger car",
															"Freight car",
															"High-speed train",
															"Maglev"});
			this.Type.Location = new System.Drawing.Point(64, 12);
			this.Type.Name = "Type";
			this.Type.Size = new System.Drawing.Size(160, 21);
			this.Type.TabIndex = 1;
			this.Type.SelectedIndexChanged += new System.EventHandler(this.TypeSelectedIndexChanged);
			// 
			// labelBearings
			// 
			this.labelBearings.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelBearings.Location = new System.Drawing.Point(8, 44);
			this.labelBearings.Name = "labelBearings";
			this.labelBearings.TabIndex = 3;
			this.labelBearings.Text = "Bearings:";
			// 
			// RollerBearing
			// 
			this.RollerBearing.Checked = true;
			this.RollerBearing.Location = new System.Drawing.Point(88, 40);
			this.RollerBearing.Name = "RollerBearing";
			this.RollerBearing.TabIndex = 4;
			this.RollerBearing.TabStop = true;
			this.RollerBearing.Text = "Standard roller";
			this.RollerBearing.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// FrictionBearing
			// 
			this.FrictionBearing.Location = new System.Drawing.Point(288, 40);
			this.FrictionBearing.Name = "FrictionBearing";
			this.FrictionBearing.TabIndex = 6;
			this.FrictionBearing.Text = "Friction";
			this.FrictionBearing.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// LowTorqueBearing
			// 
			this.LowTorqueBearing.Location = new System.Drawing.Point(192, 40);
			this.LowTorqueBearing.Name = "LowTorqueBearing";
			this.LowTorqueBearing.TabIndex = 5;
			this.LowTorqueBearing.Text = "Low torque";
			this.LowTorqueBearing.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// Subtype
			// 
			this.Subtype.Location = new System.Drawing.Point(232, 12);
			this.Subtype.Name = "Subtype";
			this.Subtype.Size = new System.Drawing.Size(136, 21);
			this.Subtype.TabIndex = 2;
			this.Subtype.Visible = false;
			this.Subtype.SelectedIndexChanged += new System.EventHandler(this.SubtypeSelectedIndexChanged);
			// 
			// labelSpeed
			// 
			this.labelSpeed.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelSpeed.Location = new System.Drawing.Point(8, 72);
			this.labelSpeed.Name = "labelSpeed";
			this.labelSpeed.TabIndex = 7;
			this.labelSpeed.Text = "Speed:";
			// 
			// Speed
			// 
			this.Speed.Increment = new System.Decimal(new int[] {
																	5,
																	0,
																	0,
																	0});
			this.Speed.Location = new System.Drawing.Point(80, 68);
			this.Speed.Maximum = new System.Decimal(new int[] {
																  1000,
																  0,
																  0,
																  0});
			this.Speed.Name = "Speed";
			this.Speed.Size = new System.Drawing.Size(64, 20);
			this.Speed.TabIndex = 8;
			this.Speed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Speed.Value = new System.Decimal(new int[] {
																100,
																0,
																0,
																0});
			this.Speed.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// SpeedUnits
			// 
			this.SpeedUnits.Location = new System.Drawing.Point(144, 72);
			this.SpeedUnits.Name = "SpeedUnits";
			this.SpeedUnits.Size = new System.Drawing.Size(64, 23);
			this.SpeedUnits.TabIndex = 9;
			this.SpeedUnits.Text = "km/h";
			// 
			// labelWeight
			// 
			this.labelWeight.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelWeight.Location = new System.Drawing.Point(216, 72);
			this.labelWeight.Name = "labelWeight";
			this.labelWeight.TabIndex = 10;
			this.labelWeight.Text = "Weight:";
			// 
			// Weight
			// 
			this.Weight.DecimalPlaces = 1;
			this.Weight.Location = new System.Drawing.Point(288, 68);
			this.Weight.Maximum = new System.Decimal(new int[] {
																   1000,
																   0,
																   0,
																   0});
			this.Weight.Name = "Weight";
			this.Weight.Size = new System.Drawing.Size(64, 20);
			this.Weight.TabIndex = 11;
			this.Weight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Weight.Value = new System.Decimal(new int[] {
																 50,
																 0,
																 0,
																 0});
			this.Weight.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// WeightUnit
			// 
			this.WeightUnit.Location = new System.Drawing.Point(352, 72);
			this.WeightUnit.Name = "WeightUnit";
			this.WeightUnit.Size = new System.Drawing.Size(64, 23);
			this.WeightUnit.TabIndex = 12;
			this.WeightUnit.Text = "tons";
			// 
			// labelAxles
			// 
			this.labelAxles.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelAxles.Location = new System.Drawing.Point(8, 100);
			this.labelAxles.Name = "labelAxles";
			this.labelAxles.TabIndex = 13;
			this.labelAxles.Text = "Axles:";
			// 
			// Axles
			// 
			this.Axles.Location = new System.Drawing.Point(80, 96);
			this.Axles.Maximum = new System.Decimal(new int[] {
																  50,
																  0,
																  0,
																  0});
			this.Axles.Name = "Axles";
			this.Axles.Size = new System.Drawing.Size(64, 20);
			this.Axles.TabIndex = 12;
			this.Axles.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Axles.Value = new System.Decimal(new int[] {
																4,
																0,
																0,
																0});
			this.Axles.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// labelArea
			// 
			this.labelArea.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelArea.Location = new System.Drawing.Point(8, 128);
			this.labelArea.Name = "labelArea";
			this.labelArea.TabIndex = 17;
			this.labelArea.Text = "Front area:";
			// 
			// Area
			// 
			this.Area.DecimalPlaces = 1;
			this.Area.Increment = new System.Decimal(new int[] {
																   1,
																   0,
																   0,
																   65536});
			this.Area.Location = new System.Drawing.Point(80, 124);
			this.Area.Maximum = new System.Decimal(new int[] {
																 200,
																 0,
																 0,
																 0});
			this.Area.Name = "Area";
			this.Area.Size = new System.Drawing.Size(64, 20);
			this.Area.TabIndex = 14;
			this.Area.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Area.Value = new System.Decimal(new int[] {
															   10,
															   0,
															   0,
															   0});
			this.Area.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// AreaUnit
			// 
			this.AreaUnit.Location = new System.Drawing.Point(144, 128);
			this.AreaUnit.Name = "AreaUnit";
			this.AreaUnit.Size = new System.Drawing.Size(64, 23);
			this.AreaUnit.TabIndex = 19;
			this.AreaUnit.Text = "m²";
			// 
			// labelDrag
			// 
			this.labelDrag.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelDrag.Location = new System.Drawing.Point(216, 128);
			this.labelDrag.Name = "labelDrag";
			this.labelDrag.TabIndex = 15;
			this.labelDrag.Text = "Drag (Cd):";
			// 
			// Drag
			// 
			this.Drag.DecimalPlaces = 2;
			this.Drag.Increment = new System.Decimal(new int[] {
																   1,
																   0,
																   0,
																   131072});
			this.Drag.Location = new System.Drawing.Point(288, 124);
			this.Drag.Maximum = new System.Decimal(new int[] {
																 10,
																 0,
																 0,
																 0});
			this.Drag.Name = "Drag";
			this.Drag.Size = new System.Drawing.Size(64, 20);
			this.Drag.TabIndex = 15;
			this.Drag.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Drag.Value = new System.Decimal(new int[] {
															   1,
															   0,
															   0,
															   0});
			this.Drag.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(8, 228);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(152, 23);
			this.label4.TabIndex = 27;
			this.label4.Text = "Davis coefficients";
			// 
			// Calculate
			// 
			this.Calculate.Location = new System.Drawing.Point(112, 156);
			this.Calculate.Name = "Calculate";
			this.Calculate.TabIndex = 23;
			this.Calculate.Text = "&Calculate";
			this.Calculate.Click += new System.EventHandler(this.CalculateClick);
			// 
			// Copy
			// 
			this.Copy.Location = new System.Drawing.Point(208, 156);
			this.Copy.Name = "Copy";
			this.Copy.TabIndex = 26;
			this.Copy.Text = "Copy";
			this.Copy.Click += new System.EventHandler(this.MenuCopyClick);
			// 
			// FrictionValues
			// 
			this.FrictionValues.Location = new System.Drawing.Point(8, 188);
			this.FrictionValues.Name = "FrictionValues";
			this.FrictionValues.ReadOnly = true;
			this.FrictionValues.Size = new System.Drawing.Size(376, 20);
			this.FrictionValues.TabIndex = 24;
			this.FrictionValues.TabStop = false;
			this.FrictionValues.Text = "";
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(8, 188);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(376, 20);
			this.ProgressBar.TabIndex = 25;
			this.ProgressBar.Visible = false;
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuFile,
																					 this.menuEdit,
																					 this.menuView,
																					 this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuOpen,
																					 this.menuSave,
																					 this.menuItem5,
																					 this.menuUS,
																					 this.menuMetric,
																					 this.menuItem4,
																					 this.menuExit});
			this.menuFile.Text = "File";
			// 
			// menuOpen
			// 
			this.menuOpen.Index = 0;
			this.menuOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuOpen.Text = "Open Eng/Wag ...";
			this.menuOpen.Click += new System.EventHandler(this.MenuOpenClick);
			// 
			// menuSave
			// 
			this.menuSave.Enabled = false;
			this.menuSave.Index = 1;
			this.menuSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuSave.Text = "Save Eng/Wag ...";
			this.menuSave.Click += new System.EventHandler(this.MenuSaveClick);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// menuUS
			// 
			this.menuUS.Index = 3;
			this.menuUS.Text = "US units";
			this.menuUS.Click += new System.EventHandler(this.MenuUSClick);
			// 
			// menuMetric
			// 
			this.menuMetric.Checked = true;
			this.menuMetric.Index = 4;
			this.menuMetric.Text = "Metric units";
			this.menuMetric.Click += new System.EventHandler(this.MenuMetricClick);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 5;
			this.menuItem4.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 6;
			this.menuExit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.MenuExitClick);
			// 
			// menuEdit
			// 
			this.menuEdit.Index = 1;
			this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuCopy});
			this.menuEdit.Text = "Edit";
			// 
			// menuCopy
			// 
			this.menuCopy.Index = 0;
			this.menuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuCopy.Text = "Copy";
			this.menuCopy.Click += new System.EventHandler(this.MenuCopyClick);
			// 
			// menuView
			// 
			this.menuView.Index = 2;
			this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuDavis,
																					 this.menuItem3,
																					 this.menuXls});
			this.menuView.Text = "View";
			// 
			// menuDavis
			// 
			this.menuDavis.Index = 0;
			this.menuDavis.Text = "Davis coefficients";
			this.menuDavis.Click += new System.EventHandler(this.MenuDavisClick);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// menuXls
			// 
			this.menuXls.Index = 2;
			this.menuXls.Text = "xls";
			this.menuXls.Visible = false;
			this.menuXls.Click += new System.EventHandler(this.MenuXlsClick);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 3;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuText,
																					 this.menuItem6,
																					 this.menuAbout});
			this.menuHelp.Text = "Help";
			// 
			// menuText
			// 
			this.menuText.Index = 0;
			this.menuText.Text = "txt";
			this.menuText.Visible = false;
			this.menuText.Click += new System.EventHandler(this.MenuTextClick);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "-";
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 2;
			this.menuAbout.Text = "About FCalc";
			this.menuAbout.Click += new System.EventHandler(this.MenuAboutClick);
			// 
			// DriverWeightPanel
			// 
			this.DriverWeightPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.labelDriverWeight,
																							this.DriverWeight,
																							this.DriverWeightUnit});
			this.DriverWeightPanel.Location = new System.Drawing.Point(160, 96);
			this.DriverWeightPanel.Name = "DriverWeightPanel";
			this.DriverWeightPanel.Size = new System.Drawing.Size(240, 28);
			this.DriverWeightPanel.TabIndex = 13;
			this.DriverWeightPanel.TabStop = true;
			this.DriverWeightPanel.Visible = false;
			// 
			// labelDriverWeight
			// 
			this.labelDriverWeight.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelDriverWeight.Location = new System.Drawing.Point(0, 4);
			this.labelDriverWeight.Name = "labelDriverWeight";
			this.labelDriverWeight.Size = new System.Drawing.Size(120, 23);
			this.labelDriverWeight.TabIndex = 43;
			this.labelDriverWeight.Text = "Weight on drivers:";
			// 
			// DriverWeight
			// 
			this.DriverWeight.DecimalPlaces = 1;
			this.DriverWeight.Location = new System.Drawing.Point(128, 0);
			this.DriverWeight.Maximum = new System.Decimal(new int[] {
																		 1000,
																		 0,
																		 0,
																		 0});
			this.DriverWeight.Name = "DriverWeight";
			this.DriverWeight.Size = new System.Drawing.Size(64, 20);
			this.DriverWeight.TabIndex = 13;
			this.DriverWeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.DriverWeight.Value = new System.Decimal(new int[] {
																	   50,
																	   0,
																	   0,
																	   0});
			this.DriverWeight.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// DriverWeightUnit
			// 
			this.DriverWeightUnit.Location = new System.Drawing.Point(192, 4);
			this.DriverWeightUnit.Name = "DriverWeightUnit";
			this.DriverWeightUnit.Size = new System.Drawing.Size(64, 23);
			this.DriverWeightUnit.TabIndex = 45;
			this.DriverWeightUnit.Text = "tons";
			// 
			// label11
			// 
			this.label11.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.label11.Location = new System.Drawing.Point(144, 248);
			this.label11.Name = "label11";
			this.label11.TabIndex = 29;
			this.label11.Text = "B:";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.label10.Location = new System.Drawing.Point(16, 248);
			this.label10.Name = "label10";
			this.label10.TabIndex = 28;
			this.label10.Text = "A:";
			// 
			// A
			// 
			this.A.Enabled = false;
			this.A.Location = new System.Drawing.Point(40, 244);
			this.A.Name = "A";
			this.A.Size = new System.Drawing.Size(88, 20);
			this.A.TabIndex = 35;
			this.A.Text = "";
			this.A.TextChanged += new System.EventHandler(this.DavisChanged);
			// 
			// B
			// 
			this.B.Enabled = false;
			this.B.Location = new System.Drawing.Point(168, 244);
			this.B.Name = "B";
			this.B.Size = new System.Drawing.Size(88, 20);
			this.B.TabIndex = 36;
			this.B.Text = "";
			this.B.TextChanged += new System.EventHandler(this.DavisChanged);
			// 
			// label12
			// 
			this.label12.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.label12.Location = new System.Drawing.Point(272, 248);
			this.label12.Name = "label12";
			this.label12.TabIndex = 30;
			this.label12.Text = "C:";
			// 
			// C
			// 
			this.C.Enabled = false;
			this.C.Location = new System.Drawing.Point(296, 244);
			this.C.Name = "C";
			this.C.Size = new System.Drawing.Size(88, 20);
			this.C.TabIndex = 37;
			this.C.Text = "";
			this.C.TextChanged += new System.EventHandler(this.DavisChanged);
			// 
			// Recalc
			// 
			this.Recalc.Enabled = false;
			this.Recalc.Location = new System.Drawing.Point(160, 272);
			this.Recalc.Name = "Recalc";
			this.Recalc.TabIndex = 42;
			this.Recalc.Text = "&Recalc";
			this.Recalc.Click += new System.EventHandler(this.RecalcClick);
			// 
			// DavisValues
			// 
			this.DavisValues.Location = new System.Drawing.Point(9, 300);
			this.DavisValues.Name = "DavisValues";
			this.DavisValues.ReadOnly = true;
			this.DavisValues.Size = new System.Drawing.Size(376, 20);
			this.DavisValues.TabIndex = 48;
			this.DavisValues.TabStop = false;
			this.DavisValues.Text = "";
			// 
			// LengthPanel
			// 
			this.LengthPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.Length,
																					  this.labelLength,
																					  this.LengthUnit});
			this.LengthPanel.Location = new System.Drawing.Point(216, 96);
			this.LengthPanel.Name = "LengthPanel";
			this.LengthPanel.Size = new System.Drawing.Size(224, 28);
			this.LengthPanel.TabIndex = 13;
			this.LengthPanel.TabStop = true;
			this.LengthPanel.Visible = false;
			// 
			// labelLength
			// 
			this.labelLength.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelLength.Location = new System.Drawing.Point(0, 4);
			this.labelLength.Name = "labelLength";
			this.labelLength.TabIndex = 20;
			this.labelLength.Text = "Length:";
			// 
			// Length
			// 
			this.Length.DecimalPlaces = 1;
			this.Length.Increment = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 65536});
			this.Length.Location = new System.Drawing.Point(72, 0);
			this.Length.Maximum = new System.Decimal(new int[] {
																   200,
																   0,
																   0,
																   0});
			this.Length.Name = "Length";
			this.Length.Size = new System.Drawing.Size(64, 20);
			this.Length.TabIndex = 13;
			this.Length.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Length.Value = new System.Decimal(new int[] {
																 30,
																 0,
																 0,
																 0});
			this.Length.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// LengthUnit
			// 
			this.LengthUnit.Location = new System.Drawing.Point(136, 4);
			this.LengthUnit.Name = "LengthUnit";
			this.LengthUnit.Size = new System.Drawing.Size(64, 23);
			this.LengthUnit.TabIndex = 22;
			this.LengthUnit.Text = "m";
			// 
			// openFileDialog
			// 
			this.openFileDialog.AddExtension = false;
			this.openFileDialog.Filter = "ENG files|*.eng|WAG files|*.wag|All files|*.*";
			this.openFileDialog.FilterIndex = 3;
			this.openFileDialog.Title = "Open ENG/WAG file";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "ENG files|*.eng|WAG files|*.wag|All files|*.*";
			this.saveFileDialog.FilterIndex = 3;
			this.saveFileDialog.Title = "Save ENG/WAG file";
			// 
			// FCalcForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(394, 327);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.DavisValues,
																		  this.LengthPanel,
																		  this.Calculate,
																		  this.C,
																		  this.B,
																		  this.A,
																		  this.label12,
																		  this.label11,
																		  this.label10,
																		  this.label4,
																		  this.Copy,
																		  this.ProgressBar,
																		  this.FrictionValues,
																		  this.Recalc,
																		  this.FrictionBearing,
																		  this.LowTorqueBearing,
																		  this.RollerBearing,
																		  this.AreaUnit,
																		  this.Area,
																		  this.labelArea,
																		  this.Drag,
																		  this.labelDrag,
																		  this.Axles,
																		  this.labelAxles,
																		  this.WeightUnit,
																		  this.Weight,
																		  this.labelWeight,
																		  this.SpeedUnits,
																		  this.Speed,
																		  this.labelSpeed,
																		  this.labelBearings,
																		  this.Subtype,
																		  this.Type,
																		  this.labelType,
																		  this.DriverWeightPanel});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Menu = this.mainMenu;
			this.MaximizeBox = false;
			this.Name = "FCalcForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "FCalc";
			((System.ComponentModel.ISupportInitialize)(this.Speed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Weight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Axles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Area)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Drag)).EndInit();
			this.DriverWeightPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.DriverWeight)).EndInit();
			this.LengthPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.Length)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Everything is first reset to enabled with both panels hidden, and then each type
		/// switches off what its formulas do not use. Setting Subtype.SelectedIndex to 0 raises
		/// SubtypeSelectedIndexChanged, which applies the subtype rules on top.
		/// </summary>
		private void TypeSelectedIndexChanged(object sender, EventArgs e)
		{
			Subtype.Items.Clear();
			Subtype.Text = "";
			Subtype.SelectedIndex = -1;
			Subtype.Visible = true;
			RollerBearing.Enabled = true;
			LowTorqueBearing.Enabled = true;
			FrictionBearing.Enabled = true;
			Speed.Enabled = true;
			Weight.Enabled = true;
			Axles.Enabled = true;
			LengthPanel.Visible = false;
			DriverWeightPanel.Visible = false;
			Area.Enabled = true;
			Drag.Enabled = true;
			switch ( Type.SelectedIndex ) {
				case LOCOMOTIVE:
					Subtype.Visible = false;
					// Locomotives have no friction-bearing formula. If friction was checked, no
					// bearing is left checked, and CalculateClick asks the user to choose one.
					FrictionBearing.Checked = false;
					FrictionBearing.Enabled = false;
					break;
				case STEAMENGINE:
					Subtype.Items.AddRange( new String[] {"Standard", "Lightweight rods", "Franklin Rotary Cam"});
					Subtype.SelectedIndex = 0;
					LowTorqueBearing.Checked = false;
					LowTorqueBearing.Enabled = false;
					DriverWeightPanel.Visible = true;
					break;
				case RAILCAR:
					Subtype.Items.AddRange( new String[] {"Leading car", "Middle car", "End car"});
					Subtype.SelectedIndex = 0;
					break;
				case PASSENGER:
					Subtype.Visible = false;
					Drag.Enabled = false;
					break;
				case FREIGHT:
					Subtype.Items.AddRange( new String[] {"Standard", "Empty hopper", "Autorack", "TOFC", "Spine car", "Double stack"});
					Subtype.SelectedIndex = 0;
					Drag.Enabled = false;
					break;
				case HST:
					// HST and maglev formulas ignore bearings, so all three are cleared and
					// disabled. CalculateClick skips its bearing check for these two types.
					RollerBearing.Checked = false;
					LowTorqueBearing.Checked = false;
					FrictionBearing.Checked = false;
					RollerBearing.Enabled = false;
					LowTorqueBearing.Enabled = false;
					FrictionBearing.Enabled = false;
					Subtype.Items.AddRange( new String[] {"Engine", "Passenger car"});
					Subtype.SelectedIndex = 0;
					LengthPanel.Visible = true;
					break;
				case MAGLEV:
					RollerBearing.Checked = false;
					LowTorqueBearing.Checked = false;
					FrictionBearing.Checked = false;
					RollerBearing.Enabled = false;
					LowTorqueBearing.Enabled = false;
					FrictionBearing.Enabled = false;
					Subtype.Visible = false;
					Axles.Enabled = false;
					LengthPanel.Visible = true;
					Length.Enabled = true;
					break;
			}
			// Any type change makes the current coefficients stale.
			ValueChanged( sender, e );
		}

		/// <summary>
		/// Mirrors the cases in CalculateClick: a railcar uses Drag only for the leading car, and
		/// an HST uses Drag for the engine and Length for the car. Freight is reset to roller
		/// bearings; friction stays allowed only for standard and hopper, and Area only below TOFC,
		/// where C is a fixed number.
		/// </summary>
		private void SubtypeSelectedIndexChanged(object sender, EventArgs e)
		{
			switch ( Type.SelectedIndex ) {
				case RAILCAR:
					Drag.Enabled = (Subtype.SelectedIndex == FRONT);
					break;
				case FREIGHT:
					RollerBearing.Checked = true;
					FrictionBearing.Enabled = (Subtype.SelectedIndex < AUTORACK);
					Area.Enabled = (Subtype.SelectedIndex < TOFC);
					break;
				case HST:
					Drag.Enabled = (Subtype.SelectedIndex == ENGINE);
					Length.Enabled = (Subtype.SelectedIndex != ENGINE);
					break;
			}
			ValueChanged( sender, e );
		}

		/// <summary>
		/// Clearing A, B and C raises their TextChanged events, so DavisChanged also blanks the
		/// results and disables Save. This only happens when a box held text.
		/// </summary>
		private void ValueChanged(object sender, EventArgs e)
		{
			A.Text = B.Text = C.Text = "";
		}

		/// <summary>
		/// Editing a coefficient clears both result lines and disables Save until Recalc runs again.
		/// </summary>
		private void DavisChanged(object sender, EventArgs e)
		{
			FrictionValues.Text = "";
			DavisValues.Text = "";
			menuSave.Enabled = false;
		}

		private void MenuOpenClick(object sender, EventArgs e)
		{
			if ( DialogResult.OK == openFileDialog.ShowDialog(this) ) {
				OpenFile( openFileDialog.FileName );
				// Clears the coefficients so that none from the previous vehicle survive the load.
				ValueChanged( sender, e );
			}
		}

		private void MenuSaveClick(object sender, EventArgs e)
		{
			saveFileDialog.FileName = fileName;
			// Uses the name of the file last opened. menuSave is enabled only by a fit made while
			// a file is open, so fileName is set and c1..e2 belong to the inputs whenever this runs.
			string extension = fileName.Substring(fileName.LastIndexOf('.')+1).ToLower();
			saveFileDialog.DefaultExt = extension;
			// Picks the dialog filter that matches the opened file's extension; 3 is "All files".
			if ( extension == "eng" )
				saveFileDialog.FilterIndex = 1;
			else if ( extension == "wag" )
				saveFileDialog.FilterIndex = 2;
			else
				saveFileDialog.FilterIndex = 3;
			if ( DialogResult.OK == saveFileDialog.ShowDialog(this) ) {
				this.Cursor = Cursors.WaitCursor;

				// Overwrites the first five values of the Friction token in place.
				// InvariantCulture keeps the decimal point a dot whatever the user's locale is.
				Wagon wagon = (Wagon)tokenFile["Wagon"];
				SimpleToken friction = (SimpleToken)wagon["Friction"];

				// First, store the calculated friction values
				((Value)friction[0]).Val = String.Format(CultureInfo.InvariantCulture, "{0:0.0}N/m/s", c1);
				((Value)friction[1]).Val = String.Format(CultureInfo.InvariantCulture, "{0:0.00}", e1);
				((Value)friction[2]).Val = String.Format(CultureInfo.InvariantCulture, "{0:0.0}mph", v2);
				((Value)friction[3]).Val = String.Format(CultureInfo.InvariantCulture, "{0:0.000}N/m/s", c2);
				((Value)friction[4]).Val = String.Format(CultureInfo.InvariantCulture, "{0:0.000}", e2);

				// Create comment for ENG/WAG file
				String comment;
				// Builds text such as " 100km/h Roller bearings Cd:1 ". OpenFile reads it back:
				// the leading number is the speed, "mph" marks the unit, "friction" or "low
				// torque" picks the bearing, and "cd:" is followed by Drag.
				comment = String.Format(CultureInfo.InvariantCulture, " {0}{1} ", Speed.Value, SpeedUnits.Text);
				comment += (RollerBearing.Checked ? "Roller bearings" : (LowTorqueBearing.Checked ? "Low torque bearings" : "Friction bearings"));
				comment += String.Format(CultureInfo.InvariantCulture, " Cd:{0} ", Drag.Value);

				// If the _FCalc comment is missing, it is created and inserted at the Friction
				// token's index, so it sits just before Friction.
				CommentToken FCalc = (CommentToken)wagon["_FCalc"];
				if ( FCalc == null ) {
					FCalc = (CommentToken)wagon.LoadToken("_FCalc");
					wagon.Insert(wagon.IndexOf(friction), FCalc );
				}
				FCalc.Val = comment;

				// Writes the whole token tree to the chosen name; fileName keeps the name that was
				// opened.
				tokenFile.WriteFile( saveFileDialog.FileName );

				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Only the unit labels change. The numbers in the inputs stay as typed and are read in US
		/// units from then on.
		/// </summary>
		private void MenuUSClick(object sender, EventArgs e)
		{
			menuUS.Checked = true;
			menuMetric.Checked = false;
			SpeedUnits.Text = "mph";
			WeightUnit.Text = "US tons";
			DriverWeightUnit.Text = "US tons";
			AreaUnit.Text = "feet²";
			LengthUnit.Text = "feet";
			ValueChanged( sender, e );
		}

		private void MenuMetricClick(object sender, EventArgs e)
		{
			menuUS.Checked = false;
			menuMetric.Checked = true;
			SpeedUnits.Text = "km/h";
			WeightUnit.Text = "tons";
			DriverWeightUnit.Text = "tons";
			AreaUnit.Text = "m²";
			LengthUnit.Text = "m";
			ValueChanged( sender, e );
		}

		private void MenuExitClick(object sender, EventArgs e)
		{
			Application.Exit();
		}

		private void MenuCopyClick(object sender, EventArgs e)
		{
			// The Copy button shares this handler, so both copy the friction line as shown.
			Clipboard.SetDataObject( FrictionValues.Text );
		}

		private void MenuDavisClick(object sender, EventArgs e)
		{
			if ( menuDavis.Checked ) {
				menuDavis.Checked = false;
				A.Enabled = false;
				B.Enabled = false;
				C.Enabled = false;
				Recalc.Enabled = false;
				Height = HIDEHEIGHT;
			}
			else {
				menuDavis.Checked = true;
				A.Enabled = true;
				B.Enabled = true;
				C.Enabled = true;
				Recalc.Enabled = true;
				Height = SHOWHEIGHT;
			}
		}		

		private void MenuTextClick(object sender, EventArgs e)
		{
			// The sender is one of the clones added in the constructor, and its Text is the file
			// stem. Process.Start opens the file with its associated program.
			MenuItem menuText = (MenuItem)sender;
			Process.Start( Application.StartupPath + @"\" + menuText.Text + ".txt" );
		}

		private void MenuXlsClick(object sender, EventArgs e)
		{
			MenuItem menuXls = (MenuItem)sender;
			Process.Start( Application.StartupPath + @"\" + menuXls.Text + ".xls" );
		}

		private void MenuAboutClick(object sender, EventArgs e)
		{
			Form about = new AboutForm();
			about.ShowDialog(this);
		}

		private void CalculateClick(object sender, EventArgs e)
		{
			// A subtype is required only while the Subtype combo is visible.
			if ( Type.SelectedIndex == -1 || (Subtype.Visible && Subtype.SelectedIndex == -1 ) )
				FrictionValues.Text = "Select type!";
			else if ( Type.SelectedIndex != HST && Type.SelectedIndex != MAGLEV && !RollerBearing.Checked && !LowTorqueBearing.Checked && !FrictionBearing.Checked )
				FrictionValues.Text = "Select bearing!";
			else {
				// These locals shadow the controls of the same name, which is why the controls are
				// reached through this. below.
				double Weight = (double)this.Weight.Value;
				double Axles = (double)this.Axles.Value;
				double DriverWeight = (double)this.DriverWeight.Value;
				double Length = (double)this.Length.Value;
				double Area = (double)this.Area.Value;
				double Drag = (double)this.Drag.Value;

				// Turns US inputs into metric: US tons to tonnes, square feet to square metres,
				// feet to metres. Speed is not used in the formulas.
				if ( menuUS.Checked ) {
					Weight = 0.907185 * Weight;
					Area = 0.09290304 * Area;
					DriverWeight = 0.907185 * DriverWeight;
					Length = 0.3048 * Length;
				}

				// A is in newtons, B in N per m/s and C in N per (m/s)², since RecalcClick
				// evaluates A + B·v + C·v² with v in m/s. Example: a locomotive with roller
				// bearings, 100 t, 4 axles, area 10 and Cd 1 gives A = 637.43 + 515.952 =
				// 1153.382, B = 32.905 and C = 5.7501.
				double A = 0, B = 0, C = 0;
				switch ( Type.SelectedIndex ) {
					case LOCOMOTIVE:
						if ( LowTorqueBearing.Checked ) {
							A = 6.3743 * Weight + 102.309 * Axles;
							B = 0.21937 * Weight;
						} else {
							A = 6.3743 * Weight + 128.988 * Axles;
							B = 0.32905 * Weight;
						}
						C = 0.57501 * Drag * Area;
						break;
					case STEAMENGINE:
						// Adds a term for weight on the drivers to A. Subtype 0 (Standard), 1
						// (Lightweight rods) and the rest (Franklin Rotary Cam) each have their
						// own factor.
						double driverFactor = 0;
						if ( Subtype.SelectedIndex == 0 )
							driverFactor = 98.0667;
						else if ( Subtype.SelectedIndex == 1 )
							driverFactor = 78.4534;
						else
							driverFactor = 49.0333;
						if ( LowTorqueBearing.Checked ) {
							A = 6.3743 * Weight + 102.309 * Axles + driverFactor * DriverWeight;
							B = 0.21937 * Weight;
						} else {
							A = 6.3743 * Weight + 128.988 * Axles + driverFactor * DriverWeight;
							B = 0.32905 * Weight;
						}
						C = 0.57501 * Drag * Area;
						break;
					case RAILCAR:
						if ( FrictionBearing.Checked ) {
							A = 6.3743 * Weight + 128.988 * Axles;
							B = 0.98716 * Weight;
						}
						else if ( LowTorqueBearing.Checked ) {
							A = 6.3743 * Weight + 100.085 * Axles;
							B = 0.4168 * Weight;
						}
						else {
							A = 6.3743 * Weight + 128.998 * Axles;
							B = 0.65811 * Weight;
						}
						if ( Subtype.SelectedIndex == FRONT )
							C = 0.57501 * Drag * Area;
						else if ( Subtype.SelectedIndex == MIDDLE )
							C = 0.08146 * Area;
						else
							C = 0.14375 * Area;
						break;
					case PASSENGER:
						if ( LowTorqueBearing.Checked ) {
							A = 6.3743 * Weight + 100.085 * Axles;
							B = 0.2084 * Weight;
						}
						else {
							A = 6.3743 * Weight + 128.988 * Axles;
							B = 0.32905 * Weight;
						}
						C = 0.08146 * Area;
						break;
					case FREIGHT:
						// The two else branches belong to different ifs. The inner chain covers
						// standard, hopper and autorack. The outer else covers TOFC, spine and
						// double stack, where the subtype handler has disabled friction bearings.
						if ( Subtype.SelectedIndex < TOFC )
							if ( FrictionBearing.Checked ) {
								A = 6.3743 * Weight + 128.988 * Axles;
								B = 0.49358 * Weight;
							} else if ( LowTorqueBearing.Checked ) {
								A = 7.355 * Weight + 48.9305 * Axles;
								B = 0.10968 * Weight;
							} else {
								A = 7.355 * Weight + 80.625 * Axles;
								B = 0.16453 * Weight;
							}
						else
							if ( LowTorqueBearing.Checked ) {
								A = 2.942 * Weight + 60.051 * Axles;
								B = 0.07678 * Weight;
							} else {
								A = 2.942 * Weight + 88.964 * Axles;
								B = 0.10968 * Weight;
							}
						if ( Subtype.SelectedIndex == STANDARD )
							C = 0.11979 * Area;
						else if ( Subtype.SelectedIndex == HOPPER )
							C = 0.35938 * Area;
						else if ( Subtype.SelectedIndex == AUTORACK )
							C = 0.16771 * Area;
						else if ( Subtype.SelectedIndex == TOFC )
							C = 4.45168;
						else if ( Subtype.SelectedIndex == SPINE )
							C = 4.1178;
						else if ( Subtype.SelectedIndex == CONTAINER )
							C = 3.89522;
						break;
					case HST:
						if ( Subtype.SelectedIndex == ENGINE ) {
							A = 3.9227 * Weight + 88.964 * Axles;
							C = 0.35938 * Drag * Area;
						} else {
							A = 4.9033 * Weight + 88.964 * Axles;
							C = 0.00291 * Length * Area;
						}
						B = 0.10968 * Weight;
						break;
					case MAGLEV:
						A = 9.8066 * Weight;
						B = 0.12 * Length;
						C = (0.00291 * Length + 0.27388 * Drag) * Area;
						break;
				}

				// Converts to lbf, lbf per mph and lbf per mph². The divisors are 4.448222 N per
				// lbf, then that divided by 0.44704 (m/s per mph) once and twice.
				if ( menuUS.Checked ) {
					A /= 4.448222;
					B /= 9.950389;
					C /= 22.258386;
				}

				// These strings are written with the current culture and read back by double.Parse
				// with the same culture, so the round trip agrees. Setting them also triggers
				// DavisChanged.
				this.A.Text = A.ToString("0.00");
				this.B.Text = B.ToString("0.0000");
				this.C.Text = C.ToString("0.000000");

				RecalcClick(sender, e);
			}
		}

		/// <summary>
		/// Starts the fit from whatever is in A, B and C, so hand-edited coefficients are used as
		/// typed. Empty boxes, as left by ValueChanged, throw FormatException and show the message
		/// below.
		/// </summary>
		private void RecalcClick(object sender, EventArgs e)
		{
			try {
				double A = double.Parse(this.A.Text);
				double B = double.Parse(this.B.Text);
				double C = double.Parse(this.C.Text);
				if ( menuUS.Checked ) {
					A *= 4.448222;
					B *= 9.950389;
					C *= 22.258386;
				}

				// The exponent below v2 depends on the bearing: -0.25 for friction, -0.05 for low
				// torque, -0.1 for roller. The v2 search range, in mph, is 5–6 for friction and
				// 1–2 otherwise. With these ranges, Math.Ceiling(v2_min) is 6 or 2.
				e1 = ( FrictionBearing.Checked ? -0.25 : (LowTorqueBearing.Checked ? -0.05 : -0.1) );
				e2 = 0;
				double v2_min = ( FrictionBearing.Checked ? 5.00001 : 1.00001 );
				double v2_max = ( FrictionBearing.Checked ? 6.00001 : 2.00001 );

				if ( Type.SelectedIndex == HST ) {
					e1 = -0.1;
					v2_min = 0.50001;
					v2_max = 3.00001;
				} else if ( Type.SelectedIndex == MAGLEV ) {
					e1 = 0.0;
					v2_min = 0.50001;
					v2_max = 1.00001;
				}

				// Top speed converted to m/s. For example, 100 km/h gives 27.78, and 100 mph gives
				// 160.93 km/h, which is 44.704 m/s.
				double speed_range = (double)Speed.Value;
				if ( menuUS.Checked )
					speed_range = 1.609344*speed_range;
				speed_range = speed_range/3.6;

				ProgressBar.Value = 0;
				ProgressBar.Visible = true;
				Enabled = false;

				Optimize ( A, B, C, v2_min, v2_max, speed_range );

				Enabled = true;
				ProgressBar.Visible = false;
				// Save needs both a fit and a loaded file.
				menuSave.Enabled = ( tokenFile != null );
			}
			catch (FormatException) {
				FrictionValues.Text = "Only numbers please in the Davis coefficients!";
			}
		}

		/// <summary>
		/// Fits a curve to A + B·v + C·v². Below v2 mph the curve is c1·v^e1; above it, c1·(v2
		/// mph)^e1 + c2·(v2 mph) + c2·v^c. The first pass keeps v2 at the middle of its range and
		/// sweeps the exponent c from 1 to 2. The second pass starts from the best c and also
		/// searches v2 and the matching speed. The best result goes into the fields read by
		/// MenuSaveClick.
		/// </summary>
		private void Optimize( double A, double B, double C, double v2_min, double v2_max, double speed_range )
		{
			double c1 = 0;
			double c2 = 0;
			double c = 1;
			double v2 = 0.5*(v2_max+v2_min);
			// The matching speed starts midway between the top speed and 13.4112 m/s, which is 30
			// mph.
			double sspeed = 0.5*(speed_range+13.4112);
			double cspeed = 0.44704*Math.Ceiling(v2);
			double rms_best = 1e+9;
			double davis_speed = 0;

			// Optimize for equal energy
			while ( rms_best != 0 && c <= 2.0 ) {
				// The bar just cycles to show activity. DoEvents keeps the window painting during
				// the long loops; RecalcClick disables the window meanwhile, so no input changes a fit.
				ProgressBar.Value = ++ProgressBar.Value % ProgressBar.Maximum;
				Application.DoEvents();

				// For friction bearings, c1 is the Davis force at 0.268224·v2 m/s (0.6 times v2 in
				// mph) divided by (v2 mph in m/s)^e1; otherwise it is A.
				if ( FrictionBearing.Checked )
					c1 = (A + 0.268224*v2*B + C*Math.Pow(0.268224*v2,2)) / Math.Pow(0.44704*v2,e1);
				else
					c1 = A;

				// c2 is chosen so the fitted curve equals the Davis curve exactly at sspeed.
				c2 = (A + sspeed*B + C*Math.Pow(sspeed,2) - c1*Math.Pow(0.44704*v2,e1)) / (0.44704*v2 + Math.Pow(sspeed,c));

				double rms = 0;
				for ( double speed = cspeed; speed <= speed_range; speed += 0.44704 ) {
					double davis = A + speed*B + C*Math.Pow(speed,2);
					double calc;
					if ( speed > 0.44704*v2 )
						calc = c1*Math.Pow(0.44704*v2,e1) + 0.44704*v2*c2 + c2*Math.Pow(speed,c);
					else
						calc = c1*Math.Pow(speed,e1);
					double error = davis-calc;
					if ( speed > 0.44704*v2 )
						rms += error*error;
				}
				rms = Math.Sqrt(rms/((speed_range/0.44704)-Math.Ceiling(v2)+1));

				cspeed = 0.44704*Math.Ceiling(v2);
				if ( rms < rms_best ) {
					rms_best = rms;
					this.v2 = v2;
					this.c1 = c1;
					this.c2 = c2;
					this.e2 = c;
					davis_speed = sspeed;
				}

				// Smaller steps in c once the error is small.
				if ( rms <= 50 )
					c += 0.001;
				else if ( rms <= 100 )
					c += 0.002;
				else
					c += 0.01;
			}
			double rms_best2 = rms_best;
			double rms_best3 = rms_best;

			v2 = v2_min;
			c = this.e2;
			sspeed = 13.4112;
			cspeed = 0.44704*Math.Ceiling(v2);

			double ratio;
			// rms_best3 starts equal to rms_best2, so the first pass always runs. Passes stop once
			// a pass's best error is worse than the pass before, or c passes 2. If the top speed
			// is under 30 mph, the sspeed loop never runs and only one pass happens.
			while ( c <= 2.0 && rms_best3 <= rms_best2 ) {
				rms_best2 = rms_best3;
				rms_best3 = 1e+9;
				while ( v2 <= v2_max ) {
					ProgressBar.Value = ++ProgressBar.Value % ProgressBar.Maximum;
					Application.DoEvents();
					if ( FrictionBearing.Checked )
						c1 = (A + 0.268224*v2*B + C*Math.Pow(0.268224*v2,2)) / Math.Pow(0.44704*v2,e1);
					else
						c1 = A;

					while ( sspeed <= speed_range ) {
						c2 = (A + sspeed*B + C*Math.Pow(sspeed,2) - c1*Math.Pow(0.44704*v2,e1)) / (0.44704*v2 + Math.Pow(sspeed,c));

						double rms = 0;
						for ( double speed = cspeed; speed <= speed_range; speed += 0.44704 ) {
							double davis = A + speed*B + C*Math.Pow(speed,2);
							double calc = c1*Math.Pow(0.44704*v2,e1) + 0.44704*v2*c2 + c2*Math.Pow(speed,c);
							double error = davis-calc;
							rms += error*error;
						}
						rms = Math.Sqrt(rms/((speed_range/0.44704)-Math.Ceiling(v2)+1));

						if ( rms < rms_best ) {
							rms_best = rms;
							this.v2 = v2;
							this.c1 = c1;
							this.c2 = c2;
							this.e2 = c;
							davis_speed = sspeed;
						}

						if ( rms < rms_best3 )
							rms_best3 = rms;

						// The matching speed moves 1 mph at a time while the error is within
						// 0.77–1.3 times the best, and by a larger 2.23535 m/s step otherwise.
						ratio = rms/rms_best;
	
						if ( ratio <= 1.3 && ratio >= 0.77 )
							sspeed += 0.44704;
						else
							sspeed += 2.23535;
						cspeed = 0.44704*Math.Ceiling(v2);
					}
					v2 += .1;
					sspeed = 13.4112;
				}
				c += .001;

				v2 = v2_min;
			}

			// Re-evaluates the stored best fit for the report. The maximum error only counts
			// speeds from 5 mph up, and max_speed is recorded in mph.
			cspeed = 0.44704*Math.Ceiling(this.v2);

			double rms2 = 0;
			double max_error = 0;
			double max_speed = 0;
			for ( double speed = cspeed; speed <= speed_range+0.0001; speed += 0.44704 ) {
				ProgressBar.Value = ++ProgressBar.Value % ProgressBar.Maximum;
				Application.DoEvents();
				double davis = A + speed*B + C*Math.Pow(speed,2);
				double calc = this.c1*Math.Pow(0.44704*this.v2,e1) + 0.44704*this.v2*this.c2 + this.c2*Math.Pow(speed,e2);
				double error = davis-calc;
				if ( error*error > max_error && speed >= 0.44704*5 ) {
					max_error = error*error;
					max_speed = speed/0.44704;
				}
				rms2 += error*error;
			}
			rms2 = Math.Sqrt( rms2/((speed_range/0.44704)-Math.Ceiling(this.v2)+1));
			max_error = Math.Sqrt( max_error );

			// The friction line is always in metric force with v2 in mph, matching what
			// MenuSaveClick writes.
			FrictionValues.Text = String.Format(CultureInfo.InvariantCulture, "{0:0.0}N/m/s    {1:0.00}    {2:0.0}mph    {3:0.000}N/m/s    {4:0.000}", this.c1, this.e1, this.v2, this.c2, this.e2);
			if ( menuUS.Checked ) {
				davis_speed = davis_speed/0.44704;
				DavisValues.Text = String.Format("Davis speed: {0:0}mph,  RMS Error: {1:0.00}N,  Max Error: {2:0.00}N @ {3:0}mph", davis_speed, rms2, max_error, max_speed);
			} else {
				// davis_speed is in m/s, and max_speed in mph; both are turned into km/h here.
				davis_speed = 3.6*davis_speed;
				max_speed = 1.609344*max_speed;
				DavisValues.Text = String.Format("Davis speed: {0:0}km/h,  RMS Error: {1:0.00}N,  Max Error: {2:0.00}N @ {3:0}km/h", davis_speed, rms2, max_error, max_speed);
			}
		}

		/// <summary>
		/// Sets fileName and tokenFile, then fills the inputs from the file. Setting
		/// Type.SelectedIndex runs the type handler, which may reset bearings and subtypes before
		/// the values below are filled in.
		/// </summary>
		private void OpenFile(String fileName)
		{
			// Any exception, including a value outside a NumericUpDown's Minimum..Maximum, ends in
			// the catch, which forgets the file and disables Save.
			try {
				this.fileName = fileName;
				tokenFile = (GALDARA.MSTS.Tokens.D.File)TokenFile.ReadFile(fileName);
				Wagon wagon = (Wagon)tokenFile["Wagon"];
				Engine engine = (Engine)tokenFile["Engine"];

				Text = "FCalc - " + wagon[0];

				Speed.Value = 0;
				bool speedInMph = false;
				SingleToken type = (SingleToken)wagon["Type"];
				// An Engine block means an ENG file: "Steam" maps to STEAMENGINE and anything else
				// to LOCOMOTIVE. Without one, the Wagon type "Carriage" maps to PASSENGER and
				// anything else to FREIGHT.
				if ( engine != null ) {
					type = (SingleToken)engine["Type"];
					string Type = type[0].ToString();
					if ( String.Compare("Steam", Type, true) == 0 )
						this.Type.SelectedIndex = STEAMENGINE;
					else
						this.Type.SelectedIndex = LOCOMOTIVE;
					SingleToken MaxVelocity = (SingleToken)engine["MaxVelocity"];
					string MaxVel = MaxVelocity[0].ToString();
					Speed.Value = ToDecimal(MaxVel);
					speedInMph = 0 < MaxVel.ToLower().IndexOf( "mph" );
					if ( speedInMph && menuMetric.Checked )
						Speed.Value *= 1.609344m;
				} else {
					string Type = type[0].ToString();
					if ( String.Compare("Carriage", Type, true) == 0 )
						this.Type.SelectedIndex = PASSENGER;
					else
						this.Type.SelectedIndex = FREIGHT;
				}
				// Unit suffixes are dropped by ToDecimal, and the numbers are taken as metres and
				// tonnes, with area = width × height. Mass fills both Weight and DriverWeight.
				GALDARA.MSTS.Tokens.D.File_.Wagon_.Size size = (GALDARA.MSTS.Tokens.D.File_.Wagon_.Size)wagon["Size"];
				Area.Value = ToDecimal(size["width"].ToString()) * ToDecimal(size["height"].ToString());
				Length.Value = ToDecimal(size["length"].ToString());
				SingleToken mass = (SingleToken)wagon["Mass"];
				DriverWeight.Value = Weight.Value = ToDecimal(mass[0].ToString());
				SingleToken numWheels = (SingleToken)wagon["NumWheels"];
				Axles.Value = ToDecimal(numWheels[0].ToString());

				// Override with the values stored in the _FCalc comment of the ENG/WAG file
				CommentToken FCalc = (CommentToken)wagon["_FCalc"];
				if ( FCalc != null ) {
					string comment = FCalc.Val.Trim().ToLower();
					Speed.Value = ToDecimal(comment);
					speedInMph = 0 < comment.IndexOf( "mph" );
					if ( speedInMph && menuMetric.Checked )
						Speed.Value *= 1.609344m;
					if ( 0 < comment.IndexOf( "friction" ) )
						FrictionBearing.Checked = true;
					else if ( 0 < comment.IndexOf( "low torque" ) )
						LowTorqueBearing.Checked = true;
					else
						RollerBearing.Checked = true;
					int	dragIndex = comment.IndexOf( "cd:" );
					if ( 0 < dragIndex ) {
						Drag.Value = ToDecimal(comment.Substring(dragIndex+3).Trim());
						// ToDecimal returns 0 for text it cannot read, so a missing or bad Cd
						// falls back to 1.
						if ( Drag.Value == 0.0m )
							Drag.Value = 1.0m;
					}
				}

				// Metric-to-US factors: 10.76391 ft² per m², 3.28084 ft per m, 1.102311 US tons
				// per tonne.
				if ( menuUS.Checked ) {
					Area.Value *= 10.76391m;
					Length.Value *= 3.28084m;
					DriverWeight.Value *= 1.102311m;
					Weight.Value *= 1.102311m;
					if ( !speedInMph )
						Speed.Value /= 1.609344m;
				}
				// The file has no fit yet: Save waits for Calculate or Recalc.
				menuSave.Enabled = false;
			}
			catch {
				MessageBox.Show("Could not open the file, please check it for errors!", "Open ENG/WAG file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.fileName = null;
				tokenFile = null;
				menuSave.Enabled = false;
				Text = "FCalc";
			}
		}

		/// <summary>
		/// Keeps the leading run of digits and dots and parses it with InvariantCulture. For
		/// example, "100km/h" gives 100 and "2.5m" gives 2.5. Leading space or a sign gives an
		/// empty string, and "1.2.3" does not parse; both return 0.
		/// </summary>
		private decimal ToDecimal( string value ) {
			try {
				string result = "";
				foreach ( char c in value.ToCharArray() )
					if ( ('0' <= c && c <= '9') || c == '.' )
						result += c;
					else
						break;
				return decimal.Parse( result, CultureInfo.InvariantCulture );
			} catch {
				return 0.0m;
			}
		}

		/// <summary>
		/// The last fit: e1 is set by RecalcClick, and the rest by Optimize. MenuSaveClick writes
		/// them into the file.
		/// </summary>
		double c1 = 0, c2 = 0, v2 = 0, e1 = 0, e2 = 0;
		string fileName = null;
		/// <summary>
		/// The parsed ENG/WAG tree. It is null when no file is loaded, and RecalcClick then keeps
		/// Save disabled.
		/// </summary>
		GALDARA.MSTS.Tokens.D.File tokenFile = null;

	}
}
