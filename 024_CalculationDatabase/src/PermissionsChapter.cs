using System;
using Calculation.Interfaces;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// System chapter that keeps the permission rows of the part.
	/// </summary>
	public class PermissionsChapter : ChapterElement, IType
	{
		public PermissionsChapter()
		{
		}

		public override Type GetDataType()
		{
			return typeof(PermissionsRow);
		}

		public override void InitNew()
		{
			base.InitNew();
			ChapterEditMode = EditMode.InBase;
			Type = "Permissions";
			Caption = "Разрешения";
			ProductId = GuidHelper.Permissions;
		}

		int IType.TypeId
		{
			get { return 4038; }
		}
	}
}
