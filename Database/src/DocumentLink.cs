/*
 * Link whose child row is loaded by ChildRowId from the active configuration's documents chapter
 * on first access, then cached in the base property.
 */
using System;

namespace Calculation.Database
{
	[Serializable]
	public class DocumentLink : BaseLinkImp, Calculation.Interfaces.IType
	{
		int Calculation.Interfaces.IType.TypeId
		{
			get
			{
				return TypeId;
			}
		}

		public static int TypeId
		{
			get
			{
				return 1025;
			}
		}

		public override ObjectBase ChildRow
		{
			get
			{
				if (base.ChildRow == null)
				{
					base.ChildRow = Config.ActiveConfig.DocumentsChapter.LoadObject(this.ChildRowId) as ObjectBase;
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
