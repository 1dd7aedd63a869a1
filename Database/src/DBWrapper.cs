/*
 * Wraps an element with properties, usually a Row, so that subclasses can read its values in
 * FromRow and write them back in ToRow. Two wrappers are equal when their rows are equal, and a
 * static flag can override the locked-change state for all instances.
 */
using System;
using Calculation.Interfaces;

namespace Calculation.Database
{
	public class DBWrapper : IDisposable
	{
		/// <summary>
		/// When this has a value, LockedChanged returns it for every wrapper instead of asking the
		/// element.
		/// </summary>
		public static bool? LockedChangedStatic = null;

		public bool LockedChanged
		{
			get
			{
				if (LockedChangedStatic.HasValue) return LockedChangedStatic.Value;

				return (Element as Calculation.Interfaces.ILockChanged).IsChangedLock;
			}
		}

		public override bool Equals(object obj)
		{
			DBWrapper other = obj as DBWrapper;
			if (other == null) return false;
			return ObjectBase.IsEquals(other.Row, Row);
		}

		public override int GetHashCode()
		{
			// When the element is not a Row, Row is null and a constant hash is used.
			if (Row == null) return 0;
			return Row.ObjectId.GetHashCode();
		}


		private bool lockEvent = false;
		public bool LockEvent
		{
			get
			{
				return lockEvent;
			}
			set
			{
				lockEvent = value;
			}
		}

		public DBWrapper(IElementWithProperties elem)
		{
			Element = elem;
			// FromRow is virtual, so a subclass override runs here, before the subclass
			// constructor body.
			FromRow();
		}

		private void DBWrapper_Changed(object sender, IsChanged_EventArgs e)
		{
			// While LockEvent is true, change notifications do not reload values from the row.
			if (lockEvent) return;
			FromRow();
		}

		private IElementWithProperties element;
		public IElementWithProperties Element
		{
			get
			{
				return element;
			}
			set
			{
				element = value;
			}
		}

		public Row Row
		{
			get
			{
				return element as Row;
			}
		}

		// The caption of the wrapped row.
		public string Caption
		{
			get
			{
				return Row != null ? Row.Caption : null;
			}
		}

		public virtual void ToRow()
		{
		}

		public virtual void FromRow()
		{
		}

		public virtual void Dispose()
		{
			this.Element = null;
		}
	}
}
