using System;
using System.Windows.Forms;

using Calculation.BaseControls;

namespace Calculation.Dialogs
{
	/// <summary>
	/// Asks for the user name and password of the connection.
	/// </summary>
	public class LoginDialog : Calculation.BaseControls.OKCancelDialog
	{
		private IxsafenLabel lUser;
		private IxsafenLabel lPassword;
		private IxsafenTextBox tUser;
		private IxsafenTextBox tPassword;

		public LoginDialog()
		{
			InitializeComponent();
		}

		public string UserCaption
		{
			get { return tUser.Text; }
			set { tUser.Text = value; }
		}

		public string Password
		{
			get { return tPassword.Text; }
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The password is asked for first when the user is already known.
			if (tUser.Text != "")
				tPassword.Focus();
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.lUser = new Calculation.BaseControls.IxsafenLabel();
			this.lPassword = new Calculation.BaseControls.IxsafenLabel();
			this.tUser = new Calculation.BaseControls.IxsafenTextBox();
			this.tPassword = new Calculation.BaseControls.IxsafenTextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tPassword);
			this.panel1.Controls.Add(this.lPassword);
			this.panel1.Controls.Add(this.tUser);
			this.panel1.Controls.Add(this.lUser);
			this.panel1.Size = new System.Drawing.Size(300, 80);
			// 
			// okCancelBar
			// 
			this.okCancelBar.SetDefaultButtons = true;
			this.okCancelBar.Size = new System.Drawing.Size(300, 49);
			// 
			// lUser
			// 
			this.lUser.Location = new System.Drawing.Point(12, 15);
			this.lUser.Name = "lUser";
			this.lUser.Size = new System.Drawing.Size(90, 20);
			this.lUser.Text = "Пользователь";
			// 
			// tUser
			// 
			this.tUser.Location = new System.Drawing.Point(108, 12);
			this.tUser.Name = "tUser";
			this.tUser.Size = new System.Drawing.Size(180, 20);
			this.tUser.TabIndex = 0;
			// 
			// lPassword
			// 
			this.lPassword.Location = new System.Drawing.Point(12, 45);
			this.lPassword.Name = "lPassword";
			this.lPassword.Size = new System.Drawing.Size(90, 20);
			this.lPassword.Text = "Пароль";
			// 
			// tPassword
			// 
			this.tPassword.Location = new System.Drawing.Point(108, 42);
			this.tPassword.Name = "tPassword";
			this.tPassword.Properties.PasswordChar = '*';
			this.tPassword.Size = new System.Drawing.Size(180, 20);
			this.tPassword.TabIndex = 1;
			// 
			// LoginDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(300, 129);
			this.Name = "LoginDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Подключение";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
