/*
 * A link record used by SelectionChapter whose child object is loaded on demand.
 */
#define SERVER
#undef LIGHT


namespace Calculation.Database
{
	public class SelectionLink : BaseLinkImp, Calculation.Interfaces.IType
	{
		public SelectionLink()
		{
		}

		#region IType Members
        static public new int TypeId
        {
            get { return 1014; }
        }
        int Calculation.Interfaces.IType.TypeId
        {
            get { return 1014; }
        }
		#endregion
		/// <summary>
		/// When AutoLoad is on and no child is set, loads the child by ChildRowId using Row's
		/// ObjectType, so Row must be set first.
		/// </summary>
		public override ObjectBase ChildRow
		{
			get
			{
				ObjectBase tmp = base.ChildRow;
				if(tmp==null && AutoLoad)
				{
					ChildRow = (ObjectBase)Connector.LoadObject(ChildRowId, typeof(ObjectBase), true, Row.ObjectType, ChildChapter);
				}
				return base.ChildRow;
			}
			set
			{
				base.ChildRow = value;
			}
		}

	}
}
