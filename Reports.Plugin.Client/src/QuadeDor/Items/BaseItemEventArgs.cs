/*
 * Carries the item an ItemAdded notification refers to; OnItemAdded creates one for each
 * insertion.
 */
using System;

namespace QuadeDor.Items
{
	public class BaseItemEventArgs: EventArgs
	{
		private BaseItem node;

		public BaseItemEventArgs(BaseItem node) {
			this.node = node;
		}

		public BaseItem Node {
			get { return node; }
		}
	}
}
