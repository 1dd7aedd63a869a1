/*
 * Hosts one card view in a navigator tab and builds it only when the tab becomes selected.
 * Attaching the tab to an IxsafenNavigator parent subscribes it to page changes. On selection, if
 * selecting is not suspended and a database connector exists, CreateView makes or refreshes a view
 * of ViewType with the shared card and objects. The tab then passes its ViewIndex to the view and
 * calls ShowView.
 */
using Calculation.Database;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraPrinting;
using DevExpress.XtraTab;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calculation.Controls.CardViews
{
	public class ViewTab : IxsafenTabPage
	{
		public BaseCardView view;
		protected Card card;

		private IxsafenNavigator navigator;
		private System.Type viewType;
		private ObjectBaseList _objects;
		private int tabCount = 1;
		private int tabIndex = 0;
		private int order = 0;

		public ViewTab(Card card, System.Type type, ObjectBaseList objects)
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);

			// The view itself is not created here; it waits until the tab is first selected.
			ViewType = type;
			Objects = objects;
			this.card = card;
		}

		protected override void Dispose(bool disposing)
		{
			card = null;
			Navigator = null;
			if (View != null) View.Dispose();
			View = null;
			base.Dispose(disposing);
		}

		public int ViewCount
		{
			get { return tabCount; }
			set 
			{ 
				tabCount = value;
				// A count of zero is stored as one; other values, negative ones included, are kept
				// as given.
				if (tabCount == 0) tabCount = 1;
			}
		}
	
		public override string ToString()
		{
			return base.UniqueName;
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
				// Unsubscribing from the old navigator before subscribing to the new one keeps a
				// single handler attached, and the early return skips reattaching the same
				// navigator.
				if (navigator == value) return;
				if (navigator != null) navigator.SelectedPageChanged -= new TabPageChangedEventHandler(navigator_SelectedPageChanged);
				navigator = value;
				if (navigator != null) navigator.SelectedPageChanged += new TabPageChangedEventHandler(navigator_SelectedPageChanged);
			}
		}

		void navigator_SelectedPageChanged(object sender, EventArgs e)
		{
			if (this == Navigator.SelectedPage && navigator.SuspendSelect == false && DatabaseHelper.Connector != null)
			{
				CreateView();
				View.ViewIndex = ViewIndex;
				View.ShowView();
			}


		}


		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			// A parent that is not an IxsafenNavigator gives null, which detaches the handler.
			if (Parent != null) Navigator = Parent as IxsafenNavigator;

		}

		public BaseCardView View
		{
			get { return view; }
			set { view = value; }
		}

		public System.Type ViewType
		{
			get { return viewType; }
			set { viewType = value; }
		}

		public ObjectBaseList Objects
		{
			get { return _objects; }
			set
			{
				_objects = value;
				// Passing the list on keeps an existing view in step with the tab.
				if (view != null) view.Objects = value;
			}
		}



		public void CreateView()
		{
			// Activator needs ViewType to have a public constructor taking a card, an object list
			// and a bool; a missing or uninitialized view is rebuilt, otherwise only its objects
			// are refreshed.
			if (view == null || !this.view.Initialized) view = (BaseCardView)Activator.CreateInstance(viewType, card, _objects, true);
			else view.Objects = _objects;

			this.Controls.Add(view);
			view.Size = this.Bounds.Size;
			view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right ;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			
		}
	}
}
