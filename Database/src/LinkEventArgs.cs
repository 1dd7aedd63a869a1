/*
 * Event arguments for link notifications, shaped like the child-row ones. The added and removed
 * wrappers carry one BaseLink. NeedLinksEventArgs asks handlers for the links of an object: Links
 * starts as an empty LinkList and both flags start false, and handlers fill or replace the list
 * and set the flags.
 */
using System;

namespace Calculation.Database
{
	public class LinkAddedEventArgs : EventArgs
	{
		private BaseLink link;

		public LinkAddedEventArgs(BaseLink link)
		{
			this.link = link;
		}

		public BaseLink Link 
		{ 
			get
			{
				return this.link;
			}
		}
	}

	public class LinkRemovedEventArgs : EventArgs
	{
		private BaseLink link;

		public LinkRemovedEventArgs(BaseLink link)
		{
			this.link = link;
		}

		public BaseLink Link 
		{ 
			get
			{
				return this.link;
			}
		}
	}

	public class NeedLinksEventArgs : EventArgs
	{
		private LinkList links;
		private ObjectBase obj;
		private bool handled = false;
		/// <summary>
		/// Only stored here; what it changes is up to the code that raises or handles the event.
		/// </summary>
		private bool applicability = false;

		public NeedLinksEventArgs(ObjectBase obj)
		{
			this.obj = obj;
			links = new LinkList();
		}

		public bool Handled
		{
			get
			{
				return this.handled;
			}
			set
			{
				this.handled = value;
			}
		}

		public bool Applicability
		{
			get
			{
				return this.applicability;
			}
			set
			{
				this.applicability = value;
			}
		}

		public LinkList Links
		{
			get 
			{ 
				return this.links;
			}
			set
			{
				this.links = value;
			}
		}

		public ObjectBase Object 
		{ 
			get
			{
				return this.obj;
			}
		}
	}
}
