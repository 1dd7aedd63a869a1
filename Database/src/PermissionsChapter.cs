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
			// The fields of a permission row that HasPermission and the permission editor read.
			PropertyTemplate p = new PropertyTemplate("Permission_Name", "Наименование");
			p.Type = PropertyType.String;
			Properties.Add(p);
			p = new PropertyTemplate("Permission_Caption", "Заголовок");
			p.Type = PropertyType.String;
			Properties.Add(p);
			p = new PropertyTemplate("Permission_Description", "Описание");
			p.Type = PropertyType.String;
			Properties.Add(p);
		}

		int IType.TypeId
		{
			get { return 4038; }
		}

		/// <summary>
		/// The current user's right of the permission row named name: null when no row has that
		/// name, otherwise the Commit flag of the entry of the user, else of the user's group, else
		/// of everybody (false when there is none). User 1 has every right.
		/// </summary>
		public bool? HasPermission(string name)
		{
			PropertyCondition[] conditions = new PropertyCondition[] { new PropertyCondition("Permission_Name", name, LogicalOperators.NONE, RelationalOperators.Equal) };
			Query query = new Query(null, conditions, null, ObjectType.Normal);
			query.Connector = Connector;
			ObjectBaseList rows = LoadRows(query);
			if (rows.Count == 0)
				return null;
			User user = Connector.CurrentUser;
			if (user.Id == 1)
				return true;
			ObjectPermissions perms = rows[0].Permissions.FindPermissionsByUserId(user.Id);
			if (perms == null)
				perms = rows[0].Permissions.FindPermissionsByUserId(user.GroupId);
			if (perms == null)
				perms = rows[0].Permissions.FindPermissionsByUserId(0);
			return perms != null && perms.Commit;
		}
	}
}
