/*
 * Register row that stores its date in ItemDate and keeps CreationTime on the same day as that
 * date.
 */
using System;
using Calculation.Interfaces;

namespace Calculation.Database
{
	public class RegistrRow : Row, IType
	{
		public override bool Delete()
		{
			bool done = base.Delete();
			if (done)
			{
			}
			return done;
		}

		/// <summary>
		/// Before saving, CreationTime is replaced by Date when the two fall on different calendar
		/// days; times on the same day are left unchanged.
		/// </summary>
		public override bool Save(bool force = false)
		{
			if (CreationTime.Date != Date.Date)
				CreationTime = Date;
			bool done = base.Save(force);
			if(done)
			{
			}
			return done;
		}
		/// <summary>
		/// A new row starts with ItemDate equal to the creation time set by the base
		/// initialization.
		/// </summary>
		public override void InitNew()
		{
			base.InitNew();
			this["ItemDate"] = CreationTime;
		}

		#region IType Members

		int IType.TypeId
		{
			get { return 1017; }
		}

		public static int TypeId
		{
			get
			{
				return 1017;
			}
		}

		#endregion
		
		public DateTime Date
		{
			get { return (DateTime)this["ItemDate"]; }
			// Setting Date also moves CreationTime to the same value.
			set { this["ItemDate"] = value; CreationTime = value; }
		}
		public bool Applied
		{
			get { return (bool)this["ItemApplied"]; }
			set { this["ItemApplied"] = value; }
		}
		public RegistrRowType Type
		{
			get { return (RegistrRowType)this["ItemType"]; }
			set { this["ItemType"] = (int)value; }
		}

		public RegistrRow()
		{
			
		}

	}
}
