/*
 * Defines a chapter whose rows are named events, each holding target users, a message caption and
 * text, a flag and a script name. InitNew prepares a new chapter: it hides it from viewing,
 * ensures its properties and links it to the Users chapter. DoAction finds an EventRow by its Name
 * and hands it the main object and the event data. A name with no row returns false.
 */
using System;
using System.Collections.Generic;

namespace Calculation.Database
{
	public class EventsChapter : ChapterElement, Calculation.Interfaces.IType
	{
		public override void InitNew()
		{
			base.InitNew();

			ChapterEditMode = EditMode.InBase;
			Type = "SystemNotification";
			
			Caption = "События";

			ImageSource = global::Service.ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.Event (Green).png");

			ProductId = global::Service.GuidHelper.Events;

			ObjectPermissions per = new ObjectPermissions();
			per.View = false;
			this.AddPermision(per);

			// Update runs before the link template is added. Both take the Users chapter from
			// Part.FindChapter.
			Update();

			LinkTemplate linkTemplate = new LinkTemplate(Part.FindChapter("Users") as ChapterElement);
			linkTemplate.LinkTemplateType = LinkTemplateType.ObjectId;
			ConsistedChapters.Add(linkTemplate);
		}

		public void Update()
		{
			// Each property is added only when missing, so calling Update again on an existing
			// chapter does not duplicate properties.
			PropertyTemplate p = Properties["Users"];
			if (p == null)
			{
				p = new PropertyTemplate("Users", "Пользователи");
				p.Type = PropertyType.Link;
				p.PropertyChapter = Part.FindChapter("Users");
				// Users is a multi-value link into the Users chapter, so one event can target
				// several users.
				p.MultiValue = true;
				Properties.Add(p);
			}

			p = Properties["Name"];
			if (p == null)
			{
				p = new PropertyTemplate("Name", "Наименование");
				p.Type = PropertyType.String;
				Properties.Add(p);
			}

			p = Properties["MessageCaption"];
			if (p == null)
			{
				p = new PropertyTemplate("MessageCaption", "Заголовок сообщения");
				p.Type = PropertyType.String;
				Properties.Add(p);
			}

			p = Properties["MessageText"];
			if (p == null)
			{
				p = new PropertyTemplate("MessageText", "Текст сообщения");
				p.Type = PropertyType.String;
				Properties.Add(p);
			}

			p = Properties["PodrazdMode"];
			if (p == null)
			{
				p = new PropertyTemplate("PodrazdMode", "Сообщение пользователям участка");
				p.Type = PropertyType.Boolean;
				Properties.Add(p);
			}

			p = Properties["ScriptName"];
			if (p == null)
			{
				p = new PropertyTemplate("ScriptName", "Скрипт выполнения");
				p.Type = PropertyType.String;
				Properties.Add(p);
			}

			p = Properties["Comment"];
			if (p == null)
			{
				p = new PropertyTemplate("Comment", "Комментарий");
				p.Type = PropertyType.String;
				Properties.Add(p);
			}
		}

		

		public override Type GetDataType()
		{
			return typeof(EventRow);
		}

		#region IType Members

		/// <summary>
		/// The member is implemented explicitly, so this type id is reachable only through an IType
		/// reference.
		/// </summary>
		int Calculation.Interfaces.IType.TypeId
		{
			get { return 4032; }
		}

		#endregion

		/// <summary>
		/// Выполнение события
		/// </summary>
		/// <param name="name">наименование события</param>
		/// <param name="mainData">Главны объект события</param>
		public bool DoAction(string name, MainEventData mainData, List<EventData> events)
		{
			// The name-to-row map is built on the first call and then kept for this instance.
			if (dataRows == null)
			{
				dataRows = new Dictionary<string, EventRow>();

				ObjectBaseList list = GetRows();
				// Each row's Name is read dynamically and cast to string. With duplicate names,
				// the row listed last replaces the earlier ones.
				foreach (dynamic row in list) dataRows[(string)row.Name] = (EventRow)row;
			}

			if (dataRows.ContainsKey(name))
			{
				EventRow row = dataRows[name];
				return row.DoAction(mainData, events);
			}
			else return false;
		}

		public bool DoAction(string name, MainEventData mainData, EventData data)
		{
			// A single EventData is wrapped in a one-item list so the list overload does the
			// lookup.
			List<EventData> events = new List<EventData>();
			events.Add(data);

			return DoAction(name, mainData, events);
		}


		/// <summary>
		/// Event rows keyed by Name; null until the first DoAction.
		/// </summary>
		private Dictionary<string, EventRow> dataRows = null;
	}

	/// <summary>
	/// Основное событие
	/// </summary>
	public class MainEventData
	{
		private ObjectBaseList objects;
		public ObjectBaseList Objects
		{
			get => objects;
			set => objects = value;
		}

		private string text = null;
		public string Text
		{
			get => text;
			set => text = value;
		}

		private string caption = null;
		public string Caption
		{
			get => caption;
			set => caption = value;
		}

		private Row podrazd;
		public Row Podrazd
		{
			get => podrazd;
			set => podrazd = value;
		}
		/// <summary>
		/// Only this constructor creates its own empty list. The others store the given list or
		/// wrap a single object.
		/// </summary>
		public MainEventData()
		{
			this.Objects = new ObjectBaseList();
		}

		public MainEventData(ObjectBaseList objects)
		{
			this.Objects = objects;
		}

		public MainEventData(ObjectBase obj)
		{
			this.Objects = new ObjectBaseList(obj);
		}
	}

	/// <summary>
	/// Данные для события с фильтрами
	/// </summary>
	public class EventData
	{
		private ObjectBaseList objects;
		public ObjectBaseList Objects
		{
			get => objects;
			set => objects = value;
		}

		private string text;
		public string Text
		{
			get => text;
			set => text = value;
		}

		private string caption;
		public string Caption
		{
			get => caption;
			set => caption = value;
		}


		private Row podrazd;
		public Row Podrazd
		{
			get => podrazd;
			set => podrazd = value;
		}

		/// <summary>
		/// There is no parameterless constructor, so the objects must be given.
		/// </summary>
		public EventData(ObjectBaseList objects)
		{
			this.Objects = objects;
		}

		public EventData(ObjectBase obj)
		{
			this.Objects = new ObjectBaseList(obj);
		}
	}
}
