/*
 * Builds the base node of a report item tree. Each item holds a list of children, a parent link
 * and a cached root document. AddItem, InsertItem and RemoveItem keep the parent links and the
 * document's IdService registry in step when items move. Properties fall back to a template item,
 * found by TemplateId in the document's template, so the XML writer stores only overrides and the
 * reader restores the rest from that template. Cloning, painting, layout and searches recurse
 * through the children, and a property-grid descriptor drops members whose DebugBrowsable
 * attribute is not browsable.
 */
using System;
using System.Collections.Generic;
using QuadeDor.UI;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using Reports.Plugin;
using Service;
using Reports.Plugin.QuadeDor.Service;
using System.Reflection;

namespace QuadeDor.Items
{
    /// <summary>
    /// Implements ICustomTypeDescriptor so property grids receive the filtered list built in
    /// GetProperties, and ICloneable through the deep Clone.
    /// </summary>
    public class BaseItem : SaveableItem, ICloneable, ICustomTypeDescriptor {
		/// <summary>
		/// Direct children in display order; Index, PrevItem and NextItem read positions from the
		/// parent's instance of this list.
		/// </summary>
		private BaseItemsList items = new BaseItemsList();
		private BaseItem parent;
		/// <summary>
		/// Cached root document. The Document getter fills it lazily, and the Parent setter resets
		/// it to null on this item and every descendant, so a moved subtree looks up its new root.
		/// </summary>
		private DocumentItem document = null;
		/// <summary>
		/// Backing id, where empty means not yet assigned; the Id getter then draws a fresh one
		/// from the document's IdService. Code in this assembly can write it directly and bypass
		/// the registry handling in the Id setter.
		/// </summary>
		internal string id = string.Empty;
		private DockStyle dock = DockStyle.None;
		private AnchorStyles anchor = AnchorStyles.Top | AnchorStyles.Left;
		private bool visible = true;

		private string dataCellName;
		private string dataTableName;
        
		/// <summary>
		/// Assigned only through SetDataValue, so a subclass that overrides that method sees every
		/// DataCell assignment.
		/// </summary>
		private TableCell dataCell;

		private bool distributed = false;
		protected Image image;
		/// <summary>
		/// True only while this item's UpdateLayout walks its children; OnItemAdded checks it to
		/// suppress notifications for items added by this item during layout.
		/// </summary>
		internal bool updatingLayout = false;		

		private string templateId;

		//-------------------------------------------------------------------//

		public BaseItem() {			
			// Init runs from the base constructor, so an overriding GetUI executes before a
			// derived constructor body and cannot rely on fields that body sets.
			Init();
		}

		[DebugBrowsable]
		public BaseItemsList AllItems {
			get {
				// Post-order: each child's subtree comes first and this item last. For root R with
				// children A (holding A1) and B, the list is A1, A, B, R. Forward searches
				// therefore meet descendants before this item.
				BaseItemsList allitems = new BaseItemsList();
				foreach (BaseItem item in items) {
					allitems.AddRange(item.AllItems);
				}

				allitems.Add(this);
				return allitems;
			}
		}

		[DebugBrowsable]
		public BaseItemsList AllChilds {
			get {
				// Pre-order, and excludes this item: for the tree above, R.AllChilds is A, A1, B.
				BaseItemsList allitems = new BaseItemsList();
				foreach (BaseItem item in items) {
					allitems.Add(item);
					allitems.AddRange(item.AllChilds);
				}
				return allitems;
			}
		}

		public virtual void UpdateLayout() {
			// The finally block clears the flag even if a child's layout throws, so later
			// additions are not silently suppressed.
			updatingLayout = true;
			try {
				foreach (BaseItem item in Items) {
					item.UpdateLayout();
				}
			} finally {
				updatingLayout = false;
			}
		}

		//------------ прикрепление и привязка ----------------//

		/// <summary>
		/// Положение объекта в родительском компоненте
		/// </summary>
		[DisplayName("Прикрепление"),
		Category("Геометрия"),
		Description("Прикрепление объекта к границам родительского объекта")]
		public DockStyle Dock {
			get { return dock; }
			set {
				dock = value;
			}
		}

		[DisplayName("Видимый"),
		Category("Геометрия"),
		Description("Отображать объект в отчете"),
		 TypeConverter(typeof(CustomBooleanConverter))]
		public bool Visible {
			get { return visible; }
			set {
				visible = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public virtual bool IsVisibleNow {
			get { // проверяет есть ли родитель типа TableCellItem и проверяет видимость родителя
				// Only a TableCellItem parent is consulted, and only one level up. A hidden panel
				// above an ordinary parent does not make this item report false; a subclass has to
				// override this member for deeper checks.
				if (Parent is TableCellItem) { 
					if (!parent.Visible) return false;
				}

				return visible;

			}
		}

		/// <summary>
		/// Привязка к краям родительского объекта
		/// </summary>
		[DisplayName("Привязка"),
		Category("Геометрия"),
		Description("Привязка объекта к границам родительского объекта")]
		public AnchorStyles Anchor {
			get { return anchor; }
			set {
				anchor = value;
			}
		}

		/// <summary>
		/// Когда привязка имеет значение
		/// </summary>
		internal virtual bool NeedUpdateAnchors {
			get { return true; }
		}

		/// <summary>
		/// Обновление привязки потомков при изменении размеров запендите
		/// </summary>
		/// <param name="oldBounds"></param>
		/// <param name="newBounds"></param>
		internal virtual void UpdateAnchors(RectangleF oldBounds, RectangleF newBounds) {

		}

		/// <summary>
		/// Отображение объекта
		/// </summary>
		/// <returns></returns>
		public virtual void Paint(PaintArgs e) {
			// The checks run in turn: effective visibility, a template-derived item hidden by its
			// own Visible flag, then the print filter. Children paint only after all of them pass,
			// so a skipped item also skips its whole subtree.
			if (!IsVisibleNow)
				return;

			

			// IsVisibleNow is virtual, so an override may ignore Visible; this check still keeps a
			// template-derived item with Visible false off the output.
			if (Template != null && !Visible) {
				return;
			}

			// не печатать не печатаемое
			if (e.PaintMode == PaintMode.Print && !Print) {
				return;
			}

			foreach (BaseItem item in Items) {
				item.Paint(e);
			}
		}

		/// <summary>
		/// Запуск редактора объекта (например содержимого ячейки)
		/// </summary>
		/// <returns></returns>
		internal virtual bool ActivateEditor() {
			return false;
		}

		/// <summary>
		/// Идет ли редактирование в текущий момент
		/// </summary>
		internal virtual bool EditorActive {
			get { return false; }
		}

		/// <summary>
		/// Ничего не будет сохранятся
		/// </summary>
		internal virtual void CancelChanges() {

		}

		/// <summary>
		/// Сохранить изменения в содержимом
		/// </summary>
		internal virtual void ApplyChandges() {

		}

		/// <summary>
		/// Проверяет что parent - родитель для item, возвращает parent
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		internal BaseItem FindParent(BaseItem	parent)
		{
			// The walk starts at Parent, not at this item, so an item is never reported as its own
			// ancestor. Passing null returns null because the loop ends at the root.
			BaseItem baseItem = this.Parent;

			while (baseItem != null) {                
				if (baseItem == parent) {
					return baseItem;
				}
				baseItem = baseItem.Parent;
			}

			return null;
		}

		/// <summary>
		/// Проверяет что parent - родитель для item, возвращает parent
		/// </summary>
		/// <param name="templateId"></param>
		/// <returns></returns>
		internal BaseItem FindParent(string templateId)
		{
			// Returns the nearest ancestor whose TemplateId equals the argument; a null argument
			// matches the nearest ancestor whose TemplateId is null.
			BaseItem baseItem = this.Parent;

			while (baseItem != null) { 
				if (baseItem != null && baseItem.TemplateId == templateId) {
					return baseItem;
				}
				baseItem = baseItem.Parent;
			}

			return null;
		}

		internal BaseItemsList GetParents(BaseItem parent)
		{
			// Collects ancestors from the nearest upward, stopping before the given item. For A1
			// under A under R, A1.GetParents(R) is [A]. If the stop item is not an ancestor, the
			// whole chain up to the root is returned.
			BaseItemsList list = new BaseItemsList();
			BaseItem baseItem = this.Parent;

			while (baseItem != null && parent != baseItem) {
				list.Add(baseItem);
				baseItem = baseItem.Parent;
			}

			return list;
		}

		/// <summary>
		/// Проверяет что parent - родитель для item, возвращает parent
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		internal BaseItem FindParent(Type type) {
			BaseItem baseItem = this.Parent;

			while (baseItem != null) {
				// Compares the exact runtime type, so an ancestor of a subclass of the given type
				// does not match.
				if (baseItem != null && baseItem.GetType() == type) {
					return baseItem;
				}
				baseItem = baseItem.Parent;
			}

			return null;
		}

		/// <summary>
		/// Родительский объект
		/// </summary>
		[Browsable(false)]
		public BaseItem Parent {
			get { return parent; }
			set {
				// Assigning Parent only sets the link and resets the document caches. It does not
				// touch any Items list; AddItem, InsertItem and RemoveItem do that and then set
				// this property.
				parent = value;
				document = null;
				foreach (BaseItem child in AllChilds)
					child.document = null;
			}
		}

		/// <summary>
		/// Реализация точек изменения размеров
		/// </summary>
		protected virtual BaseUI GetUI() {
			return new BaseUI();
		}

		/// <summary>
		/// Привязка интерфейса к объекту
		/// </summary>
		protected virtual void Init() {				
			// GetUI may return null, in which case ItemUI is null and no owner is set. Otherwise
			// the new UI is bound back to this item.
			ui = GetUI();
			if (ui != null)
				ui.Owner = this;			
		}		

		private BaseUI ui = new BaseUI();
		
		/// <summary>
		/// Интерфейс объекта
		/// </summary>
		[Browsable(false)]
		public BaseUI ItemUI {
			get { return ui; }
			set {
				ui = value;	
			}
		}

		/// <summary>
		/// Потомки объекта
		/// </summary>
		[Browsable(false)]
		public BaseItemsList Items {
			get { return items; }
			set {
				items = value;
			}
		}

		[DebugBrowsable]
		public int ItemsCount {
			get { return this.Items.Count; }
		}

		/// <summary>
		/// Удаление объекта
		/// </summary>
		public virtual void Remove() {
			// Disposes the UI before detaching; RemoveItem on the parent then unregisters the
			// subtree's ids and clears Parent. The item must have a parent.
			ItemUI.Dispose();
			Parent.RemoveItem(this);
		}

		/// <summary>
		/// Добавление объекта
		/// </summary>
		/// <param name="item"></param>
		public virtual void InsertItem(BaseItem item, int index) {
			if (item.Id == "817" || item.Id == "894") {

			}

			// Both sides must agree: the parent through CanAddItem and the child through
			// CanAddItemTo. If either refuses, nothing changes and no error is raised.
			if (CanAddItem(item) && item.CanAddItemTo(this)) {
				// The item is detached first, and that also unregisters its ids. When it already
				// belongs to this item, the index then applies to the shortened list: with
				// [A,B,C], InsertItem(A, 2) removes A to give [B,C], then inserts to give [B,C,A].
				if (item.Parent != null)
					item.Parent.RemoveItem(item);
							
				this.Items.Insert(index, item);
				// Parent must be set before CheckIdRecursive, which finds the document through the
				// new parent chain.
				item.Parent = this;				
				item.CheckIdRecursive();

				OnItemAdded(new BaseItemEventArgs(item));
			}
		}	

		public virtual void AddItem(BaseItem item) {
			if (item.Id == "817" || item.Id == "894") {

			}

			// Same sequence as InsertItem, but the item goes to the end of the list.
			if (CanAddItem(item) && item.CanAddItemTo(this)) {
				if (item.Parent != null)
					item.Parent.RemoveItem(item);

				this.Items.Add(item);
				item.Parent = this;				
				item.CheckIdRecursive();

				OnItemAdded(new BaseItemEventArgs(item));

			}
		}

		internal void CheckIdRecursive() {
			// Outside a document no ids are checked. Inside one, this item is passed to
			// IdService.CheckId first and then each descendant.
			if (Document == null)
				return;

			Document.IdService.CheckId(this);
			
			foreach (BaseItem item in Items) {
				item.CheckIdRecursive();
			}
		}


		/// <summary>
		/// Возвращает корневой документ объекта
		/// </summary>
		[Browsable(false)]
		public DocumentItem Document {
			get {
				if (document != null)
					return document;
					

				// The walk starts at this item, so a DocumentItem returns itself and the nearest
				// DocumentItem wins. A null result is not cached, so a detached item repeats the
				// walk on every read.
				for (BaseItem item = this; item != null;item = item.Parent) {
					
					if (item is DocumentItem) {
						document = item as DocumentItem;
						return item as DocumentItem;
					}
				}

				return null;
			}			
		}

		/// <summary>
		/// Возвращает таблицу данных объекта
		/// </summary>
		[Browsable(false)]
		public TableItem TableData {
			get {
				
				// Nearest item, this one included, that is a TableItem with IsDataTable set; this
				// is recomputed on every read.
				for (BaseItem item = this; item != null; item = item.Parent) {
					if (item is TableItem && (item as TableItem).IsDataTable)
						return item as TableItem;
				}

				return null;
			}			
		}

		[Browsable(false)]
		public DocumentItem TopDocument {
			get {
				BaseItem item = this;


				DocumentItem doc = null;
				// Moves to Parent before testing, so this item is excluded, and it keeps the
				// outermost match. With document D1 holding document D2 holding X, X.Document is
				// D2, X.TopDocument is D1, and D1.TopDocument is null.
				while (item.Parent != null) {
					item = item.Parent;
					if (item is DocumentItem) {
						doc = item as DocumentItem;
					}
				}

				return doc;
			}			
		}

		/// <summary>
		/// Возвращает корневой объект
		/// </summary>
		[Browsable(false)]
		public BaseItem TopParent {
			get {
				BaseItem item = this;

			
				// Returns this item itself when it has no parent.
				while (item.Parent != null) {
					item = item.Parent;					
				}

				return item;
			}			
		}


		[Browsable(false)]
		public TableItem TopTable {
			get {
				// Starts with this item if it is a table, then overwrites the result with each
				// table found above. The outermost TableItem wins, and the result is null only if
				// no table is found.
				TableItem table = this as TableItem;
				for (BaseItem item = Parent; item != null; item = item.Parent) {
					if (item is TableItem)
						table = item as TableItem;
				}

				return table;
			}			
		}


		[DisplayName("Имя ячейки данных"),
		Category("Данные"),
		Description("Имя ячейки данных которые записываются в элемент")]
		public virtual string DataCellName {
			get { return dataCellName; }
			set {
				dataCellName = value;
			}
		}

		[DisplayName("Имя таблицы данных ячейки"),
		Category("Данные"),
		Description("Имя таблицы данных из которой берутся значения для ячейки")]
		public string DataTableName {
			get {
				// A null value reads as empty, so FindDataCells and WriteAttributes compare an
				// unset table name as "".
				if (dataTableName == null)
					return string.Empty;
				else
					return dataTableName; }
			set {
				dataTableName = value; }
		}

		/// <summary>
		/// Установка значений из таблицы
		/// </summary>
		/// <param name="cell"></param>
		public virtual void SetDataValue(TableCell cell) {
			// Virtual hook: subclasses override it to apply cell data. The DataCell setter routes
			// through here.
			dataCell = cell;
		}

		[DebugBrowsable]
		public TableCell DataCell {
			get { return dataCell; }
			set {
				SetDataValue(value);
			}
		}

		protected virtual void RemoveItem(BaseItem item) {
			// Ids of the item and all its descendants are removed while this item still resolves
			// the document. Clearing Parent last also resets the subtree's cached document.
			this.Items.Remove(item);

			if (Document != null) {
				foreach (BaseItem it in item.AllItems) {
					Document.IdService.RemoveId(it);
				}
			}

			item.Parent = null;
		}

		protected virtual void ClearItems() {
			// Works on a copy because RemoveItem modifies Items, and changing a List during
			// foreach would throw InvalidOperationException.
			BaseItemsList items = new BaseItemsList(Items.ToArray());
			foreach (BaseItem item in items) {
				RemoveItem(item);
			}
			
		}

		/// <summary>
		/// Static cache shared by every item and subclass. It is keyed by the short type name or a
		/// caller-chosen string, so two types with the same short name in different namespaces
		/// share one entry.
		/// </summary>
		private static Dictionary<string, Image> images = new Dictionary<string, Image>();
		
		/// <summary>
		/// Возвращает картинку объекта из переменной класса
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		protected Image GetImage(Type type) {
			if (images.ContainsKey(type.Name))
				return images[type.Name];
			else
				return null;
		}

		/// <summary>
		/// Храниение картинки объекта в переменной класса
		/// Нужно переопределить свойство Image
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		protected void SetImage(Type type, Image im) {
			images[type.Name] = im;
		}

		protected void SetImage(string name, Image im) {
			images[name] = im;
		}

		protected Image GetImage(string name) {
			if (images.ContainsKey(name))
				return images[name];
			else
				return null;
		}
		
		/// <summary>
		/// Возвращает изображение объекта
		/// </summary>
		[Browsable(false)]
		internal virtual Image Image {
			get {
				return image;
			}
			set {
				image = value;
			}
		}

		[DebugBrowsable]
		public int Index {
			get {
				// Returns -1 for a detached item; otherwise it is a linear search of the parent's
				// list.
				if (Parent != null)
					return Parent.Items.IndexOf(this);
				else
					return -1;
			}
		}

		[DebugBrowsable]
		public BaseItem LastChild {
			get {
				if (this.Items.Count > 0) 
					return this.Items[this.Items.Count - 1];
				else
					return null;
			}
		}

		public BaseItem PrevItem {			
			get {
				if (Parent == null)
					return null;

				if (Index > 0) {
					return Parent.Items[Index - 1];
				} else
					return null;
			}
		}

		public BaseItem NextItem {
			get {
				if (Parent == null)
					return null;

				// Uses Index, so for the last sibling, where Index equals Count - 1, the result is
				// null.
				if (Index != Parent.Items.Count - 1) {
					return Parent.Items[Index + 1];
				} else
					return null;
			}
		}





		[DebugBrowsable]
		public bool IsLastItem {
			get {
				// A detached item counts as last.
				if (Parent != null)
					return Index == Parent.Items.Count - 1;
				else
					return true;

			}
		}


		/// <summary>
		/// Найти объект по имени. Поиск идет по всем потомкам
		/// Как только найден первый объект - выводится
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public BaseItem FindFirstByName(string name) {
			// AllItems is post-order, so among items with the same name the deepest, earliest
			// descendant is returned, and this item is checked last.
			BaseItemsList items = AllItems;

			foreach (BaseItem item in items) {

				if (item.Name == name ) {
					return item;
				}
			}

			return null;
		}


		/// <summary>
		/// Находит объект по его идентификатору.
		/// Поиск осуществляется по всему документу
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public BaseItem FindById(string id) {
			// Inside a document the registry covers the whole document, not just this subtree. A
			// detached item searches only its own subtree, and reading Id there assigns nothing.
			if (Document != null)
				return Document.IdService.GetId(id);
			else {
				BaseItemsList items = AllItems;
				foreach (BaseItem item in items) {
					
					if (item.Id == id) {
						return item;
					}
				}
				return null;
				
			}
		}

		/// <summary>
		/// Возвращает объект по идентификатору его шаблона
		 /// </summary>
		public BaseItem FindByTemplateId(string id) {
			// The first match in post-order wins, as in FindFirstByName.
			BaseItemsList items = AllItems;

			foreach (BaseItem item in items) {

				if (item.TemplateId == id) {
					return item;
				}
			}

			return null;		
		}

		/// <summary>
		/// Является ли объект шаблоном объекта
		/// </summary>
		public bool IsTemplate {
			// True when TemplateId is null or empty, meaning the item was not derived from another
			// item.
			get { return string.IsNullOrEmpty(TemplateId); }
		}

		[DebugBrowsable]
		public string TemplateId {
			get { return templateId; }
			set {
				templateId = value;
			}
		}

		/// <summary>
		/// Возвращает объект из шаблона
		/// </summary>
		[DebugBrowsable]
		public BaseItem Template {
			get {
				
				// Resolved on each read through the registry of the document's template. The
				// result is null without a document, without a template document or without a
				// TemplateId.
				if (Document != null && Document.Template != null && TemplateId != null && TemplateId != string.Empty) {
					return Document.Template.FindById(TemplateId);
				} else
					return null;
			}
		}

		/// <summary>
		/// Была ли таблица успешно обработана при распределении тела страницы
		/// </summary>
		[DebugBrowsable]
		internal bool Distributed {
			get { return distributed; }
			set { distributed = value; }
		}

		[DisplayName("Идентификатор"),
		Category("Идентификация"),
		Description("Идентификатор объекта")]
		public string Id {
			get {
				// Reading Id inside a document can assign and register a new id, so even a getter
				// call changes state.
				if (id == string.Empty && Document != null) {
					Id = Document.IdService.Next();
				}
				return id;
			}
			set {
				// Inside a document the old id is always unregistered. A requested id already held
				// in the registry is replaced by IdService.Next(): if another item holds "7",
				// setting "7" gives this item a fresh id and leaves "7" with the other item.
				// Outside a document the value is stored without checks.
				if (id != value) {
					if (Document != null) {
						if (Document.IdService.Ids.ContainsKey(value))
						{
							if (Document.IdService.Ids.ContainsKey(id))
								Document.IdService.Ids.Remove(id);
							id = Document.IdService.Next();
						} else {
							if (Document.IdService.Ids.ContainsKey(id))
								Document.IdService.Ids.Remove(id);
							id = value;
						}
						Document.IdService.SetId(id, this);
					} else {
						id = value;						
					}
				}

				if (Id == "1189") {

				}
			}
		}

		private string name;

		[DisplayName("Имя"),
		Category("Идентификация"),
		Description("Имя объекта")]
		public string Name {
			get { return name; }
			set {
				name = value;
			}
		}


		private bool locked = false;
		
		[DisplayName("Блокировка"),
		Category("Общие"),
		Description("Блокировка изменения размеров и положения элементов мышью"),
		TypeConverter(typeof(CustomBooleanConverter))]
		public bool Locked {
			get { return locked; }
			set {
				locked = value;
			}
		}

		private bool autoSize = false;

		[DisplayName("Авторазмер"),
		Category("Геометрия"),
		Description("Размер изменяется автоматически в зависимости от содержимого"),
		TypeConverter(typeof(CustomBooleanConverter))]
		public bool AutoSize {
			get { return autoSize; }
			set {
				autoSize = value;
			}
		}

		private bool isreadonly = false;

		[DisplayName("Только для чтения"),
		Category("Внешний вид"),
		Description("Запрещено вручную изменять содержимое"),
		TypeConverter(typeof(CustomBooleanConverter)),
		Browsable(false)]
		public bool ReadOnly {
			get { return isreadonly; }
			set {
				isreadonly = value;
			}
		}

		private bool print = true;

		[DisplayName("Печать"),
		Category("Общие"),
		Description("Выводить объект при печати"),
		TypeConverter(typeof(CustomBooleanConverter))]
		public bool Print {
			get { return print; }
			set {
				print = value;
			}
		}

		/// <summary>
		/// After add to panel
		/// </summary>
		/// <param name="dynamic"></param>
		public virtual void InitNew(bool dynamic) {
		
		}

		public override string ToString() {
			// Formats Name and Id, plus the template id: Name "Header", Id "12" and TemplateId "3"
			// give "Header 12 / 3". A blank result falls back to the base class text.
			string res = string.Format("{0} {1}", Name, Id);

			if (TemplateId != string.Empty) {
				res += string.Format(" / {0}", TemplateId);
			}

			if (res.Trim() == string.Empty) {
				res = base.ToString();
			}

			return res;
		}

		/// <summary>
		/// Проверяет, можно ли перетаскивать объект в текущий объект
		/// Метод перегружается, а не событие чтобы можно было запретить добавление на уровне ядра
		/// События выполняются только когда реально объект отображается на экран
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool CanAddItem(BaseItem item) {
			// Default accepts every child; subclasses override it to restrict what they hold.
			return true;
		}

		 /// <summary>
		/// Проверяет, можно ли перетаскивать объект в текущий объект
		/// Перегружается в тех объектах, которые имеют специально назначение, например
		/// в ячейки вставлять нельзя
		/// Метод перегружается, а не событие чтобы можно было запретить добавление на уровне ядра
		/// События выполняются только когда реально объект отображается на экран
       /// </summary>
       /// <param name="item"></param>
       /// <returns></returns>
       public virtual bool CanAddItemTo(BaseItem item) {
			return true;
		}		

		/// <summary>
		/// Копирует параметры объекта
		/// </summary>
		/// <param name="source"></param>
		protected virtual void CopyParams(BaseItem source) {			
			// Id goes through the Id setter. A fresh clone has no document, so the value is stored
			// as is, and id clashes are resolved later when AddItem calls CheckIdRecursive.
			// Reading source.Id may itself assign the source an id.
			Name = source.Name;
			Id = source.Id;
			TemplateId = source.TemplateId;				
			Anchor = source.Anchor;
			Dock = source.Dock;
			DataCellName = source.DataCellName;
			DataTableName = source.DataTableName;		
			Locked = source.Locked;
			AutoSize = source.AutoSize;
			Print = source.Print;
			Visible = source.Visible; 		

		}

		public virtual void CopyDataParams(BaseItem source) {
		}


		/// <summary>
		/// Copy childs
		/// </summary>
		/// <param name="source"></param>
		private void CopyItems(BaseItem source) {
			// Each child is deep-cloned and attached with AddItem, so the parent and child vetoes
			// apply; a refused child is dropped without error.
			foreach (BaseItem item in source.Items) {
				BaseItem newItem = item.Clone();
				AddItem(newItem);
			}

			
		}

		/// <summary>
		/// Сохранение атрибутов объекта
		/// </summary>
		/// <param name="writer"></param>
		public override void WriteAttributes(XmlWriter writer) {
			base.WriteAttributes(writer);

			// Each attribute is written only when it differs from its default or, with a template,
			// from the template's value, so a file stores just the overrides and ReadAttributes fills the
			// rest from the template.
			if (Name != null && Name != string.Empty && (Template == null || Template.Name != Name))
				writer.WriteAttributeString("Name", Name);

			// Always written, with no template fallback, because ids belong to each item.
			writer.WriteAttributeString("Id", Id);

			if (TemplateId != null && TemplateId != string.Empty)
				writer.WriteAttributeString("biTId", TemplateId);


			if (Template == null ? Anchor != (AnchorStyles.Top | AnchorStyles.Left) : Template.Anchor != Anchor)
				writer.WriteAttributeString("Anchor", ((int)Anchor).ToString());
			
			if (Template == null ? Dock != DockStyle.None : Template.Dock != Dock)
				writer.WriteAttributeString("Dock", ((int) Dock).ToString());

			// Null and empty DataCellName count as equal here, so neither writes an attribute when
			// the other side is unset.
			if (Template == null ? (DataCellName != string.Empty && DataCellName != null) : (Template.DataCellName ?? string.Empty) != (DataCellName ?? string.Empty))
				writer.WriteAttributeString("DataCellName", DataCellName);

			if (Template == null ? DataTableName != string.Empty : Template.DataTableName != DataTableName)
				writer.WriteAttributeString("DataTableName", DataTableName);

			if (Template == null ? AutoSize : Template.AutoSize != AutoSize)
				writer.WriteAttributeString("AutoSize", AutoSize.ToString(System.Globalization.CultureInfo.InvariantCulture));

			if (Template == null ? Locked : Template.Locked != Locked)
				writer.WriteAttributeString("Locked", Locked.ToString(System.Globalization.CultureInfo.InvariantCulture));

			if (Template == null ? !Print : Template.Print != Print)
				writer.WriteAttributeString("Print", Print.ToString(System.Globalization.CultureInfo.InvariantCulture));

			if (Template == null ? !Visible : Template.Visible != Visible)
				writer.WriteAttributeString("Visible", Visible.ToString(System.Globalization.CultureInfo.InvariantCulture));	
		}

		public override void WriteElements(XmlWriter writer) {
			base.WriteElements(writer);

			// The "is" element is written only when there are children; ReadElement accepts it as
			// well as "Items".
			if (this.Items.Count > 0) {
				writer.WriteStartElement("is");
				
					SaveableList.Write(this.Items, writer);
				
				writer.WriteEndElement();
			}
		}


		public override void ReadAttributes(XmlReader reader) {
			base.ReadAttributes(reader);

			// TemplateId must be set first, because every fallback below reads Template, which
			// looks the item up through TemplateId.
			string val = GetAttribute(reader, "biTId", "TemplateId");
			if (val!= null)
				TemplateId = val;

			val = reader.GetAttribute("DataCellName");
			if (val != null)
				DataCellName = val;
			else {
				if (Template != null) {
					DataCellName = Template.DataCellName;
				}
			}


			val = reader.GetAttribute("DataTableName");
			if (val != null)
				DataTableName = val;
			else {
				if (Template != null) {
					DataTableName = Template.DataTableName;
				}
			}

			val = reader.GetAttribute("Name");
			if (val != null)
				Name = val;
			else {
				if (Template != null) {
					Name = Template.Name;
				}
			}

			// Set unconditionally with no template fallback, so the id goes through the setter's
			// registry checks.
			Id = reader.GetAttribute("Id");

			val = reader.GetAttribute("Anchor");
			if (val != null)
				Anchor = (AnchorStyles) int.Parse(val);
			else {
				if (Template != null) {
					Anchor = Template.Anchor;
				}
			}

			val = reader.GetAttribute("Dock");
			if (val != null)
				Dock = (DockStyle) int.Parse(val);
			else {
				if (Template != null) {
					Dock = Template.Dock;
				}
			}

			val = reader.GetAttribute("AutoSize");
			if (val != null)
				AutoSize = bool.Parse(val);
			else {
				if (Template != null) {
					AutoSize = Template.AutoSize;
				}
			}
			
			val = reader.GetAttribute("Locked");
			if (val != null)
				Locked = bool.Parse(val);
			else {
				if (Template != null) {
					Locked = Template.Locked;
				}
			}
			
			val = reader.GetAttribute("Print");
			if (val != null)
				Print = bool.Parse(val);
			else {
				if (Template != null) {
					Print = Template.Print;
				}
			}

			val = reader.GetAttribute("Visible");
			if (val != null)
				Visible = bool.Parse(val);
			else {
				if (Template != null) {
					Visible = Template.Visible;
				}
			}
			
		}

		public override void ReadElement(XmlReader reader) {
			switch (reader.LocalName) {
				case "Items":
				case "is":
					// Children are read into a temporary list first, then attached with AddItem so
					// vetoes, id checks and ItemAdded apply to each one.
					BaseItemsList items = new BaseItemsList();
			
					SaveableList.ReadXml(reader, items,this);

					foreach (BaseItem item in items) {
						// Clearing Parent stops AddItem from calling RemoveItem on whatever parent
						// the item reports after reading.
						item.Parent = null;
						AddItem(item);
					}


					break;
				default:
					base.ReadElement(reader);
					break;
			}
		}		

		public BaseItemsList FindDataCells(string tableName, string cellName)
		{
			BaseItemsList items = new BaseItemsList();
				
			BaseItemsList list = AllItems;

			foreach (BaseItem item in list) {

				// Both names must match exactly. Because DataTableName reads null as "", an empty
				// tableName finds items with no table set.
				if (item != null && item.DataCellName == cellName &&
					item.DataTableName == tableName) {
					items.Add(item);
				}

			}

			return items;
		}

		public TableItem FindLastDataTable(string tableName)
		{
			BaseItemsList list = AllItems;

			// Scans AllItems backwards. For sibling data tables T1 then T2, both with the same
			// name, this returns T2, while FindDataTable returns T1. When T1 contains T2, this
			// returns T1 and FindDataTable returns T2.
			for (int i = list.Count - 1; i >= 0; i--) {
				BaseItem item = list[i];

				TableItem table = item as TableItem;

				if (table != null && table.IsDataTable && 
					table.TableName == tableName)
					return table;

			}

			return null;
		}

		public TableItem FindDataTable(string tableName)
		{
			BaseItemsList list = AllItems;

			foreach (BaseItem item in list) {
				
				TableItem table = item as TableItem;

				if (table != null && table.IsDataTable &&
					table.TableName == tableName)
					return table;
				 
			}

			return null;
		}

		/// <summary>
		/// Создает точную копию объекта		
		/// </summary>
		/// <returns></returns>
		public BaseItem Clone() {
			// Activator needs a public parameterless constructor on the runtime type, and that
			// constructor runs Init. The copy gets its parameters, then deep clones of the
			// children, and has no parent.
			BaseItem newObj = Activator.CreateInstance(this.GetType()) as BaseItem;

			newObj.CopyParams(this);
			newObj.CopyItems(this);						

			return newObj;
		}

		/// <summary>
		/// Создает точную копию объекта.
		/// В дочерние объекты не копируется при withChilds == false
		/// </summary>
		/// <returns></returns>
		public object  Clone(bool withChilds) {
			BaseItem newObj = Activator.CreateInstance(this.GetType()) as BaseItem;

			newObj.CopyParams(this);
			if (withChilds) {
				newObj.CopyItems(this);
			}

			return newObj;
		}

		/// <summary>
		/// Создает объект из шаблона
		/// </summary>
		/// <returns></returns>
		public BaseItem CreateFromTemplate() {
			// Only a template, an item without a TemplateId, may be used; anything else throws.
			// The copy has no children and records this item's Id as its TemplateId.
			if (TemplateId != null && TemplateId != string.Empty)
				throw new Exception("Клонирование не из шаблона");
			BaseItem newObj = (BaseItem)Clone(false);
			newObj.TemplateId = Id;
			return newObj;
		}

		internal void CopyFrom(BaseItem source, bool withChilds) {
			// With children, existing children are removed first, which unregisters their ids, and
			// then clones of the source's children are added. Without children, the current
			// children stay untouched.
			if (withChilds)
				ClearItems();

			CopyParams(source);
			if (withChilds) {
				CopyItems(source);
			}


		}

		#region ICustomTypeDescriptor

		System.ComponentModel.AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
		{
			return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
		}

		string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
		{
			return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
		}

		string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
		{
			return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
		}

		System.ComponentModel.TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
		{
			return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
		}

		System.ComponentModel.EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
		{
			return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
		}

		System.ComponentModel.PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
		{
			return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
		}

		object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
		{
			return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
		}

		System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(System.Attribute[] attributes)
		{
			return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes, true);
		}

		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
		{
			// An empty filter array passes every property to the filtering overload.
			return ((System.ComponentModel.ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
		}

		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(System.Attribute[] attributes)
		{
			// hide properties marked [DebugBrowsable] as not browsable

			PropertyDescriptorCollection res = System.ComponentModel.TypeDescriptor.GetProperties(this.GetType(), attributes);

			// Keeps properties with no DebugBrowsable attribute or with one whose Browsable is
			// true, then builds a new collection from them. The descriptors come from this item's
			// runtime type.
			PropertyDescriptor[] b = null;
			List<PropertyDescriptor> orig = new List<PropertyDescriptor>();
			for (int i = 0; i < res.Count; i++) {
				PropertyDescriptor r = res[i];
				DebugBrowsableAttribute att = r.Attributes[typeof(DebugBrowsableAttribute)] as DebugBrowsableAttribute;
				if (att == null || att.Browsable) {
					orig.Add(res[i]);
				}
			}

			b = new PropertyDescriptor[orig.Count];
			orig.CopyTo(b);
			res = new PropertyDescriptorCollection(b);

			return res;
		}

		object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
		{
			return this;
		}

		#endregion

		#region ICloneable

		object ICloneable.Clone() {
			return Clone();
		}

		#endregion



		public event BaseItemEventHandler ItemAdded;

		protected virtual void OnItemAdded(BaseItemEventArgs e) {
			// Suppressed while this item runs UpdateLayout. Otherwise the event goes to the owning
			// document, so handlers on the document see additions anywhere in its tree. Only a
			// document itself, or an item outside any document, raises its own ItemAdded.
			if (updatingLayout)
				return;

			if (Document != null && Document != this)
				Document.OnItemAdded(e);
			else {
				if (ItemAdded != null) {
					ItemAdded(this, e);
				}
			}
		}


    }
}
