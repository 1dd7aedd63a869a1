/*
 * Gathers a base row and every row and link reached from it into one per-instance DBCache, so each
 * object is held there once and other objects are pointed at that shared instance. AddAllRows and
 * AddAllLinks are the merge points: an incoming object is looked up by ObjectId, and if a cached
 * instance exists the incoming data is copied into it and the cached instance is returned; merged
 * objects are bound to this content with AutoLoad off, and their child rows and links are merged
 * recursively. The need-object, need-links and child-row handlers feed on-demand loads back
 * through those two methods and resolve substitutions through wrappersRows and wrappersRows1. Load
 * fills the cache from key chapters, substitutes, coefficients, documents and links, while Save,
 * ResetChanged, SetLevel, SetKolvo and CreateFullClone walk the gathered tree. A content row with
 * ParentContentRow set forwards merging to its parent, and most of its handlers return early.
 */
namespace Calculation.Database
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;

	using Calculation;
	using Calculation.Database;
	using Calculation.Database.Service;
	using Calculation.Service;


	// Класс, предназначенный для создания контентов из элементов таблиц базы данных
	public class ContentObjectRow : Row, ICoefficients, IDisposable
	{
		/// <summary>
		/// As-of date passed to link and object loads and to child-row queries; set by the
		/// constructor.
		/// </summary>
		public DateTime ActualDate;

		private bool cacheMode = false;
		/// <summary>
		/// Set by CreateCache; while true, Dispose only unbinds the cached rows and links and does
		/// not dispose them.
		/// </summary>
		public bool CacheMode
		{
			get
			{
				return cacheMode;
			}
			set
			{
				cacheMode = value;
			}
		}

		// Дополнительные объекты верхнего уровня контента
		private List<ContentObjectRow> childContentRows = new List<ContentObjectRow>();

		// Родительский контентный элемент, если контентный элемент дочерний
		private ContentObjectRow parentContentRow = null;

		// Строка, данные из которой копируем
		private Row baseRow = null;

		// Предназначадля для указания интерфейсу отображать или нет информацию
		public bool ShowInfo = false;

		// Предназначен для указания старый или новый расчет цены
		public bool? C1Cena = null;

		/// <summary>
		/// Local dirty flag; the Changed getter combines it with BaseRow.IsChanged.
		/// </summary>
		private bool changed = false;

		/// <summary>
		/// When false, Save returns false without saving anything; LoadObject sets it from its edit
		/// argument.
		/// </summary>
		public bool Edit = true;

		/// <summary>
		/// Suppresses change notifications through ILockChanged: OnObjectChanged and
		/// OnObjectStructureChanged check IsChangedLock and drop events while it is held. Each call
		/// must be paired with UnlockChange.
		/// </summary>
		public void LockChange()
		{
			((global::Calculation.Interfaces.ILockChanged)this).LockChanged();
		}

		public void UnlockChange()
		{
			((global::Calculation.Interfaces.ILockChanged)this).UnlockChanged();
		}

		/// <summary>
		/// Only adds to the list; ParentContentRow of the added row is not set here.
		/// </summary>
		public void AddChildContentRow(ContentObjectRow row)
		{
			ChildContentRows.Add(row);
		}

		public void RemoveChildContentRow(ContentObjectRow row)
		{
			ChildContentRows.Remove(row);
		}

		public List<ContentObjectRow> ChildContentRows
		{
			get
			{
				return childContentRows;
			}
			set
			{
				childContentRows = value;
			}
		}

		/// <summary>
		/// When set, AddAllRows and AddAllLinks forward to the parent and most event handlers
		/// return at once, so objects end up in the parent's cache.
		/// </summary>
		public ContentObjectRow ParentContentRow
		{
			get
			{
				return parentContentRow;
			}
			set
			{
				parentContentRow = value;
			}
		}

		/// <summary>
		/// Set by the constructor and replaced in Load by the cached instance that AddAllRows
		/// returns for it.
		/// </summary>
		public Row BaseRow
		{
			get
			{
				return baseRow;
			}
		}

		//Если подгружается запись из кеша то 
		private bool lockLoadChildRows = false;
		/// <summary>
		/// While true, obj_NeedChildRows returns without supplying rows; AddAllRows and
		/// ResetChanged set it around their recursion into child rows and then restore the previous
		/// value.
		/// </summary>
		public bool LockLoadChildRows
		{
			get
			{
				return lockLoadChildRows;
			}
			set
			{
				lockLoadChildRows = value;
			}
		}

		/// <summary>
		/// True when either the local flag or the base row is dirty. Setting false also clears
		/// BaseRow.IsChanged; setting true raises Modified on every assignment, even if already
		/// true.
		/// </summary>
		public bool Changed
		{
			get
			{
				return changed || BaseRow.IsChanged;
			}

			set
			{
				changed = value;
				if (!value)
					BaseRow.IsChanged = false;
				else
					OnModified(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Looks up the per-content index keyed by id and chapter type; returns null when the pair
		/// is absent.
		/// </summary>
		public ObjectBase FindRowById(string chapter, int id)
		{
			ObjectBase result = null;
			if (DBCache.allRowsId.TryGetValue(new IdStruct(id, chapter), out result))
			{
				return result;
			}
			else
			{
				return null;
			}

		}
		public ObjectBase FindRowByObjectId(Guid objectId)
		{
			return DBCache.FindRowByObjectId(objectId);

		}
		public ObjectBase FindRowByProductId(Guid productId)
		{
			return DBCache.FindRowByProductId(productId);
		}
		public BaseLink FindLinkByObjectId(Row parentRow, Guid objectId)
		{
			return DBCache.FindLinkByObjectId(parentRow, objectId);
		}
		public BaseLink FindLinkByObjectId(Guid objectId)
		{
			return DBCache.FindLinkByObjectId(objectId);
		}
		/// <summary>
        /// Функция возвращает не заменяемую запись по ссылке, если есть замена в контенте
        /// </summary>
        /// <param name="lnk"></param>
        /// <returns></returns>
        public ObjectBase GetSubstitution(Link lnk)
        {
            // The owner row's product wins over the Guid.Empty fallback entry. Example: with
            // wrappersRows1[T] = {Empty: s1} for the child's product T, s1 is returned; if it also
            // holds P: s2 and the link's owner row has product P, s2 is returned. Null is returned
            // when T has no entry.
            if (lnk == null || lnk.Row == null) return null;

            Guid izdelieId = lnk.Row.ProductId;
            Row subst = null;
            // ищем подстановки по изделию и элементу
            if (wrappersRows1.ContainsKey(lnk.ChildRow.ProductId))
            {
                if (wrappersRows1[lnk.ChildRow.ProductId].ContainsKey(izdelieId))
                    subst = wrappersRows1[lnk.ChildRow.ProductId][izdelieId] as Row;
                else if (wrappersRows1[lnk.ChildRow.ProductId].ContainsKey(Guid.Empty))
                    subst = wrappersRows1[lnk.ChildRow.ProductId][Guid.Empty] as Row;
            }
            // возвращаем запись
            return subst;
        }
		/// <summary>
		/// With reset false the link is tied to this content and AutoLoad is turned off; reset true
		/// undoes both.
		/// </summary>
		private void SetEvents(BaseLink lnk, bool reset)
		{
			if (!reset)
			{
				lnk.ContentObjectRow = this;
				lnk.AutoLoad = false;
			}
			else
			{
				lnk.ContentObjectRow = null;
				lnk.AutoLoad = true;
			}
		}

		/// <summary>
		/// Same binding as for links: reset false ties the row to this content with AutoLoad off,
		/// reset true detaches it and turns AutoLoad back on.
		/// </summary>
		private void SetEvents(Row obj, bool reset)
		{
			if (!reset)
			{
				obj.ContentObjectRow = this;
				obj.AutoLoad = false;
			}
			else
			{
				obj.ContentObjectRow = null;
				obj.AutoLoad = true;
			}
		}



		/// <summary>
		/// Returns the instance callers must use from now on: either obj itself, newly registered,
		/// or the cached instance with the same ObjectId after obj's data has been copied into it.
		/// setToDBcache false skips registering a previously unknown object.
		/// </summary>
		public ObjectBase AddAllRows(ObjectBase obj, bool reload = true, bool setToDBcache = true)
		{
			// A null argument is rejected before anything is changed.
			if (obj == null)
				throw new ArgumentException("obj");
			// A child content never keeps its own copies, so the parent's cache stays the single
			// place for each object.
			if (ParentContentRow != null)
			{
				return ParentContentRow.AddAllRows(obj, reload, setToDBcache);
			}
			obj.AutoLoad = false;
			obj.AllowEditing = false;
			// Captured before merging; when a cached instance exists, an uncached incoming object
			// still counts as new and its children are merged below.
			bool cached = obj.Cached;


			// Проверяем есть ли объект в контенте
			ObjectBase baseObj;
			baseObj = FindRowByObjectId(obj.ObjectId);
			bool newObj = true;

			if (baseObj == null)
			{
				// добавляем объект в глобальный словарь
				if (setToDBcache)
				{		
					this.DBCache.AddObject(obj);

				}
				// Both signs of Id are accepted as a parent match. Example: with Id 42, a
				// ParentObjId of 42 or -42 attaches the object to BaseRow; a content with Id 0
				// attaches nothing here.
				if (Id != 0 && (obj.ParentObjId == Id || obj.ParentObjId == -Id))
				{
					obj.ParentObject = BaseRow;
				}


			}
			else
			{
				// если объект существует то записываем в него данные глобальной записи
				newObj = !cached;
				if (reload)
				{
					
					// The cached instance is detached before the copy and bound again below,
					// because reload makes newObj | reload true.
					if (baseObj is Row) SetEvents(baseObj as Row, true);
					// Если не один и тот же объект
					if (!ReferenceEquals(baseObj, obj))
					{
						((global::Calculation.Interfaces.ILockChanged)baseObj).LockChanged();
						try
						{
							baseObj.CopyDataFields(obj, CopyFieldsMode.Copy);
								
						}
						finally
						{
							((global::Calculation.Interfaces.ILockChanged)baseObj).UnlockChanged();
							
						}
						baseObj.IsNew = obj.IsNew;
						baseObj.IsChanged = obj.IsChanged;
					}

				}
				// From here on obj refers to the cached instance, which is what the caller
				// receives.
				obj = baseObj;


			}
			// если объект добавлен или обновлен то обновляем данные

			if (newObj | reload)
			{
				if (obj is Row) SetEvents(obj as Row, false);
			}

			if (newObj)
			{
				// Repeats the parent attachment by BaseRow.Id for objects treated as new,
				// including cached instances reached through an uncached object.
				if (obj.ParentObjId != 0 && obj.ParentObjId == BaseRow.Id)
				{
					obj.ParentObject = BaseRow;
				}

				// если в записи имеются дочерние записи или записи по ссылкам то при помощи рекурсии и их добавляем 
				if (obj is Row)
				{
					Row dl = obj as Row;
					// New rows merge their own links and child rows with reload true; rows seen
					// for the first time merge them with reload false. An already cached, not new
					// row skips this recursion. LockLoadChildRows keeps obj_NeedChildRows from
					// supplying rows while the child list is walked.
					if (obj.IsNew)
					{
						if (dl.ownLinksInternal != null && dl.ownLinksInternal.Count > 0)
							AddAllLinks(obj as Row, dl.ownLinksInternal, null, true);
						bool prevLock = LockLoadChildRows;
						LockLoadChildRows = true;
						if (dl.childRowsInternal != null && dl.childRowsInternal.Count > 0)
							AddAllChildRows(obj as Row, dl.childRowsInternal,true);
						LockLoadChildRows = prevLock;
					}
					else if (baseObj == null)
					{
						if (dl.ownLinksInternal != null && dl.ownLinksInternal.Count > 0)
							AddAllLinks(obj as Row, dl.ownLinksInternal, null, false);
						bool prevLock = LockLoadChildRows;
						LockLoadChildRows = true;
						if (dl.childRowsInternal != null && dl.childRowsInternal.Count > 0)
							AddAllChildRows(obj as Row, dl.childRowsInternal,false);
						LockLoadChildRows = prevLock;
					}
				}
			}
			// The Loaded flag is set on the returned instance in every case, which later makes
			// cachedRow_NeedObject prefer the cache.
			obj.SetFlag(ObjectFlagsTemp.Loaded);
				
			return obj;	
		}

		/// <summary>
		/// Returns the cached instances of childs in the same order; two entries with one ObjectId
		/// both come back as the same instance. A row with Id 0 gets its input list back unmerged.
		/// </summary>
		public ObjectBaseList AddAllChildRows(ObjectBase row, ObjectBaseList childs, bool reload)
		{
			if (row != null && row.Id == 0)
				return childs;
			ObjectBaseList result = new ObjectBaseList();
			bool needLoad = true;
			if (needLoad)
			{
				
				// AutoLoad is switched off on every child before any of them is merged.
				foreach (ObjectBase obj in childs)
				{
					obj.AutoLoad = false;
				}
				foreach (ObjectBase obj in childs)
				{
					

					ObjectBase oobj = AddAllRows(obj, reload);
					result.Add(oobj);
				}
			}
			
			return result;
		}
		/// <summary>
		/// Supplies child rows to a row on request. Non-document rows take them from rows already
		/// in the cache of the loaded chapters whose ParentObjId matches. Document rows query each chapter in the row's
		/// loaded-chapters list. Nothing is supplied while LockLoadChildRows is set.
		/// </summary>
		internal void obj_NeedChildRows(object sender, NeedChildRowsEventArgs e)
		{
			ObjectBaseList rows = null;
			if (lockLoadChildRows)
				return;
			// The sender is treated as a Row; for non-document chapters, rows are taken only from
			// what the cache already holds.
			Row obj = e.Object as Row;
			if (!obj.ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.IsDocument))
			{
				if (obj.ChapterElement.OptimizationOptions.LoadedChaptersList != null && obj.ChapterElement.OptimizationOptions.LoadedChaptersList.Length != 0)
				{
					// Handled when the row has an Id and no objects were supplied yet, or when its
					// child rows are not flagged loaded. Example: Id 5 with e.Objects null is
					// handled; Id 0 whose status is already loaded is left alone.
					if ((!(obj.Id == 0 || e.Objects != null)) || !obj.HasStatus(ObjectStatusValues.Row_ChildRowsLoaded))
					{
						e.Handled = true;
						rows = new ObjectBaseList();
						foreach (ObjectBase dbObj in DBCache.Objects.Values)
						{
							// Cached rows qualify only if their ParentObjId equals the row's Id
							// and their chapter type is in the loaded-chapters list; they are
							// merged without re-adding to the cache.
							if (dbObj.ParentObjId == obj.Id && dbObj is Row && Array.IndexOf(obj.ChapterElement.OptimizationOptions.LoadedChaptersList, ((Row)dbObj).ChapterElement.Type) >= 0)
							{
								ObjectBase oobj = AddAllRows(dbObj, false, false);
								rows.Add(oobj);
							}
						}

						e.Objects = rows;
					}
				}
			}
			else
			{
				// For documents, supplied objects with the loaded status already set are kept as
				// they are.
				if (e.Objects == null || !obj.HasStatus(ObjectStatusValues.Row_ChildRowsLoaded))
					e.Handled = true;
				else
					return;
				// An Id of 0, an empty chapter list or SuspendLoad each yield an empty list that
				// is still marked handled, so no query runs.
				if (obj.Id != 0)
				{
					if (obj.ChapterElement.OptimizationOptions.LoadedChaptersList != null && obj.ChapterElement.OptimizationOptions.LoadedChaptersList.Length != 0)
					{
						if (!SuspendLoad)
						{
							rows = new ObjectBaseList();
							foreach (string chapter in obj.ChapterElement.OptimizationOptions.LoadedChaptersList)
							{
								BaseChapter ch = obj.Part.FindChapter(chapter);
								if (ch != null)
								{
									// One query per listed chapter selects rows by ParentObjId,
									// using the row's connector and its ActualDate.
									Query query = new Query(new FieldCondition[] { new FieldCondition(Fields.ParentObjId, LogicalOperators.NONE, RelationalOperators.Equal, obj.Id) }, null, null, obj.ObjectType);
									query.Connector = obj.Connector;
									query.DateTime = obj.ActualDate;
									ObjectBaseList lrows = ch.LoadRows(query);
									foreach (ObjectBase lrow in lrows)
									{
										ObjectBase loaded = AddAllRows(lrow, false);
										rows.Add(loaded);
									}
								}
							}
						}
						else
							rows = new ObjectBaseList();
					}
					else
						rows = new ObjectBaseList();
				}
				else
					rows = new ObjectBaseList();

				// Loaded rows are attached to the requesting row and merged again; the second
				// merge finds them in the cache and returns the same instances.
				foreach (ObjectBase dbObj in rows)
				{
					dbObj.ParentObject = obj;
				}
				AddAllChildRows(obj, rows, false);
				e.Objects = rows;
			}

		}

		internal void obj_ChildRowRemoved(object sender, ChildRowRemovedEventArgs e)
		{
		}

		/// <summary>
		/// Only row senders are handled, and a child content leaves this to its parent; the merged
		/// result is discarded, so the row keeps the instance it was given.
		/// </summary>
		internal void obj_ChildRowAdded(object sender, ChildRowAddedEventArgs e)
		{
			Row row = sender as Row;
			if (row != null)
			{
				if (ParentContentRow != null)
				{
					return;
				}
				AddAllRows(e.Object);
			}
		}

		/// <summary>
		/// Forwards the structure change with the sender as subject; Changed is set unless
		/// notifications are locked.
		/// </summary>
		internal void obj_StructureChanged(object sender, EventArgs e)
		{
			OnObjectStructureChanged(new StructureChangedEventArgs(sender as DBObject));
		}

		/// <summary>
		/// When a property receives an object that the cache already holds under another instance,
		/// the property is rewritten to the cached instance; the write can raise this event again,
		/// but then AddAllRows returns the same reference and nothing more is written.
		/// </summary>
		internal void obj_PropertyChanged(object sender, IsChanged_EventArgs e)
		{
			if (e.PropertyName != null)
			{
				IElementWithProperties obj = sender as IElementWithProperties;
				ObjectBase value = e.NewValue as ObjectBase;
				if (value != null)
				{
					ObjectBase oobj = AddAllRows(value, false);
					if (!ReferenceEquals(oobj, value))
						obj[e.PropertyName] = oobj;
				}

			}
		}

		internal void obj_Changed(object sender, IsChanged_EventArgs e)
		{
			OnObjectChanged(new ObjectChangedEventArgs(sender as DBObject));
		}
		/// <summary>
		/// The whole OwnLinks list is merged again with reload true, so the cache and the
		/// applicability index match the remaining links; the structure event is raised even for
		/// child contents.
		/// </summary>
		internal void obj_LinkRemoved(object sender, LinkRemovedEventArgs e)
		{
			Row row = sender as Row;
			if (row != null)
			{
				if (ParentContentRow == null)
				{
					AddAllLinks(row, row.OwnLinks, null, true);
				}
			}

			OnObjectStructureChanged(new StructureChangedEventArgs(sender as DBObject));
		}


		/// <summary>
		/// Backing delegate for ObjectChanged; raised only from OnObjectChanged.
		/// </summary>
		private ObjectChangedEventHandler objectChanged;
		public event ObjectChangedEventHandler ObjectChanged
		{
			// добавляем и удаляем обработчики
			add { objectChanged += value; }
			remove { objectChanged -= value; }
		}

		/// <summary>
		/// Locked notifications are dropped, not queued; setting Changed to true also raises
		/// Modified before ObjectChanged.
		/// </summary>
		protected virtual void OnObjectChanged(ObjectChangedEventArgs e)
		{
			if (!((global::Calculation.Interfaces.ILockChanged)this).IsChangedLock)
			{
				Changed = true;
				if (objectChanged != null) objectChanged(this, e);
			}
		}




		/// <summary>
		/// Static, so every instance's Load calls the handlers with that instance as sender;
		/// handlers stay referenced until removed.
		/// </summary>
		private static event EventHandler loadevent;
		public static event EventHandler BeforeLoadObject
		{
			// добавляем и удаляем обработчики
			add { loadevent += value; }
			remove { loadevent -= value; }
		}

		/// <summary>
		/// Called first in Load, before any rows are merged.
		/// </summary>
		private static void OnLoadObject(ContentObjectRow row)
		{
			if (loadevent != null) loadevent(row, EventArgs.Empty);
		}


		private ObjectStructureChangedEventHandler structureChanged;
		public event ObjectStructureChangedEventHandler ObjectStructureChanged
		{
			// добавляем и удаляем обработчики
			add { structureChanged += value; }
			remove { structureChanged -= value; }
		}

		/// <summary>
		/// Raises the structure event with BaseRow as subject.
		/// </summary>
		public void NotifyStructureChanged()
		{
			OnObjectStructureChanged(new StructureChangedEventArgs(BaseRow));
		}

		/// <summary>
		/// Same lock check as OnObjectChanged; Modified fires before ObjectStructureChanged.
		/// </summary>
		protected virtual void OnObjectStructureChanged(StructureChangedEventArgs e)
		{
			if (!((global::Calculation.Interfaces.ILockChanged)this).IsChangedLock)
			{
				Changed = true;
				if (structureChanged != null) structureChanged(this, e);
			}

		}
		// Событие изменения свойства, используется в интерфейсе ContentCommands.



		private EventHandler modified;
		/// <summary>
		/// Raised by the Changed setter each time it is set to true.
		/// </summary>
		public event EventHandler Modified
		{
			// добавляем и удаляем обработчики
			add { modified += value; }
			remove { modified -= value; }
		}

		protected virtual void OnModified(EventArgs e)
		{
			if (modified != null) modified(this, e);
		}

		/// <summary>
		/// Merges a row's link list into the cache and returns the list now registered for that
		/// row. With link null every link is processed; otherwise only that one. reload re-indexes
		/// processed links in applicabilityLinks and re-merges their child rows.
		/// </summary>
		public LinkList AddAllLinks(ObjectBase row, LinkList lnks, Link link, bool reload)
		{
			if (ParentContentRow != null)
			{
				return ParentContentRow.AddAllLinks(row, lnks, link, reload);
			}
			LinkList oldLinks = null;
			if (row != null)
				oldLinks = DBCache.GetLinks(row as Row);


			bool newLinks = true;
			{
				foreach (BaseLink baseLnk in lnks)
				{
					baseLnk.AutoLoad = false;
				}
				LinkList forRemove = new LinkList();
				LinkList baseLinks = lnks;
				// Only a full-list merge reparents the list to the row.
				if (link == null) 
					baseLinks.Parent = row;

				// A missing or different registered list is replaced by the incoming one, and
				// newLinks stays true so every targeted link is processed.
				if (row != null && (oldLinks == null || !ReferenceEquals(baseLinks , oldLinks)))
				{
					DBCache.SetLinks(row as Row, baseLinks);
					oldLinks = baseLinks;
				}
				else
				{
					newLinks = false;
					// With reload each targeted link is detached and pulled out of the
					// applicability index and remembered in forRemove, so the loop below puts it
					// back once instead of twice.
					if (reload)
					{
						foreach (BaseLink lnk in oldLinks)
						{
							lnk.AutoLoad = false;
							lnk.AllowEditing = false;
							if (link == null || lnk == link)
							{
								SetEvents(lnk, true);
								// The applicability dictionary itself serves as the lock object,
								// both here and below.
								lock (DBCache.applicabilityLinks)
								{
									if (DBCache.applicabilityLinks.ContainsKey(lnk.ChildRowId))
										if (DBCache.applicabilityLinks[lnk.ChildRowId].Contains(lnk))
										{
											forRemove.Add(lnk);
											DBCache.applicabilityLinks[lnk.ChildRowId].Remove(lnk);
										}
								}
							}
						}
						if (!ReferenceEquals(baseLinks, oldLinks))
						{
							LinkList oldList = new LinkList();
							oldList.AddRange(baseLinks);
							oldLinks.Clear();
							oldLinks.AddRange(oldList);
						}
						// After a reload, every targeted link is processed again in the loop
						// below.
						newLinks = true;
					}
				}
				// Если готовый список не передается то создаем новый
				if (oldLinks == null)
					oldLinks = baseLinks;
				// Проходим по ссылкам контента, 
				foreach (BaseLink lnk in oldLinks)
				{
					// если ссылка для удаления или ссылка не задана то выполняем действия 
					// все производится для оптимизации скорости
					if (link == null || lnk == link)
					{
						// если первый перебор или требуется перезагрузка то
						if (!lnk.Cached | reload | newLinks)
						{
							
							// обновляем запись по ссылке 
							if (lnk.ChildRow != null)
							{
								// The link is repointed to the cached instance of its child row.
								ObjectBase obj = AddAllRows(lnk.ChildRow, false);
								lnk.ChildRow = obj;
							}
							// опять таки проверяем наличие корректированных записей
							if (this.Applicabilitychapters.FindByProductId(lnk.ChildChapterId) != null || forRemove.Contains(lnk))
							{
								lock (DBCache.applicabilityLinks)
								{
									LinkList lnkss = null;
									if (!DBCache.applicabilityLinks.TryGetValue(lnk.ChildRowId, out lnkss))
									{
										lnkss = new LinkList();

										DBCache.applicabilityLinks[lnk.ChildRowId] = lnkss;
									}
									lnkss.Add(lnk);
								}
							}

							SetEvents(lnk, false);

						}
					}
				}
			}
			return oldLinks;
		}


		// Переменная хранения корректровок
		private BaseChapterList applicabilitychapters = new BaseChapterList();
		/// <summary>
		/// Chapters whose links AddAllLinks records in the applicability index, matched by the
		/// link's ChildChapterId.
		/// </summary>
		public BaseChapterList Applicabilitychapters
		{
			get
			{
				return applicabilitychapters;
			}
			set
			{
				applicabilitychapters = value;
			}
		}
		// при изменении ссылки вносим изменения в свои данные родительской строки
		private void lnk_Changed(object sender, IsChanged_EventArgs e)
		{

			// Raises ObjectChanged first, then repoints an object-valued property to its cached
			// instance, as obj_PropertyChanged does.
			OnObjectChanged(new ObjectChangedEventArgs(sender as DBObject));
			if (e.PropertyName != null)
			{
				IElementWithProperties obj = sender as IElementWithProperties;
				ObjectBase value = e.NewValue as ObjectBase;
				if (value != null)
				{
					ObjectBase oobj = AddAllRows(value, false);
					if (!ReferenceEquals(oobj, value))
						obj[e.PropertyName] = oobj;
				}
			}
		}
		// Данный обработчик событий предназначен для внесения информации о новой ссылке в данные контента
		//возможно в будущем следует установить тот же принцип, что и для записей, если на одну и ту же запись ссылается
		//несколько объектов контента
		// данный обработчик события является временным

		internal void obj_linkAdded(object sender, LinkAddedEventArgs e)
		{
			// Only the added link is processed; if e.Link is not a Link, the cast gives null and
			// the whole OwnLinks list is merged again.
			Row row = sender as Row;
			if (row != null)
			{
				if (ParentContentRow == null)
				{
					AddAllLinks(row, row.OwnLinks, e.Link as Link, true);
				}
			}
			OnObjectStructureChanged(new StructureChangedEventArgs(sender as DBObject));
		}


		/// <summary>
		/// Resolves a requested object by Id, ObjectId or ProductId from the cache, loading it when
		/// needed, and applies substitutions to link child rows; falls back to a property formula
		/// or to the old value.
		/// </summary>
		internal void cachedRow_NeedObject(object sender, NeedObjectEventArgs e)
		{
			if (ParentContentRow != null)
			{
				return;
			}
			if (e.Handled) return;

			bool loadFromDB = false;
			if (e.Object is ObjectBase)
			{
				// For objects, a database load is requested when the object lacks the Loaded flag
				// or when the property is Document or DocumentRow. Example: a loaded object asking
				// for Name gets false; the same object asking for Document gets true.
				loadFromDB = !((e.Object as ObjectBase).FlagExist(ObjectFlagsTemp.Loaded) && e.PropertyName != "Document") || e.PropertyName == "DocumentRow";
				// Any of the three chapter types in the chapter chain forces a database load.
				for (BaseChapter ch = e.Chapter; ch != null; ch = ch.ParentChapter)
				{
					if (ch.Type == "Journals" || ch.Type == "Series" || (ch.Type == "StandartPerehodText"))
					{
						loadFromDB = true;
						break;
					}
				}
			}
			if (e.Object is BaseLink && (e.Object as BaseLink).Row != null)
			{
				// For links, the owner row's Loaded flag decides, replacing the value computed
				// above.
				loadFromDB = !(e.Object as BaseLink).Row.FlagExist(ObjectFlagsTemp.Loaded);
				for (BaseChapter ch = e.Chapter; ch != null; ch = ch.ParentChapter)
				{
					if (ch.Type == "Journals" || ch.Type == "Series" || (ch.Type == "StandartPerehodText"))
					{
						loadFromDB = true;
						break;
					}
				}
			}

			// IdType holds one value, so at most one of the three lookups below runs.
			if (e.IdType == IdType.Id && e.NeedId != 0)
			{
				ObjectBase df = GetForId(e.NeedId, e.Chapter, loadFromDB);
				if (df != null)
				{
					e.Handled = true;
					e.ReturnedObject = df;
				}
			}
			if (e.IdType == IdType.ObjectId && e.NeedObjectId != Guid.Empty)
			{
				ObjectBase obj = GetForObjectID(e.NeedObjectId, e.Chapter, loadFromDB);
				if (obj != null)
				{
					e.Handled = true;
					e.ReturnedObject = obj;
				}

			}
			if (e.IdType == IdType.ProductId && e.NeedObjectId != Guid.Empty)
			{
				// Substitutions apply only when a link asks for its ChildRow.
				bool chld = e.PropertyName == "ChildRow";
				BaseLink blnk = e.Object as BaseLink;

				ObjectBase obj = GetForProductID(e.NeedObjectId, e.Chapter, loadFromDB);

				if (obj != null)
				{
					if (chld && wrappersRows.ContainsKey(obj.ProductId))
					{
						if (blnk.Row != null)
						{
							Guid izdelieId = blnk.Row.ProductId;
							Row subst = null;
							// ищем подстановки по изделию и элементу
							if (wrappersRows[obj.ProductId].ContainsKey(izdelieId))
								subst = wrappersRows[obj.ProductId][izdelieId] as Row;
							else if (wrappersRows[obj.ProductId].ContainsKey(Guid.Empty))
								subst = wrappersRows[obj.ProductId][Guid.Empty] as Row;
							// A substitute takes effect only if its Izdelie is empty or equals the
							// link owner's product; its target is then loaded by the Subst_To
							// product.
							Guid izdelie = subst != null ? ((IElementWithProperties)subst).GetLinkValue("Izdelie") : Guid.Empty;
							if (subst != null && (izdelie == Guid.Empty || izdelie == blnk.Row.ProductId))
							{
								Guid lchld = ((IElementWithProperties)subst).GetLinkValue("Subst_To"); ;
								obj = GetForProductID(lchld, e.Chapter, !subst.FlagExist(ObjectFlagsTemp.Loaded));
							}
							// Under the same condition, the link takes KoefKolvo, its LinkComment
							// from Comment and its Comment from the source row's Name; each value
							// is written only if the link already has a non-null value that
							// differs, and the lock keeps these writes from raising change events.
							if (subst != null && (izdelie == blnk.Row.ProductId || izdelie == Guid.Empty))
							{
								((global::Calculation.Interfaces.ILockChanged)blnk).LockChanged();
								try
								{
									if (blnk is Link && (blnk as Link)["KoefKolvo"] != null)
									{
										if (!Equals((blnk as Link)["KoefKolvo"], subst["KoefKolvo"]))
										{
											(blnk as Link)["KoefKolvo"] = subst["KoefKolvo"];
										}
									}
									if (blnk is Link && (blnk as Link)["LinkComment"] != null)
									{
										if (!Equals((blnk as Link)["LinkComment"], subst["Comment"]))
										{
											(blnk as Link)["LinkComment"] = subst["Comment"];
										}
									}
									if (blnk is Link && (blnk as Link)["Comment"] != null && subst["Subst_From"] is Row)
									{
										if (!Equals((blnk as Link)["Comment"], (subst["Subst_From"] as Row)["Name"].ToString()))
										{
											(blnk as Link)["Comment"] = (subst["Subst_From"] as Row)["Name"].ToString();
										}
									}
								}
								finally
								{
									((global::Calculation.Interfaces.ILockChanged)blnk).UnlockChanged();
								}
							}

						}
					}
					else
					{
						// Outside substitution, a replaced object is followed once through
						// ReplacedId.
						if (obj.ReplacedId != Guid.Empty)
						{

							obj = GetForObjectID(obj.ReplacedId, e.Chapter, !obj.FlagExist(ObjectFlagsTemp.Loaded));

						}
						// When no substitution applies, a KoefKolvo other than 1 on the link is
						// set back to 1.
						if (blnk is Link && (blnk as Link)["KoefKolvo"] != null && !Equals((blnk as Link)["KoefKolvo"], 1d))
						{
							(blnk as Link)["KoefKolvo"] = 1d;
						}
					}
					// If the resolution above found nothing, the request stays unhandled.
					if (obj != null)
					{
						e.Handled = true;
						e.ReturnedObject = obj;
					}
				}

			}
			// Runs only when no lookup above handled the request: a non-empty template formula is
			// executed with the property as argument, and an object result for a ProductId request
			// is swapped for its cached instance.
			if (e.PropertyName == "PropertyValue" && !e.Handled)
			{
				Property prp = e.Object as Property;
				if (prp != null && prp.PropertyTemplate != null && prp.PropertyTemplate.Formula != null)
				{
					if (prp.PropertyTemplate.Formula != string.Empty)
					{
						object obf = prp.PropertyTemplate.ExecuteScriptMethod(prp.PropertyTemplate.Formula, new object[] { prp });
						ObjectBase pobf = obf as ObjectBase;
						if (pobf != null)
						{
							if (e.IdType == IdType.ProductId)
							{
								pobf = GetForProductID(pobf.ProductId, e.Chapter, !pobf.FlagExist(ObjectFlagsTemp.Loaded));
							}
							e.Handled = true;
							e.ReturnedObject = pobf;
						}
					}
				}
				// Otherwise the old value is merged into the cache and returned.
				if (!e.Handled)
				{
					if (e.OldValue is ObjectBase)
					{

						ObjectBase oobj = AddAllRows(e.OldValue as ObjectBase, false);
						if (oobj != null)
						{
							e.Handled = true;
							e.ReturnedObject = oobj;
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries the index by ProductId, then by ObjectId; otherwise scans every cached link list
		/// for links whose ChildRow equals obj. The scanned result, even an empty one, is stored
		/// under ObjectId, so a repeat call skips the scan.
		/// </summary>
		public LinkList GetApplicability(ObjectBase obj)
		{
			if (DBCache.applicabilityLinks.ContainsKey(obj.ProductId))
			{
				return DBCache.applicabilityLinks[obj.ProductId];
			}
			else if (DBCache.applicabilityLinks.ContainsKey(obj.ObjectId))
			{
				return DBCache.applicabilityLinks[obj.ObjectId];
			}
			else
			{
				LinkList result = new LinkList();
				foreach (KeyValuePair<LinksStruct, LinkList> pairs in DBCache.Links)
				{
					foreach (BaseLink lnk in pairs.Value)
					{
						if (lnk.ChildRow == obj)
							result.Add(lnk);
					}
				}
				DBCache.applicabilityLinks[obj.ObjectId] = result;
				return result;
			}

		}
		/// <summary>
		/// Returns the cached instance, loading it first unless SuspendLoad is set; an uncached hit
		/// is merged without re-adding. Null when nothing is found.
		/// </summary>
		public ObjectBase GetForObjectID(Guid objectId, BaseChapter ch, bool loadFromDB)
		{
			ObjectBase obj = FindRowByObjectId( objectId);

			// если объект не найден то производится его загрузка

			if (obj == null)
			{

				if (!SuspendLoad)
				{
					LoadObjectsData(objectId, false, false, ch, loadFromDB);
					obj = FindRowByObjectId( objectId);
				}
			}
			if (obj != null && !obj.Cached)
				obj = AddAllRows(obj, false, false);

			return obj;
		}
		/// <summary>
		/// Translates the product into an ObjectId, which may load from the database, loads by that
		/// id, and then searches by product and by object id.
		/// </summary>
		public ObjectBase GetForProductID(Guid productId, BaseChapter ch, bool loadFromDB)
		{
			ObjectBase obj = FindRowByProductId( productId);
			// если объект не найден то производится его загрузка
			if (obj == null)
			{
				if (!SuspendLoad)
				{
					Guid objId = GetObjectIdForProductId(productId, ch, loadFromDB);
					LoadObjectsData(objId, false, false, ch, loadFromDB);
					obj = FindRowByProductId(productId);
					if (obj == null)
						obj = FindRowByObjectId(objId);
				}
			}
			if (obj != null && !obj.Cached)
				obj = AddAllRows(obj, false, false);
			return obj;
		}

		/// <summary>
		/// Applicability requests are answered from GetApplicability and marked handled. New
		/// objects and chapters without consisted chapters are left unhandled.
		/// </summary>
		internal void cachedRow_NeedLinks(object sender, NeedLinksEventArgs e)
		{
			if (ParentContentRow != null)
			{
				return;
			}
			if (e.Handled) return;
			if (e.Applicability)
			{
				e.Links = GetApplicability(e.Object);
				e.Handled = true;
			}
			else
			{
				if (e.Object.IsNew)
					return;
				if (((e.Object.Chapter as Chapter).ChapterElement.ConsistedChapters.Count == 0))
				{
					return;
				}

				LinkList lnks = DBCache.GetLinks(e.Object as Row);
				if (lnks == null)
				{
					if (!SuspendLoad)
					{
						// A database load is requested when the object lacks the Loaded flag.
						LoadObjectsData(e.Object, false, !e.Object.FlagExist(ObjectFlagsTemp.Loaded));
						lnks = DBCache.GetLinks(e.Object as Row);
					}
				}
				if (lnks != null)
				{
					LinkList missed = new LinkList();
					foreach (BaseLink lnk in lnks)
					{
						if (!lnk.Cached)
						{
							AddAllLinks(e.Object, lnks, lnk as Link, false);
						}
						// Проверка для устранения ссылок на отсутствующие записи
						if (lnk.ChildRow != null)
						{
							missed.Add(lnk);
						}
					}
					if (lnks.Count != missed.Count)
					{
						lnks.Clear();
						lnks.AddRange(missed);
					}
					e.Links = lnks;
					// An empty result is returned but not marked handled.
					if (lnks.Count > 0) e.Handled = true;
				}
				else
				{
					e.Links = new LinkList();
				}
			}
		}
		/// <summary>
		/// Merges the remaining own links again after the base removal and returns true whatever
		/// the base returned.
		/// </summary>
		public override bool RemoveLink(Link lnk)
		{
			base.RemoveLink(lnk);
			AddAllLinks(this, OwnLinks, null,true);
			return true;
		}


		/// <summary>
		/// Merges only the added link; returns true whatever the base returned.
		/// </summary>
		public override bool AddLink(Link link)
		{
			base.AddLink(link);
			AddAllLinks(this, OwnLinks, link, true);
			return true;
		}

		// функция вызывается для сколейки с хранилищем объектов
		public override ObjectBaseList ChildRows
		{
			// Delegates to the base row, so AddChildRow and RemoveChildRow change the base row's
			// list.
			get
			{
				return BaseRow.ChildRows;
			}
		}
		/// <summary>
		/// Substitution rows are indexed by source and by target product, each keyed by the Izdelie
		/// product. A source already present blocks the whole entry. Example: S1 from A to B for
		/// product P is indexed; a later S2 from A to C is skipped in both dictionaries.
		/// </summary>
		public void AddChildRow(ObjectBase row)
		{
			if (row.ChapterId == global::Service.GuidHelper.Substitutes)
			{
				Row rw = row as Row;
				Guid from = ((IElementWithProperties)rw).GetLinkValue("Subst_From");
				Guid izdelie = ((IElementWithProperties)rw).GetLinkValue("Izdelie");
				Guid to = ((IElementWithProperties)rw).GetLinkValue("Subst_To");
				if (from != Guid.Empty && to != Guid.Empty)
					if (!wrappersRows.ContainsKey(from))
					{
						if (!wrappersRows.ContainsKey(from)) wrappersRows[from] = new Dictionary<Guid, ObjectBase>();
						if (!wrappersRows1.ContainsKey(to)) wrappersRows1[to] = new Dictionary<Guid, ObjectBase>();
						wrappersRows[from][izdelie] = row;
						wrappersRows1[to][izdelie] = row;
					}

			}
			// Rows already in the cache are ignored; a new row is merged, appended to the base
			// row's children, and Changed raises Modified.
			if (FindRowByObjectId(row.ObjectId) == null)
			{
				AddAllRows(row, false);
				ChildRows.Add(row);
				Changed = true;
			}
		}

		/// <summary>
		/// SuspendLoad keeps the walk from loading anything. The visited set is cleared before and
		/// after, and with HandlesCache on a top-level content every cached object is reset through
		/// a snapshot list.
		/// </summary>
		public override void ResetChanged()
		{
			SuspendLoad = true;

			base.ResetChanged();
			Changed = false;
			reseted.Clear();
			ResetChanged(BaseRow);
			if (HandlesCache && ParentContentRow == null)
			{
				List<DBObject> objs = DBCache.Objects.Values.ToList();
				foreach (DBObject obj in objs)
				{
					if (obj is ObjectBase)
						ResetChanged(obj as Row);
				}
			}

			reseted.Clear();
			foreach (Coefficient coef in Coefficients)
			{
				try
				{
					coef.ResetChanged();
				}
				finally
				{
				}
			}
			SuspendLoad = false;
		}
		/// <summary>
		/// Visited set keyed by ObjectId, so rows reached along several paths or through cycles are
		/// reset once.
		/// </summary>
		private Dictionary<Guid, Row> reseted = new Dictionary<Guid, Row>();
		/// <summary>
		/// Virtual rows keep their own state but are still walked. AutoLoad is off during the walk
		/// of children, changed objects and links, and the finally block turns it back on only if
		/// it was on before.
		/// </summary>
		private void ResetChanged(Row row)
		{
			if (row == null)
				return;

			if (reseted.ContainsKey(row.ObjectId))
			{

				return;
			}
			reseted.Add(row.ObjectId, row);
			if (!row.FlagExist(ObjectFlags.Virtual))
				row.ResetChanged();
			bool autoLoad = true;
			try
			{
				if (row.AutoLoad)
					row.AutoLoad = false;
				else
					autoLoad = false;
				bool prevLock = LockLoadChildRows;
				LockLoadChildRows = true;
				foreach (ObjectBase childRow in row.ChildRows)
				{
					ResetChanged(childRow as Row);
				}
				LockLoadChildRows = prevLock;
				if (row.ChangedObjects != null)
				{
					foreach (ObjectBase childRow in row.ChangedObjects)
					{
						ResetChanged(childRow as Row);
					}
					row.ChangedObjects.Clear();
				}
				foreach (BaseLink link in row.Links)
				{
					link.ResetChanged();
					if (link.ChildRow != null)
					{
						ResetChanged(link.ChildRow as Row);
					}
				}
			}
			finally
			{
				if (autoLoad) row.AutoLoad = true;
			}
		}


		/// <summary>
		/// Removing a substitution row also drops its source-product and target-product index entries, and the row is
		/// deleted from the cache.
		/// </summary>
		public void RemoveChildRow(ObjectBase row)
		{
			// Any row drops the source entry keyed by its ReplacedId. For a substitution row the
			// whole Subst_From entry goes, but the target entry is removed only for its Izdelie
			// key and only when it holds this same row.
			if (wrappersRows.ContainsKey(row.ReplacedId))
				wrappersRows.Remove(row.ReplacedId);
			if (row.ChapterId == global::Service.GuidHelper.Substitutes)
			{
				Row rw = row as Row;
				Guid from = ((IElementWithProperties)rw).GetLinkValue("Subst_From");
				if (wrappersRows.ContainsKey(from))
					wrappersRows.Remove(from);
				Guid to = ((IElementWithProperties)rw).GetLinkValue("Subst_To");
				Guid izdelie = ((IElementWithProperties)rw).GetLinkValue("Izdelie");
				if (wrappersRows1.ContainsKey(to) && wrappersRows1[to].ContainsKey(izdelie) && wrappersRows1[to][izdelie].ObjectId == row.ObjectId)
					wrappersRows1[to].Remove(izdelie);

			}
			if (ChildRows.Contains(row)) ChildRows.Remove(row);

			DBCache.DeleteObject(row);

			Changed = true;
		}

		/// <summary>
		/// A fresh recalculation id comes from the shared CalculateHelper counter, and the walk
		/// starts at depth 0.
		/// </summary>
		public void SetLevel()
		{
			BaseRow["Level"] = 0;

			CalculateHelper.Instance.Id++;
			SetLevel(BaseRow, 0, CalculateHelper.Instance.Id);

		}

		/// <summary>
		/// A child that has a Level value is raised to at least the current depth and its children
		/// are walked one level deeper; a child without one passes the same depth on. Example:
		/// root, then A with Level 0 (kept at 0), then B with no Level (walked at 1), then C with
		/// Level 0, which becomes 1. Levels only increase.
		/// </summary>
		private void SetLevel(Row obj, int level, int recalcId)
		{
			foreach (Link lnk in obj.OwnLinks)
			{
				Row childRow = lnk.ChildRow as Row;

				object was = childRow["Level"];
				if (was != null)
				{
					double lvl = 0;
					if (was != null)
						lvl = Convert.ToDouble(was);
					if (lvl < level)
						childRow["Level"] = level;
					SetLevel(childRow, level + 1, recalcId);
				}
				else
				{
					SetLevel(childRow, level, recalcId);
				}

			}
			// Only in the production part and when the row's chapter contains an Oper child
			// chapter are its operation links sorted and numbered.
			if (Calculation.Database.Part.ActivePart.Id == global::Service.SystemConsts.ProizvodstvoPart && obj.ChapterElement.ConsistedChapters.FindByChildChapterType("Oper", false) != null)
			{

				LinkList opers = obj.OwnLinks.FindChapterLinks("Oper");
				opers.Sort(new POpersLevelSorter());

				int lvl = 0;

				for (int i = 0; i < opers.Count; i++)
				{
					Link thisLnk = opers[i] as Link;
					if (i != 0)
					{
						// The counter is not reset between operations: for each one it grows by
						// the number of earlier operations whose ParentOper differs. Example:
						// A(p1), B(p1), C(p2) get 0, 0 and 2. Operations without ParentOper never
						// add to it.
						for (int j = i - 1; j >= 0; j--)
						{
							Link prevLnk = opers[j] as Link;
							if ((prevLnk.ChildRow as Row)["ParentOper"] != null && (thisLnk.ChildRow as Row)["ParentOper"] != null)
							{
								if (((prevLnk.ChildRow as Row)["ParentOper"] as Row).ObjectId != ((thisLnk.ChildRow as Row)["ParentOper"] as Row).ObjectId)
								{
									lvl++;
								}
							}
						}
					}

					(thisLnk.ChildRow as Row)["LevelOper"] = lvl;
				}
			}
		}

		/// <summary>
		/// The base row counts as one item, and a new recalculation id marks this pass.
		/// </summary>
		public void SetKolvo()
		{
			BaseRow["KolIzd"] = 1;

			CalculateHelper.Instance.Id++;
			SetKolvo(BaseRow, 1, CalculateHelper.Instance.Id, true);

		}

		/// <summary>
		/// Only Product and Izdelie children are followed. Each child's amount is the parent's
		/// amount times the link's Kolvo (1 when empty, 0 for deleted links or rows); a child
		/// without a KolIzd value is skipped together with its subtree.
		/// </summary>
		private void SetKolvo(Row obj, double kolvo, int recalcId, bool sum)
		{
			foreach (Link lnk in obj.OwnLinks)
			{
				Row childRow = lnk.ChildRow as Row;
				if (childRow.ChapterElement.Type != "Product" && childRow.ChapterElement.Type != "Izdelie")
					continue;
				object was = childRow["KolIzd"];
				object lincr = lnk["Kolvo"];


				bool changed = false;
				double incr = 1;
				if (lincr != null)
				{
					incr = (double)lincr;
					changed = ((IElementWithProperties)lnk).PropertyFlagExist("Kolvo", PropertyFlags.ImportChanged);
				}
				if (lnk.FlagExist(LinkFlags.MarkDeleted) || lnk.ChildRow.FlagExist(ObjectFlags.MarkDeleted))
				{
					incr = 0;
					changed = true;
				}

				if (was != null)
				{
					double lvl = 0;
					if (was != null)
						lvl = (double)was;
					double was_lvl = kolvo;
					double now = was_lvl * incr;
					double next = now;
					if (childRow.ChapterElement.Type == "Izdelie")
					{
						if ((string)childRow["Code"] == "10ПФ034218")
						{
							System.Diagnostics.Debug.Print(obj.Caption + "   " + now.ToString());
						}
					}
					// A recalculation id equal to this pass means the child was reached before, so
					// the new amount is added. Example: a part reached through two assemblies with
					// amounts 2 and 3 ends at 5. Recursion passes the per-path amount, not the
					// total.
					if (((IElementWithProperties)childRow).GetRecalcId("KolIzd") == recalcId & sum)
					{
						now = lvl + now;
					}
					else
						((IElementWithProperties)childRow).SetRecalcId("KolIzd", recalcId);
					childRow["KolIzd"] = now;
					// The ImportChanged flag from the link's Kolvo or from a deletion is carried
					// over to the child's KolIzd.
					if (changed)
						((IElementWithProperties)childRow).SetPropertyFlag("KolIzd", PropertyFlags.ImportChanged);
					SetKolvo(childRow, next, recalcId,true);
				}
			}
		}


		private bool loadKeyChapters = true;
		/// <summary>
		/// Read by Load: loads rows of the chapter types listed in the base row's LoadedChapters.
		/// </summary>
		public bool LoadKeyChapters
		{
			get
			{
				return loadKeyChapters;
			}
			set
			{
				loadKeyChapters = value;
			}
		}

		private bool loadKoefs = true;
		/// <summary>
		/// Read by Load: loads coefficient rows when a Koefs chapter exists.
		/// </summary>
		public bool LoadKoefs
		{
			get
			{
				return loadKoefs;
			}
			set
			{
				loadKoefs = value;
			}
		}

		private bool loadDocs = true;
		/// <summary>
		/// Read by Load: loads rows of the Docs chapter.
		/// </summary>
		public bool LoadDocs
		{
			get
			{
				return loadDocs;
			}
			set
			{
				loadDocs = value;
			}
		}

		private bool loadSubstitutes = true;
		/// <summary>
		/// Read by Load: loads substitution rows, which fill the substitution indexes through
		/// AddChildRow.
		/// </summary>
		public bool LoadSubstitutes
		{
			get
			{
				return loadSubstitutes;
			}
			set
			{
				loadSubstitutes = value;
			}
		}

		private bool loadChildRows = true;
		public bool LoadChildRows
		{
			get
			{
				return loadChildRows;
			}
			set
			{
				loadChildRows = value;
			}
		}

		private bool loadChilds = true;
		/// <summary>
		/// When true, LoadObjectsData loads links filtered by ActualDate; otherwise without a date.
		/// </summary>
		public bool LoadChilds
		{
			get
			{
				return loadChilds;
			}
			set
			{
				loadChilds = value;
			}
		}

		private bool handlesCache = false;
		/// <summary>
		/// When true, Load, ResetChanged and Save also cover every object in the cache, not only
		/// the tree under the base row.
		/// </summary>
		public bool HandlesCache
		{
			get
			{
				return handlesCache;
			}
			set
			{
				handlesCache = value;
			}
		}

		/// <summary>
		/// Order: the static event fires, the base row itself is merged so baseRow becomes its
		/// cached instance, child chapters are loaded through AddChildRow, and the links are merged
		/// last. Substitutes come before the links, so the substitution indexes are filled when
		/// link child rows are resolved.
		/// </summary>
		public override bool Load()
		{
			// событие нужно для проверки состояния данных в контенте перед его формированием 
			OnLoadObject(this);

			AutoLoad = false;
			AllowEditing = false;
			baseRow = AddAllRows(BaseRow, false) as Row;
			// выделение записей коэффициентов

			LinkList lnks;
			if (LoadKeyChapters) // ключевые разделы
			{
				// Chapter types are separated by semicolons; types the part does not know give
				// null and are skipped.
				string[] chs = BaseRow.ChapterElement.LoadedChapters.Split(';');
				if (chs != null && chs.Length != 0)
				{
					foreach (string type in chs)
					{
						BaseChapter ch = BaseRow.Part.FindChapter(type);
						if (ch != null)
						{
							Query query = QueryCommands.GetChapterQuery(ch, true, false, true);
							query.AddFieldCondition(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, Id));

							ObjectBaseList rows = Connector.LoadRows(query);
							foreach (ObjectBase row in rows)
							{
								row.AutoLoad = false;
								AddChildRow(row);
							}
						}
					}
				}
			}
			if (LoadSubstitutes && Part.FindChapter("Substitutes") != null)// substitutes
			{
				BaseChapter ch = BaseRow.Part.FindChapter("Substitutes");
				if (ch != null)
				{
					Query query = QueryCommands.GetChapterQuery(ch, true, false, true);
					query.AddFieldCondition(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, Id));

					ObjectBaseList rows = Connector.LoadRows(query);
					foreach (ObjectBase row in rows)
					{
						row.AutoLoad = false;
						AddChildRow(row);
					}
				}
			}
			if (LoadKoefs && Part.FindChapter(global::Service.GuidHelper.Koefs) != null)
			{
				// The Koefs chapter is checked by its guid, but rows come from the chapter found
				// by the type Koef.
				BaseChapter ch = BaseRow.Part.FindChapter("Koef");
				if (ch != null)
				{
					Query query = Query.Create("SELECT * FROM Koef WHERE ParentObjId = ?", ObjectType.Normal, Id);

					ObjectBaseList rows = query.LoadRows();
					foreach (ObjectBase row in rows)
					{
						row.AutoLoad = false;
						AddChildRow(row);
					}
				}
			}
			if (LoadDocs)
			{
				BaseChapter ch = BaseRow.Part.FindChapter("Docs");
				if (ch != null)
				{
					Query query = Query.Create("SELECT * FROM Docs WHERE ParentObjId = ?", ObjectType.Normal, Id);
					ObjectBaseList rows = query.LoadRows();
					foreach (ObjectBase row in rows)
					{
						row.AutoLoad = false;
						AddChildRow(row);
					}
				}
			}
			// выделение ссылок командой
			lnks = DBCache.GetLinks(Id, BaseRow.ChapterElement.ProductId);
				// обновление или загрузка ссылок
			if (lnks == null)
			{
				lnks = Connector.LoadLinks(Id, Guid.Empty, Chapter, DataTypes.GetTypeId(typeof(Link)), ObjectType.Normal, global::Service.IxsafenDateTime.GetDate(ActualDate));
			}
			foreach (Link lnk in lnks)
			{
				lnk.AutoLoad = false;
			}
			BaseRow.OwnLinks = lnks;
			AddAllLinks(BaseRow, lnks, null, false);
			// Clearing this status lets obj_NeedChildRows supply child rows on the next request.
			BaseRow.SetStatus(ObjectStatusValues.Row_ChildRowsLoaded, false);
			if (HandlesCache && DBCache != null && ParentContentRow == null)
			{
				foreach (KeyValuePair<Guid, DBObject> gB in DBCache.Objects)
				{
					if (gB.Value is ObjectBase)
						AddAllRows(gB.Value as ObjectBase, true, false);
				}
			}
			// Cleared last, so the load itself does not leave the content dirty.
			Changed = false;
			return base.Load();
		}



		/// <summary>
		/// Applies database action notifications to cached copies and returns whether anything
		/// cached changed. This content and its parent are locked, so no change events fire, and
		/// both are unlocked in the finally block.
		/// </summary>
		public bool ReloadObjects(AfterDBObjectActionEventArgs e)
		{
			((global::Calculation.Interfaces.ILockChanged)this).LockChanged();
			if (ParentContentRow != null)
				((global::Calculation.Interfaces.ILockChanged)ParentContentRow).LockChanged();
			try
			{
				bool changed = false;
				foreach (DBObjectActionObject obj in e.Objects)
				{
					if (obj.Object is Row)
					{
						Row row = obj.Object as Row;
						// Check-in or check-out drops the cached links of a cached row, so the
						// next links request loads them again.
						if (obj.Action == DBObjectAction.CheckIn || obj.Action == DBObjectAction.CheckOut)
						{
							ObjectBase baseRow = FindRowByObjectId(row.ObjectId);
							if (baseRow != null)
								DBCache.SetLinks(row, null);
						}
						if (obj.Action == DBObjectAction.Inserted || obj.Action == DBObjectAction.Created)
						{
							ObjectBase baseRow = FindRowByObjectId(row.ObjectId);
							if (baseRow != null && !ReferenceEquals(row, baseRow))
							{
								baseRow.CopyDataFields(row, CopyFieldsMode.Copy);
								changed = true;
							}
						}
						// A created row under the base row that is not cached yet enters the cache
						// as a clone.
						if (obj.Action == DBObjectAction.Created)
						{
							if (row.ParentObjId == BaseRow.Id && FindRowByObjectId(row.ObjectId) == null)
							{
								ObjectBase baseRowClone = row.Clone(false, false) as ObjectBase;

								DBCache.AddObject(baseRowClone);

								changed = true;
							}
						}
						if (obj.Action == DBObjectAction.Deleted)
						{
							ObjectBase found = null;
							found = FindRowByObjectId(row.ObjectId);
							if (found != null)
							{
								// Every link pointing at the deleted row is marked Virtual and
								// removed from its owner; the cached row loses its ids and becomes
								// Virtual, so it no longer matches lookups.
								LinkList lnks = new LinkList(GetApplicability(found));
								foreach (Link lnk in lnks)
								{
									lnk.SetFlag(LinkFlags.Virtual);
									Row child = lnk.Row as Row;
									if (child == null)
										child = FindRowById(lnk.ParentChapter.Type, lnk.RowId) as Row;
									if (child != null)
										child.RemoveLink(lnk);
								}
								found.ProductId = Guid.Empty;
								found.ObjectId = Guid.Empty;
								found.SetFlag(ObjectFlags.Virtual);
							}
							DBCache.DeleteObject(row);

							// A deletion counts as a change only if a cached row was found.
							changed = changed || found != null;
						}
					}
					if (obj.Object is Link)
					{
						Link link = obj.Object as Link;
						if (obj.Action == DBObjectAction.Inserted || obj.Action == DBObjectAction.Created)
						{
							if (link.Row != null)
							{
								BaseLink lnk = FindLinkByObjectId(link.Row as Row, link.ObjectId);
								if (lnk != null)
								{
									if (!ReferenceEquals(link, lnk))
									{
										lnk.CopyDataFields(link, CopyFieldsMode.Copy);
										changed = true;
									}
								}
							}
						}
						// A created link is cloned onto the cached owner row when neither the
						// cache nor the owner's links hold it; the clone points at the cached
						// child row when there is one.
						if (obj.Action == DBObjectAction.Created)
						{
							if (link.Row != null)
							{
								Link clonedLink = link.Clone(false, false) as Link;
								ObjectBase baseRow = null;
								baseRow = FindRowByObjectId(link.Row.ObjectId);

								BaseLink baseLnk = FindLinkByObjectId(link.Row as Row, link.ObjectId);

								if (baseRow != null && baseLnk == null)
								{
									if ((baseRow as Row).OwnLinks.FindByObjectId(clonedLink.ObjectId) == null)
									{
										ObjectBase obChild = FindRowByObjectId(link.ChildRow.ObjectId);
										if (obChild != null)
											clonedLink.ChildRow = obChild;
										(baseRow as Row).AddLink(clonedLink);
										changed = true;
									}
								}
							}

						}
						// A deleted link is marked Virtual, removed from its cached owner and
						// deleted from the cache.
						if (obj.Action == DBObjectAction.Deleted)
						{
							if (link.Row != null)
							{
								Link lkn = (FindLinkByObjectId(link.Row as Row, link.ObjectId) as Link);
								ObjectBase baseRow = null;
								baseRow = FindRowByObjectId(link.Row.ObjectId);

								if (baseRow != null && lkn != null)
								{
									lkn.SetFlag(LinkFlags.Virtual);
									(baseRow as Row).RemoveLink(lkn);
									changed = true;
									DBCache.DeleteLink(lkn);
								}
							}

						}
					}
				}
				return changed;
			}
			finally
			{
				if (ParentContentRow != null)
					((global::Calculation.Interfaces.ILockChanged)ParentContentRow).UnlockChanged();
				((global::Calculation.Interfaces.ILockChanged)this).UnlockChanged();
			}
		}



		/// <summary>
		/// Saves the row, resets change tracking for the row and the whole content, then saves own
		/// links that are new or changed.
		/// </summary>
		private void SaveRow(Row row)
		{
			row.Save(false);
			row.ResetChanged();
			ResetChanged();
			foreach (Link lnk in row.OwnLinks)
			{
				try
				{
					if (lnk.IsNew || lnk.IsChanged)
						row.Connector.SaveLink(lnk);

					lnk.ResetChanged();
				}
				finally
				{
				}
			}
		}
		/// <summary>
		/// Checks the row out only when CanCheckOut allows it and reports whether it did.
		/// </summary>
		private bool CheckOutObject(Row row)
		{
			if (row.CanCheckOut())
			{
				row.CheckOut();
				return true;
			}
			else
				return false;
		}

		private void SaveObjectOld(Row row)
		{
		}

		private void SaveObjectOnlyOld(DBObject obj)
		{
		}

		private Dictionary<Guid, Row> saved = new Dictionary<Guid, Row>();

		/// <summary>
		/// Notifications are locked and loads suspended for the whole save. The finally block still
		/// runs on the early return for Edit false, so Changed is cleared there as well.
		/// </summary>
		public override bool Save(bool force = false)
		{
			((global::Calculation.Interfaces.ILockChanged)this).LockChanged();
			SuspendLoad = true;
			try
			{
				if (!Edit)
					return false;
				saved.Clear();
				FullRowSaver saver = new FullRowSaver();
				// FullRowSaver starts from the base row; with HandlesCache a snapshot of every
				// cached object follows.
				saver.SaveAll(baseRow);

				if (HandlesCache)
				{
					List<DBObject> rows = DBCache.Objects.Values.ToList();
					foreach (DBObject obj in rows)
					{
						if (obj is ObjectBase)
							saver.SaveAll(obj as ObjectBase);
					}
				}
				// Сохранение коэффициентов
				foreach (Coefficient coef in Coefficients)
				{
					try
					{
						if (coef.IsNew || coef.IsChanged)
							coef.Save(false);
						coef.ResetChanged();
					}
					finally
					{

					}
				}
			}

			finally
			{
				Changed = false;
				saved.Clear();
				SuspendLoad = false;
				((global::Calculation.Interfaces.ILockChanged)this).UnlockChanged();
			}
			return true;
		}



		// Вызывает из внешних процедур
		public override bool Calculate(params object[] values)
		{
			// This content is put ahead of the given values, and the base row calculates with
			// them; the method returns true.
			List<object> objects = new List<object>();
			objects.Add(this);
			objects.AddRange(values);
			BaseRow.Calculate(objects.ToArray());

			return true;
		}

		/// <summary>
		/// Per-content object store, created in the constructor for the base row's Id and replaced
		/// only through this setter.
		/// </summary>
		private DBCache dBCache;
		public DBCache DBCache
		{
			get
			{
				return dBCache;
			}
			set
			{
				dBCache = value;
			}
		}

		private bool lockLoad = false;
		/// <summary>
		/// When true, the loaders reach the database only if the caller passes loadFromDB.
		/// </summary>
		public bool LockLoad
		{
			get
			{
				return lockLoad;
			}
			set
			{
				lockLoad = value;
			}
		}

		/// <summary>
		/// Loads the row's links when none are cached or reload is asked, unless loading is
		/// suspended or locked, and only for chapters with consisted chapters; the result, or an
		/// empty list, is then merged unless loading is suspended.
		/// </summary>
		private void LoadObjectsData(ObjectBase row, bool reload, bool loadFromDB)
		{
			LinkList lst = DBCache.GetLinks(row.Id, row.Chapter.IChapter.ProductId);
			if (reload || lst == null)
			{
				if (!SuspendLoad && (!LockLoad || loadFromDB))
				{
					if (((row as Row).ChapterElement.ConsistedChapters.Count > 0))
					{
						if (LoadChilds)
							lst = row.Connector.LoadLinks(row.Id, Guid.Empty, row.Chapter, DataTypes.GetTypeId(typeof(Link)), ObjectType.Normal, global::Service.IxsafenDateTime.GetDate(ActualDate));
						else
							lst = row.Connector.LoadLinks(row.Id, Guid.Empty, row.Chapter, DataTypes.GetTypeId(typeof(Link)), ObjectType.Normal);
					}
				}
			}
			if (lst == null)
				lst = new LinkList();
			if (!SuspendLoad)
				lst = AddAllLinks(row, lst, null, reload);
		}
		/// <summary>
		/// A null chapter gives null. Otherwise the id is turned into an ObjectId, the object is
		/// loaded by it, and both keys are searched.
		/// </summary>
		public ObjectBase GetForId(int id, BaseChapter ch, bool loadFromDB)
		{
			if (ch == null)
				return null;
			ObjectBase obj = null;
			obj = FindRowById(ch.Type, id);
			if (obj == null)
			{
				if (!SuspendLoad)
				{
					Guid objId = GetObjectIdForId(id, ch, loadFromDB);
					LoadObjectsData(objId, false, false, ch, loadFromDB);
					obj = FindRowById(ch.Type, id);
					if (obj == null)
						obj = FindRowByObjectId(objId);
				}
			}
			if (obj != null && !obj.Cached)
				obj = AddAllRows(obj, false, false);


			return obj;
		}

		/// <summary>
		/// The cache is tried first; a chapter or connector load runs only when LockLoad is off or
		/// loadFromDB is set. Guid.Empty means not found.
		/// </summary>
		private Guid GetObjectIdForId(int id, BaseChapter ch, bool loadFromDB)
		{
			ObjectBase obj = FindRowById(ch.Type, id);
			if (obj == null && (!LockLoad || loadFromDB))
			{

				if (ch != null)
				{
					obj = ch.LoadObject(id, false, ObjectType.Normal) as ObjectBase;
				}
				else
					obj = Connector.LoadObject(id, typeof(ObjectBase), false, ObjectType.Normal, null) as ObjectBase;
			}
			if (obj != null)
				return obj.ObjectId;
			else
				return Guid.Empty;
		}
		/// <summary>
		/// The product index of the cache is tried first and its hit is flagged Loaded; otherwise
		/// the object is loaded by product at ActualDate.
		/// </summary>
		private Guid GetObjectIdForProductId(Guid productId, BaseChapter ch, bool loadFromDB)
		{
			ObjectBase obj = null;
			if (DBCache.Products.ContainsKey(productId))
			{
				obj = DBCache.Products[productId] as ObjectBase;
				obj.SetFlag(ObjectFlagsTemp.Loaded);
			}
			else if (!LockLoad || loadFromDB)
			{
				if (ch != null)
				{
					obj = ch.LoadObject(productId, ActualDate, false, ObjectType.Normal);
				}
				else
					obj = Connector.LoadObject(productId, Part.Id, ActualDate, false, ObjectType.Normal, null);
			}

			if (obj != null)
				return obj.ObjectId;
			else
				return Guid.Empty;
		}



		/// <summary>
		/// onlyCached returns false for objects not in the cache. Otherwise a cached object is used
		/// and flagged Loaded unless reload is set, and a database load obeys LockLoad. A found
		/// object that is not cached, or any object on reload, gets its chapter and is merged. The
		/// result is true even when nothing was found.
		/// </summary>
		public bool LoadObjectsData(Guid objectId, bool onlyCached, bool reload, BaseChapter ch, bool loadFromDB)
		{
			if (onlyCached && FindRowByObjectId(objectId) == null)
				return false;
			ObjectBase obj = null;

			if (!reload && DBCache.Objects.ContainsKey(objectId))
			{
				obj = DBCache.Objects[objectId] as ObjectBase;
				obj.SetFlag(ObjectFlagsTemp.Loaded);
			}
			else
			{
				if (!LockLoad || loadFromDB)
				{
					if (ch != null)
					{
						obj = ch.LoadObject(objectId, true, ObjectType.Normal) as ObjectBase;
					}
					else
						obj = (ObjectBase)Connector.LoadObject(objectId, typeof(ObjectBase), true, ObjectType.Normal, null);
				}
			}
			if (obj != null)
			{
				obj.AutoLoad = false;
				ObjectBase loadedObj = FindRowByObjectId(obj.ObjectId);
				if (loadedObj == null | reload)
				{
					obj.Chapter = Part.FindChapter(obj.ChapterId);
					obj = AddAllRows(obj, false);
				}
				else
					obj = loadedObj;
			}
			return true;
		}
		// Переменная для долговечности Коэффициентов
		private CoefList coefficients = new CoefList();

		/// <summary>
		/// Hidden from property grids; its entries are reset by ResetChanged, saved by Save and
		/// rewritten by CreateFullClone.
		/// </summary>
		[Browsable(false)]
		public CoefList Coefficients
		{
			get
			{
				return coefficients;
			}
		}
		/// <summary>
		/// Reads and writes the base row's own links, so AddLink and RemoveLink work on them.
		/// </summary>
		public override LinkList OwnLinks
		{
			get
			{
				return BaseRow.OwnLinks;
			}
			set
			{
				BaseRow.OwnLinks = value;
			}
		}

		/// <summary>
		/// Substitution indexes: wrappersRows maps a source product, and wrappersRows1 a target
		/// product, to a map from product (Guid.Empty as the fallback for any) to the substitution
		/// row.
		/// </summary>
		public Dictionary<Guid, Dictionary<Guid, ObjectBase>> wrappersRows = new Dictionary<Guid, Dictionary<Guid, ObjectBase>>();
		public Dictionary<Guid, Dictionary<Guid, ObjectBase>> wrappersRows1 = new Dictionary<Guid, Dictionary<Guid, ObjectBase>>();

		/// <summary>
		/// Backed by a local field that starts at -1.
		/// </summary>
		protected override int partId
		{
			get { return _partId; }
			set { _partId = value; }
		}

		private int _partId = -1;


		private DBObjectList deletedObjects = new DBObjectList();
		/// <summary>
		/// Returns the base row's list; the deletedObjects field is not read.
		/// </summary>
		public DBObjectList DeletedObjects
		{
			get
			{
				return BaseRow.DeletedObjects;
			}
		}

		/// <summary>
		/// Marks the object deleted, queues it and raises Modified through Changed.
		/// </summary>
		public void AddDeleted(DBObject obj)
		{
			obj.Deleted = true;
			DeletedObjects.Add(obj);
			Changed = true;
		}
		public void RemoveDeleted(DBObject obj)
		{

			DeletedObjects.Remove(obj);
			Changed = true;
		}

		/// <summary>
		/// The base row filters, and the result is reparented to this content.
		/// </summary>
		public override LinkList FilterLinks(LinkList links)
		{
			LinkList result = baseRow.FilterLinks(links);
			result.Parent = this;
			return result;
		}


		/// <summary>
		/// While true, no database loads run in the Get methods, LoadObjectsData or document
		/// child-row requests; Save and ResetChanged set it for their duration.
		/// </summary>
		public bool SuspendLoad
		{
			get { return suspendLoad; }
			set { suspendLoad = value; }
		}
		private bool suspendLoad = false;

		/// <summary>
		/// Clones the content into independent rows with scripts locked, rewires or replaces the
		/// base row's links, detaches and saves the base row and its coefficients, then returns a
		/// new content loaded from the database.
		/// </summary>
		public ContentObjectRow CreateFullClone()
		{
			ScriptManager.Lock = true;
			try
			{
				LinkList llist = new LinkList();
				Dictionary<Guid, ObjectBase> rows = new Dictionary<Guid, ObjectBase>();
				foreach (Link link in BaseRow.AllLinks)
				{
					bool isNew;
					ObjectBase invest = CreateFullClone(BaseRow, link, null,rows, out isNew);
					var lnk1 = link;
					// A link needs replacing when its child was freshly cloned or came back with
					// another ObjectId; the old link is then deleted and a new one with its
					// properties is created on the base row.
					isNew = isNew || (invest != null && invest.ObjectId != link.ChildRow.ObjectId);
					if (invest != null)
					{
						if (isNew)
						{
							lnk1 = BaseRow.CreateLink(typeof(Link), invest) as Link;
							lnk1.CopyProperties(link, CopyFieldsMode.Copy, true);
						}

					}
					if (isNew)
					{
						Connector.DeleteObject(link);
					}
					if (invest != null)
					{
						lnk1.ChildRow = invest;
						foreach (PropertyTemplate property in link.PropertiesTemplates)
						{
							// Object-valued link properties are replaced by their clones, except
							// ones pointing back at the base row.
							if (link[property.name] is ObjectBase)
							{
								if ((link[property.name] as ObjectBase).ObjectId != BaseRow.ObjectId)
								{
									bool isNew1;
									lnk1[property.Name] = CreateFullClone(BaseRow, null, link[property.name] as ObjectBase,rows,out isNew1);

								}

							}
						}
						Connector.SaveLink(lnk1);
					}
				}
				if (BaseRow.Parent != null)
					BaseRow.DeleteParent();
				Connector.SaveRow(BaseRow);
				foreach (Coefficient coef in Coefficients)
				{
					Coefficient basecoef = coef;
					// Coefficients not owned by the base row are replaced by a new wrapper before
					// being detached, marked Own and saved.
					if (basecoef.ParentObjId != BaseRow.Id)
					{
						basecoef = CreateCoefWrapper(coef);
					}
					basecoef.DeleteParent();
					basecoef.SetFlag(ObjectFlags.Own);
					basecoef.Save(false);
				}

			}
			finally
			{
				ScriptManager.Lock = false;
			}
			return LoadObject(BaseRow, ActualDate, Edit, true);
		}

		protected override void SetDBValue(string name, object value)
		{
		}
		/// <summary>
		/// The rows map takes an original ObjectId to its clone across the whole operation, so each
		/// row is cloned once. Returns null without a row, the original when its chapter does not
		/// clone, and the stored clone on a repeat unless the chapter has CreateOneClone. isNew is
		/// true only for a freshly created clone.
		/// </summary>
		private ObjectBase CreateFullClone(Row mainRow, BaseLink link,ObjectBase childRow, Dictionary<Guid,ObjectBase> rows, out bool isNew)
		{
			isNew = false;
			Row r1 = childRow as Row;
			if (r1 == null)
				r1 = link.ChildRow as Row;

			Row invest = null;
			if (r1 == null)
				return null;
			else if (!r1.ChapterElement.CreateClone)
			{
				return r1;
			}
			else
			{
				if (rows.ContainsKey(r1.ObjectId))
				{
					invest = rows[r1.ObjectId] as Row;
					if (!Calculation.Service.FlagsHelper.FlagExist(r1.ChapterElement.ChapterElementFlags, ChapterElementFlagsEnum.CreateOneClone))
					{
						return invest;
					}
				}
				else
				{
					// Rows already owned by the main row are reused in place; others are cloned
					// with the main row's creation time.
					if (r1.ParentObjId != mainRow.Id)
					{
						ObjectCreateOptions options = new ObjectCreateOptions(false, false, false);
						options.Time = mainRow.CreationTime;
						options.Edit = true;

						invest = Connector.CreateClone(r1, options) as Row;
						isNew = true;
					}
					else
					{
						invest = r1;
					}
					
					// Stored before its properties are walked, so a property cycle gets this
					// partly built clone back instead of recursing without end.
					rows[r1.ObjectId] = invest;
					foreach (PropertyTemplate property in r1.PropertiesTemplates)
					{
						if (r1[property.name] is ObjectBase)
						{
							if ((r1[property.name] as ObjectBase).ObjectId != mainRow.ObjectId)
							{
								bool isNew1;
								invest[property.Name] = CreateFullClone(mainRow, null, r1[property.name] as ObjectBase,rows, out isNew1);

							}

						}
					}

					// The clone is moved under the main row as a clone version with a cleared
					// ReplacedId, C1Cena is set to false where defined, and the clone is saved.
					if (invest.Parent != null)
						invest.DeleteParent();
					invest.ParentObject = mainRow;
					invest.Version = VersionType.CloneVersion;
					invest.CreationTime = mainRow.CreationTime;
					invest.ReplacedId = Guid.Empty;
					if (invest.PropertiesTemplates["C1Cena"] != null)
						invest["C1Cena"] = false;
					Connector.SaveRow(invest);
				}
				foreach (Link lnk in r1.AllLinks)
				{
					bool lnkisNew;
					ObjectBase lnkinvest = CreateFullClone(mainRow, lnk,null, rows, out lnkisNew);
					lnkisNew = lnkisNew || (lnkinvest != null && lnkinvest.ObjectId != lnk.ChildRow.ObjectId);
					var lnk1 = lnk;
					if (lnkinvest != null)
					{
						// A new link is created when the child or this row is a fresh clone; the
						// old link is deleted only when the child changed but this row was reused.
						if (lnkisNew|isNew)
						{
							lnk1 = invest.CreateLink(typeof(Link), lnkinvest) as Link;
							lnk1.CopyProperties(lnk, CopyFieldsMode.Copy, true);
						}
						if (lnkisNew&&!isNew)
						{
							Connector.DeleteObject(lnk);
						}
						foreach (PropertyTemplate property in lnk.PropertiesTemplates)
						{
							if (lnk[property.Name] is ObjectBase)
							{
								bool isNew1;
								lnk1[property.Name] = CreateFullClone(mainRow, null, lnk[property.Name] as ObjectBase,rows, out isNew1);

							}
						}
						Connector.SaveLink(lnk1);
					}

				}
				return invest;
			}
		}





		/// <summary>
		/// Builds an unsaved coefficient from a fresh chapter object's fields that refers to the
		/// original through SetParent and ReplacedId, keeps its Value, belongs to the base row and
		/// is marked new.
		/// </summary>
		public Coefficient CreateCoefWrapper(Coefficient coef)
		{
			Coefficient invest = (coef.Chapter.CreateObject() as Coefficient);
			Coefficient coefclone = new Coefficient();
			coefclone.CopyDataFields(invest, CopyFieldsMode.Copy);

			coefclone.AutoLoad = false;
			coefclone.Chapter = coef.Chapter;
			coefclone.ReplacedId = coef.ProductId;
			coefclone.SetParent(coef);
			coefclone.Value = coef.Value;
			coefclone.IsChanged = false;
			coefclone.ParentObject = BaseRow;
			coefclone.IsNew = true;
			return coefclone;
		}
		/// <summary>
		/// An existing content is returned as is. With load true the row is first reloaded by
		/// product and part at the given time; the new content is editable and is loaded before
		/// being returned.
		/// </summary>
		public static ContentObjectRow LoadObject(Row row, DateTime time, bool edit, bool load)
		{
			if (row is ContentObjectRow)
				return row as ContentObjectRow;
			Row invest = row;
			if (load)
				invest = (Row)row.Connector.LoadObject(row.ProductId, row.PartId, time, true, row.ObjectType, row.Chapter);
			ContentObjectRow result = new ContentObjectRow(invest, time);

			result.AllowEditing = true;
			result.Edit = edit;
			result.Load();
			return result;
		}

		private bool disposed = false;

		public bool Disposed
		{
			get
			{
				return disposed;
			}
		}

		/// <summary>
		/// Starts from an empty Row at the current time.
		/// </summary>
		public ContentObjectRow()
			: this(null, global::Service.IxsafenDateTime.CurrentTime)
		{
		}

		/// <summary>
		/// Notifications are locked while fields are copied, so construction does not mark the
		/// content changed; the cache is keyed by the row's Id.
		/// </summary>
		public ContentObjectRow(Row row, DateTime date)
		{
			if (row == null)
				row = new Row();
			((global::Calculation.Interfaces.ILockChanged)this).LockChanged();
			DBCache = new DBCache(row.Id);
			baseRow = row;

			Chapter = row.Chapter;
			CopyDataFields(row, CopyFieldsMode.Copy);
			ActualDate = date;
			((global::Calculation.Interfaces.ILockChanged)this).UnlockChanged();
		}

		/// <summary>
		/// Sets CacheMode and does not call Load.
		/// </summary>
		public static ContentObjectRow CreateCache(Row row)
		{
			ContentObjectRow result = new ContentObjectRow(row, global::Service.IxsafenDateTime.CurrentTime);
			result.CacheMode = true;
			return result;
		}

		/// <summary>
		/// Top-level contents unbind every cached row and link and, outside CacheMode, dispose
		/// them; the cache is disposed only when its RowId matches the base row. A full collection
		/// is then forced and waited for, ignoring NotImplementedException.
		/// </summary>
		public void Dispose()
		{
			disposed = true;
			wrappersRows.Clear();
			wrappersRows1.Clear();
			if (ParentContentRow == null)
			{
				foreach (DBObject obj in DBCache.Objects.Values)
				{
					Row rw = obj as Row;
					if (rw != null)
					{
						SetEvents(rw, true);
						if (!CacheMode)
							((IDisposable)rw).Dispose();
					}
				}

				foreach (LinkList lnks in DBCache.Links.Values)
				{
					foreach (BaseLink lnk in lnks)
					{
						if (lnk != null)
						{
							SetEvents(lnk, true);
							if (!CacheMode)
								((IDisposable)lnk).Dispose();

						}
					}
				}
				ChildContentRows.Clear();
			}
			if (DBCache != null && DBCache.RowId == BaseRow.Id)
			{
				DBCache.Dispose();
			}
			GC.Collect();
			try
			{
				GC.WaitForFullGCComplete();
			}
			catch (NotImplementedException)
			{
			}
		}
		#region Nested type: POpersLevelSorter

		/// <summary>
		/// Orders operation links by the child row's NomerOper read dynamically and compared as
		/// strings, so "10" sorts before "9"; equal numbers fall back to the row Id.
		/// </summary>
		public class POpersLevelSorter : IComparer<DBObject>
		{
			#region IComparer<DBObject> Members

			int IComparer<DBObject>.Compare(DBObject x, DBObject y)
			{
				BaseLink lnk1 = x as BaseLink;
				BaseLink lnk2 = y as BaseLink;
				dynamic row1 = lnk1.ChildRow;
				dynamic row2 = lnk2.ChildRow;
				int i = ((string)row1.NomerOper).CompareTo(row2.NomerOper);
				if (i == 0)
				{
					i = (row1 as Row).Id.CompareTo((row2 as Row).Id);
				}
				return i;


			}

			#endregion
		}
		#endregion
	}
}
