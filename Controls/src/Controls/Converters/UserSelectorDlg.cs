/*
 * Modal OK/Cancel dialog that fills a user tree from the database when constructed and reports the
 * chosen node as a user or a group. The tree docks inside the base dialog's panel1, and callers
 * read SelectedUser, SelectedUserId or SelectedUserGroupId after the dialog closes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;
using Service;
using Calculation.Controls.Dialogs;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Calculation.Controls.Converters
{
	public class UserSelectorDlg : OKCancelDialog
	{
		#region Components Implement

		public UsersTree usersTree;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region  Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.usersTree = new Calculation.Controls.Converters.UsersTree();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.usersTree);
            // 
            // usersTree
            // 
            this.usersTree.AutoScroll = true;
            this.usersTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.usersTree.EnableDragDrop = false;
            this.usersTree.HotTracking = true;
            this.usersTree.ImageIndex = 0;
            this.usersTree.ImageKey = "";
            this.usersTree.Indent = 19;
            this.usersTree.LineColor = System.Drawing.Color.Black;
            this.usersTree.Location = new System.Drawing.Point(0, 0);
            this.usersTree.MultiSelect = false;
            this.usersTree.Name = "usersTree";
            this.usersTree.SelectedNode = null;
            this.usersTree.SelectedTag = null;
            this.usersTree.SelectedUser = null;
            this.usersTree.SelectedUsersGroup = null;
            this.usersTree.ShowCheckBoxes = false;
            this.usersTree.ShowLines = true;
            this.usersTree.ShowNodeToolTips = true;
            this.usersTree.ShowPlusMinus = true;
            this.usersTree.Size = new System.Drawing.Size(292, 217);
            this.usersTree.TabIndex = 0;
            this.usersTree.Users = null;
            // 
            // UserSelectorDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "UserSelectorDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Выбор пользователя";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
		#region Properties

		/// <summary>
		/// Users is assigned after InitializeComponent and after ShowUsers because setting Users
		/// builds the tree at once using the current ShowUsers value.
		/// </summary>
		public UserSelectorDlg(bool showUsers = true)
		{
			InitializeComponent();
			usersTree.ShowUsers = showUsers;
			usersTree.Users = DatabaseHelper.Connector.LoadUsers();
		}

		public User SelectedUser
		{
			get
			{
				if (this.usersTree.SelectedNode != null && !(this.usersTree.SelectedNode.Tag is UsersGroup))
				{
					return this.usersTree.SelectedNode.Tag as User;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns 0 when nothing is selected or when the selection is a user rather than a group.
		/// </summary>
		public int SelectedUserGroupId
		{
			get
			{
				if (this.usersTree.SelectedNode != null && this.usersTree.SelectedNode.Tag is UsersGroup)
				{
					return (this.usersTree.SelectedNode.Tag as UsersGroup).Id;
				}
				return 0;
			}
		}

		/// <summary>
		/// Returns 0 when nothing is selected or a group node is selected; any other node's tag is
		/// read as a User.
		/// </summary>
		public int SelectedUserId
		{
			get
			{
				if (this.usersTree.SelectedNode != null && !(this.usersTree.SelectedNode.Tag is UsersGroup))
				{
					return (this.usersTree.SelectedNode.Tag as User).Id;
				}
				return 0;
			}
		}
		#endregion
	}
}
