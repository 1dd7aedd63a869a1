namespace Calculation.Database
{
	using System;
	using System.Collections.Generic;

	using Calculation.Interfaces;

	using Service;

	/// <summary>
	/// Представляет схему данных приложения.
	/// </summary>
	public class DataSchema
	{
		DBObjectList parts;

		public bool Server = false;


		/// <summary>
		/// Экземпляр объекта.
		/// </summary>
		private static DataSchema instance;

		/// <summary>
		/// Экземпляр объекта.
		/// </summary>
		public static DataSchema Instance
		{
			set
			{
				instance = value;
			}
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		public DataSchema()
		{

		}

		#region Parts

		/// <summary>
		/// Содержит список разделов приложения.
		/// </summary>
		public DBObjectList Parts
		{
			get
			{
				if (parts == null)
					parts = new DBObjectList();
				return parts;
			}
			set
			{
				parts = value;
			}
		}

		/// <summary>
		/// Активный раздел.
		/// </summary>
		private Part activePart;

		/// <summary>
		/// Активный раздел.
		/// </summary>
		public Part ActivePart
		{
			get
			{
				return activePart;

			}
			set
			{
				activePart = value;
				// The event fires on every assignment, including when the same part or null is
				// assigned again.
				OnActivePartChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Вызывается при изменении активного раздела.
		/// </summary>
		public event EventHandler ActivePartChanged;

		/// <summary>
		/// Вызывает событие изменения активного раздела.
		/// </summary>
		/// <param name="e">Аргумент события.</param>
		protected void OnActivePartChanged(EventArgs e)
		{
			if (ActivePartChanged != null)
			{
				// Subscribers always receive a null sender, so a handler cannot tell which schema
				// raised the event from the sender alone.
				ActivePartChanged(null, e);
			}
		}

		/// <summary>
		/// Сохраняет схему данных.
		/// </summary>		
		public bool Save()
		{

			foreach (Part part in Parts)
			{
				// Only new or changed parts reach the connector; ResetChanged afterwards keeps the
				// next Save from writing them again.
				if (part.IsNew || part.IsChanged)
				{
					Connector.SavePart(part);

					part.ResetChanged();
				}
			}

			// Сохраняет текущие изменения в схеме данных
			if (ActivePart != null)
				ActivePart.Save(false);

			return true;
		}

		#endregion

		/// <summary>
		/// Версия схемы данных
		/// </summary>
		System.Version version = new System.Version();
		public System.Version Version
		{
			set
			{
				version = value;
			}
			get { return version; }
		}

		/// <summary>
		/// Выполняет загрузку разделов приложения.
		/// </summary>
		public bool Load()
		{
			// Users are refreshed before parts, so the user list is current by the time parts get
			// their connector.
			UpdateAllUsers();
			UpdateParts();

			foreach (Part p in Parts)
			{
				// Every part takes the connector of the shared Instance, not this object's, so on
				// a second schema the two can differ.
				p.Connector = Instance.Connector;
				if (Server)
					p.Load();
			}

			return true;
		}

		public void UpdateParts()
		{
			Parts.Searchable = true;

			// While a part is being edited the list is left untouched, so unsaved edits are not
			// overwritten by database contents.
			if (ActivePart != null) // Редактирование схемы БД - обновлять нельзя
				return;

			DBObjectList parts1 = Connector.LoadParts();
			// incremental update - по списку коллекции подгружать новые Part'ы (и НЕ удалять старые)
			DBObjectList delObjs = new DBObjectList();
			// Every current part starts as a removal candidate; each one matched by Id below is
			// taken off, and whatever remains is no longer in the database.
			delObjs.AddRange(Parts);

			foreach (Part p in parts1)
			{
				Part pOld = Parts.FindById(p.Id) as Part;
				if (pOld != null)
				{					
					// Existing objects are updated in place rather than replaced, so references
					// held elsewhere stay valid.
					pOld.CopyDataFields(p, CopyFieldsMode.Copy);
					pOld.Config = p.Config;
					// pOld содержит конфиг и может спокойно получать обновления последней даты
					// или последней версии
					delObjs.Remove(pOld);					
				}
				else
				{
					Parts.Add(p);
					p.Connector = Connector;
				}
			}
			// удаляем части, которые остались в списке
			foreach (Part pDel in delObjs)
			{
				Parts.Remove(pDel);
			}
		}

		/// <summary>
		/// Аллок Users
		/// </summary>
		DBObjectList allUsers;

		[System.ComponentModel.Browsable(false)]
		public DBObjectList AllUsers
		{
			get
			{
				if (allUsers == null)
					allUsers = new DBObjectList();
				return allUsers;
			}
			set
			{
				allUsers = value;
			}
		}

		/// <summary>
		/// Группа администраторов
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public UsersGroup AdminGroup
		{
			get
			{
				// The group is found by its caption text; if no user has that caption, or the
				// match is not a UsersGroup, the result is null.
				return (AllUsers.Find(x => (x as User).UserCaption == "Администраторы")) as UsersGroup;
			}
		}

		#region Connector

		/// <summary>
		/// Коннектор к СУБД которие использует схема данных
		/// </summary>
		private IDatabaseConnector connector;

		public IDatabaseConnector Connector
		{
			get
			{
				// Without an explicit connector the shared DatabaseHelper connector is used, so
				// setting null falls back to it.
				if (connector == null)
					return DatabaseHelper.Connector;
				else return connector;
			}
			set
			{
				connector = value;
			}
		}

		#endregion

		#region User Loads

		public void UpdateAllUsers()
		{
			// The list is replaced as a whole, not merged; user objects fetched earlier are no
			// longer in AllUsers.
			allUsers = Connector.LoadUsers();
			foreach (DBObject user in allUsers)
				user.Connector = Connector;
		}

		#endregion


	} // DataSchema class ends
}
