/*
 * A dialog that collects an authorization password and, for each expected BIOS or boot password
 * the caller supplies, asks the user to retype it as confirmation. The two-argument constructor
 * stores the expected values and hides the group for any that is null, then shifts the buttons up
 * and shrinks the form. Submit copies the authorization text into AuthPassword and compares each
 * non-null expected password with its text box. It sets DialogResult to OK only when every
 * supplied password matches.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Torritix.Joplin.Main
{
	/// <summary>
	/// Summary description for CMOSPwd.
	/// </summary>
	public class CMOSPwd : System.Windows.Forms.Form
	{


		/// <summary>
		/// Vertical distance between group slots (groups sit at y 8, 72 and 136), so hiding one
		/// group lets the controls below move up exactly one slot.
		/// </summary>
		private const int OFFSET = 64;
		private string authPassword;
		private string biosPassword;
		private string bootPassword;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtAUTH;
		private System.Windows.Forms.GroupBox grpAuth;
		private System.Windows.Forms.Button btSubmit;
		private System.Windows.Forms.GroupBox grpBIOS;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtBIOS;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btClear;
		private System.Windows.Forms.GroupBox grpBOOT;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtBOOT;

		public string AuthPassword
		{ get{return authPassword;} set{authPassword = value;} }

		public string BiosPassword
		{ get{return biosPassword;} set{biosPassword = value;} }

		public string BootPassword
		{ get{return bootPassword;} set{bootPassword = value;} }

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Ignores pwd and stores no expected passwords, so both confirm groups stay visible while
		/// both null checks in btSubmit_Click pass.
		/// </summary>
		public CMOSPwd(string pwd)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public CMOSPwd(string biosPWD, string bootPWD)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			biosPassword = biosPWD;
			bootPassword = bootPWD;
			// Hiding the BIOS group moves the BOOT group from 136 to 72 so it fills the empty
			// slot.
			if (biosPassword == null)
			{
				grpBIOS.Hide();
				btClear.Top = btClear.Top - OFFSET;
				btSubmit.Top = btSubmit.Top - OFFSET;
				grpBOOT.Top = grpBOOT.Top - OFFSET;
				this.Height -= OFFSET;
				
			}
			// Independent of the BIOS check: with both null, buttons move up 2 * OFFSET (201 to
			// 73) and the form loses 128 pixels.
			if (bootPassword == null)
			{
				grpBOOT.Hide();
				btClear.Top = btClear.Top - OFFSET;
				btSubmit.Top = btSubmit.Top - OFFSET;
				this.Height -= OFFSET;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CMOSPwd));
			this.txtAUTH = new System.Windows.Forms.TextBox();
			this.grpAuth = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btSubmit = new System.Windows.Forms.Button();
			this.grpBIOS = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtBIOS = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btClear = new System.Windows.Forms.Button();
			this.grpBOOT = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtBOOT = new System.Windows.Forms.TextBox();
			this.grpAuth.SuspendLayout();
			this.grpBIOS.SuspendLayout();
			this.grpBOOT.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtAUTH
			// 
			this.txtAUTH.Location = new System.Drawing.Point(208, 21);
			this.txtAUTH.MaxLength = 17;
			this.txtAUTH.Name = "txtAUTH";
			this.txtAUTH.PasswordChar = '*';
			this.txtAUTH.Size = new System.Drawing.Size(88, 20);
			this.txtAUTH.TabIndex = 0;
			this.txtAUTH.Text = "";
			// 
			// grpAuth
			// 
			this.grpAuth.Controls.Add(this.label1);
			this.grpAuth.Controls.Add(this.txtAUTH);
			this.grpAuth.Location = new System.Drawing.Point(8, 8);
			this.grpAuth.Name = "grpAuth";
			this.grpAuth.Size = new System.Drawing.Size(312, 56);
			this.grpAuth.TabIndex = 0;
			this.grpAuth.TabStop = false;
			this.grpAuth.Text = "Authorization Password";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(190, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Please enter Authorization Password";
			// 
			// btSubmit
			// 
			this.btSubmit.Location = new System.Drawing.Point(72, 201);
			this.btSubmit.Name = "btSubmit";
			this.btSubmit.Size = new System.Drawing.Size(64, 23);
			this.btSubmit.TabIndex = 3;
			this.btSubmit.Text = "Submit";
			this.btSubmit.Click += new System.EventHandler(this.btSubmit_Click);
			// 
			// grpBIOS
			// 
			this.grpBIOS.Controls.Add(this.label2);
			this.grpBIOS.Controls.Add(this.txtBIOS);
			this.grpBIOS.Location = new System.Drawing.Point(9, 72);
			this.grpBIOS.Name = "grpBIOS";
			this.grpBIOS.Size = new System.Drawing.Size(312, 56);
			this.grpBIOS.TabIndex = 1;
			this.grpBIOS.TabStop = false;
			this.grpBIOS.Text = "BIOS Password";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(8, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(162, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Please confirm BIOS Password";
			// 
			// txtBIOS
			// 
			this.txtBIOS.Location = new System.Drawing.Point(208, 21);
			this.txtBIOS.MaxLength = 17;
			this.txtBIOS.Name = "txtBIOS";
			this.txtBIOS.PasswordChar = '*';
			this.txtBIOS.Size = new System.Drawing.Size(88, 20);
			this.txtBIOS.TabIndex = 1;
			this.txtBIOS.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(0, 0);
			this.label4.Name = "label4";
			this.label4.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 0);
			this.label3.Name = "label3";
			this.label3.TabIndex = 0;
			// 
			// btClear
			// 
			this.btClear.Location = new System.Drawing.Point(176, 201);
			this.btClear.Name = "btClear";
			this.btClear.TabIndex = 4;
			this.btClear.Text = "Clear";
			this.btClear.Click += new System.EventHandler(this.btClear_Click);
			// 
			// grpBOOT
			// 
			this.grpBOOT.Controls.Add(this.label5);
			this.grpBOOT.Controls.Add(this.txtBOOT);
			this.grpBOOT.Location = new System.Drawing.Point(9, 136);
			this.grpBOOT.Name = "grpBOOT";
			this.grpBOOT.Size = new System.Drawing.Size(312, 56);
			this.grpBOOT.TabIndex = 2;
			this.grpBOOT.TabStop = false;
			this.grpBOOT.Text = "BOOT Password";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(8, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(167, 16);
			this.label5.TabIndex = 1;
			this.label5.Text = "Please confirm BOOT Password";
			// 
			// txtBOOT
			// 
			this.txtBOOT.Location = new System.Drawing.Point(208, 21);
			this.txtBOOT.MaxLength = 17;
			this.txtBOOT.Name = "txtBOOT";
			this.txtBOOT.PasswordChar = '*';
			this.txtBOOT.Size = new System.Drawing.Size(88, 20);
			this.txtBOOT.TabIndex = 2;
			this.txtBOOT.Text = "";
			// 
			// CMOSPwd
			// 
			this.AcceptButton = this.btSubmit;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(330, 231);
			this.Controls.Add(this.grpBOOT);
			this.Controls.Add(this.btClear);
			this.Controls.Add(this.grpBIOS);
			this.Controls.Add(this.grpAuth);
			this.Controls.Add(this.btSubmit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CMOSPwd";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Authorization Dialog";
			this.Closed += new System.EventHandler(this.CMOSPwd_Closed);
			this.grpAuth.ResumeLayout(false);
			this.grpBIOS.ResumeLayout(false);
			this.grpBOOT.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void CMOSPwd_Closed(object sender, System.EventArgs e)
		{
          
		}

		/// <summary>
		/// Empties only the text boxes; the stored expected passwords and AuthPassword keep their
		/// values.
		/// </summary>
		private void btClear_Click(object sender, System.EventArgs e)
		{
			txtAUTH.Text = "";
			txtBIOS.Text = "";
			txtBOOT.Text = "";
		}

		private void btSubmit_Click(object sender, System.EventArgs e)
		{
			// This runs before validation, so AuthPassword holds the entered text even when a
			// later check fails and the dialog stays open.
			authPassword = txtAUTH.Text;

			// A null expected password skips its check, while an empty string still requires an
			// empty box.
			if (txtBIOS.Text!=biosPassword && biosPassword != null)
			{
				MessageBox.Show("BIOS Password does not match.  Please try again.", "No match",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				txtBIOS.Focus();
				return;
			}

			if (txtBOOT.Text!=bootPassword && bootPassword != null)
			{
				MessageBox.Show("BOOT Password does not match.  Please try again.", "No match",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				txtBOOT.Focus();
				return;
			}


			// Setting DialogResult closes a form shown with ShowDialog; the failing paths return
			// without setting it, so the form stays open.
			this.DialogResult = DialogResult.OK;
		}

	}
}
