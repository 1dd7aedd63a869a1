/*
 * Hosts a card view of a type chosen at runtime and builds it only when this tab becomes the
 * selected page. When the tab is placed in an IxsafenNavigator, it subscribes to the navigator's
 * page-change event. Each selection creates the view or refreshes its object list, passes on the
 * view index, and shows it. Dispose releases the navigator, which unsubscribes the handler.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraGrid.Views.Grid;

using Calculation.Database;
using Calculation.Database.Data;

using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.Grid;
using Calculation.Controls.Grid.Structures;

using DevExpress.XtraEditors;

namespace Calculation.Controls.Test
{
	public class ViewTab : IxsafenTabPage
	{
		#region Variables

		public Calculation.Controls.CardViews.BaseCardView view;
		protected Card card;
		IxsafenNavigator navigator;
		System.Type viewType;
		ObjectBaseList _objects;

		int tabCount = 1;
		int tabIndex = 0;
		int order = 0;

		#endregion

		#region Constructors

		/// <summary>
		/// The view is not built here; only its type, objects and card are stored for later.
		/// </summary>
		public ViewTab ( Card card, Type type, ObjectBaseList objects )
			: base()
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);

			ViewType = type;
			Objects = objects;
			this.card = card;
		}

		protected override void Dispose( bool disposing )
		{
			card = null;
			Navigator = null;
			View = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		public int ViewCount
		{
			get { return tabCount; }
			// Zero is turned into 1, so setting 0 reads back as 1; negative values are kept as
			// given.
			set { tabCount = value; if (tabCount == 0 ) tabCount = 1; }
		}

		public int ViewIndex
		{
			get { return tabIndex; }
			set { tabIndex = value; }
		}

		public int Order
		{
			get { return order; }
			set { order = value; }
		}

		internal IxsafenNavigator Navigator
		{
			get { return navigator; }
			set 
			{ 
				// Skipping an unchanged navigator keeps the handler from being subscribed twice.
				if ( !( navigator == value ) )
				{
					if ( navigator != null )
						navigator.SelectedPageChanged -= new DevExpress.XtraTab.TabPageChangedEventHandler(navigator_SelectedPageChanged);

					navigator = value;

					if ( navigator != null )
						navigator.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(navigator_SelectedPageChanged);
				}
			}
		}

		private void navigator_SelectedPageChanged( object sender, EventArgs e )
		{
			// Acts only when this page is the selected one, selection is not suspended and a
			// database connector exists.
			if ( this == Navigator.SelectedPage && !navigator.SuspendSelect && DatabaseHelper.Connector != null )
			{
				CreateView();
				View.ViewIndex = ViewIndex;
				View.ShowView(); 
			}
		}

		protected override void OnParentChanged( EventArgs e )
		{
			base.OnParentChanged(e);
			// A parent that is not a navigator gives null, which unhooks the previous one.
			if ( Parent != null )
				Navigator = Parent as IxsafenNavigator;
		}

		public Calculation.Controls.CardViews.BaseCardView View
		{
			get
			{
				return view;
			}
			set
			{
				view = value;
			}
		}

		public Type ViewType
		{
			get
			{
				return viewType;
			}
			set
			{
				viewType = value;
			}
		}

		
		public ObjectBaseList Objects
		{
			get
			{
				return _objects;
			}
			set
			{
				_objects = value;
				// Keeps an existing view on the same list instead of a stale one.
				if ( view != null )
					view.Objects = value;
			}
		}

		public void CreateView()
		{
			// The type needs a constructor taking a Card, an ObjectBaseList and a bool.
			if ( view == null )
				view = (BaseCardView)Activator.CreateInstance(viewType, card, _objects, true);
			else
				view.Objects = _objects;
			this.Controls.Add(view);
			// Sized to the tab first, then anchored on all sides so it follows later resizes.
			view.Size = Bounds.Size;
			view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		}

		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged(e);
		}
		#endregion
	}
}
