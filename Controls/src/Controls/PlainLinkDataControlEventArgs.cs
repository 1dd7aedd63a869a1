/*
 * Carries one link through the add and remove events, along with Handled and Cancel flags that
 * handlers set to change what the control does next; both start false.
 */
using System;
using Calculation.Database;


namespace Calculation.Controls
{
	public class PlainLinkDataControlEventArgs : EventArgs
	{
		private BaseLink link;
		private bool handled = false;
		private bool cancel = false;
		public PlainLinkDataControlEventArgs(BaseLink link)
		{
			this.link = link;
		}

		public BaseLink Link
		{
			get
			{
				return link;
			}
			set
			{
				link=value;
			}
		}
		public bool Handled
		{
			get
			{
				return handled;
			}
			set
			{
				handled = value;
			}
		}
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}
	}
}
