/*
 * Holds the settings of one import rule: a rule name and chapter, and flags for whether found
 * objects are updated, created, cloned or versioned. It also holds the property keys used to find
 * an existing object, the per-property rules, and delegate hooks a caller can assign to change
 * finding, setting, linking and unlinking. The class only stores these settings and runs none of
 * the hooks itself, apart from the default update check.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;

namespace Calculation.Database.Service.Import
{
	public class GetObjectRule
	{
		/// <summary>
		/// Signatures for the hooks below; most take the parent row, the imported row and the
		/// DObject, and the nullable RemoveLink variants can return null besides true or false.
		/// </summary>
		public delegate void SetCloneObjectDelegate(Row parent, Row row, Row clone, DObject obj);
		public delegate bool CanUpdateDelegate(Row parent, Row row, DObject obj);
		public delegate bool CanCreateDelegate(Row parent, Row row, DObject obj);
		public delegate bool NeedSetObjectDelegate(ObjectBase parentObject, ObjectBase obj, DObject c1obj);
		public delegate ObjectBase GetParentForLinkDelegate(DObject currentC1Obj,ObjectBase parent, ObjectBase child);
		public delegate void SetObjectDelegate(Row parent, Row row, DObject obj);
		public delegate Row FindObjectDelegate(DObject obj, ObjectBase parentRow, LinkList parentLinks);
		public delegate bool NeedGetObjectDelegate(DObject obj, ObjectBase parentRow);
		public delegate bool CreateVersionDelegate(Row parent, Row row, DObject obj);
		public delegate bool CreateLinkDelegate(Row parent, Row row, DObject obj, LinkList links);
		public delegate Link FindLinkDelegate(Row parent, Row row, DObject obj, LinkList links);
		public delegate bool? RemoveLinkDelegate1(Link lnk, DObject parent, DObject child);
		public delegate bool RemoveLinkDelegate(Link lnk, DObject obj);
		public delegate bool? RemoveNotAffectedLinksDelegate( Link lnk, DObject obj);
		public SetCloneObjectDelegate SetCloneObject;
		private string ruleName;
		private string chapter;
		
		/// <summary>
		/// New rules update existing objects, create missing ones and set object time by default,
		/// while cloning, versioning, chapter updates and messages are off.
		/// </summary>
		private bool createClone = false;
		private bool updateExisted = true;
		private bool showImportedMessage = false;
		/// <summary>
		/// The default find keys map Code, Description and Name to database fields of the same
		/// names; assigning PropFindKeys replaces this array.
		/// </summary>
		private PropertyRule[] propFindKeys = new PropertyRule[]{ new PropertyRule("Code","Code"), new PropertyRule("Description","Description")
			, new PropertyRule("Name", "Name")};
		public NeedSetObjectDelegate NeedSetObject;
		public GetParentForLinkDelegate GetParentForLink;
		
		public SetObjectDelegate BeforeSetObject;
		public SetObjectDelegate SetObject;
		public SetObjectDelegate SetObject1;
		public FindObjectDelegate FindObject;
		public NeedGetObjectDelegate NeedGetObject;
		public CreateLinkDelegate CreateLink;
		public FindLinkDelegate FindLink;
		public RemoveLinkDelegate1 RemoveLink1;
		public RemoveLinkDelegate RemoveLink;
		public RemoveNotAffectedLinksDelegate RemoveNotAffectedLink;
		private bool updateChapter = false;
		private bool setObjectTime = true;
		private bool createIfNotFound = true;
		private bool createIgnoreFind = false;
		/// <summary>
		/// Unlike canUpdate, these two hooks have no default and stay null until assigned.
		/// </summary>
		CreateVersionDelegate createVersion1 = null;
		CanUpdateDelegate canUpdate = null;
		CanCreateDelegate canCreate = null;
		private bool createVersion = false;
		/// <summary>
		/// Per-property rules; each PropertyRule can hold a nested GetObjectRule for the object its
		/// property refers to.
		/// </summary>
		private List<PropertyRule> proprules = new List<PropertyRule>();
		public bool CheckLinks = true;

		/// <summary>
		/// Uses the chapter as the rule name as well.
		/// </summary>
		public GetObjectRule(string chapter)
		{
			ruleName = chapter;
			this.chapter = chapter;
			// Defaults the update check to CanUpdateFunction, which reads the row's own CanUpdate
			// field.
			canUpdate = new CanUpdateDelegate(CanUpdateFunction);
		}

		public GetObjectRule(string ruleName, string chapter)
		{
			this.ruleName = ruleName;
			this.chapter = chapter;
			canUpdate = new CanUpdateDelegate(CanUpdateFunction);
		}

		#region Properties

		public bool UpdateExisted
		{
			get
			{
				return updateExisted;
			}
			set
			{
				updateExisted = value;
			}
		}

		public bool ShowImportedMessage
		{
			get
			{
				return showImportedMessage;
			}
			set
			{
				showImportedMessage = value;
			}
		}

		public bool CreateClone
		{
			get
			{
				return createClone;
			}
			set
			{
				createClone = value;
			}
		}

		public string RuleName
		{
			get
			{
				return ruleName;
			}
			set
			{
				ruleName = value;
			}
		}

		public string Chapter
		{
			get
			{
				return chapter;
			}
			set
			{
				chapter = value;
			}
		}

		public PropertyRule[] PropFindKeys
		{
			get
			{
				return propFindKeys;
			}
			set
			{
				propFindKeys = value;
			}
		}

		public bool UpdateChapter
		{
			get
			{
				return updateChapter;
			}
			set
			{
				updateChapter = value;
			}
		}

		public bool SetObjectTime
		{
			get
			{
				return setObjectTime;
			}
			set
			{
				setObjectTime = value;
			}
		}

		public bool CreateIfNotFound
		{
			get
			{
				return createIfNotFound;
			}
			set
			{
				createIfNotFound = value;
			}
		}

		public bool CreateIgnoreFind
		{
			get
			{
				return createIgnoreFind;
			}
			set
			{
				createIgnoreFind = value;
			}
		}

		public CreateVersionDelegate CreateVersion1
		{
			get
			{
				return createVersion1;
			}
			set
			{
				createVersion1 = value;
			}
		}

		public CanUpdateDelegate CanUpdate
		{
			get
			{
				return canUpdate;
			}
			set
			{
				canUpdate = value;
			}
		}

		public CanCreateDelegate CanCreate
		{
			get
			{
				return canCreate;
			}
			set
			{
				canCreate = value;
			}
		}

		/// <summary>
		/// Blocks the update only when the row's CanUpdate value converts exactly to the string
		/// "Нет"; the comparison is case-sensitive, so "нет" returns true, and null or any other
		/// value also allows the update.
		/// </summary>
		private bool CanUpdateFunction(Row parent, Row row, DObject obj)
		{
			if (Convert.ToString(row["CanUpdate"]) == "Нет") return false;
			else return true;
		}

		public bool CreateVersion
		{
			get
			{
				return createVersion;
			}
			set
			{
				createVersion = value;
			}
		}

		/// <summary>
		/// The setter puts the given list object in place of the current one rather than adding to
		/// it.
		/// </summary>
		public List<PropertyRule> PropRules
		{
			get
			{
				return proprules;
			}
			set
			{
				proprules = value;
			}
		}

		#endregion
	}
}
