/*
 * Tree view that shows user groups as root nodes sorted by caption, with each group's users
 * beneath it, and lets a user be dragged onto another group. Assigning Users loads the node images
 * and rebuilds the whole tree; expanding a group reloads its users; dropping a user sets its Group
 * and rebuilds again. Each node's Tag holds its User or UsersGroup, and the selection properties
 * read or match on that tag. Deleted records are left out of the tree.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;
using System;
using System.Linq;
using Service;
using Calculation.Controls.Dialogs;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Calculation.Controls.Converters
{
	public class UsersTree : CustomTreeView
	{
		#region Components Implement

		/// <summary>
		/// Single list holding both groups and users; groups are told apart by being UsersGroup
		/// instances, and users are placed under a group by GroupId.
		/// </summary>
		private DBObjectList users = null;
		public DBObjectList Users
		{
			get
			{
				return users;
			}
			set
			{
				// Setting the list rebuilds the tree immediately, so ShowUsers must already have
				// its final value.
				users = value;
				Load();
			}
		}

		private Image actualSub, nonActualSub, subGroup;

		private bool showUsers = true;

		/// <summary>
		/// Point of the last mouse press, used by OnMouseMove to ignore movements smaller than the
		/// system drag size.
		/// </summary>
		private Point mouseDownPosition = Point.Empty;

		public UsersTree()
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			actualSub = ImageHelper.LoadImage(GetType(), "Calculation.Controls.Resources.user-16.png");
			nonActualSub = ImageHelper.LoadImage(GetType(), "Calculation.Controls.Resources.component_yellow.png");
			subGroup = ImageHelper.LoadImage(GetType(), "Calculation.Controls.Resources.users-16.png");
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

		public void Load()
		{
			if (Users != null)
			{
				// A new 16x16 image list is built on each load with the keys User, NonActive and
				// Group, which nodes name as their image keys; white pixels are drawn transparent.
				ImageList list = new ImageList();
				list.TransparentColor = Color.White;
				list.ImageSize = new Size(16, 16);

				list.Images.Add("User", actualSub);
				list.Images.Add("NonActive", nonActualSub);
				list.Images.Add("Group", subGroup);

				this.ImageList = list;
				UpdateTree();
			}
		}

		// загрузка всех групп
		public void UpdateTree()
		{
			// Nodes are cleared even when Users is null, so a null list leaves an empty tree.
			this.Nodes.Clear();
			if (Users != null)
			{
				DBObjectList userGroups = new DBObjectList();
				for (int i = 0; i < Users.Count; i++)
				{
					User user = Users[i] as User;
					// Groups are collected first so they can be sorted by caption independently of
					// the source list's order.
					if (user is UsersGroup && !user.Deleted)
						userGroups.Add(user);
				}
				userGroups.Sort(
					delegate(DBObject x, DBObject y)
					{
						return x.Caption.CompareTo(y.Caption);
					}
					);

				for (int i = 0; i < userGroups.Count; i++)
				{
					UsersGroup ug = userGroups[i] as UsersGroup;
					if (!ug.Deleted)
					{
						IxsafenTreeNode nodeGroup = new IxsafenTreeNode(ug.Caption, "Group");
						nodeGroup.Tag = ug;
						Nodes.Add(nodeGroup);
						// With ShowUsers false only the group nodes are built, and OnBeforeExpand
						// also skips filling them.
						if (ShowUsers)
							UpdateTree(ug, nodeGroup);
					}
				}
			}
			this.RebuildTree();
			this.ExpandAll();
			Refresh();
		}

		// загрузка пользователей в группе
		public void UpdateTree(UsersGroup ug, IxsafenTreeNode parent)
		{
			parent.Nodes.Clear();
			// Sorting is done on a new DBObjectList built from Users, so the users under each
			// group appear in caption order.
			DBObjectList users = new DBObjectList(Users);
			users.Sort(
				delegate(DBObject x, DBObject y)
				{
					return x.Caption.CompareTo(y.Caption);
				}
				);

			for (int k = 0; k < users.Count; k++)
			{
				User user = (User)users[k];
				// Groups are skipped here, and a user whose GroupId matches no listed group never
				// appears in the tree.
				if (!user.Deleted && !(user is UsersGroup) && user.GroupId == ug.Id)
				{
					IxsafenTreeNode nodeUser = new IxsafenTreeNode(user.Caption, "User");
					nodeUser.Tag = user;
					parent.Nodes.Add(nodeUser);
				}
			}
		}

		// раскрытие элемента дерева
		public override void OnBeforeExpand(IxsafenTreeViewCancelEventArgs e)
		{
			base.OnBeforeExpand(e);
			if (ShowUsers)
			{
				// The group is taken from the expanded node's root, so expanding a node reloads
				// the users of its top-level group into that node.
				UsersGroup ug = GetRootNode(e.Node).Tag as UsersGroup;
				if (ug != null)
					UpdateTree(ug, e.Node);
				RebuildTree();
				Refresh();
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A right click moves the selection to the node under the cursor, so later reads of
			// the selection refer to the clicked node.
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				IxsafenTreeNode hti = GetNodeAt(e.Location);
				SelectedNode = hti;
			}
			mouseDownPosition = e.Location;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			Size dragSize = SystemInformation.DragSize;
			// Rectangle of the system drag size centred on the press point; for a 4x4 drag size
			// and a press at (100, 50) it covers x 98 to 101 and y 48 to 51, and movement inside
			// it starts no drag.
			Rectangle r = new Rectangle(new Point(mouseDownPosition.X - (dragSize.Width / 2), mouseDownPosition.Y - (dragSize.Height / 2)), dragSize);

			if (!r.Contains(new Point(e.X, e.Y)))
			{
				if (EnableDragDrop && e.Button == MouseButtons.Left && SelectedNode != null)
				{
					User user = SelectedNode.Tag as User;
					if (user != null && !(user is UsersGroup))
					{
						// Presses within 15 pixels of the right edge do not start a drag, keeping
						// that strip out of drag handling.
						if (e.X < Width - 15)
							DoDragDrop(SelectedNode, DragDropEffects.Move);
					}
				}
			}
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
			IxsafenTreeNode hti = GetNodeAt(p);
			// Only a user node dragged over some node is accepted as a move; groups, other data
			// and empty space get None.
			if (hti != null)
			{
				IxsafenTreeNode dragNode = drgevent.Data.GetData(typeof(IxsafenTreeNode)) as IxsafenTreeNode;
				if (dragNode != null)
				{
					User user = dragNode.Tag as User;
					if (user != null && !(user is UsersGroup))
					{
						drgevent.Effect = DragDropEffects.Move;
						return;
					}
				}
			}
			drgevent.Effect = DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);

			Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
			IxsafenTreeNode hti = GetNodeAt(p);
			if (hti != null)
			{
				User user = hti.Tag as User;
				// Dropping on a group moves the user into that group; dropping on a user moves it
				// into that user's group.
				UsersGroup ug = user as UsersGroup;
				if (!(user is UsersGroup))
				{
					ug = user.Group;
				}

				IxsafenTreeNode dragNode = drgevent.Data.GetData(typeof(IxsafenTreeNode)) as IxsafenTreeNode;
				if (dragNode != null)
				{
					User dragUser = dragNode.Tag as User;
					if (dragUser != null && !(dragUser is UsersGroup))
					{
						// When no target group is found the user keeps its group, but the tree is
						// still rebuilt below.
						if (ug != null)
							dragUser.Group = ug;
					}
				}
			}
			// The tree is regenerated from Users rather than moving the dragged node, so it
			// reflects the changed Group.
			UpdateTree();
		}

		/// <summary>
		/// получение корнего дерева
		/// </summary>
		private IxsafenTreeNode GetRootNode(IxsafenTreeNode node)
		{
			IxsafenTreeNode result = node;
			// Walks up Parent until level 0, returning the root group for a user node and the node
			// itself for a group.
			while (result.Level != 0)
				result = result.Parent;
			return result;
		}

		// выбранная группа
		[Browsable(false)]
		public UsersGroup SelectedUsersGroup
		{
			get
			{
				// A selected user reports the group whose root node it sits under.
				if (SelectedNode != null)
				{
					return GetRootNode(SelectedNode).Tag as UsersGroup;
				}
				return null;
			}
			set
			{
				// Every node whose Tag is the same object is selected in turn, so the last match
				// wins; with no match the selection stays as it was.
				foreach (IxsafenTreeNode node in AllNodes)
				{
					if (node.Tag == (object)value)
					{
						SelectedNode = node;
					}
				}
			}
		}

		[Browsable(false)]
		public ObjectBaseList SelectedUsers
		{
			get
			{
				ObjectBaseList users = new ObjectBaseList();
				// Reads the multi-selection, keeping only user tags and dropping groups and null
				// entries.
				foreach (var v in Selection)
				{
					if (v != null && v.Tag is User && !(v.Tag is UsersGroup))
					{
						users.Add((User)(v.Tag));
					}
				}
				return users;
			}
		}

		[Browsable(false)]
		public User SelectedUser
		{
			get
			{
				if (SelectedNode != null && SelectedNode.Tag is User && !(SelectedNode.Tag is UsersGroup))
				{
					return SelectedNode.Tag as User;
				}
				return null;
			}
			set
			{
				foreach (IxsafenTreeNode node in AllNodes)
				{
					if (node.Tag == (object)value)
					{
						SelectedNode = node;
					}
				}
			}
		}

		[Browsable(false)]
		public object SelectedTag
		{
			get
			{
				if (SelectedNode != null)
				{
					return SelectedNode.Tag;
				}
				return null;
			}
			set
			{
				// Tags are compared by reference, and the last matching node becomes the
				// selection.
				foreach (IxsafenTreeNode node in AllNodes)
				{
					if (node.Tag == value)
					{
						SelectedNode = node;
					}
				}
			}
		}

		public bool ShowUsers { get => showUsers; set => showUsers = value; }

		#endregion
	}
}
