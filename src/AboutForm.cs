/*
 * Shows a fixed-size About dialog with the program name, a short description and the running
 * assembly's version; its OK button closes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace GALDARA.MSTS.FCalc
{
	public class AboutForm : Form
	{
		private Label labelName;
		private Label labelText;
		private Label labelVersion;
		private Button OK;

		public AboutForm()
		{
			InitializeComponent();

			labelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.labelText = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Font = new System.Drawing.Font("Tahoma", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(System.Drawing.GraphicsUnit.Point)), ((System.Byte)(0)));
			this.labelName.Location = new System.Drawing.Point(8, 12);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(272, 23);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "FCalc";
			// 
			// labelText
			// 
			this.labelText.Location = new System.Drawing.Point(8, 40);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(272, 44);
			this.labelText.TabIndex = 1;
			this.labelText.Text = "Friction calculator: works out the friction values of Train Simulator .eng and .wag files from Davis coefficients.";
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new System.Drawing.Point(8, 88);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(272, 20);
			this.labelVersion.TabIndex = 2;
			// 
			// OK
			// 
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(108, 116);
			this.OK.Name = "OK";
			this.OK.TabIndex = 3;
			this.OK.Text = "OK";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.OK;
			this.ClientSize = new System.Drawing.Size(290, 150);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.OK,
																		  this.labelVersion,
																		  this.labelText,
																		  this.labelName});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About FCalc";
			this.ResumeLayout(false);

		}
	}
}
