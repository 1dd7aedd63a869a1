using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;

namespace Calculation.Database
{
	/// <summary>
	/// Класс дл¤ представлений объектов базы данных
	/// </summary>
	[Serializable]
	[DebuggerDisplay("Name = {DebugCaption}")]
	public abstract class DBObject : DynamicObject, IXmlSerializable, IIxsafenSerializable, IVisualProperties, IDBObject, IRemoteObject, ISerializable, IRemotable, ICloneable, IConvertible, ILockChanged, ICustomTypeDescriptor, IDisposable, IDatabaseConnectorObject
	{
		public DBObject()
		{
		}

		#region ICustomTypeDescriptor implementation

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		/// <summary>
		/// ¬озвращает им¤ класса <see cref="I#033;DBObject"/>.
		/// </summary>
		/// <returns>—трока с именем текущего класса или <b>Nothing</b>, если им¤ не определено.</returns>
		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		/// <summary>
		/// ¬озвращает им¤ текущего объекта.
		/// </summary>
		/// <remarks>‘ункци¤ возвращает специализированое им¤ дл¤ объекта текущего класса. ≈сли при создании экземпл¤ра класса
		/// было задано другое им¤, оно преобразуетс¤.</remarks>
		/// <returns>—трока с именем текущего объекта.</returns>
		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		/// <summary>
		/// ¬озвращает конвертор дл¤ текущего объекта.
		/// </summary>
		/// <remarks>‘ункци¤ создает конвертор нового типа <see cref="DBObjectConverter"/> или возвращает базовое значение.</remarks>
		/// <returns>јктуальный конвертор типа.</returns>
		System.ComponentModel.TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		/// <summary>
		/// ¬озвращает событие по умолчанию дл¤ текущего объекта.
		/// </summary>
		/// <remarks>ƒл¤ объекта <see cref="I#033;DBObject"/> не определено ни одного событи¤, фунцкци¤ возвращает пустое
		/// значение <b>Nothing</b>.</remarks>
		/// <returns>—сылка на текущий дескриптор событи¤, или <b>Nothing</b>, если отстутствуют.</returns>
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		/// <summary>
		/// ¬озвращает дескриптор свойства <see cref="PropertyDescriptor"/>, €вл¤ющийс¤ текущим дл¤ объекта <see cref="I#033;DBObject"/>.
		/// </summary>
		/// <returns>—сылка на текущий дескриптор свойства <see cref="PropertyDescriptor"/>, или <b>Nothing</b>, если отстутствует.</returns>
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		/// <summary>
		/// ¬озвращает текущее значение редактора, соответсвующее заданному типу.
		/// </summary>
		/// <param name="editorBaseType">“ип запрашиваемого редактора.</param>
		/// <returns>—сылка на п#033;одходщую прараметру <paramref name="editorBaseType"/> реализацию интерфейса редактора.</returns>
		object ICustomTypeDescriptor.GetEditor(System.Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		/// <summary>
		/// ¬озвращает коллекцию событий <see cref="EventDescriptorCollection"/> дл¤ текущего объекта <see cref="I#033;DBObject"/>.
		/// </summary>
		/// <returns>—сылка на коллекцию дескрипторов событий <see cref="EventDescriptorCollection"/>.</returns>
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		/// <summary>
		/// ВозвращAет признак равенства объектов.
		/// </summary>
		/// <param name="a">—равниваемый объецкт.</param>
		/// <param name="b">—равниваемый объецкт.</param>
		/// <returns><b>True</b>, если оба объекта €вл¤ютс¤ дочерними от класса <see cref="I#033;DBObject">CBDObject</see>,
		/// тип объектов совпадают, их свойства <see cref="DBObject.Id">Id</see> идентичны и не равны нулю. ¬ противном случае -
		/// используетс¤ метод <see cref="object.Equals(object, object)">Equals</see>.</returns>
		public static bool operator ==(DBObject a, DBObject b)
		{
			// Reference identity or both null counts as equal. One null counts as unequal.
			// Otherwise the overridable Equals decides.
			if ((object)a == (object)b) { return true; }

			if (((object)a == null) || ((object)b == null))
				return false;
			return a.Equals(b);
		}


		/// <summary>
		/// ¬озвращает м признак неравенства двух объектов.
		/// </summary>
		/// <param name="a">—равниваемый объект.</param>
		/// <param name="b">—равниваемый объект.</param>
		/// <returns><b>True</b>, если хот¤ бы один объект не равен второму</returns>
		public static bool operator !=(DBObject a, DBObject b)
		{
			return !(a == b);
		}

		/// <summary>
		/// ¬озвращает коллекцию свойств объекта.
		/// </summary>
		/// <returns>—сылка на коллекцию свойств <see cref="PropertyDescriptorCollection"/>.</returns>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
		}

		/// <summary>
		/// »ннициализирует свойства объекта, включа¤ указанные атрибуты.
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns></returns>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(this.GetType(), attributes);

			// ”бираем повторы свойств
			PropertyDescriptor[] internalPds = null;
			var generatedPds = new List<PropertyDescriptor>();
			bool ManualEditAllowed = (!this.DisableEditing);
			if (ManualEditAllowed)
				ManualEditAllowed = CanManualEdit();
			var properties = new Dictionary<string, PropertyDescriptor>();
			// The collection holds each property name only once. Note that the dictionary is never
			// filled, so in practice every descriptor passes this check.
			for (int i = 0; i < pds.Count; i++)
				if (!(properties.ContainsKey(pds[i].Name)))
				{
					var pd = new CustomPropDescriptor(pds[i], this);
					generatedPds.Add(pd);

					// A property is made read-only only when both apply: manual editing is
					// unavailable (DisableEditing is set, or CanManualEdit is false), and
					// AllowEditing is not set. AllowEditing therefore overrides both.
					if (!ManualEditAllowed)
					{
						if (!this.AllowEditing)
							pd.SetReadOnly(true);
					}
				}
			internalPds = new PropertyDescriptor[generatedPds.Count];
			generatedPds.CopyTo(internalPds);
			pds = new PropertyDescriptorCollection(internalPds);
			return pds;
		}



		/// <summary>
		/// ¬озвращает объект-владелец дескриптора <paramref name="pd"/>.
		/// </summary>
		/// <remarks>
		/// ‘ункци¤ возвращает объект класса <see cref="DBObject"/> независимо от объекта наход¤щегос¤ в списке дескрипторов.
		/// </remarks>
		/// <param name="pd">Дескриптор который необходимо вернуть.</param>
		/// <returns>Объект класса <see cref="DBObject"/>.</returns>
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
		#endregion

		#region Контекст выполнени¤ и состо¤ние объекта


		protected internal bool HasStatus(ObjectStatusValues status)
		{
			return ((ObjectStatusValues)objectStatus).HasFlag(status);
		}

		protected internal void SetStatus(ObjectStatusValues status, bool set)
		{
			if (set)
			{
				if (status == ObjectStatusValues.DBObject_IsChanged)
				{
					if (this is Link)
					{
					}

				}

				// Status flags are packed into one short. The initial value 1 means one flag is
				// set from construction, whichever value of ObjectStatusValues that is.
				objectStatus |= (short)status;
			}
			else
			{
				// Clearing uses XOR, so it is guarded by HasStatus. Without the check, clearing a
				// flag that is not set would turn it on.
				if (HasStatus(status))
					objectStatus ^= (short)status;
			}

		}



		// јгрегированные в пам¤ти параметры объекта
		private short objectStatus = (short)ObjectStatusValues.DBObject_AutoLoad;




		#endregion



		#region Свойства объекта





		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			// Dynamic member access is routed to template properties when the subtype has a
			// template with that name. Other names fall back to DynamicObject, which fails the
			// binding.
			if (this is IElementWithProperties)
				if ((this as IElementWithProperties).PropertiesTemplates[binder.Name] != null)
				{
					(this as IElementWithProperties)[binder.Name] = value;
					return true;
				}
			return base.TrySetMember(binder, value);
		}


		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			if (this is IElementWithProperties)
				if ((this as IElementWithProperties).PropertiesTemplates[binder.Name] != null)
				{
					result = (this as IElementWithProperties)[binder.Name];
					return true;
				}
			return base.TryGetMember(binder, out result);
		}


		protected void SetChanged()
		{
			IsChanged = true;
		}

		/// <summary>
		/// ѕризнак того, что объект можно сохранить в базе данных.
		/// </summary>
		/// <remarks>
		/// Ёто свойство принимает значение <b>False</b> если объект сохранен в базе данных и объект не изменилс¤. <see cref="SetChanged">SetChanged</see>.
		/// “акже требуетс¤ пометить объект как измененный, если один из объектов, которому он принадлежит был изменен, устанавлива¤ при это признак
		/// изменени¤ объекта-владельца, вместо аналогичного дл¤ данного объекта.
		/// <example>¬ данном случае обновлениЯ требует запись <see cref="Section">Section</see>, а не <see cref="Enumerator">Enumerator</see>. “.к. первич¤ 
		/// требуетс¤ пересохранить секцию, чтобы статусом изменений объекта перечислени¤ хранилс¤ только в секции.
		///
		/// <code language="CS">Enumerator clone = original.Clone();        // “ак обеспечиваетс¤ клонирование матрицы параметров clone.Matrix = original.Matrix.Clone();
		/// IsChanged = true; IsNew = true;                // ”станавливаем признаки новой и измененной записи
		/// </code>
		/// </example>
		/// </remarks>
		[XmlIgnore]
		[DebugProperty]
		public bool IsChanged {
			get { return HasStatus(ObjectStatusValues.DBObject_IsChanged); }
			set
			{
				// While changes are locked, assignments to IsChanged are ignored entirely,
				// including clearing. This is why ReadXml, SetObjectData and Clone lock changes
				// around their loads.
				if (lockedChanged == 0)
				{
					SetStatus(ObjectStatusValues.DBObject_IsChanged, value);
					if (value)
					{
						// The Changed event fires on every true assignment, even if the record was
						// already changed.
						OnIsChangedValue(new IsChanged_EventArgs(this, null));
						SetStatus(ObjectStatusValues.DBObject_ChangeTime, true);
					}
					else
					{
						SetStatus(ObjectStatusValues.DBObject_ChangeTime, false);
					}

				}

			}
		}

		public void PropertyFlagChanged(string propName, PropertyFlags oldValue, PropertyFlags newValue, PropertyFlags propertyFlags, bool set)
		{
			// Setting or clearing only the temporary changed flags is not itself a change. Any
			// other flag edit is logged under the property name plus "_F".
			if (propertyFlags != PropertyFlags.ManualChangedTemp)
				if (propertyFlags != PropertyFlags.ChangedTemp)
					PropertyIsChanged(propName + "_F", oldValue, newValue, true);
		}

		public void PropertyIsChanged(string propName, object oldValue, object newValue, bool setChanged)
		{
			// While changes are locked (lockedChanged > 0), nothing is logged, no flags are set
			// and no events fire.
			if (lockedChanged == 0)
			{
				if (setChanged)
				{
					SetChange(propName, oldValue, newValue);

					// The flag is set directly rather than through IsChanged, and the event below
					// carries the property name and its values instead of a null property name.
					SetStatus(ObjectStatusValues.DBObject_IsChanged, true);
					if (IsChanged)
						OnIsChangedValue(new IsChanged_EventArgs(this, propName) { NewValue = newValue, OldValue = oldValue });

					if (this is IElementWithProperties)
					{
						(this as IElementWithProperties).SetPropertyFlag(propName, PropertyFlags.ChangedTemp);
					}
				}
				OnIsChangedProperty(new IsChanged_EventArgs(this, propName) { NewValue = newValue, OldValue = oldValue });

				if (NeedChangeTime(propName, oldValue, newValue))
					SetStatus(ObjectStatusValues.DBObject_ChangeTime, true);
			}
		}

		protected virtual bool NeedChangeTime(string propName, object oldValue, object newValue)
		{
			return true;
		}
		void IDBObject.SetChangeObject(string propName, object oldValue, object newValue)
		{
			SetChange(propName, oldValue, newValue, true);
		}

		private void SetChange(string propName, object oldValue, object newValue, bool ignoreConnector = false)
		{
			try
			{
				if (!ignoreConnector)
				{
					// Field changes are logged only for a remote connector or for the schema's
					// shared connector. Any other connector returns here, unless the call comes
					// through IDBObject.SetChangeObject, which sets ignoreConnector.
					if ((!(Connector is RemoteConnector)) && (Connector != DataSchema.Instance.Connector))
					{
						return;
					}
				}

				// New records keep no field-change log, since every field counts as changed until
				// the first save.
				if (IsNew)
					return;

				string old = null;
				string neww = null;


				// When both old and new values are null, the change is still recorded, with null
				// strings.
				if (oldValue != null || newValue != null)
				{


					// Names ending in "_F" come from PropertyFlagChanged and carry PropertyFlags
					// values. The two temporary flags are stripped so that only persistent flags
					// are compared. The flags are stored as their integer value as text.
					if (propName.EndsWith("_F"))
					{
						// „астичный флаг
						PropertyFlags oldFlags = (PropertyFlags)oldValue;
						oldFlags = (PropertyFlags)FlagsHelper.ResetFlag(oldFlags, PropertyFlags.ManualChangedTemp);
						oldFlags = (PropertyFlags)FlagsHelper.ResetFlag(oldFlags, PropertyFlags.ChangedTemp);
						PropertyFlags newFlags = (PropertyFlags)newValue;
						newFlags = (PropertyFlags)FlagsHelper.ResetFlag(newFlags, PropertyFlags.ManualChangedTemp);
						newFlags = (PropertyFlags)FlagsHelper.ResetFlag(newFlags, PropertyFlags.ChangedTemp);



						old = ((int)oldFlags).ToString();
						neww = ((int)newFlags).ToString();
					}
					else
					{
						old = FieldChange.GetChangeStringValue(propName, oldValue);
						neww = FieldChange.GetChangeStringValue(propName, newValue);
					}
				}


				AddChange(propName, old, neww, false);
			}
			catch (Exception ee)
			{
				API.PrintError(ee.Message);
				API.PrintOutput(ee);
			}

		}

		[Browsable(false)]
		public ContentObjectRow ContentObjectRow {
			get { return contentObjectRow; }
			set
			{
				if (value != null)
				{
				}
				else
				{
				}
				this.contentObjectRow = value;
			}
		}




		RemoteObject IRemoteObject.RemoteObject
		{
			get
			{

				return new RemoteObject(this);
			}
		}

		internal RemoteObject RemoteObject
		{
			get
			{
				return new RemoteObject(this);
			}
		}


		protected bool HasEvent(Type eventType)
		{
			if (events != null)
				return events.ContainsKey(eventType);
			return false;
		}

		protected Delegate GetEvent(Type eventType)
		{
			if (events != null)
			{
				Delegate handler = null;
				if (events.TryGetValue(eventType, out handler))
					return handler;
			}
			return null;
		}

		protected void SetEvent(Type eventType, Delegate eventDelegate)
		{
			if (eventDelegate != null)
			{
				if (events == null) { events = new Dictionary<Type, Delegate>(); }
				events[eventType] = eventDelegate;
			}
			else
			{
				if (events != null)
				{
					events.Remove(eventType);
					// The dictionary is dropped once empty, so objects without handlers carry no
					// event storage.
					if (events.Count == 0) { events = null; } // ѕодчищаем за собой
				}
			}


		}

		public event NeedObjectEventHandler NeedObject {
			add
			{
				SetEvent(typeof(NeedObjectEventHandler),
					Delegate.Combine(GetEvent(typeof(NeedObjectEventHandler)), value));
			}
			remove
			{
				SetEvent(typeof(NeedObjectEventHandler),
					Delegate.Remove(GetEvent(typeof(NeedObjectEventHandler)), value));
			}
		}

		protected bool CanNeedObject()
		{
			NeedObjectEventHandler handler = GetEvent(typeof(NeedObjectEventHandler)) as NeedObjectEventHandler;
			// Handlers can be satisfied either by a subscriber or by the cached content row, which
			// is notified after subscribers in OnNeedObject.
			return (handler != null) || (ContentObjectRow != null);
		}

		internal virtual void OnNeedObject(NeedObjectEventArgs e)
		{
			NeedObjectEventHandler handler = GetEvent(typeof(NeedObjectEventHandler)) as NeedObjectEventHandler;
			if (handler != null)
			{
				handler(this, e);
			}

			if (ContentObjectRow != null)
				ContentObjectRow.cachedRow_NeedObject(this, e);
		}

		public virtual bool Delete()
		{
			if (IsNew)
				return false;
			return Connector.DeleteObject(this);
		}

		[Browsable(false)]
		public virtual bool Deleted {
			get { return HasStatus(ObjectStatusValues.DBObject_Deleted); }
			set { SetStatus(ObjectStatusValues.DBObject_Deleted, value); }
		}

		[Browsable(false)]
		public virtual ObjectType ObjectType {
			get
			{
				ObjectType type = Calculation.Database.ObjectType.Normal;
				if (Deleted)
					type = Calculation.Database.ObjectType.Deleted;
				return type;
			}
		}

		/// <summary>
		/// ѕозвол¤ет автоматически загружать свойства объекта при обращении к ним, если загрузка отключена.
		/// </summary>
		/// <remark>
		/// ƒл¤ обновлени¤ объекта из базы используетс¤ метод <see cref="Load">Load()</see>, который подключаетс¤ как обработчик
		/// события <see cref="NeedObject">NeedObject</see>. ”казание NeedObject значит¤ щий только контекст дерикции, тогда как предварительно 
		/// NeedObject сработает только после того, как одно из свойств перестанет содержать случайную информацию.
		/// ¬ результате с отложенной загрузкой производительность работы с объектом возрастает в произвольное количество раз.
		/// ¬ любом случае свойства объекта начинают загружатьс¤ только после вызова метода <see cref="Load">Load()</see>. „тобы объект смог
		/// автоматически загружатьс¤ это свойство должно быть установлено в истину.
		/// <note type="Caution">
		///	ѕри включенном автозагрузки происходит мгновенна¤ загрузка объекта из базы вместо обращени¤ к локальной работе указаного объекта .
		///	»спользуйте этоту возможность только в чрезвычайных случа¤х, например если объект не требущий частых обновлений и его загрузка возможна
		///	даже с медленной базы. ѕомните, что дочерние объекты, которые могут ссылатьс¤ на данный, не будут сожержать такой объект естественно
		///	автоматически, так как затребуют загрузки. »м знать об этом не нужно и это бысто-весело.
		///	ѕредпочтительным способом  €вл¤етс¤ загрузка объекта в локальный кэш <see cref="ContentObjectRow"/> путем сканировани¤ дочерних объектов
		///	в серверной части вызовом метода <see cref="Loader.Load"/>.
		///	<see cref="Loader.Load"/>
		/// </note>
		/// </remark>
		[XmlIgnore]
		[DebugProperty]
		public virtual bool AutoLoad
		{
			get { return HasStatus(ObjectStatusValues.DBObject_AutoLoad); }
			set { SetStatus(ObjectStatusValues.DBObject_AutoLoad, value); }
		}



		/// <summary>
		/// ¬озвращает дату и врем¤ формировани¤ объекта в координатах систем.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public virtual DateTime ActualDate
		{
			get
			{
				if (ContentObjectRow != null)
					return ContentObjectRow.ActualDate;
				return DateTime.MinValue;
			}

		}

		public virtual void ResetChanged()
		{
			IsChanged = false;
			// On the server, IsNew survives a reset. Only clients treat a reset record as
			// existing.
			if (!DataSchema.Instance.Server)
				IsNew = false;

			// The field-change log is discarded only under a remote connector. Other connectors
			// keep it after a reset.
			if (Connector is RemoteConnector)
			{
				ResetChanges();
			}
		}




		#endregion



		/// <summary>
		/// —обытие об изменении обьекта.
		/// </summary>
		/// <remarks>
		/// »спользуетс¤ дл¤ уведомлени¤ не имеющих непосредственного доступа к событи¤м, для изменений их вложенных объектов.
		/// </remarks>
		public delegate void IsChanged_EventHandler(object sender, IsChanged_EventArgs e);

		public event IsChanged_EventHandler Changed {
			add
			{
				if (this is Row)
				{
				}

				SetEvent(typeof(IsChanged_EventHandler),
					Delegate.Combine(GetEvent(typeof(IsChanged_EventHandler)), value));
			}
			remove
			{
				if (this is Row)
				{
				}

				SetEvent(typeof(IsChanged_EventHandler),
					Delegate.Remove(GetEvent(typeof(IsChanged_EventHandler)), value));
			}
		}

		/// <summary>
		/// —обытие об изменении обьекта.
		/// </summary>
		/// <remarks>
		/// »спользуетс¤ дл¤ уведомлени¤ не имеющих непосредственного доступа к событи¤м, для изменений их вложенных объектов.
		/// </remarks>
		public delegate void IsChangedProperty_EventHandler(object sender, IsChanged_EventArgs e);
		public event IsChangedProperty_EventHandler ChangedProperty {
			add
			{
				if (this is Row)
				{
				}

				SetEvent(typeof(IsChangedProperty_EventHandler),
					Delegate.Combine(GetEvent(typeof(IsChangedProperty_EventHandler)), value));
			}
			remove
			{
				if (this is Row)
				{
				}

				SetEvent(typeof(IsChangedProperty_EventHandler),
					Delegate.Remove(GetEvent(typeof(IsChangedProperty_EventHandler)), value));
			}
		}

		protected virtual void OnIsChangedProperty(IsChanged_EventArgs e)
		{
			IsChangedProperty_EventHandler handler = GetEvent(typeof(IsChangedProperty_EventHandler)) as IsChangedProperty_EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}

			if (ContentObjectRow != null)
				ContentObjectRow.obj_PropertyChanged(this, e);
		}



		protected virtual void OnIsChangedValue(IsChanged_EventArgs e)
		{


			if (e.PropertyName == "KolvoSh")
			{
				// The cast requires NewValue to be a boxed double for this property name. Any
				// other type throws here, before the handlers run.
				double dd = (double)e.NewValue;
				if (double.IsNaN(dd))
				{
				}
			}

			IsChanged_EventHandler handler = GetEvent(typeof(IsChanged_EventHandler)) as IsChanged_EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}

			if (ContentObjectRow != null)
				ContentObjectRow.obj_Changed(this, e);
		}


		/// <summary>
		/// ¬озвращает или задает признак того, что объект не содержитс¤ в базе данных.
		/// </summary>
		/// <remarks>
		/// ¬место установки значени¤ в значение <b>True</b> дл¤ той цели воспользуйтесь методом <see cref="InitNew">InitNew()</see>,
		/// которы корректно обработает состо¤ние объекта.
		///
		/// <b>—м</b> <see cref="InitNew">InitNew()</see>.
		/// </remarks>
		[XmlIgnore]
		[DebugProperty]
		public virtual bool IsNew {
			get { return HasStatus(ObjectStatusValues.DBObject_IsNew); }
			set
			{
				SetStatus(ObjectStatusValues.DBObject_IsNew, value);
				if (value)
				{
					if ((Connector != null) && (Connector.CurrentUser != null))
						if (OwnerId == 0)
							this.OwnerId = Connector.CurrentUser.Id;
				}
			}
		}


		/// <summary>
		/// «апрашивает сервер на предмет получени¤ н.
		/// </summary>
		/// <returns></returns>
		public virtual int GenerateId()
		{

			return Connector.NewId(DatabaseHelper.GetIdTableName(this), ObjectType);

		}
		/// <summary>
		/// ¬озвращает или задает идентификатор объекта.
		/// </summary>
		/// <remarks>
		/// —войство принемает неравное нулю значение, если объект загружен из базы данных, в противном случае дл¤ досьупа к данному
		/// сво§ству необходимо сохранить объект в базе данных и получить уникальное значение идентификатора. ”казанные действи¤ проис-
		/// ход¤т автоматически при попытке обратитьс¤ к данному свойству.
		/// </remarks>
		[DisplayName("Идентификатор")]
		[Description("Идентификатор")]
		[Category("Разное")]
		[ReadOnly(true)]
		[SystemProperty]
		public virtual int Id {
			get
			{

				// Reading Id on a new record that has no id asks the connector for one and stores
				// it. Even a property grid or debugger read can therefore consume a new id from
				// the server.
				if ((dq == 0) && (IsNew))
					this.Id = GenerateId();
				return dq;
			}
			set
			{
				dq = value;
			}
		}

		internal void SetId(int id)
		{
			dq = id;
		}

		public override int GetHashCode()
		{
			// The hash depends on ObjectId, so changing ObjectId while the object sits in a hash
			// set or dictionary key leaves it unfindable. All records without an ObjectId
			// (Guid.Empty) share one hash.
			return ObjectId.GetHashCode();
		}

		/// <remarks>
		/// —войство принемает неравное нулю значение, если объект загружен из базы данных, в противном случае дл¤ досьупа к данному
		/// сво§ству необходимо сохранить объект в базе данных и получить уникальное значение идентификатора. ”казанные действи¤ проис-
		/// ход¤т автоматически при попытке обратитьс¤ к данному свойству.
		/// </remarks>
		[global::System.ComponentModel.DisplayName("Идентификатор объекта")]
		[global::System.ComponentModel.Description("Идентификатор объекта")]
		[global::System.ComponentModel.Category("Разное")]
		[SystemProperty]
		public virtual Guid ObjectId {
			get { return objId; }
			set
			{
				// Only a real change of ObjectId takes a new number from the shared static
				// counter. Each object therefore gets a distinct UnId in order of assignment. The
				// increment is not atomic.
				if (objId != value)
				{
					objId = value;
					unigueIdStatic++;
					unigueId = unigueIdStatic;
				}
			}
		}



		public static int unigueIdStatic;

		[DebugProperty]
		public int UnId {
			get { return unigueId; }
			set { unigueId = value; }
		}


		/// <summary>
		/// «агружает информацию из базы данных.
		/// </summary>
		/// <returns></returns>
		public virtual bool Load()
		{
			return true;
		}

		/// <summary>
		/// —охран¤ет информацию в базу данных.
		/// »сполн¤йте <see cref="CheckObject">CheckObject</see> перед началом данной функции.
		/// </summary>
		/// <returns><see cref="KernelError"/>.</returns>
		public virtual bool Save(bool force = false)
		{

			return true;
		}

		[DebugProperty]
		public virtual bool Cached {
			get
			{
				return (ContentObjectRow != null);
			}
		}

		[Browsable(false)]
		public virtual Part Part {
			get
			{
				// Script connectors resolve the section on every read and bypass the cached field.
				if ((Connector != null) && (Connector is IDatabaseScriptConnector))
				{

					return (Connector as IDatabaseScriptConnector).GetPart(this.PartId);

				}
				else
				{
					if (part == null)
						if (DataSchema.Instance != null)
						{
							if (DataSchema.Instance.ActivePart != null)
							{
								// A PartId of -1 means no section. With an active section present,
								// the record adopts it, and the setter stores its id.
								if (PartId == -1)
									this.Part = DataSchema.Instance.ActivePart;
								else
									part = DataSchema.Instance.Parts.FindById(partId, true) as Part;
								return part;
							}
							else
								if (PartId != -1)
								{
									Part p = DataSchema.Instance.Parts.FindById(partId, true) as Part;

									// If the id is not yet known locally, the section list is
									// refreshed once and the lookup is retried.
									if (p == null)
									{
										DataSchema.Instance.UpdateParts();
										p = DataSchema.Instance.Parts.FindById(partId, true) as Part;
									}
									part = p;
								}

								else
									part = null;
						}

					return part;
				}
			}
			set
			{
				if (this is MainConfigChapter)
				{
				}
				part = value;
				if (part != null)
					partId = part.Id;
				else
					partId = -1;
			}
		}
		/// <summary>
		/// The base class stores no section id, so reads always return -1 and writes are discarded.
		/// Subtypes that keep a section must override this.
		/// </summary>
		protected virtual int partId {
			get { return -1; }
			set { }
		}

		/// <summary>
		/// ѕерегруженный метод дл¤ выставлени¤ корректного значени¤  идентификатора в случа¤х
		/// когда открыта запись определенной конфигураций.
		/// </summary>
		[Browsable(true)]
		[DisplayName("Идентификатор секции")]
		[Description("Идентификатор секции, которой принадлежит объект")]
		[Category("Разное")]
		[System.ComponentModel.Editor("Calculation.Controls.Converters.PartIdEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[SystemProperty]

		public int PartId {
			get { return partId; }
			set
			{
				if (part != null && part.Id != value)
					part = null;
				partId = value;

			}
		}

		/// <summary>
		/// ѕроизвольное значение характ;зующее объект в любой момент времени.
		/// ќриентировано дл¤ визуальных объектов.
		/// </summary>
		[Browsable(false)]
		public virtual object Tag { get { return tag; } set { tag = value; } }



		[DisplayName("Автор")]
		[Description("Пользователь создавший объект")]
		[Category("Разное")]
		[Browsable(true)]
		[TypeConverter(typeof(Calculation.Database.Service.UserConverter))]
		[System.ComponentModel.Editor("Calculation.Controls.Converters.EditUserEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[SystemProperty]

		public int OwnerId {
			get { return ownerId; }
			set { ownerId = value; }
		}

		[Browsable(false)]
		public User Owner {
			get
			{
				return DataSchema.Instance.AllUsers.FindById(OwnerId) as User;
			}
		}

		/// <summary>
		/// ѕозвол¤ет получить им¤ таблицы в которой хранитьс¤ данный тип объекта. Ќеобходимо переопределить
		/// дл¤ объектов дл¤ которых этот функционал поддерживаетс¤.
		/// </summary>
		/// <remarks>
		/// ѕереопредленный метод возвращает пустую строку, дл¤ корректного использовани¤ необходимо переопределить,
		/// иначе вместо выполнени¤ метода будет сгенерировано исключение <see cref="KernelException"/>.
		/// </remarks>
		[Browsable(false)]
		public virtual string TableName {
			get { return ""; }
		}

		/// <summary>
		/// ѕозвол¤ет получить им¤ счетчика, участвующего в формировании Id объекта. Ќеобходимо переопределить
		/// дл¤ объектов дл¤ которых этот функционал поддерживаетс¤.
		/// </summary>
		/// <remarks>
		/// ѕереопредленный метод возвращает пустую строку, дл¤ корректного использовани¤ необходимо переопределить,
		/// иначе вместо выполнени¤ метода будет сгенерировано исключение <see cref="KernelException"/>.
		/// </remarks>
		[Browsable(false)]
		public virtual string IDCounter {
			get { return ""; }
		}


		/// <summary>
		/// «начение идентификатора объекта не затронутого в данный относительного текущего положени¤ курсора
		/// при инициализации переопределенных вложенных объектов, выставл¤етс¤ путем вызова функции <see cref="CreateUserId">CreateUserId()</see>. “аким образом
		/// объект может определить принадлежность случа¤ам, когда загружен по ссылке. »зменение состо¤ни¤
		/// <see cref="LoadedUserId">LoadedUserId</see> не определено.
		///
		/// <b>—м. также</b> <see cref="CreateUserId">CreateUserId()</see>
		/// </summary>
		[Browsable(false)]
		[SystemProperty]
		public virtual int UserId {
			get { return userId; }
			set { userId = value; }
		}
		/// <summary>
		/// ѕризнак того, что необходимо отображить врем¤ создани¤.
		/// </summary>
		[Browsable(false)]
		public bool CaptionMode {
			get { return HasStatus(ObjectStatusValues.DBObject_CaptionMode); }
			set
			{
				SetStatus(ObjectStatusValues.DBObject_CaptionMode, value);
			}
		}

		/// <summary>
		/// ¬ыполн¤ет статическую проверку выполнени¤ каких либо действий над конкретным объектом текущим пользователем.
		/// </summary>
		/// <see cref="CanCreate">CanCreate</see>
		/// <see cref="CanSave">CanSave</see>
		/// <param name="mode">«апрошенное действие</param>
		/// <returns>
		/// <b>True</b> если действие доступно, в противном случае <b>False</b>.
		/// </returns>
		[Browsable(false)]
		public virtual Permissions GetPermission(User user)
		{
			// The base rule takes the user's own permissions as they are. Subtypes can narrow this
			// per record.
			return user.Permission;
		}

		[Browsable(false)]
		public virtual Permissions Permission {
			get
			{
				// Without a connector or current user, an empty Permissions is returned rather
				// than null.
				if (Connector == null)
					return new Permissions();
				if (Connector.CurrentUser == null)
					return new Permissions();
				return GetPermission(Connector.CurrentUser);
			}
		}


		/// <summary>
		/// ¬озвращает истину, если объект можно открыть дл¤ выполнени¤ поиска.
		/// </summary>
		/// <remarks>
		/// », следовательно, изменени¤, так как объект закрываетс¤ в момент блокировки.
		/// </remarks>
		/// <returns></returns>
		public virtual bool CanCheckOut()
		{

			// Check-out requires an existing record that no user holds, meaning UserId is 0.
			return ((UserId == 0) && (!IsNew));
		}
		/// <summary>
		/// ¬озвращает истину, если объект можно сохранить в базе данных т.е. изменить его свойства.
		/// </summary>
		/// <returns></returns>
		public virtual bool CanModify()
		{
			if (Connector == null)
				return false;
			if (Connector.CurrentUser == null)
				return false;

			// Modifying requires an undeleted record that is either new or held by the current
			// user.
			return ((UserId == Connector.CurrentUser.Id) || (IsNew)) && (!Deleted);
		}


		/// <summary>
		/// ¬озвращает истину, если объект можно открыть дл¤ выполнени¤ большинства операций,
		/// если изменени¤ свойств не предусмотрены конструкцией.
		/// </summary>
		/// <remarks>
		/// Ќе включает в себ¤ <see cref="DBObject.CanManualEdit"/>.
		/// </remarks>
		/// <returns></returns>
		public virtual bool CanEdit()
		{
			if (Connector == null)
				return false;
			if (Connector.CurrentUser == null)
				return false;

			return (!Deleted);
		}

		public virtual bool CanManualEdit()
		{
			return CanEdit();
		}

		public virtual bool CanDelete()
		{
			if (Connector == null)
				return false;
			if (Connector.CurrentUser == null)
				return false;

			return (!Deleted);
		}

		protected internal virtual void InitNewCore()
		{

			SetStatus(ObjectStatusValues.DBObject_IsNew, true);
			SetStatus(ObjectStatusValues.DBObject_IsChanged, true);
			SetStatus(ObjectStatusValues.DBObject_ChangeTime, true);

			// приводим новый объект к валидному состо¤нию
			Id = 0;
			// This requires a connector with a current user. Unlike the IsNew setter, it replaces
			// any existing OwnerId.
			OwnerId = Connector.CurrentUser.Id;
			if (part == null)
				this.Part = this.Part;
		}
		/// <summary>
		/// »нициализит объект так, будто он новый.
		/// </summary>
		/// <remarks>
		/// Ёто означает, что последующие вызовы метода <see cref="Save">Save()</see> функционируют так, будто объект сохран¤лс¤
		/// первый раз. “аким образом можно дублировать обьекты и войды. ≈сли объект был сохранен ранее то после его повторного сохранени¤
		/// он не будет сожержать всех ссылок на него. Ётот метод необходимо всегда использовать дл¤ переписывани¤ объекта под новым
		/// именем или новым идентификатором.
		/// </remarks>
		public virtual void InitNew()
		{
			InitNewCore();
		}

		[Browsable(false)]
		public virtual IDatabaseConnector Connector {
			get {
				// Without its own connector, a record uses the shared DatabaseHelper connector.
				// Setting null restores that fallback.
				if (connector == null)
					return DatabaseHelper.Connector;
				return connector;
			}
			set { connector = value; }
		}


		/// <summary>
		/// ¬озвращает характеристику объекта которой можно охватить все дочерние элементы.
		/// </summary>
		/// <remarks>
		/// «нчение этого свойства должно соответствовать значению всех дочерних объектов, что иначе говор¤
		/// объект должен предоставлять пользователю визуальный интерфейс дл¤ сущности вложенных объектов.
		/// Ёто свойство всегда не пустое и <b>Ќе содержит спецсимволов.</b>
		/// </remarks>
		[Browsable(false)]
		public virtual string Caption {
			get {
				return ToString();
			}
		}


		[Browsable(false)]
		public virtual string DebugCaption {
			get {
				// Loading is suppressed and the debug status is set while the caption is built.
				// The finally block restores both, so the debugger display cannot trigger loads.
				bool a = AutoLoad;
				try {

					AutoLoad = false;
					SetStatus(ObjectStatusValues.DBObject_DebugProperty, true);
					string rr =Caption;
					rr += " " + this.GetType().Name;
					return rr;
				}
				finally
				{
					AutoLoad = a;
					SetStatus(ObjectStatusValues.DBObject_DebugProperty, false);
				}
			}
		}



		[DebugProperty]
		public bool AllowEditing {
			get { return HasStatus(ObjectStatusValues.DBObject_AllowEditing); }
			set
			{
				SetStatus(ObjectStatusValues.DBObject_AllowEditing, value);
			}
		}

		[DebugProperty]
		public bool DisableEditing {
			get { return HasStatus(ObjectStatusValues.DBObject_DisableEditing); }
			set
			{
				SetStatus(ObjectStatusValues.DBObject_DisableEditing, value);
			}

		}

		public virtual void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
		{
			UserId = source.UserId;
			CaptionMode = source.CaptionMode;
			// The Id setter assigns dq directly, so copying never triggers id generation.
			Id = source.Id;
			ObjectId = source.ObjectId;
			OwnerId = source.OwnerId;
			PartId = source.PartId;
			// The copy itself must not leave the target marked changed. The status is cleared
			// directly, so this also works while changes are locked.
			SetStatus(ObjectStatusValues.DBObject_IsChanged, false);
		}

		public virtual void CopyDataReferences(DBObject source)
		{
			this.Part = source.Part;
		}


		public virtual string GetTypeName()
		{
			return null;
		}

		public virtual System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			((ILockChanged)this).LockChanged();
			try
			{
				ReadAttributes(reader);
				ReadElements(reader);
			}
			finally
			{
				((ILockChanged)this).UnlockChanged();
			}
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			WriteAttributes(writer);
			WriteElements(writer);
		}

		public virtual void ReadAttributes(System.Xml.XmlReader reader)
		{
			string strValue;


			strValue = reader.GetAttribute("UserId");
			if (strValue != null) UserId = Int32.Parse(strValue);

			strValue = reader.GetAttribute("CaptionMode");
			if (strValue != null) CaptionMode = Boolean.Parse(strValue);

			// Id, ObjectId, OwnerId and PartId are required. A missing attribute throws from Parse
			// or from the Guid constructor. UserId and CaptionMode are optional, matching
			// WriteAttributes, which omits them at their defaults.
			Id = Int32.Parse(reader.GetAttribute("Id"));
			ObjectId = new Guid(reader.GetAttribute("ObjectId"));
			OwnerId = Int32.Parse(reader.GetAttribute("OwnerId"));
			PartId = Int32.Parse(reader.GetAttribute("PartId"));
		}

		public void ReadElements(System.Xml.XmlReader reader)
		{

			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				while (reader.NodeType == XmlNodeType.Element)
				{
					string element = reader.LocalName;

					ReadElement(reader);

					// This consumes an empty element that ReadElement left unread. Otherwise the
					// loop would see the same element again.
					if (reader.IsEmptyElement)
						if (reader.LocalName == element)
							reader.ReadStartElement();

				}

				if (reader.NodeType == XmlNodeType.EndElement) reader.ReadEndElement();
			}
		}

		public virtual void WriteAttributes(System.Xml.XmlWriter writer)
		{
			if (UserId != 0) writer.WriteAttributeString("UserId", UserId.ToString());
			if (CaptionMode) writer.WriteAttributeString("CaptionMode", CaptionMode.ToString());

			writer.WriteAttributeString("Id", Id.ToString());
			writer.WriteAttributeString("ObjectId", ObjectId.ToString());
			writer.WriteAttributeString("OwnerId", OwnerId.ToString());
			writer.WriteAttributeString("PartId", PartId.ToString());
		}

		public virtual void WriteElements(XmlWriter writer)
		{

			// The FieldChanges element is written only when the log is non-empty. ReadElement
			// restores it through AddChange with load set.
			if (Changes.Count > 0)
			{
				writer.WriteStartElement("FieldChanges");
				Changes.WriteXml(writer);
				writer.WriteEndElement();
			}


		}



		#region Serialization
		// SerializationInfo and StreamingContext are defined in System.Runtime.Serialization.
		protected DBObject(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			SetObjectData(info, context);
		}

		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// A row class of a part travels by its part type name, as in DBObjectList: the formatter binds
			// Part_<id> by name to the copy loaded first, which lacks the chapters added since.
			if (GetTypeName() != null)
			{
				info.SetType(typeof(PartObject));
				info.AddValue("PartTypeName", GetTypeName());
			}
			using (SerializationWriter writer = SerializationWriter.GetWriter(100))
			{
				writer.WriteRemotableObject(this);
				writer.AddToInfo(info);
			}
		}

		/// <summary>
		/// Stands for a row of a part class in the formatter's stream; the row is made from the newest
		/// class of that part type name.
		/// </summary>
		[Serializable]
		private class PartObject : ISerializable, IObjectReference
		{
			private DBObject obj;

			private PartObject(SerializationInfo info, StreamingContext context)
			{
				obj = (DBObject)Activator.CreateInstance(DataTypes.GetPartType(info.GetString("PartTypeName")));
				obj.SetObjectData(info, context);
			}

			public object GetRealObject(StreamingContext context)
			{
				return obj;
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
			}
		}

		public virtual void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			IRemotable remote = this;
			((ILockChanged)this).LockChanged();
			using (SerializationReader reader = SerializationReader.GetReader(info))
			{
				reader.ReadObject(remote);
			}
			((ILockChanged)this).UnlockChanged();
		}

		public virtual void Write(SerializationWriter writer)
		{
			// The leading version byte is always 1. Read decides which fields are present from
			// readVersion, not from this byte.
			byte version = 1;
			writer.Write(version);
			writer.Write(CaptionMode);
			writer.Write(UserId);
			writer.Write(Id);
			writer.Write(ObjectId);
			writer.Write(OwnerId);
			int ppId = PartId;
			writer.Write(ppId);
			writer.Write(IsNew);

			int ch = 0;

			if (changes != null)
				ch = changes.Count;
			// The count is written even when there are no changes (0), so the reader can always
			// read an Int32 at this position.
			writer.Write(ch);

			if (ch > 0)
			{
				foreach (FieldChange change in changes.Values)
				{
					writer.Write(change.Name);
					writer.Write(change.OldValue);
					writer.Write(change.NewValue);
				}
			}

		}

		public virtual void Read(SerializationReader reader)
		{
			byte version = 0;
			// Binary layout written by Write is: version byte, CaptionMode, UserId, Id, ObjectId,
			// OwnerId, PartId, IsNew, then a change count followed by name/old/new string triples.
			// Reading is gated on readVersion: the leading byte is read only when readVersion is
			// above 9, IsNew only above 1, and the change list only above 10. Write always emits
			// the full current layout, so a stream read with a lower readVersion leaves unread
			// bytes behind.
			if (readVersion > 9)
			{
				version = reader.ReadByte();
			}
			CaptionMode = reader.ReadBoolean();

			UserId = reader.ReadInt32();
			Id = reader.ReadInt32();
			ObjectId = reader.ReadGuid();
			OwnerId = reader.ReadInt32();
			int ppId = reader.ReadInt32();
			PartId = ppId;
			// ResetChanged runs before IsNew and the change list are read. It clears IsChanged,
			// clears IsNew when not on the server, and drops changes for a remote connector. The
			// following reads then set IsNew and rebuild the change log from the stream.
			ResetChanged();

			if (readVersion > 1)
				SetStatus(ObjectStatusValues.DBObject_IsNew, reader.ReadBoolean());

			// The change list is loaded through AddChange, which returns early while IsNew is set.
			// A record read as new therefore loses any stored field changes.
			if (readVersion > 10)
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string name = reader.ReadString();
					string oldv = reader.ReadString();
					string newv = reader.ReadString();
					AddChange(name, oldv, newv, true);
				}
			}


		}

		public virtual void ReadElement(System.Xml.XmlReader reader)
		{
			string LocalName = reader.LocalName;
			switch (LocalName)
			{
				case "FieldChanges":
					FieldChangeList changes = new FieldChangeList();
					changes.ReadXml(reader);
					foreach (FieldChange change in changes)
					{
						AddChange(change.Name, change.OldValue, change.NewValue, true);
					}
					break;
				default:
					reader.Skip();
					break;
			}


		}

		#endregion

		event ShowProperty_EventHandler IVisualProperties.ShowProperty {
			add
			{
				SetEvent(typeof(ShowProperty_EventHandler),
					Delegate.Combine(GetEvent(typeof(ShowProperty_EventHandler)), value));
			}
			remove
			{
				SetEvent(typeof(ShowProperty_EventHandler),
					Delegate.Remove(GetEvent(typeof(ShowProperty_EventHandler)), value));
			}
		}

		void IVisualProperties.OnShowProperty(ShowProperty_EventArgs e)
		{
			ShowProperty_EventHandler handler = GetEvent(typeof(ShowProperty_EventHandler)) as ShowProperty_EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}



		/// <summary>
		/// ¬озвращает или задает версию данных.
		/// </summary>
		/// <remarks>
		/// ¬ерси¤ определ¤ет класс который должен сформировать объект.
		/// </remarks>
		int IRemotable.Version { get { return RemotableVersion; } }

		[Browsable(false)]
		protected int RemotableVersion {
			// This is the version reported through IRemotable. Read compares readVersion against
			// 1, 9 and 10, so raising this number must keep those thresholds in step with the
			// layout that Write produces.
			get { return 11; }
		}

		int IRemotable.ReadVersion {
			get
			{
				// A readVersion of 0 means "not set" and reports the current RemotableVersion,
				// which is 11, so all version gates in Read pass. The setter narrows the value to
				// a byte, so any value above 255 wraps.
				if (readVersion == 0) return ((IRemotable)this).Version; else return readVersion;
			}
			set { readVersion = (byte)value; }
		}


		public virtual object Clone(bool initNew = false, bool setchanged = false)
		{
			// The clone is locked while being filled, so the copy does not log field changes or
			// raise Changed.
			DBObject dbClone = this.GetType().NewInstance() as DBObject;



			((ILockChanged)dbClone).LockChanged();
			try
			{
				dbClone.Connector = this.Connector;

				dbClone.CopyDataFields(this, initNew ? CopyFieldsMode.VoidCopying : CopyFieldsMode.Copy);

				// The copy first takes every field, including Id and ObjectId. It then becomes a
				// new record whose Id and UserId are reset to 0, while ObjectId still equals the
				// source's.
				if (initNew)
				{
					dbClone.InitNewCore();
					dbClone.UserId = 0;
					dbClone.Id = 0;
				}
				else
				{
					if (!setchanged)
						dbClone.ResetChanged();
					else
					{
						// With setchanged, the clone mirrors the source's new and changed flags
						// rather than being reset. The change-time flag is always set.
						dbClone.SetStatus(ObjectStatusValues.DBObject_IsNew, this.IsNew);
						dbClone.SetStatus(ObjectStatusValues.DBObject_IsChanged, this.IsChanged);
						dbClone.SetStatus(ObjectStatusValues.DBObject_ChangeTime, true);

					}
				}
			}
			finally
			{
				((ILockChanged)dbClone).UnlockChanged();
			}
			return dbClone;
		}

		#region IConvertible implementation

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в указанном формате,
		/// функци¤ не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—ылка на интерфейс преобразовани¤, не используетс¤.</param>
		/// <returns><b>Nothing</b></returns>
		TypeCode IConvertible.GetTypeCode()
		{
			return TypeCode.Object;
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в логическом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в 8ми битном беззнаковом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		byte IConvertible.ToByte(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в байтовом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		char IConvertible.ToChar(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в формате <see cref="DateTime"/>,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в дес¤тичном формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в формато с плавающей точкой,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		double IConvertible.ToDouble(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в 16ти битном знаковом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		short IConvertible.ToInt16(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в 32ти битном знаковом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		int IConvertible.ToInt32(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в 64ти битном знаковом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		long IConvertible.ToInt64(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в беззнаковом байтовом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> формат с плавающей точкой одинарной точности,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		float IConvertible.ToSingle(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в строковом формате,
		/// поддерживаетс¤ <see cref="Caption"/>.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		string IConvertible.ToString(IFormatProvider provider)
		{
			return ToString();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в формате указанного класса,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		object IConvertible.ToType(System.Type conversionType, IFormatProvider provider)
		{
			return this;
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в 16ти битном беззнаковом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в 32ти битном беззнаковом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// ¬ыполн¤ет преобразование объекта <see cref="DBObject"/> в 64ти битном беззнаковом формате,
		/// не поддерживаетс¤.
		/// </summary>
		/// <param name="provider">—сылка на интерфейс преобразовани¤, не используетс¤.</param>
		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			throw new NotImplementedException();
		}
		#endregion

		void ILockChanged.LockChanged()
		{
			// This is a nesting counter held in a byte. Each lock needs a matching unlock, and
			// unlocking at zero does nothing. More than 255 nested locks wrap the counter back to
			// zero.
			lockedChanged++;
		}

		void ILockChanged.UnlockChanged()
		{
			if (lockedChanged > 0)
				lockedChanged--;

		}


		bool ILockChanged.IsChangedLock {
			get { return lockedChanged != 0; }
		}
		object ICloneable.Clone()
		{
			return Clone();
		}
		bool IDBObject.Exist {
			get { return !IsNew; }
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		protected virtual void Dispose()
		{

			// Disposing drops the change log and references, so further use falls back to the
			// shared connector.
			ResetChanges();

			connector = null;
			contentObjectRow = null;
			part = null;
		}


		[DebugProperty]
		public FieldChangeList Changes {
			get
			{
				// The list returned is a fresh copy every time, so adding to it does not alter the
				// record's log.
				if (changes == null)
					return new FieldChangeList();

				else
				{
					FieldChangeList list = new FieldChangeList();
					foreach (FieldChange change in changes.Values)
						list.Add(change);
					return list;
				}
			}
		}

		protected void AddChange(string name, string oldValue, string newValue, bool load)
		{
			if (IsNew)
				return;

			// A repeated change to the same field keeps the first OldValue and replaces only
			// NewValue. The log therefore always holds the value from before the first edit. For
			// example, setting 5 → 7 → 9 stores old "5", new "9".
			FieldChange change = GetChange(name);

			if (change != null)
				change.NewValue = newValue;
			else
			{
				if (changes == null)
					changes = new Dictionary<string, FieldChange>();

				change = new FieldChange();
				change.Name = name;
				change.OldValue = oldValue;
				change.NewValue = newValue;

				changes[name] = change;
			}
		}

		protected void ResetChanges()
		{
			this.changes = null;
		}

		public FieldChange GetChange(string name)
		{
			FieldChange change = null;
			if (changes != null)
			{
				if (!changes.TryGetValue(name, out change))
				{
					return null;
				}
			}

			return change;
		}

		private ContentObjectRow contentObjectRow;
		private Part part;
		private object tag;
		private IDatabaseConnector connector;
		private byte lockedChanged = 0;             // ѕризнак блокировки изменени¤ свойств объекта
		private Dictionary<Type, Delegate> events = null;
		protected int dq = 0;
		private int unigueId = 0;
		private Guid objId = Guid.Empty;
		private int ownerId = 0;

		private int userId = 0;
		protected byte readVersion = 0;
		private Dictionary<string, FieldChange> changes = null;

	}
}
