using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Security.Cryptography;
using System.IO.Compression;

namespace Calculation.Database
{
	#region Enums
	/// <summary>
	/// Тип доступа
	/// </summary>
	public enum AccessDeniedType
	{
		/// <summary>
		/// Сохранение
		/// </summary>
		[Description("Сохранение")]
		Save = 0,
		/// <summary>
		/// Удаление
		/// </summary>
		[Description("Удаление")]
		Delete = 1,
		/// <summary>
		/// Создание
		/// </summary>
		[Description("Создание")]
		Create = 2,
		/// <summary>
		/// Просмотр
		/// </summary>
		[Description("Просмотр")]
		View = 3,
		Edit = 4,
		Other = 5
	}

	/// <summary>
	/// Типы данных СУБД
	/// </summary>
	public enum DBType
	{ 
		/// <summary>
		/// Microsoft Access
		/// </summary>
		Access,
		/// <summary>
		/// Microsoft SQL Server
		/// </summary>
		MSSQL,
		/// <summary>
		/// Microsoft SQL Server Compact
		/// </summary>
		MSSQLCompact,
		SQLServer = MSSQL,
		MsSql = MSSQL,
		MSSQLExpress = MSSQL,
		MsAccess = Access,
		Jet = Access,
		OleDb = Access,
		SQLCompact = MSSQLCompact,
		MySql = 3,
		Firebird = 4,
		SQLite = 5
	}

	//Режим редактирования
	/// <summary>
	/// Режим редактирования объектов указанного раздела
	/// </summary>
	public enum EditMode
	{ 
		/// <summary>
		/// Для редактирования объекта его необходимо взять для редактирования
		/// </summary>
		[Description("Необходимо взять объект на изменение")]
		CheckOut = 0,
		/// <summary>
		/// Объект данного раздела можно редактировать без взятия на изменение
		/// </summary>
		[Description("Объект редактируется без взятия на изменение")]
		InBase = 1,
		// Aliases carry the description of the name they share a value with, as ToString may give either.
		[Description("Необходимо взять объект на изменение")]
		DontEdit = CheckOut,
		[Description("Необходимо взять объект на изменение")]
		emCheckedIn = CheckOut,
		[Description("Объект редактируется без взятия на изменение")]
		Edit = InBase,
		[Description("Необходимо взять объект на изменение")]
		Full = CheckOut,
		AllForbidden = 2,
		none = 3,
		Single = 4,
		[Description("Необходимо взять объект на изменение")]
		User = CheckOut,
		EditOnly = 6,
		InChanges = 7,
		Export = 8,
		Manual = 9
	}


	//режим истории
	/// <summary>
	/// Режим установки истории перезаписи
	/// </summary>
	public enum HistoryMode
	{
		/// <summary>
		/// Использовать общие настройки
		/// </summary>
		[Description("Использовать общие настройки")]
		Inherited = 0,
		/// <summary>
		/// Не вести историю
		/// </summary>
		[Description("Не вести историю")]
		NotUse = 1,
		/// <summary>
		/// Вести историю
		/// </summary>
		[Description("Вести историю")]
		Use = 2,
		/// <summary>
		/// Вести историю при сохранении
		/// </summary>
		[Description("Вести историю при сохранении")]
		UseAlways = 3,
		UseNameInRegisterDelete = 4,
		ChangeRow = 5
	}


	//тип индетификатора, возвращаемого после Create события
	/// <summary>
	/// Типы id, которые присваиваются объекту при создании
	/// </summary>
	public enum IdType
	{ 
		/// <summary>
		/// Производственный индетификатор
		/// </summary>
		ProductId,
		/// <summary>
		/// Объектный индетификатор
		/// </summary>
		ObjectId,
		/// <summary>
		/// Версионный индетификатор
		/// </summary>
		VersionId,
		/// <summary>
		/// Локальный индентификатор версии 
		/// </summary>
		Id
	}


	/// <summary>
	/// Варианты сортировки
	/// </summary>
	public enum SortMode
	{
		/// <summary>
		/// Без сортировки
		/// </summary>
		NoSort = 0,
		/// <summary>
		/// По статическим полям
		/// </summary>
		Static = 1,
		/// <summary>
		/// По динамическим полям
		/// </summary>
		Dynamic = 2
	}

	/// <summary>
	/// Назначения таблиц в запросе
	/// </summary>
	public enum FieldTable
	{
		/// <summary>
		/// Таблица связей
		/// </summary>
		Link,
		/// <summary>
		/// Таблица свойств связей
		/// </summary>
		LinkProperty,
		/// <summary>
		/// Таблица объектов
		/// </summary>
		Object,
		/// <summary>
		/// Таблица свойств объектов
		/// </summary>
		ObjectProperty
	}

	/// <summary>
	/// Тип поля запроса
	/// </summary>
	public enum FieldType
	{ 
		/// <summary>
		/// Поле значения
		/// </summary>
		Value,
		/// <summary>
		/// сумма
		/// </summary>
		Sum,
		/// <summary>
		/// среднее
		/// </summary>
		Avg,
		/// <summary>
		/// количество
		/// </summary>
		Count,
		/// <summary>
		/// минимум
		/// </summary>
		Min,
		/// <summary>
		/// максимум
		/// </summary>
		Max,
		/// <summary>
		/// нет функции
		/// </summary>
		None,
		Select = 7,
		NotSelect = 8
	}

	/// <summary>
	/// Поля объекта
	/// </summary>
	public enum Fields
	{
		/// <summary>
		/// Локальный индентификатор версии 
		/// </summary>
		Id,
		/// <summary>
		/// Индентификатор главного объекта
		/// </summary>
		MainProductId,
		/// <summary>
		/// Индентификатор объекта
		/// </summary>
		ObjectId,
		/// <summary>
		/// Индентификатор группы объектов, выстроенными друг за другом по историческому хронологическому возрастанию
		/// </summary>
		ProductId,
		/// <summary>
		/// Индентификатор версии объекта
		/// </summary>
		VersionId,
		/// <summary>
		/// Индентификатор типа объекта
		/// </summary>
		TypeId,
		/// <summary>
		/// Символьная строка, содержащая данные на объект, не вошедшие в объект ни в каком ином виде (BLOB)
		/// </summary>
		ObjectData,
		/// <summary>
		/// Родительский объект (когда объект является составным)
		/// </summary>
		ParentObjId,
		/// <summary>
		/// Раздел объекта
		/// </summary>
		ChapterId,
		/// <summary>
		/// Идентификатор связи объекта
		/// </summary>
		ParentId,
		/// <summary>
		/// Признак объекта
		/// —	заблокирован текущим пользователем
		/// —	заблокирован другим пользователем
		/// —	состояние объекта (удалён, развёрнут)
		/// </summary>
		ObjectFlags,
		/// <summary>
		/// Индентификатор ветки
		/// </summary>
		PartId,
		/// <summary>
		/// Id пользователя, которому принадлежит редактируемый объект
		/// </summary>
		OwnerId,
		/// <summary>
		/// Id пользователя, создавший объект
		/// </summary>
		UserId,
		/// <summary>
		/// Время создания
		/// </summary>
		CreationTime,
		/// <summary>
		/// Время изменения
		/// </summary>
		ChangedTime,
		/// <summary>
		/// Ссылка на предыдущий по ветке объект
		/// </summary>
		PrevId,
		/// <summary>
		/// Ссылка на следующий по ветке объект
		/// </summary>
		NextId,
		/// <summary>
		/// Номер версии
		/// </summary>
		Version,
		/// <summary>
		/// Маска установленных фильтров на данный объект
		/// </summary>
		Permission,
		/// <summary>
		/// Признак удалённости объекта
		/// </summary>
		Deleted1,
		/// <summary>
		/// Замещённый объект
		/// </summary>
		ReplacedId,
		/// <summary>
		/// Id документа, в котором находится объект
		/// </summary>
		DocumentID,
		/// <summary>
		/// Тип документа, в котором находится объект
		/// </summary>
		DocumentType,
		/// <summary>
		/// Id Link'а по которому простсавлен объект в дерево
		/// </summary>
		ParentLinkId,
		Object = 25,
		ParentObject = 26
	}

	/// <summary>
	/// Поля связи
	/// </summary>
	public enum LinkFields
	{
		/// <summary>
		/// Главный индентификатор
		/// </summary>
		Id,
		/// <summary>
		/// Индентификатор объекта
		/// </summary>
		ObjectId,
		/// <summary>
		/// Индентификатор типа объекта
		/// </summary>
		TypeId,
		/// <summary>
		/// Замещённый объект
		/// </summary>
		ReplacedId,
		/// <summary>
		/// Объект, который заменяет заменённый (по историческому)
		/// </summary>
		SubstituteId,
		/// <summary>
		/// Родительский объект
		/// </summary>
		ParentObjId,
		/// <summary>
		/// Родительский раздел
		/// </summary>
		ParentChapterId,
		/// <summary>
		/// Дочерний объект
		/// </summary>
		ChildObjId,
		/// <summary>
		/// Дочерний раздел
		/// </summary>
		ChildChapterId,
		/// <summary>
		/// Символьное поле, предоставленное для пользователя (BLOB)          
		/// </summary>
		ObjectData,
		/// <summary>
		/// Признак объекта
		/// —	заблокирован текущим пользователем
		/// —	заблокирован другим пользователем
		/// —	состояние объекта (удалён, развёрнут)
		/// </summary>
		ObjectFlags,
		/// <summary>
		/// Индентификатор ветки
		/// </summary>
		PartId,
		/// <summary>
		/// время создания
		/// </summary>
		CreationTime,
		/// <summary>
		/// Id документа, в котором находится объект
		/// </summary>
		DocumentID,
		/// <summary>
		/// Тип документа, в котором находится объект
		/// </summary>
		DocumentType,
		/// <summary>
		/// Id пользователя, которому принадлежит редактируемый объект
		/// </summary>
		UserId,
		Object = 16,
		Flags = 17
	}

	/// <summary>
	/// How fields are carried over when an object is copied.
	/// </summary>
	public enum CopyFieldsMode
	{
		Copy,
		Clone,
		Version,
		None = 3,
		NewObject = 4,
		VoidCopying = 4,
		UseSchemaFieldList = 5,
		AllFields = 6,
		EntireObject = 6
	}

	/// <summary>
	/// Bit values are combined. Each new member needs its own power of two.
	/// </summary>
	[Flags]
	[Editor("Calculation.Controls.Converters.DBFlagsEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[TypeConverter(typeof(global::Service.EnumCustomConverter))]
	public enum BaseChapterFlagsEnum
	{
		/// <summary>
		/// No chapter restrictions apply.
		/// </summary>
		None = 0,
		/// <summary>
		/// Автоматический CheckOut созданного объекта
		/// </summary>
		AutoCheckOut = 1,

		/// <summary>
		/// Запрещает создвать соединения типа ParentCopy для всех раздело содержащих данный
		/// </summary>
		DisableParent = 2,

		/// <summary>
		/// Запрещает создавать соединения типа Replace для объектов раздела
		/// </summary>
		DisableReplace = 4,

		/// <summary>
		/// Запрещает создавать объекты данного, и прямых дочерних типов
		/// </summary>
		DisableCreation = 8,

		/// <summary>
		/// Запрет на загрузку дочерний разделов объекта
		/// </summary>
		DisableLoadChildChapters = 16,
		// Its rows keep no parent: a flag of its own, as every chapter reports DisableParent (ParentCopy links).
		DontHasParent = 262144,
		// Its rows keep no replacement: a flag of its own, as every chapter reports DisableReplace (Replace links).
		DontHasReplaced = 524288,
		GetObject = 32,
		LinksSetParent = 64,
		LinksReplace = 128,
		LinksCreateNew = 256,
		InvertCaption = 512,
		CreateVersion = 1024,
		CreateReplace = 2048,
		CreateParent = 4096,
		ParentChapterElement = 8192,
		Nested = 16384,
		Temporal = 32768,
		ManualAdd = 65536,
		ReadOnlyObject = 131072
	}

	/// <summary>
	/// Marked [Flags], but the values are implicit: None=0, Caption=1, EditMode=2. The next member
	/// would get 3, which overlaps both, so it needs an explicit power of two.
	/// </summary>
	[Flags]
	public enum BaseChapterOverrides
	{
		None,
		Caption,
		EditMode,
		ChapterEditMode = EditMode
	}

	/// <summary>
	/// Combinable element flags. The members hold distinct bits 1, 2 and 4.
	/// </summary>
	[Flags]
	[Editor("Calculation.Controls.Converters.DBFlagsEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[TypeConverter(typeof(global::Service.EnumCustomConverter))]
	public enum ChapterElementFlagsEnum
	{
		None = 0,
		CreateOneClone = 1,
		ChildRowSelection = 2,
		IsDocument = 4,
		Document = IsDocument,
		SelectChildRows = ChildRowSelection,
		CloneSingle = CreateOneClone,
		IsSupportedCommitDocument = 8,
		Commitable = 8,
		Table = 16,
		IsVirtual = 32,
		UseCounter = 64,
		OpenForEdit = 128,
		OpenAfterCreation = 256,
		IsChild = 512
	}

	/// <summary>
	/// Marks which element settings are overridden locally. Bits 1, 2 and 4 combine freely.
	/// </summary>
	[Flags]
	public enum ChapterElementOverrides
	{
		/// <summary>
		/// Nothing is overridden.
		/// </summary>
		None = 0,
		StatusSchema = 1,
		HistoryMode = 2,
		UseEditor = 4,
		StatusSchemaGuid = StatusSchema
	}

	/// <summary>
	/// Тип раздела
	/// </summary>
	[TypeConverter(typeof(global::Service.EnumCustomConverter))]
	public enum ChapterType
	{
		/// <summary>
		/// Версионный
		/// </summary>
		[Description("Версионный")]
		Versionable = 0,
		/// <summary>
		/// Неверсионный
		/// </summary>
		[Description("Неверсионный")]
		NonVersionable = 1,
		/// <summary>
		/// Абстрактный
		/// </summary>
		[Description("Абстрактный")]
		Abstract = 2,
		[Description("Неверсионный")]
		Normal = NonVersionable,
		[Description("Версионный")]
		Document = Versionable,
		Simple = 4,
		Element = 5,
		Collection = 6,
		Chapter = 7,
		Group = 8,
		SimpleSelection = 9,
		Logs = 10,
		FCH = 11,
		Folder = 12,
		Table = 13,
		Container = 14,
		Object = 15,
		Plugin = 16,
		Base = 17,
		[Description("Версионный")]
		Product = Versionable
	}

	/// <summary>
	/// Тип условия
	/// </summary>
	public enum ConditionType
	{
		// The aliases stand before the name they share a value with, so that ToString gives the
		// canonical name, which Query uses as the table alias in SQL.
		Object = 0,
		Normal = 0,
		/// <summary>
		/// The condition applies to objects.
		/// </summary>
		Objects = 0,
		Link = 1,
		/// <summary>
		/// The condition applies to links.
		/// </summary>
		Links = 1,
		/// <summary>
		/// The condition applies to the parent.
		/// </summary>
		Parent = 2
	}

	#endregion

	#region Delegates
	/// <summary>
	/// Обработчик события добавления объекта
	/// </summary>
	public delegate void ChildRowAddedEventHandler(object sender, ChildRowAddedEventArgs e);
	/// <summary>
	/// Обработчик события удаления объекта
	/// </summary>
	public delegate void ChildRowRemovedEventHandler(object sender, ChildRowRemovedEventArgs e);
	/// <summary>
	/// Обработчик события добавления связи
	/// </summary>
	public delegate void LinkAddedEventHandler(object sender, LinkAddedEventArgs e);
	/// <summary>
	/// Обработчик события, пробрасываемых объектом DBObject соответствующих аргументов
	/// </summary>
	public delegate void DBObjectEventHandler(object sender, DBObjectEventArgs e);
	#endregion

	#region Interfaces
	/// <summary>
	/// Интерфейс для типов, которые можно сохранять в таблицу без подготовки, только с использованием TypeConvertor
	/// </summary>
	public interface IRemotableType
	{
		/// <summary>
		/// Признак того, что объект должен быть сохранен в таблицу как xml, в виде объекта, без преобразования
		/// </summary>
		bool SaveAsXml { get; }
	}

	/// <summary>
	/// Интерфейс сохранения объекта в базу данных, способом, заданным пользователем в базу данных
	/// </summary>
	public interface IUserSave
	{
		/// <summary>
		/// Сохранение объекта в БД
		/// </summary>
		/// <param name="connector">Интерфейс доступа по БД</param>
		void DBSave(IDatabaseConnector connector);
	}
	/// <summary>
	/// Интерфейс загрузки, сохранения объекта из и в базу данных, способом, заданным пользователем
	/// </summary>
	public interface IUserSaveLoad
	{
		/// <summary>
		/// Сохранение объекта в БД
		/// </summary>
		/// <param name="connector">Интерфейс доступа по БД</param>
		void DBSave(IDatabaseConnector connector);
		/// <summary>
		/// Загрузка объекта из БД
		/// </summary>
		/// <param name="connector">Интерфейс доступа по БД</param>
		void DBLoad(IDatabaseConnector connector);
	}

	/// <summary>
	/// Интерфейс обновления, служит для обновления объектов дерева конструкции при загрузке в дерево, после того как они генерируются
	/// </summary>
	public interface IUpdatableChapter
	{
		/// <summary>
		/// Обновление объекта
		/// </summary>
		void Update();
	}

	/// <summary>
	/// Интерфейс для выполнения пользовательских действий в контексте связи
	/// </summary>
	public interface ICustomAction
	{
		/// <summary>
		/// Выполнение действия над указанной коллекцией объектов
		/// </summary>
		/// <param name="objects">Коллекция объектов</param>
		void Execute(ObjectBaseList objects);
		/// <summary>
		/// Проверка возможности выполнения действия над указанной коллекцией объектов
		/// </summary>
		/// <param name="objects">Коллекция объектов</param>
		/// <returns>true - можно, false - нельзя</returns>
		bool CanExecute(ObjectBaseList objects);
		/// <summary>
		/// Название действия
		/// </summary>
		string Caption { get; }
		/// <summary>
		/// Имя действия
		/// </summary>
		string Name { get; }
	}

	/// <summary>
	/// Интернфейс списка пользовательских действий
	/// </summary>
	public interface ICustomActions
	{
		/// <summary>
		/// Получение списка возможных действий
		/// </summary>
		System.Collections.Generic.List<ICustomAction> GetActions();
	}

	/// <summary>
	/// Интерфейс для работы с расчетами коэффициентов
	/// </summary>
	public interface ICoefficients
	{
		/// <summary>
		/// Список коэффициентов
		/// </summary>
		CoefList Coefficients { get; }
	}

	/// <summary>
	/// Интерфейс для работы со сложными копмлектами документов
	/// </summary>
	public interface IComplect
	{
		/// <summary>
		/// Документ
		/// </summary>
		Document Document { get; set; }
	}

	/// <summary>
	/// Интерфейс для работы с отчетами и документами
	/// </summary>
	public interface IReport
	{
		/// <summary>
		/// Первичный объект, по которому печатают
		/// </summary>
		ObjectBase MainObject { get; set; }
		/// <summary>
		/// Теги, передаваемые в отчет
		/// </summary>
		object[] Tags { get; set; }
		/// <summary>
		/// Документ, по которому напечатали, нужен для записи состояния объекта
		/// </summary>
		Document Document { get; set; }
		/// <summary>
		/// Имя отчета/документа
		/// </summary>
		string DocumentName { get; set; }
		/// <summary>
		/// Коллекция незавимых объектов, непосредственно передаваемых конечному отчету
		/// </summary>
		System.Collections.Generic.Dictionary<string, DBObjectList> Objects { get; set; }
		/// <summary>
		/// Печать документа
		/// </summary>
		/// <param name="showPrintDialog">Необходимо открывать диалог настройки печати или нет</param>
		/// <param name="copies">Количество копий документа, если showPrintDialog = false</param>
		void Print(bool showPrintDialog = false, short copies = 1);
		/// <summary>
		/// Выполнение отчета, синхронное
		/// </summary>
		void Execute();
		/// <summary>
		/// Выполнение отчета, асинхронное
		/// </summary>
		void ExecuteInTask();
	}
	#endregion

	

	/// <summary>
	/// Интерфейс доступа к базе данных
	/// </summary>
	public interface IDatabaseConnector
	{
		/// <summary>
		/// Строка соединения с базой актуальных данных
		/// </summary>
		string ConnectionString { get; set;}
		/// <summary>
		/// Строка соединения с базой удаленных данных
		/// </summary>
		string ConnectionStringDeleted { get; set; }
		/// <summary>
		/// Параметры соединения
		/// </summary>
		DatabaseConnectorData ConnectorData { get; }
		/// <summary>
		/// Тип СУБД
		/// </summary>
		DBType DataBaseType { get; set; }
		/// <summary>
		/// Подключение к БД, по параметрам доступа, заданным ранее
		/// </summary>
		bool Connect();
		/// <summary>
		/// Подключение к БД по новым параметрам, при этом заданные ранее параметры перезаняются новыми, при сохраннии, в таблице базы, где указывают параметры соединения
		/// данные будут сохраннены новыми
		/// </summary>
		bool Connect(ConnectData connectData);
		/// <summary>
		/// Переподключение к БД
		/// </summary>
		bool ReConnect();
		/// <summary>
		/// Отключение от БД
		/// </summary>
		bool Disconnect();
		//sql обрвботка объектов
		/// <summary>
		/// Сохранение строки в таблицу
		/// </summary>
		/// <param name="row">Сохраняемая строка</param>
		bool SaveRow(ObjectBase row);
		/// <summary>
		/// Создание строки
		/// </summary>
		/// <param name="row">Создаваемая строка</param>
		/// <param name="edit">Сразужке открыть объект на редактирование или проверить его по таблице блокировок, или ни чего не делать</param>
		ObjectBase CreateRow(ObjectBase row, bool edit);
		/// <summary>
		/// Создание версии объекта
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <param name="createOptions">Опции создания</param>
		ObjectBase CreateVersion(ObjectBase obj, ObjectCreateOptions createOptions);
		/// <summary>
		/// Undo deleted
		/// </summary>
		DBObject UndoDelete(DBObject obj, ObjectCreateOptions createOptions);
		/// <summary>
		/// Создание точного клона объекта, почти такая же операция как Copy, только можно указать раздел назначения образзуемого объекта
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <param name="createOptions">Опции создания</param>
		DBObject CreateClone(DBObject obj, ObjectCreateOptions createOptions);
		/// <summary>
		/// Взятие об'екта на изменение
		/// </summary>
		/// <param name="obj">Объект</param>
		bool LockRow(ObjectBase obj);
		/// <summary>
		/// Снятие об'екта с  изменения
		/// </summary>
		/// <param name="obj">Объект</param>
		bool UnLockRow(ObjectBase obj);
		/// <summary>
		/// Загрузка строк в указанную коллекцию из БД по определенному условию
		/// </summary>
		/// <param name="query">Условия</param> 
		ObjectBaseList LoadRows(Query query);

		/// <summary>
		/// Runs the query and returns a raw DataTable instead of built objects.
		/// </summary>
		System.Data.DataTable LoadRowsData(Query query);
		/// <summary>
		/// Загрузка строк в указанную коллекцию из БД по определенному условию
		/// </summary>
		/// <param name="productId">Производственный индентификатор</param>
		/// <param name="versionId">Индентификатор версии</param>
		/// <param name="partId">Индентификатор ветки</param>
		///<param name="typeId">Индентификатор типа объекта</param>
		///<param name="objectType">Тип данных объекта</param>
		/// <param name="chapter">Раздел</param>
		ObjectBaseList LoadRows(Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, BaseChapter chapter);
		/// <summary>
		/// Загрузка строк в указанную коллекцию из БД по определенному условию
		/// </summary>
		/// <param name="parentObjId">Индентификатор родительского объекта</param>
		/// <param name="typeId">Индентификатор типа объекта</param>
		/// <param name="objectType">Тип данных объекта</param>
		/// <param name="chapter">Раздел</param>
		ObjectBaseList LoadRows(int parentObjId, int typeId, ObjectType objectType, BaseChapter chapter);
		/// <summary>
		/// Загрузка строк в указанную коллекцию из БД по определенному условию
		/// </summary>
		/// <param name="parentId">Индентификатор родительской связи</param>
		/// <param name="partId">Индентификатор ветки</param>
		///<param name="typeId">Индентификатор типа объекта</param>
		///<param name="objectType">Тип данных объекта</param>
		/// <param name="chapter">Раздел</param>
		ObjectBaseList LoadRows(Guid parentId, int partId, int typeId, ObjectType objectType, BaseChapter chapter);
		/// <summary>
		/// Загрузка строк в указанную коллекцию из БД по определенному условию
		/// </summary>
		/// <param name="objectId">Индентификатор объекта</param>
		///<param name="typeId">Индентификатор типа объекта</param>
		///<param name="objectType">Тип данных объекта</param>
		/// <param name="chapter">Раздел</param>
		ObjectBaseList LoadRows(Guid objectId, int typeId, ObjectType objectType, BaseChapter chapter);
		//sql обработка параметров версии
		/// <summary>
		/// Получение веток в виде Part
		/// </summary>
		DBObjectList LoadParts();
		/// <summary>
		/// Cохранение изменения ветки
		/// </summary>
		/// <param name="part">Ветка</param>
		bool SavePart(Part part);
		/// <summary>
		/// Загрузка связи
		/// </summary>
		/// <param name="parentId">По родителю</param>
		/// <param name="childId">По дочернему</param>
		/// <param name="chapter">По разделу</param>
		/// <param name="typeId">По типу</param>
		///<param name="objectType">Тип данных объекта</param>
		LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType);
		/// <summary>
		/// Загрузка связи выбранного объекта
		/// </summary>
		/// <param name="parentId">По родителю</param>
		/// <param name="childId">По дочернему</param>
		/// <param name="chapter">По разделу</param>
		/// <param name="typeId">По типу</param>
		/// <param name="objectType">Тип данных объекта</param>
		/// <param name="date">По дате</param>
		LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType, DateTime date);
		/// <summary>
		/// Загрузка связи дочерних разделов выбранного объекта
		/// </summary>
		/// <param name="parentId">По родителю</param>
		/// <param name="chapter">По разделу</param>
		/// <param name="typeId">По типу</param>
		/// <param name="objectType">Тип данных объекта</param>
		/// <param name="date">По дате</param>
		/// <param name="childChapters">Указанные дочерние разделы</param>
		LinkList LoadLinks(int parentId, BaseChapter chapter, Guid[] childChapters, int typeId, ObjectType objectType, DateTime date);

		/// <summary>
		/// Loads the links that match the query, as of the given date.
		/// </summary>
		LinkList LoadLinks(Query q, DateTime date);

		/// <summary>
		/// Same as LoadLinks with a query and date, but returns the raw DataTable.
		/// </summary>
		System.Data.DataTable LoadLinksData(Query q, DateTime date);
		/// <summary>
		/// Сохранение изменения связи
		/// </summary>
		/// <param name="link">Связи</param>
		bool SaveLink(BaseLink link);
		/// <summary>
		/// Создание нового id
		/// </summary>
		/// <param name="str">ключ таблицы</param>
		int NewId(string str, ObjectType objType);
		// Загрузка объектов и связей
		/// <summary>
		/// Загрузка объекта по его id
		/// </summary>
		/// <param name="id">Id объекта</param>
		/// <param name="type">Тип объекта</param>
		/// <param name="loadData">Загружать данные объекта</param>
		/// <param name="objectType">тип данных объекта</param>
		/// <param name="chapter">Раздел</param>
		DBObject LoadObject(int id, System.Type type, bool loadData, ObjectType objectType, BaseChapter chapter);
		/// <summary>
		/// Загрузка объекта по его objectid
		/// </summary>
		/// <param name="objectId">ObjectId</param>
		/// <param name="type">Тип объекта</param>
		/// <param name="loadData">Загружать данные объекта</param>
		/// <param name="objectType">тип данных объекта</param>
		/// <param name="chapter">Раздел</param>
		DBObject LoadObject(Guid objectId, System.Type type, bool loadData, ObjectType objectType, BaseChapter chapter);
		/// <summary>
		/// Загрузка объекта по его productId на определенную дату
		/// </summary>
		/// <param name="productId">ProductId</param>
		/// <param name="partId">Ветка объекта</param>
		/// <param name="date">Дата, которая должна предшествовать creationTime объекта</param>
		/// <param name="loadData">Загружать данные объекта</param>
		/// <param name="objectType">тип данных объекта</param>
		/// <param name="chapter">Раздел</param>
		ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, ObjectType objectType, BaseChapter chapter);

		/// <summary>
		/// Загрузка объекта по его id
		/// </summary>
		/// <param name="id">Id объекта</param>
		/// <param name="type">Тип объекта</param>
		/// <param name="loadData">Загружать данные объекта</param>
		/// <param name="chapter">Раздел</param>
		DBObject LoadObject(int id, System.Type type, bool loadData, BaseChapter chapter);
		/// <summary>
		/// Загрузка объекта по его objectid
		/// </summary>
		/// <param name="objectId">ObjectId</param>
		/// <param name="type">Тип объекта</param>
		/// <param name="loadData">Загружать данные объекта</param>
		/// <param name="chapter">Раздел</param>
		DBObject LoadObject(Guid objectId, System.Type type, bool loadData, BaseChapter chapter);

		/// <summary>
		/// Загрузка связи по ObjectId
		/// </summary>
		/// <param name="objectId">Id связи</param>
		/// <param name="type">Тип связи</param>
		/// <param name="loadData">Загружать данные</param>
		/// <param name="parentChapter">Раздел из которого приходят объекты</param>
		/// <param name="childChapter">Раздел в которой попадают объекты</param>
		BaseLink LoadLink(Guid objectId, Type type, bool loadData, BaseChapter parentChapter, BaseChapter childChapter);

		/// <summary>
		/// Загрузка объекта по его productId на определенную дату
		/// </summary>
		/// <param name="productId">ProductId</param>
		/// <param name="partId">Ветка объекта</param>
		/// <param name="date">Дата, которая должна предшествовать creationTime объекта</param>
		/// <param name="loadData">Загружать данные объекта</param>
		/// <param name="chapter">Раздел</param>
		ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, BaseChapter chapter);
		/// <summary>
		/// Удалить объект
		/// </summary>
		/// <param name="obj"></param>
		bool DeleteObject(DBObject obj);
		/// <summary>
		/// Снять объект с редактирования
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <param name="createHistory">Создавать историческую копию</param>
		ObjectBase CheckIn(ObjectBase obj, bool createHistory);
		/// <summary>
		/// Получить объект на изменение
		/// </summary>
		/// <param name="obj">Объект</param>
		ObjectBase CheckOut(ObjectBase obj);
		/// <summary>
		/// Не сохранять измения объекта взятого на изменение
		/// </summary>
		/// <param name="obj">Объект</param>
		ObjectBase UndoCheckOut(ObjectBase obj);

		/// <summary>
		/// Загрузка свойств объекта
		/// </summary>
		/// <param name="parent">Объект</param>
		///<param name="typeId">Индентификатор типа объекта</param>
		///<param name="objectType">Тип данных объекта</param>
		BasePropertyList LoadProperties(DBObject parent, int typeId, ObjectType objectType);
		/// <summary>
		/// Загрузка свойства объекта
		/// </summary>
		/// <param name="parent">Объект</param>
		/// <param name="name">Имя свойства</param>
		///<param name="objectType">Тип данных объекта</param>
		BaseProperty LoadProperty(DBObject parent, string name, ObjectType objectType);
		/// <summary>
		/// Сохранение свойства
		/// </summary>
		/// <param name="prop">Свойство объекта</param>
		bool SaveProperty(BaseProperty prop);
		/// <summary>
		/// Удаление свойства
		/// </summary>
		/// <param name="prop">Свойство</param>
		bool DeleteProperty(BaseProperty prop);
		/// <summary>
		/// Открытие транзакции
		/// </summary>
		Guid BeginTransaction();
		/// <summary>
		/// Закрытие транзакции изменением
		/// </summary>
		/// <param name="trans">Транзакция</param>
		void Commit(Guid trans);
		/// <summary>
		/// Откатить транзакцию
		/// </summary>
		/// <param name="trans">Транзакция</param>
		void Rollback(Guid trans);
		/// <summary>
		/// Текущий пользователь
		/// </summary>
		User CurrentUser { get; set; }
		/// <summary>
		/// Текущая ветка
		/// </summary>
		Part CurrentPart { get; set; }
		/// <summary>
		/// Получен доступ к БД или нет
		/// </summary>
		bool Connected { get;}
		/// <summary>
		/// Получен доступ к Удаленной БД или нет
		/// </summary>
		bool ConnectedDeleted { get;}

		/// <summary>
		/// Авторизация пользователя по пользовательскому Id
		/// </summary>
		/// <param name="userId">Пользовательский Id</param>
		/// <param name="password">Пароль</param>
		User LoadUser(int userId, string password);

		/// <summary>
		/// Авторизация пользователя по кодовому имени пользователя
		/// </summary>
		/// <param name="caption">Код имени пользователя</param>
		/// <param name="password">Пароль</param>
		User LoadUser(string caption, string password);

		/// <summary>
		/// Загрузка всех не сброшенных пользователей
		/// </summary>
		DBObjectList LoadUsers();

		/// <summary>
		/// Сохранение пользователя
		/// </summary>
		/// <param name="user">Пользователь</param>
		bool SaveUser(User user);

		/// <summary>
		/// Режим отладки
		/// </summary>
		bool DebugMode { get; set; }
		/// <summary>
		/// Системный
		/// </summary>
		bool IsSystem { get; }
		/// <summary>
		/// Получение сервиса
		/// </summary>
		/// <typeparam name="T">Тип запрашиваемого сервиса</typeparam>
		/// <returns>Объект сервиса</returns>
		T GetService<T>();
	}

	/// <summary>
	/// Расширение для интерфейса доступа к базе данным для предоставлениея доступа в скриптах
	/// </summary>
	public interface IDatabaseScriptConnector
	{
		/// <summary>
		/// Кэш с информацией о структуре на сервере
		/// </summary>
		ContentObjectRow Cache { get; }

		/// <summary>
		/// Получение ветки по индентификатору
		/// </summary>
		/// <param name="partId">Индентификатор ветки</param>
		/// <returns>ветка</returns>
		Part GetPart(int partId);

		/// <summary>
		/// Получение раздела по ветке и индентификатору
		/// </summary>
		/// <param name="part">ветка</param>
		/// <param name="chapterId">индентификатор раздела</param>
		BaseChapter GetChapter(Part part, Guid chapterId);

		/// <summary>
		/// Looks up a chapter by its type name within a branch.
		/// </summary>
		BaseChapter GetChapter(Part part, string chapterType);

		/// <summary>
		/// Получение дочерниых разделов раздела по его индентификатору
		/// </summary>
		/// <param name="part">ветка</param>
		/// <param name="chapterId">ификатор раздела</param>
		BaseChapterList GetChildChapters(Part part, Guid chapterId);

		/// <summary>
		/// Returns the link templates of the chapter's applicability within the branch.
		/// </summary>
		LinkTemplateList GetApplicabilityChapters(Part part, Guid chapterId);
		
		/// <summary>
		/// Returns the chapters that link to this chapter as parent.
		/// </summary>
		BaseChapterList GetParentLinksChapters(Part part, Guid chapterId);

		/// <summary>
		/// Returns the chapters whose objects are parents of this chapter's objects.
		/// </summary>
		BaseChapterList GetParentObjectChapters(Part part, Guid chapterId);
	}

	/// <summary>
	/// Интерфейс любого объекта, который может иметь дополнительные свойства, например: ObjectBase, Property, Link
	/// </summary>
	public interface IElementWithProperties
	{
		/// <summary>
		/// Индексатор для получения и установки значений свойства. 
		/// При установке изменяется состояние объекта IsChanged на true.
		/// </summary>
		object this[string name] { get; set;}
		/// <summary>
		/// Доступ на объекту, который определяет указомую группу свойств объекта
		/// </summary>
		RowPropertyHelper RowPropertyHelper { get; }
		/// <summary>
		/// Признак того, что объект был изменен
		/// </summary>
		bool IsChanged {get; set;}
		/// <summary>
		/// Индентификатор расчется, на котором отобрались свойства
		/// </summary>
		int RecalcId { get; set; }
		/// <summary>
		/// Произвести рассчет значения свойства по шаблону свойств
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="pt">Шаблон свойства</param>
		/// <param name="recalcId">Id перерасчета</param>
		void RecalculateValue(string name, PropertyTemplate pt, int recalcId);
		/// <summary>
		/// Функция возвращает хэштаблу свойств объекта name - value
		/// </summary>
		System.Collections.Generic.Dictionary<string, object> GetProperties();
		/// <summary>
		/// Функция возвращает хэштаблу Productid свойств ссылочного типа объекта name - Productid
		/// </summary>
		System.Collections.Generic.Dictionary<string, Guid> GetLinkProperties();
		/// <summary>Функция возвращает id перерасчета для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		int GetRecalcId(string name);
		/// <summary>Функция задает id перерасчета для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="recalcId">Id перерасчета</param>
		void SetRecalcId(string name, int recalcId);
		/// <summary>Функция определяет признак "только для чтения" для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		bool GetPropertyReadOnly(string name);
		/// <summary>Функция задает признак "только для чтения" для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="readOnly">Признак Только для чтения или нет</param>
		void SetPropertyReadOnly(string name, bool readOnly);

		/// <summary>
		/// Признак "Виден ли в интерфейсе пользователя"
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <returns>Значение признака, показывающего, виден ли в интерфейсе пользователя свойтсво или нет</returns>
		bool GetPropertyBrowsable(string name);

		/// <summary>
		/// Задание признака "Виден ли в интерфейсе пользователя"
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="browsable">Значение</param>
		void SetPropertyBrowsable(string name, bool browsable);

		/// <summary>
		/// Может ли значение свойства не быть заполненным
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <returns>Может ли быть не заполненным</returns>
		bool GetPropertyNullable(string name);

		/// <summary>
		/// Задание признака заполненности значения
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="nullable">Можно значения свойства быть не заполненным</param>
		void SetPropertyNullable(string name, bool nullable);

		/// <summary>Функция определяет признак, отображающий название для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		string GetPropertyCaption(string name);
		/// <summary>Функция определяет Название для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="value">значение</param>
		void SetPropertyCaption(string name, string value);
		/// <summary>
		/// Функция определяет имя отображаемое в интрейфесе пользователя
		/// </summary>
		/// <param name="name">Имя свойства</param>
		string GetPropertyDisplayName(string name);

		/// <summary>
		/// Задание названия отображаемого в интерфейсе пользователя
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="value">Значение</param>
		void SetPropertyDisplayName(string name, string value);
		/// <summary>
		/// Функция возвращает значение поля-свойства objectData из форматированной строки по его имени и пишет в свойство prop.
		/// </summary>
		/// <param name="name">Имя свойства</param>
		object GetFieldValue(string name);

		/// <summary>Функция задает новое значение поля-свойства объекта доступ-стрингу для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="value">значение</param>
		void SetFieldValue(string name, object value);
		/// <summary>
		/// Функция возвращает значение поля-свойства объекта в базовом формате, определяемом типом свойства для базы данных, для указанного свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		object GetDBValue(string name);

		/// <summary>
		/// Функция задает значение поля-свойства в базовом формате (например как есть в базе) для указанного свойства
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		void SetDBValue(string name, object value);

		/// <summary>
		/// Returns the object that a reference-typed property points to.
		/// </summary>
		ObjectBase GetLinkObject(string name);

		/// <summary>
		/// Returns the Guid stored in a reference-typed property.
		/// </summary>
		Guid GetLinkValue(string name);

		/// <summary>
		/// Stores a Guid in a reference-typed property.
		/// </summary>
		void SetLinkValue(string name, Guid value);

		/// <summary>
		/// Получить шаблон свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		PropertyTemplate GetPropertyTemplate(string name);
		/// <summary>
		/// Функция сверяет маску свойства со значением
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="flag">Значение маски</param>
		bool PropertyFlagExist(string name, PropertyFlags flag);
		/// <summary>
		/// Функция установки значения маски свойства
		/// </summary>
		/// <param name="flag">Значение маски</param>
		/// <param name="name">Имя свойства</param>
		void SetPropertyFlag(string name, PropertyFlags flag);

		/// <summary>
		/// Функция сброса значения маски свойства
		/// </summary>
		/// <param name="flag">Маска</param>
		/// <param name="name">имя свойства</param>
		void ResetPropertyFlag(string name, PropertyFlags flag);

		/// <summary>
		/// Функция зadает маску свойств
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="flag">Значение маски</param>
		void SetPropertyFlags(string name, PropertyFlags flag);

		/// <summary>
		/// Получить маску для свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		PropertyFlags GetPropertyFlags(string name);

		/// <summary>
		/// Получить список шаблонов свойств для объекта
		/// </summary>
		PropertyTemplateList PropertiesTemplates { get; }
	}

	/// <summary>
	/// Интерфейс объекта, свойства которого отображаются в интерфейсе пользователя
	/// </summary>
	public interface IVisualElementWithProperties
	{
		/// <summary>
		/// Получить отображаемое значение свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		object GetVisualValue(string name);
		/// <summary>
		/// Задать отображаемое значение свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="value">Значение</param>
		void SetVisualValue(string name, object value);
		/// <summary>
		/// Есть ли значение у свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		bool HasValue(string name);
		/// <summary>
		/// Получить дескриптор свойства
		/// </summary>
		/// <param name="name">Имя свойства</param>
		PropertyDescriptor GetDescriptor(string name);
	}

	/// <summary>
	/// Интерфейс объекта, сообщающего об отображении свойства
	/// </summary>
	public interface IVisualProperties
	{
		/// <summary>
		/// Событие отображения свойства
		/// </summary>
		event ShowProperty_EventHandler ShowProperty;
		/// <summary>
		/// Вызов события отображения свойства
		/// </summary>
		void OnShowProperty(ShowProperty_EventArgs e);
	}

	/// <summary>
	/// интерфейс расчета формул
	/// </summary>
	public interface IFormula
	{
		/// <summary>
		/// Получить значение формулы
		/// </summary>
		/// <returns>Значение формулы</returns>
		object GetValue(Property prop);
	}

	/// <summary>
	/// Интерфейс для расчета свойств методом расчета для получения значения через формулу
	/// </summary>
	public interface IMultiValue
	{
		/// <summary>
		/// Шаблон свойства
		/// </summary>
		PropertyTemplate PropertyTemplate { get; set; }
		/// <summary>
		/// Имя свойства
		/// </summary>
		string PropertyName { get; set; }
		/// <summary>
		/// Тип свойства
		/// </summary>
		PropertyType PropertyType { get; }
		/// <summary>
		/// Объект, которому принадлежит свойство
		/// </summary>
		IElementWithProperties Owner { get; set; }
		/// <summary>
		/// Список значений свойства
		/// </summary>
		System.Collections.Generic.List<object> Values { get; }
		/// <summary>
		/// Единственное свойство
		/// </summary>
		object Value { get; set; }
		/// <summary>
		/// Добавить значение к единственному свойству
		/// </summary>
		/// <param name="value">Значение</param>
		void AddValue(object value);
		/// <summary>
		/// Очистить значения свойства
		/// </summary>
		void Clear();
		/// <summary>
		/// Получить количество значений
		/// </summary>
		int Count { get;}
		/// <summary>
		/// Вставить значени по индексу
		/// </summary>
		/// <param name="value">Значение</param>
		/// <param name="index">Индекс</param>
		void InsertValue(object value, int index);
		/// <summary>
		/// Удалить значение
		/// </summary>
		/// <param name="value">Значение</param>
		void RemoveValue(object value);
		/// <summary>
		/// Удалить значение по индексу
		/// </summary>
		/// <param name="index">Индекс</param>
		void RemoveValueAt(int index);
		/// <summary>
		/// Задать значение
		/// </summary>
		/// <param name="value">Значение</param>
		void SetValue(object value);
		/// <summary>
		/// Задать значение по индексу
		/// </summary>
		/// <param name="value">Значение</param>
		/// <param name="index">Индекс</param>
		void SetValue(object value, int index);
		/// <summary>
		/// Получить строковое представление поля свойств
		/// </summary>
		/// <returns>Строка</returns>
		string GetFieldStringValue();
	}

	/// <summary>
	/// Интерфейс запроса к таблице
	/// </summary>
	internal interface IQuery
	{
		/// <summary>
		/// Имя таблицы
		/// </summary>
		string TableName { get; set; }
	}

	/// <summary>
	/// Интерфейс для реализации возможности удаленных вызов для объекта
	/// </summary>
	public interface IRemotable
	{
		/// <summary>
		/// Метод сериализации объекта
		/// </summary>
		void Write(SerializationWriter writer);
		/// <summary>
		/// Метод десериализации объекта
		/// </summary>
		void Read(SerializationReader reader);
		/// <summary>
		/// Версия объекта, используется для документооборота, записывается и продполагает, что всегда возрастает
		/// </summary>
		int Version { get; }
		/// <summary>
		/// Версия в десиариализационном потоке, записанная для совместимости протоколов при подпадении объета в конфликт
		/// </summary>
		int ReadVersion {get; set;}
	}

	/// <summary>
	/// Интерфейс для объектов, которые могут быть удаленными (реальными)
	/// </summary>
	public interface IRemoteObject
	{
		/// <summary>
		/// Form of the object used in remote calls.
		/// </summary>
		RemoteObject RemoteObject {get;}
	}

	/// <summary>
	/// Сервер БД
	/// </summary>
	public interface IRemoteServer
	{
		/// <summary>
		/// Строка соединения с базой актуальных данных
		/// </summary>
		string ConnectionString(Guid connectionGuid);
		/// <summary>
		/// Строка соединения с базой удаленных данных
		/// </summary>
		string ConnectionStringDeleted(Guid connectionGuid);
		/// <summary>
		/// Тип СУБД
		/// </summary>
		DBType DataBaseType(Guid connectionGuid);
		/// <summary>
		/// Подключение к базе, использует предыдущие параметры соединения с БД
		/// </summary>
		/// <param name="connectData">Параметры подключения</param>
		Guid Connect(ConnectData connectData);
		/// <summary>
		/// Подключение к базе, использует связанный с подключением объект connectData
		/// </summary>
		Guid Connect(Guid connectionGuid);
		/// <summary>
		/// Отключение от базы
		/// </summary>
		bool Disconnect(Guid connectionGuid);
		//sql обрвботка объектов
		/// <summary>
		/// Сохранить объект в базе
		/// </summary>
		/// <param name="row">Объект</param>
		/// <param name="connectionGuid">Id подключения</param>
		bool SaveRow(RemoteObject row, Guid connectionGuid);
		/// <summary>
		/// Создание объекта в хранилище
		/// </summary>
		/// <param name="row">Созданный объект</param>
		/// <param name="connectionGuid">Id подключения</param>
		/// <param name="edit">Установить в режим редактирования</param>
		RemoteObject CreateRow(RemoteObject row, Guid connectionGuid, bool edit);
		/// <summary>
		/// Создание версии объекта
		/// </summary>
		/// <param name="obj">Созданный объект</param>
		/// <param name="createOptions">Параметры, по которым создается объект</param>
		/// <param name="connectionGuid">Id подключения</param>
		RemoteObject CreateVersion(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid);
		/// <summary>
		/// Undo deleted
		/// </summary>
		RemoteObject UndoDelete(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid);
		/// <summary>
		/// Создание клона объекта
		/// </summary>
		/// <param name="obj">Созданный объект</param>
		/// <param name="createOptions">Параметры, по которым создается объект</param>
		/// <param name="connectionGuid">Id подключения</param>
		RemoteObject CreateClone(RemoteObject obj, ObjectCreateOptions createOptions, Guid connectionGuid);
		/// <summary>
		/// Взять объект в редактирование в желании будучи объектом блоктировки
		/// </summary>
		/// <param name="row">Объект</param>
		/// <param name="connectionGuid">Id подключения</param>
		bool LockRow(RemoteObject row, Guid connectionGuid);
		/// <summary>
		/// Снять объект с редактирования взятого в настоящий момент
		/// </summary>
		/// <param name="row">Объект</param>
		/// <param name="connectionGuid">Id подключения</param>
		bool UnLockRow(RemoteObject row, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="query">по запросу</param>
		/// <param name="connectionGuid">Id подключения</param>
		RemoteObject LoadRows(Query query, Guid connectionGuid);

		/// <summary>
		/// Server form of LoadRowsData. The result is tied to the given connection.
		/// </summary>
		System.Data.DataTable LoadRowsData(Query query, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="chapterId">по разделу</param>
		/// <param name="partId">по ветви</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="time">по времени создания</param>
		/// <param name="connectionGuid">Id подключения</param>
		RemoteObject LoadRows(Guid chapterId, int partId, int typeId, ObjectType objectType, DateTime? time, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="productId">по производственному Id</param>
		/// <param name="versionId">по id версии</param>
		/// <param name="partId">по ветви</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="connectionGuid">Id подключения</param>
		RemoteObject LoadRows(Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="mainProductId">по главному производственному Id</param>
		/// <param name="productId">по производственному Id</param>
		/// <param name="versionId">по id версии</param>
		/// <param name="partId">по ветви</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="connectionGuid">Id подключения</param>
		RemoteObject LoadRows(Guid mainProductId, Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="parentObjId">по индентификатору родительского объекта</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="partId">по ветви</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="connectionGuid">Id подключения</param>
		RemoteObject LoadRows(int parentObjId, int typeId, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="parentId">по связи</param>
		/// <param name="partId">по ветви</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadRows(Guid parentId, int partId, int typeId, ObjectType objectType, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="objectId">по Id объекта</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="partId">по ветви</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadRows(Guid objectId, int typeId, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка дочерних объектов из хранилища
		/// </summary>
		/// <param name="propertyName">имя свойства</param>
		/// <param name="propertyValue">значение свойства</param>
		/// <param name="partId">по ветви</param>
		/// <param name="typeId">по типу</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="objectType">Тип объекта</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadRows(string propertyName, string propertyValue, int partId, int typeId, Guid chapterId, ObjectType objectType, Guid connectionGuid);

		/// <summary>
		/// Загрузка всех веток
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadParts(Guid connectionGuid);
		/// <summary>
		/// Сохранить ветку
		/// </summary>
		/// <param name="part">Ветка</param>
		/// <param name="connectionGuid">id подключения</param>
		bool SavePart(RemoteObject part, Guid connectionGuid);

		/// <summary>
		/// Загрузка связи
		/// </summary>
		/// <param name="parentId">по родительскому объекту</param>
		/// <param name="childId">по дочернему объекту</param>
		/// <param name="partId">по ветви</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadLinks(int parentId, Guid childId, int partId, Guid chapterId, int typeId, ObjectType objectType, Guid connectionGuid);

		/// <summary>
		/// Server form of LoadLinks with a query and date, for the given connection.
		/// </summary>
		RemoteObject LoadLinks(Query q, DateTime date, Guid connectionGuid);

		/// <summary>
		/// Server form of LoadLinksData, returning a raw table.
		/// </summary>
		System.Data.DataTable LoadLinksData(Query q, DateTime date, Guid connectionGuid);

		/// <summary>
		/// Загрузка связи
		/// </summary>
		/// <param name="parentId">по родительскому объекту</param>
		/// <param name="childId">по дочернему объекту</param>
		/// <param name="partId">по ветви</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="date">по дате</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadLinks(int parentId, Guid childId, int partId, Guid chapterId, int typeId, ObjectType objectType, DateTime date, Guid connectionGuid);
		/// <summary>
		/// Загрузка связи
		/// </summary>
		/// <param name="parentId">по родительскому объекту</param>
		/// <param name="childId">по дочернему объекту</param>
		/// <param name="partId">по ветви</param>
		/// <param name="chapterId">по разделу</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="childChapters">по разделам</param>
		/// <param name="date">по дате</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadLinks(int parentId, int partId, Guid chapterId, Guid[] childChapters, int typeId, ObjectType objectType, DateTime date, Guid connectionGuid);
		/// <summary>
		/// Сохранить связть
		/// </summary>
		/// <param name="link">Связь</param>
		/// <param name="connectionGuid">id подключения</param>
		bool SaveLink(RemoteObject link, Guid connectionGuid);
		/// <summary>
		/// Получить id для нового объекта
		/// </summary>
		/// <param name="str">таблица</param>
		/// <param name="connectionGuid">id подключения</param>
		/// <param name="objType">тип данных объектов</param>
		int NewId(string str, ObjectType objType, Guid connectionGuid);
		// Загрузка объектов и связей
		/// <summary>
		/// Загрузка объекта 
		/// </summary>
		/// <param name="id">Индентификатор объекта</param>
		/// <param name="type">Тип</param>
		/// <param name="loadData">Загружать ли данные</param>
		/// <param name="objectType">тип данных объекта</param>
		/// <param name="partId">ветка</param>
		///<param name="chapterId">раздел</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadObject(int id, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка объекта 
		/// </summary>
		/// <param name="objectId">Индентификатор объекта</param>
		/// <param name="type">Тип</param>
		/// <param name="loadData">Загружать ли данные</param>
		/// <param name="objectType">тип данных объекта</param>
		/// <param name="partId">ветка</param>
		///<param name="chapterId">раздел</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadObject(Guid objectId, Type type, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка объекта 
		/// </summary>
		/// <param name="productId">Индентификатор объекта</param>
		/// <param name="date">Дата создания объекта</param>
		/// <param name="loadData">Загружать ли данные</param>
		/// <param name="objectType">тип данных объекта</param>
		/// <param name="partId">ветка</param>
		///<param name="chapterId">раздел</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadObject(Guid productId, DateTime date, bool loadData, ObjectType objectType, int partId, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка объекта 
		/// </summary>
		/// <param name="id">Индентификатор объекта</param>
		/// <param name="type">Тип</param>
		/// <param name="loadData">Загружать ли данные</param>
		/// <param name="partId">ветка</param>
		///<param name="chapterId">раздел</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadObject(int id, Type type, bool loadData, int partId, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка объекта 
		/// </summary>
		/// <param name="objectId">Индентификатор объекта</param>
		/// <param name="type">Тип</param>
		/// <param name="loadData">Загружать ли данные</param>
		/// <param name="partId">ветка</param>
		///<param name="chapterId">раздел</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadObject(Guid objectId, Type type, bool loadData, int partId, Guid chapterId, Guid connectionGuid);
		/// <summary>
		/// Загрузка объекта 
		/// </summary>
		/// <param name="productId">Индентификатор объекта</param>
		/// <param name="date">Дата создания объекта</param>
		/// <param name="loadData">Загружать ли данные</param>
		/// <param name="partId">ветка</param>
		///<param name="chapterId">раздел</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadObject(Guid productId, DateTime date, bool loadData, int partId, Guid chapterId, Guid connectionGuid);

		/// <summary>
		/// Загрузка объекта 
		/// </summary>
		/// <param name="objectId">Индентификатор объекта</param>
		/// <param name="type">Тип</param>
		/// <param name="loadData">Загружать ли данные</param>
		/// <param name="partId">ветка</param>
		///<param name="parentChapter">раздел из которого приходят объекты</param>
		///<param name="childChapter">раздел в который попадают объекты</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadLink(Guid objectId, Type type, bool loadData, int partId, Guid parentChapter, Guid childChapter, Guid connectionGuid);

		/// <summary>
		/// Удаление объекта
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <param name="connectionGuid">id подключения</param>
		bool DeleteObject(RemoteObject obj, Guid connectionGuid);

		/// <summary>
		/// Снять объект в хранилище с редактирования
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <param name="connectionGuid">id подключения</param>
		/// <param name="createHistory">создавать историю сохранения при этом или нет</param>
		RemoteObject CheckIn(RemoteObject obj, bool createHistory, Guid connectionGuid);
		/// <summary>
		/// Взять объект в хранилище на редактирование
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject CheckOut(RemoteObject obj, Guid connectionGuid);
		/// <summary>
		/// Не снимать объект в хранилище с редактирования, откатить его
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject UndoCheckOut(RemoteObject obj, Guid connectionGuid);

		/// <summary>
		/// Загрузка свойств
		/// </summary>
		/// <param name="parent">По объекту</param>
		/// <param name="typeId">по типу</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadProperties(RemoteObject parent, int typeId, ObjectType objectType, Guid connectionGuid);
		/// <summary>
		/// Загрузка свойства объекта
		/// </summary>
		/// <param name="parent">По объекту</param>
		/// <param name="name">по имени свойства</param>
		/// <param name="objectType">по типу данных объекта</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadProperty(RemoteObject parent, string name, ObjectType objectType, Guid connectionGuid);
		/// <summary>
		/// Сохранение свойства
		/// </summary>
		/// <param name="prop">Свойство</param>
		/// <param name="connectionGuid">id подключения</param>
		bool SaveProperty(RemoteObject prop, Guid connectionGuid);
		/// <summary>
		/// Удаление свойтсва
		/// </summary>
		/// <param name="prop">Свойство</param>
		/// <param name="connectionGuid">id подключения</param>
		bool DeleteProperty(RemoteObject prop, Guid connectionGuid);
		/// <summary>
		/// Начать транзакцию авторизации пользователем транзакции в хранилище
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		Guid BeginTransaction(Guid connectionGuid);
		/// <summary>
		/// Закрыть транзакцию
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		/// <param name="trans">транзакция</param>
		void Commit(Guid connectionGuid,Guid trans);
		/// <summary>
		/// Откатить транзакцию
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		/// <param name="trans">транзакция</param>
		void Rollback(Guid connectionGuid, Guid trans);
		/// <summary>
		/// Текущий пользователь в хранилище, подключившийся к серверу
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject CurrentUser(Guid connectionGuid);

		/// <summary>
		/// Получить индетификатор текущей ветки
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		int GetCurrentPartId(Guid connectionGuid);

		/// <summary>
		/// Задать текущую ветку
		/// </summary>
		/// <param name="partId">индетификатор ветки</param>
		/// <param name="connectionGuid">id подключения</param>
		bool SetCurrentPartId(int partId, Guid connectionGuid);
		/// <summary>
		/// Получен доступ к БД или нет
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		bool Connected(Guid connectionGuid);
		/// <summary>
		/// Получен доступ к Удаленной БД или нет
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		bool ConnectedDeleted(Guid connectionGuid);

		/// <summary>
		/// Авторизация пользователя по идентификатору пользователя
		/// </summary>
		/// <param name="userId">Идентификатор</param>
		/// <param name="password">Пароль</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadUser(int userId, string password, Guid connectionGuid);

		/// <summary>
		/// Авторизация пользователя по имени пользователя
		/// </summary>
		/// <param name="caption">Имя</param>
		/// <param name="password">Пароль</param>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadUser(string caption, string password, Guid connectionGuid);

		/// <summary>
		/// Загрузить список всех не сброшенных пользователей
		/// </summary>
		/// <param name="connectionGuid">id подключения</param>
		RemoteObject LoadUsers(Guid connectionGuid);

		/// <summary>
		/// Сохранить пользователя
		/// </summary>
		/// <param name="user">Пользователь</param>
		/// <param name="connectionGuid">id подключения</param>
		bool SaveUser(RemoteObject user, Guid connectionGuid);
		/// <summary>
		/// Загрузка сервиса интерактивного интерфейса пользователя
		/// </summary>
		/// <typeparam name="T">Тип сервиса</typeparam>
		/// <param name="connectionGuid">id подключения</param>
		T GetService<T>(Guid connectionGuid);
	}

	/// <summary>
	/// Сериализатор объкта преобразующий его в массив байтов
	/// </summary>
	public interface ISerializator
	{
		/// <summary>
		/// Сериализация
		/// </summary>
		/// <param name="obj">Объект</param>
		byte[] Serialize(object obj);
	}
	/// <summary>
	/// Десериализатор объекта из массива байтов
	/// </summary>
	public interface IDeserializator
	{
		/// <summary>
		/// Десериализация
		/// </summary>
		/// <param name="arr">Массив байтов</param>
		object Deserialize(byte[] arr);
	}

	/// <summary>
	/// Менеджер отчетов
	/// </summary>
	public interface IReportManager
	{
		
		/// <summary>
		/// Clears everything the manager holds.
		/// </summary>
		void ClearAll();

		/// <summary>
		/// Компиляция всех отчетов которые привязаны к объекту, при этом если объект является отчетом- то компилируется сам объект
		/// </summary>
		/// <param name="obj">объект</param>
		/// <param name="lcErrorMsg">Ошибка</param>
		void CompileReport(ObjectBase obj, out string lcErrorMsg);

		/// <summary>
		/// Saves the report object again and tells whether it succeeded.
		/// </summary>
		bool ResaveReport(ObjectBase obj);

		/// <summary>
		/// Получение объект отчетов, привязанных к объекту
		/// </summary>
		/// <param name="name">Имя объекта</param>
		ObjectBase GetReportObject(string name);

		/// <summary>
		/// Получеине отчета по имени
		/// </summary>
		/// <param name="name">Имя отчета</param>
		IReport GetReport(string name);

		/// <summary>
		/// Получеине отчета по имени
		/// </summary>
		/// <param name="objectGuid">id объекта(отчета)</param>
		IReport GetReport(Guid objectGuid);

		/// <summary>
		/// Создает объект, скрипт отчета и тег отчета в БД для возможности исполнения отчета в клиент серверном режиме
		/// </summary>
		/// <param name="report"></param>
		void CreateReport(IReport report);

		/// <summary>
		/// Получение списка отчетов
		/// </summary>
		/// <param name="ch">Раздел в котором лежат отчеты</param>
		ObjectBaseList GetReports(BaseChapter ch);

		/// <summary>
		/// Создание комплекта
		/// </summary>
		/// <param name="caption">имя комплекта</param>
		/// <param name="captions">имена документов</param>
		/// <param name="objects">объекты документов соответственно имен документов: captions = objects.Keys </param>
		/// <param name="templates">шаблоны для каждого из документов в документе: templates.Length == captions.Length </param>
		/// <param name="commontags">общие теги для всех документов</param>
		Document CreateComplect(string caption, string[] captions, ObjectBaseList objects, string[] templates, params object[] commontags);
		/// <summary>
		/// Создание комплекта
		/// </summary>
		/// <param name="caption">имя комплекта</param>
		/// <param name="captions">имена документов</param>
		/// <param name="objects">объекты документов соответственно имен документов: captions = objects.Keys </param>
		/// <param name="templates">шаблоны для каждого из документов в документе: templates.Length == captions.Length </param>
		/// <param name="tags">хешмассив тегов каждого из документов соответственно: 1 мерный - основывается на captions
		/// 2 мерный - включает tags, зависимые от индекса tag список объектов, которые передаются тэгам</param>
		/// <param name="inThread">Параметр который обязывает ToGetDoc создавать документы с помощью задачи или не создавать и возвращать документ сразу</param>
		/// <param name="open">Открыть документ после того как указанные выше операции были выполнены или нет. В первую очередь это используется для нужд PrintClass и PrintDialog, когда требуются 
		/// методы класса PrintClass по работе с вновь созданным Документом, но без открывания документа. Последующее кеширование результатов отчетов( к примеру при экспорте в PDF) позволяет
		/// не дополнительно задерживаться на доп время при выводе на печать в клиент серверном режиме</param>
		Document CreateComplect(string caption, string[] captions, ObjectBaseList objects, System.Collections.Generic.List<object[]> tags, string[] templates, bool inThread = false, bool open = true);
		/// <summary>
		/// Создание комплекта сформированного из разных отчетов
		/// </summary>
		/// <param name="reports">Список отчетов</param>
		Document CreateComplect(System.Collections.Generic.List<IReport> reports);
	}

	/// <summary>
	/// Интерфейс подчиненных разделов для раздела конструкции
	/// </summary>
	public interface ISubChapter
	{
		/// <summary>
		/// The chapter this sub-chapter belongs to.
		/// </summary>
		IChapter IChapter { get; }
	}

	/// <summary>
	/// A unit of work that can run in the background.
	/// </summary>
	public interface IBackgroundTaskBase
	{
		/// <summary>
		/// Name of the task.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Runs the task without an argument.
		/// </summary>
		void Execute();

		/// <summary>
		/// Runs the task with a caller-supplied argument.
		/// </summary>
		void Execute(object arg);
	}
}

/// <summary>
/// These strings are const so they can be used inside attribute arguments, which must be
/// compile-time constants.
/// </summary>
public static class AssemblyInfo
{
	/// <summary>
	/// Starts with a comma so a type name can be placed in front. It must keep the same version as
	/// the Editor attributes on the flag enums.
	/// </summary>
	public const string AssemblyControlsDesign = ", Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null";
	/// <summary>
	/// Full assembly-qualified name of the designer base editor, as used in the Editor attributes.
	/// </summary>
	public const string UITypeEditor = "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
	/// <summary>
	/// Must match the version used in the Editor attribute strings above.
	/// </summary>
	public const string AssemblyVersion = "4.12.0.0";
}
