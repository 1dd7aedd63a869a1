/*
 * Row is a database record whose named values are read and written through an indexer that calls
 * virtual GetProperty/SetProperty hooks, while property metadata comes from the row template of
 * its chapter. Child rows, own links and substitutes live behind virtual storage properties that
 * hold nothing at this level: their getters return fresh empty lists and their setters discard the
 * value. The public ChildRows and OwnLinks getters ask event handlers first, then the connector,
 * record loaded status flags, and keep an empty result as null while returning a new empty list.
 * AllLinks and Substitutes merge the parent's data with the row's own and resolve replacements,
 * and edits are tracked in side lists of deleted and changed objects. Check-in and check-out
 * spread to whatever links and child rows are already loaded, permission checks let the chapter
 * script veto, and dynamic member access forwards to script helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Database.Service.RowExtension;
using Calculation.Interfaces;
using Calculation.Service;
using Service;

namespace Calculation.Database
{
  /// <summary>
  /// Each IElementWithProperties and ICustomTypeDescriptor member is implemented explicitly and
  /// forwards to a protected virtual hook, to rowPropertyHelper, or to TypeDescriptor, so derived
  /// row types change behaviour by overriding the hooks.
  /// </summary>
  [Serializable]
  public class Row : 
    ObjectBase,
    ICustomTypeDescriptor,
    IElementWithProperties,
    IType,
    ICalculatable,
    IObject
  {
    /// <summary>
    /// Descriptor set for the Row type itself, computed once and handed out by Descriptors to every
    /// instance, including instances of derived types.
    /// </summary>
    private static readonly PropertyDescriptorCollection _descrs;
    /// <summary>
    /// Cache filled by GetApplicabilities and returned by the Applicabilities property.
    /// </summary>
    private LinkList applicabilities = null;
    /// <summary>
    /// Stays null until the first AddDeleted call. Until then the DeletedObjects getter returns a
    /// throwaway list, so anything added directly to that list is lost.
    /// </summary>
    private DBObjectList deletedObjects = null;
    /// <summary>
    /// Stays null until AddChangedObjects is called, and ChangedObjects returns null until then,
    /// unlike DeletedObjects.
    /// </summary>
    private DBObjectList changedObjects = null;
    /// <summary>
    /// Text built by Caption. OnIsChangedValue and Dispose clear it, and DebugCaption reads it
    /// without storing into it.
    /// </summary>
    private string caption = null;
    /// <summary>
    /// Only the low 8 bits of a recalculation pass id are kept, as described at the RecalcId
    /// setter.
    /// </summary>
    private byte recalcId = 0;
    /// <summary>
    /// Cache of the chapter row template's property list. The Connector setter sets it back to null
    /// so that the next read fetches it from the chapter again.
    /// </summary>
    private PropertyTemplateList propertiesTemplates;
    /// <summary>
    /// Created in the public constructor. It holds the per-property read-only, display name,
    /// browsable and nullable settings, the additional value properties, and link resolution.
    /// </summary>
    private RowPropertyHelper rowPropertyHelper;

    /// <summary>
    /// The static constructor runs once per type load, so every Row shares the single descriptor
    /// collection.
    /// </summary>
    static Row()
    {
      if (Row._descrs == null)
        Row._descrs = TypeDescriptor.GetProperties(typeof (Row));
    }

    /// <summary>
    /// Every read or write by name goes through GetProperty/SetProperty, which do nothing at this
    /// level, so real storage comes from derived types. InitNew, LoadDefaultValues and the copy
    /// methods all write through this indexer.
    /// </summary>
    public object this[string name]
    {
      get
      {
        return this.GetProperty(name);
      }
      set
      {
        this.SetProperty(name, value);
      }
    }

    /// <summary>
    /// Clearing Row_ChildRowsLoaded matters: while that flag is set, ChildRows treats a null list
    /// as already loaded and empty, and would never load the children again.
    /// </summary>
    protected override void Dispose()
    {
      base.Dispose();
      this.childRows = null;
      this.SetStatus(ObjectStatusValues.Row_ChildRowsLoaded, false);
      this.ownLinks = null;
      this.substitutes = null;
      this.changedObjects = null;
      this.deletedObjects = null;
    }

    /// <summary>
    /// Changes to the four ItemApplied properties never count as a reason to update the change
    /// time. Every other property is left to the base rule.
    /// </summary>
    protected override bool NeedChangeTime(string propName, object oldValue, object newValue)
    {
      switch (propName)
      {
        case "ItemApplied":
        case "ItemAppliedBy":
        case "ItemAppliedDate":
        case "ItemAppliedTime":
          return false;
        default:
          return base.NeedChangeTime(propName, oldValue, newValue);
      }
    }

    /// <summary>
    /// The base lookup runs first. Only when it fails while a calculate script is executing are the
    /// five helper names mapped to extension objects bound to this row, with Multi choosing single
    /// or multiple results. Any other unknown name is treated as a search through
    /// RowExtensions.FindRow. The method returns true on every path.
    /// </summary>
    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
      bool flag = base.TryGetMember(binder, out result);
      if (!flag && CalculateHelper.Instance.CalculateScriptExecute)
      {
        if (binder.Name == "FindRow")
        {
          result = new FindRowExtension() { Multi = false, Row = this };
          return true;
        }
        if (binder.Name == "FindRows")
        {
          result = new FindRowExtension() { Multi = true, Row = this };
          return true;
        }
        if (binder.Name == "FindLink")
        {
          result = new FindLinkExtension() { Multi = false, Row = this };
          return true;
        }
        if (binder.Name == "FindLinks")
        {
          result = new FindLinkExtension() { Multi = true, Row = this };
          return true;
        }
        if (binder.Name == "Find")
        {
          result = new FindExtension() { Row = this };
          return true;
        }
        result = RowExtensions.FindRow(this, binder.Name);
        return true;
      }
      return true;
    }

    /// <summary>
    /// GetPropertyTemplate also finds additional value properties. A null or empty formula gives
    /// null. Otherwise the formula runs as a script method that receives a Property wrapping the
    /// template and this row.
    /// </summary>
    public object GetPropertyValue(string propertyName)
    {
      PropertyTemplate propertyTemplate = this.GetPropertyTemplate(propertyName);
      string formula = propertyTemplate.Formula;
      if (formula != null)
      {
        if (formula != string.Empty)
        {
          try
          {
            Property property = new Property(propertyTemplate, this);
            return propertyTemplate.ExecuteScriptMethod(formula, new object[] { property });
          }
          catch (Exception ex)
          {
            // The script failure is replaced by a plain Exception whose text is a fixed prefix
            // plus the original message. The original exception is not passed on as the inner
            // exception.
            throw new Exception("Неправильно расчитана формула: " + ex.Message);
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Storage hook behind the indexer getter. At this level every name reads as null.
    /// </summary>
    protected virtual object GetProperty(string name)
    {
      return null;
    }

    /// <summary>
    /// Storage hook behind the indexer setter. At this level writes are ignored.
    /// </summary>
    protected virtual void SetProperty(string name, object value)
    {
    }

    /// <summary>
    /// When the base cannot invoke the member, the call goes to a chapter script method of the same
    /// name with this row prepended to the arguments. For example, row.Total(5) runs
    /// ExecuteScriptMethod("Total", [row, 5]).
    /// </summary>
    public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
    {
      try
      {
        int num = base.TryInvokeMember(binder, args, out result) ? 1 : 0;
        if (num != 0)
          return num != 0;
        ArrayList arrayList = new ArrayList(args);
        arrayList.Insert(0, this);
        result = this.ChapterElement.ExecuteScriptMethod(binder.Name, arrayList.ToArray());
        return true;
      }
      catch (Exception ex)
      {
        // A NotifyException found anywhere in the caught exception chain is rethrown unchanged so
        // that its notification reaches the caller. Any other error is wrapped with the method
        // name, and the cause is kept as the inner exception.
        NotifyException notifyException = ExceptionHelper.GetException(ex, typeof (NotifyException)) as NotifyException;
        if (notifyException != null)
          throw notifyException;
        else
          throw new Exception("Ошибка вызова метода " + binder.Name, ex);
      }
    }

    /// <summary>
    /// Every read builds a new virtual row, so two reads never return the same instance and
    /// reference comparison with Empty never matches.
    /// </summary>
    public static Row Empty
    {
      get
      {
        Row row = new Row();
        row.IsVirtual = true;
        return row;
      }
    }

    /// <summary>
    /// Also a new virtual row on every read. Callers can recognise it only by its fixed ProductId,
    /// never by reference.
    /// </summary>
    public static Row Undefined
    {
      get
      {
        Row row = new Row();
        row.ProductId = new Guid("{54A04CDD-0785-44B0-B3E8-AEDB7AB3FEA5}");
        row.IsVirtual = true;
        return row;
      }
    }

    /// <summary>
    /// The base setter is reached through the getter, so the old connector is captured before the
    /// assignment and the reference check compares the old value with the new one.
    /// </summary>
    public override IDatabaseConnector Connector
    {
      get
      {
        return base.Connector;
      }
      set
      {
        IDatabaseConnector connector = this.Connector;
        base.Connector = value;
        if (!object.ReferenceEquals(value, connector))
        {
          // The template cache comes from the chapter and is dropped so that the next read fetches
          // it again.
          this.propertiesTemplates = null;
          // Only script connectors are pushed down. The loop covers link properties that have a
          // non-empty GUID, an AutoLoad template and an already loaded field object that can take
          // a connector.
          if (value is IDatabaseScriptConnector)
          {
            foreach (KeyValuePair<string, Guid> keyValuePair in this.GetLinkProperties())
            {
              if (keyValuePair.Value != Guid.Empty)
              {
                PropertyTemplate propertyTemplate = this.GetPropertyTemplate(keyValuePair.Key);
                if (propertyTemplate != null && propertyTemplate.AutoLoad)
                {
                  IDatabaseConnectorObject connectorObject = this.GetFieldValue(keyValuePair.Key) as IDatabaseConnectorObject;
                  if (connectorObject != null)
                    connectorObject.Connector = value;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// The helper is bound to this row before any property access, because GetPropertyTemplate and
    /// the descriptor methods use it.
    /// </summary>
    public Row()
    {
      this.rowPropertyHelper = new RowPropertyHelper(this);
    }

    protected override PropertyDescriptorCollection Descriptors
    {
      get
      {
        return Row._descrs;
      }
    }

    /// <summary>
    /// Initialisation order matters. Defaults load first, creation time comes next, and the Status
    /// property is reset. CreationDate is overwritten only for documents whose CreationDate already
    /// holds a value, for example one written by a default just above. All of this runs between
    /// LockChanged and UnlockChanged.
    /// </summary>
    public override void InitNew()
    {
      ((ILockChanged) this).LockChanged();
      base.InitNew();
      if (this.PropertiesTemplates != null)
        this.LoadDefaultValues();
      // Rows in non-Normal chapters and document rows get the current time as CreationTime. Both
      // conditions assign the same value, so a row matching both is simply set twice.
      if (this.ChapterElement != null && this.ChapterElement.ChapterType != ChapterType.Normal)
        this.CreationTime = IxsafenDateTime.CurrentTime;
      if (this.ChapterElement != null && this.ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.IsDocument))
        this.CreationTime = IxsafenDateTime.CurrentTime;
      if (this.PropertiesTemplates != null && this.PropertiesTemplates["Status"] != null)
        this["Status"] = null;
      if (this.ChapterElement != null && FlagsHelper.FlagExist(this.ChapterElement.ChapterElementFlags, ChapterElementFlagsEnum.IsDocument) && this["CreationDate"] != null)
        this["CreationDate"] = IxsafenDateTime.CurrentTime;
      ((ILockChanged) this).UnlockChanged();
    }

    /// <summary>
    /// Defaults that start with "$" name a counter series. TrimStart removes every leading "$", so
    /// "$INV" and "$$INV" both use series "INV". A series starting with "#" is not generated, and
    /// the property receives the template's conversion of an empty string instead.
    /// </summary>
    protected virtual void SetDefaultCounterValue(PropertyTemplate prop)
    {
      if (!prop.DefaultValue.StartsWith("$"))
        return;
      string seriesName = prop.DefaultValue.TrimStart('$');
      if (!seriesName.StartsWith("#"))
      {
        // The generator is asked for the next value of the series for this property and row at the
        // current time, and the result is converted through the template before it is stored.
        this[prop.Name] = prop.GetValue(this.Connector.GetService<Calculation.Database.Interfaces.ICounterGenerator>().GenerateCounter(seriesName, prop.Name, "DefaultPropValue", this, new DateTime?(IxsafenDateTime.CurrentTime)).Value, false);
      }
      else
        this[prop.Name] = prop.GetValue("", false);
    }

    /// <summary>
    /// Templates with an empty default are skipped. "$" defaults go to the counter path, and every
    /// other default text is converted by its template and written through the indexer.
    /// </summary>
    public virtual void LoadDefaultValues()
    {
      foreach (PropertyTemplate propertiesTemplate in (List<PropertyTemplate>) this.PropertiesTemplates)
      {
        if (propertiesTemplate != null && propertiesTemplate.DefaultValue != "")
        {
          if (!(propertiesTemplate.DefaultValue == ""))
          {
            if (propertiesTemplate.DefaultValue.StartsWith("$"))
              this.SetDefaultCounterValue(propertiesTemplate);
            else
              this[propertiesTemplate.Name] = propertiesTemplate.GetValue(propertiesTemplate.DefaultValue, false);
          }
        }
      }
    }

    /// <summary>
    /// The link is read and written only when the chapter defines a DocumentRow property. Otherwise
    /// the getter returns Guid.Empty and the setter does nothing.
    /// </summary>
    public override Guid DocumentRowID
    {
      get
      {
        Guid linkValue = Guid.Empty;
        if (this.ChapterElement.Properties["DocumentRow"] != null)
          linkValue = this.GetLinkValue("DocumentRow");
        return linkValue;
      }
      set
      {
        if (this.ChapterElement.Properties["DocumentRow"] == null)
          return;
        this.SetLinkValue("DocumentRow", value);
      }
    }

    /// <summary>
    /// The getter uses the cached field object when there is one. When only the GUID is known, it
    /// finds the chapter for DocumentType in this Part, resolves the GUID across that chapter's
    /// child-row chapters and stores the row in the field for later reads.
    /// </summary>
    public override ObjectBase DocumentRow
    {
      get
      {
        Row row = null;
        Guid guid = Guid.Empty;
        if (this.ChapterElement.Properties["DocumentRow"] != null)
        {
          guid = this.GetLinkValue("DocumentRow");
          row = this.GetFieldValue("DocumentRow") as Row;
        }
        if (guid != Guid.Empty && row == null)
        {
          ChapterElement chapterElement = this.Part.FindChapter(this.DocumentType) as ChapterElement;
          if (chapterElement != null)
          {
            row = this.RowPropertyHelper.GetValueForLink(null, PropertyType.Link, chapterElement.ChildRowsChapters, guid) as Row;
            if (row != null)
              this.SetFieldValue("DocumentRow", row);
          }
        }
        return row;
      }
      set
      {
        this["DocumentRow"] = value;
      }
    }

    /// <summary>
    /// With a MainProductId, the product is loaded from the common part's chapter for this
    /// chapter's key chapter, and it is dropped again unless it belongs to the common part. That
    /// path sets no status flag, so an unresolved id is looked up again on every read.
    /// </summary>
    public override ObjectBase MainProduct
    {
      get
      {
        if (base.MainProduct == null)
        {
          if (this.MainProductId != Guid.Empty)
          {
            base.MainProduct = DatabaseHelper.Connector.LoadObject(this.MainProductId, typeof (ObjectBase), true, ObjectType.Normal, Calculation.Database.Part.CommonPart.FindChapter(this.Chapter.KeyChapter)) as ObjectBase;
            if (base.MainProduct != null && !(base.MainProduct.PartId == SystemConsts.CommonPart))
              base.MainProduct = null;
          }
          else if (this.Chapter != null && !this.HasStatus(ObjectStatusValues.Row_MainProductLoaded))
          {
            // Without an id, MainProductHelper is asked only once. The status flag stops a null
            // result from triggering another search.
            base.MainProduct = MainProductHelper.GetMainProduct(this);
            this.SetStatus(ObjectStatusValues.Row_MainProductLoaded, true);
          }
        }
        return base.MainProduct;
      }
      set
      {
        base.MainProduct = value;
      }
    }

    /// <summary>
    /// Gives the assembly access to the storage hook without going through the loading ChildRows
    /// getter.
    /// </summary>
    internal virtual ObjectBaseList childRowsInternal
    {
      get
      {
        return this.childRows;
      }
    }

    /// <summary>
    /// Storage hook for child rows. At this level every read returns a new empty list and writes
    /// are discarded, so caching in ChildRows depends on a derived override.
    /// </summary>
    protected virtual ObjectBaseList childRows
    {
      get
      {
        return new ObjectBaseList();
      }
      set
      {
      }
    }

    [Browsable(false)]
    public virtual ObjectBaseList ChildRows
    {
      get
      {
        // A row marked as loaded whose list was emptied to null starts from an empty list here
        // instead of loading again.
        if (this.HasStatus(ObjectStatusValues.Row_ChildRowsLoaded) && this.childRows == null)
          this.childRows = new ObjectBaseList();
        // Event handlers get the first chance to supply the children. When one sets Handled, its
        // list replaces storage and no loading happens.
        NeedChildRowsEventArgs e = new NeedChildRowsEventArgs(this);
        e.Objects = this.childRows;
        this.OnNeedChildRows(e);
        if (e.Handled)
        {
          this.childRows = e.Objects;
        }
        else
        {
          if (this.childRows == null)
          {
            if (this.AutoLoad)
            {
              // A row with Id 0 has nothing stored yet and gets an empty list instead of a query.
              if (this.Id != 0)
              {
                // When the chapter lists which chapters to load, each chapter found in this Part
                // is queried for rows whose ParentObjId equals this Id at the row's ActualDate,
                // and the results are joined in list order. Chapter names that are not found are
                // skipped.
                if (this.ChapterElement.OptimizationOptions.LoadedChaptersList != null && this.ChapterElement.OptimizationOptions.LoadedChaptersList.Length != 0)
                {
                  this.childRows = new ObjectBaseList();
                  foreach (string chapter in this.ChapterElement.OptimizationOptions.LoadedChaptersList)
                  {
                    BaseChapter baseChapter = this.Part.FindChapter(chapter);
                    if (baseChapter != null)
                    {
                      FieldCondition[] conditions = new FieldCondition[1]{ new FieldCondition(Fields.ParentObjId, LogicalOperators.NONE, RelationalOperators.Equal, this.Id)};
                      PropertyCondition[] propertyConditions = null;
                      SortCondition[] sortConditions = null;
                      Query query = new Query(conditions, propertyConditions, sortConditions, this.ObjectType);
                      DateTime actualDate = this.ActualDate;
                      query.DateTime = actualDate;
                      query.Connector = this.Connector;
                      ObjectBaseList objects = baseChapter.LoadRows(query);
                      this.childRows.AddRange(objects);
                    }
                  }
                }
                else
                {
                  // Custom-table chapters never load children through the connector. Every other
                  // chapter asks the connector for the children of this Id.
                  bool flag = true;
                  if (this.ChapterElement != null && ((ICustomTableChapter) this.ChapterElement).IsCustom)
                    flag = false;
                  this.childRows = !flag ? new ObjectBaseList() : this.Connector.LoadRows(this.Id, 0, this.ObjectType, null);
                }
              }
              else
                this.childRows = new ObjectBaseList();
            }
            else
              this.childRows = null;
            // Every loaded child is given this row as ParentObject, so later ParentObject reads
            // need no lookup.
            if (this.childRows != null)
            {
              foreach (ObjectBase childRow in (List<DBObject>) this.childRows)
              {
                object obj = ((Row) childRow)["Oper"];
                childRow.ParentObject = this;
              }
            }
          }
        }
        // The loaded status is recorded only when a list exists. When AutoLoad is off the list
        // stays null until here, is replaced by an empty list, and the status flag is not set.
        if (this.childRows != null)
          this.SetStatus(ObjectStatusValues.Row_ChildRowsLoaded, true);
        else
          this.childRows = new ObjectBaseList();
        // An empty result is stored as null and a new list is returned, so adding to that returned
        // list does not change storage. AddChildRow creates the storage itself for this reason.
        if (this.childRows.Count == 0)
        {
          this.childRows = null;
          return new ObjectBaseList();
        }
        return this.childRows;
      }
    }

    /// <summary>
    /// The parent is resolved only when it is not already set and ParentObjId is non-zero. A
    /// NeedObject event is raised for the first parent chapter. If no handler sets Handled, null is
    /// returned and the event is raised again on the next read.
    /// </summary>
    public override ObjectBase ParentObject
    {
      get
      {
        NeedObjectEventArgs e = null;
        if (base.ParentObject == null && this.ParentObjId != 0)
        {
          // An empty list of parent chapters is only logged, and the event is still raised with a
          // null chapter.
          if (this.ChapterElement.ParentObjectChapters.First == null)
            LogManager.Add("ChapterElement.ParentObjectChapters.First == null" + this.ChapterElement.ToString() + "    " + this.ToString(), false);
          e = new NeedObjectEventArgs(this, Guid.Empty, IdType.Id, "ParentObject", this.ChapterElement.ParentObjectChapters.First) { NeedId = this.ParentObjId };
          this.OnNeedObject(e);
          if (e.Handled)
            base.ParentObject = e.ReturnedObject as ObjectBase;
        }
        return base.ParentObject;
      }
      set
      {
        base.ParentObject = value;
      }
    }

    /// <summary>
    /// Cached on first read from the chapter's row template. The result is null while the row has
    /// no chapter, and callers such as InitNew check for that.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public PropertyTemplateList PropertiesTemplates
    {
      get
      {
        if (this.propertiesTemplates == null && this.Chapter != null)
          this.propertiesTemplates = (this.Chapter as Chapter).ChapterElement.RowTemplate.Properties;
        return this.propertiesTemplates;
      }
    }

    protected virtual LinkList Applicabilities
    {
      get
      {
        return this.applicabilities;
      }
    }

    /// <summary>
    /// The time argument matters only when the cache is refilled. With AutoLoad on, later calls
    /// return the first result whatever time they pass. With AutoLoad off, the list is rebuilt on
    /// every call.
    /// </summary>
    public override LinkList GetApplicabilities(DateTime time)
    {
      if (this.applicabilities == null || !this.AutoLoad)
        this.applicabilities = base.GetApplicabilities(time);
      return this.applicabilities;
    }

    /// <summary>
    /// Gives the assembly access to the links storage hook without triggering loading.
    /// </summary>
    internal virtual LinkList ownLinksInternal
    {
      get
      {
        return this.ownLinks;
      }
    }

    /// <summary>
    /// Storage hook for own links. At this level every read returns a new empty list and writes are
    /// discarded.
    /// </summary>
    protected virtual LinkList ownLinks
    {
      get
      {
        return new LinkList();
      }
      set
      {
      }
    }

    /// <summary>
    /// Parent links come first, unless NotUseParentLinks is set, and their RealRow is set to this
    /// row. Own links follow with RealRow cleared, and those with an empty ChildRowId are left out.
    /// The Link instances are the same objects the source lists hold, so RealRow changes on them
    /// directly.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public virtual LinkList AllLinks
    {
      get
      {
        LinkList linkList1 = new LinkList();
        if (this.Parent != null && !this.FlagExist(ObjectFlags.NotUseParentLinks))
        {
          LinkList linkList2 = new LinkList();
          linkList2.AddRange(((Row) this.Parent).AllLinks);
          foreach (Link link in (List<DBObject>) linkList2)
          {
            link.RealRow = this;
            linkList1.Add(link);
          }
        }
        LinkList linkList3 = new LinkList();
        linkList3.AddRange(this.OwnLinks);
        foreach (Link link1 in (List<DBObject>) linkList3)
        {
          link1.RealRow = null;
          if (link1.ChildRowId != Guid.Empty)
            linkList1.Add(link1);
        }
        // A link that has a ReplacedId removes the link it replaces and keeps it in Replaced. For
        // example, a parent link P and an own link O with ReplacedId equal to P's ObjectId give
        // [O] with O.Replaced set to P. If the replaced link is not in the list, the replacing
        // link itself is dropped.
        LinkList linkList4 = new LinkList();
        linkList4.AddRange(linkList1);
        foreach (Link link in (List<DBObject>) linkList1)
        {
          if (link.ReplacedId != Guid.Empty)
          {
            BaseLink baseLink = linkList4.FindByObjectId(link.ReplacedId);
            if (baseLink != null)
            {
              linkList4.Remove(baseLink);
              link.Replaced = baseLink;
            }
            else
              linkList4.Remove(link);
          }
        }
        linkList1.Clear();
        linkList1.AddRange(linkList4);
        return linkList1;
      }
    }

    public override int Id
    {
      get
      {
        return base.Id;
      }
      set
      {
        base.Id = value;
      }
    }

    /// <summary>
    /// Returns a copy of OwnLinks, so callers such as Recalculate can iterate it while links are
    /// added or removed.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public virtual LinkList Links
    {
      get
      {
        return new LinkList(this.OwnLinks);
      }
    }

    /// <summary>
    /// A link is dropped only when its substitute group is present in Substitutes and the group's
    /// ActiveLink differs from the link's SubstituteObjectId. Links with no SubstituteId, or whose
    /// group is unknown, are kept. For example, group G has ActiveLink X, so a G link pointing at X
    /// stays and one pointing at Y is removed.
    /// </summary>
    public virtual LinkList FilterLinks(LinkList links)
    {
      LinkList linkList = new LinkList();
      foreach (BaseLink link in (List<DBObject>) links)
      {
        SubstitutesList substitutes = this.Substitutes;
        bool flag = false;
        if (link.SubstituteId == Guid.Empty)
          flag = true;
        else if (substitutes.FindById(link.SubstituteId) != null)
        {
          if (substitutes.FindById(link.SubstituteId).ActiveLink == link.SubstituteObjectId)
            flag = true;
        }
        else
          flag = true;
        if (flag)
          linkList.Add(link);
      }
      return linkList;
    }

    /// <summary>
    /// The child is undeleted and re-parented. It is checked out when this row's UserId is the
    /// current user. Reading ChildRows first makes the existing children load before the new row is
    /// added.
    /// </summary>
    public virtual bool AddChildRow(ObjectBase row)
    {
      row.Deleted = false;
      row.ParentObject = this;
      if (this.UserId == this.Connector.CurrentUser.Id)
        row.SetCheckOut();
      ObjectBaseList childRows = this.ChildRows;
      if (this.childRows == null)
        this.childRows = new ObjectBaseList();
      // The duplicate check by ObjectId runs only in debug mode. In other modes the same object
      // can be added twice.
      if (ApplicationOptions.DebugMode && this.childRows.FindByObjectId(row.ObjectId) != null)
        throw new Exception(string.Format("Объект {0} уже добавлен", row.Caption));
      // An ItemIndex equal to the template default or to 0 means the index is unset. The default
      // then also serves as the step. With a default of 10 and siblings of the same chapter at 10
      // and 20, the new row gets 30. With no siblings it gets 10.
      PropertyTemplate propertyTemplate1 = ((Row) row).PropertiesTemplates["ItemIndex"];
      if (propertyTemplate1 != null)
      {
        int num1 = Convert.ToInt32(propertyTemplate1.GetValue(propertyTemplate1.DefaultValue, false));
        int index = Convert.ToInt32(((Row) row)["ItemIndex"]);
        if (index == num1 || index == 0)
        {
          int num2 = num1;
          ObjectBaseList objList = new ObjectBaseList(childRows.FindByChapter(row.Chapter.IChapter));
          if (objList.Count > 0)
          {
            num2 = objList.Max<DBObject>(x => (int) ((dynamic) x).ItemIndex) + num1;
          }
          ((Row) row)["ItemIndex"] = num2;
        }
      }
      // Storage is used directly instead of the returned list, because ChildRows returns a
      // throwaway list when storage is null or empty. The method always reports true.
      this.childRows.Add(row);
      this.OnChildRowAdded(new ChildRowAddedEventArgs(row));
      this.OnStructureChanged();
      return true;
    }

    /// <summary>
    /// The removed row is recorded in DeletedObjects, except virtual rows, which AddDeleted skips,
    /// and its parent is cleared. Events are raised and true is returned even when the row was not
    /// a child.
    /// </summary>
    public virtual bool RemoveChildRow(ObjectBase row)
    {
      this.ChildRows.Remove(row);
      this.AddDeleted(row);
      row.ParentObject = null;
      this.OnChildRowRemoved(new ChildRowRemovedEventArgs(row));
      this.OnStructureChanged();
      return true;
    }

    /// <summary>
    /// CreateLink builds a Link to the child stamped with creationTime. When it returns something
    /// that is not a Link, nothing is added and null is returned.
    /// </summary>
    public virtual Link AddLink(Row childRow, DateTime creationTime)
    {
      Link link = this.CreateLink(typeof (Link), childRow, creationTime) as Link;
      if (link != null)
        this.AddLink(link);
      return link;
    }

    /// <summary>
    /// The link takes this row's CreationTime as its time.
    /// </summary>
    public virtual Link AddLink(Row childRow)
    {
      return this.AddLink(childRow, this.CreationTime);
    }

    /// <summary>
    /// Builds a link without adding it to OwnLinks, so the caller can adjust it and then pass it to
    /// AddLink(Link).
    /// </summary>
    public Link CreateLink(Row childRow)
    {
      return this.CreateLink(typeof (Link), childRow) as Link;
    }

    /// <summary>
    /// A link whose child is this row, matched by ProductId or ObjectId, is rejected with false.
    /// Otherwise the link and its child are undeleted, the link is bound to this row, and the
    /// OwnLinks read loads the existing links before storage is created when needed.
    /// </summary>
    public virtual bool AddLink(Link link)
    {
      if (link.ChildRowId == this.ProductId || link.ChildRowId == this.ObjectId)
        return false;
      if (link.ChildRow != null)
        link.ChildRow.Deleted = false;
      link.Deleted = false;
      link.Row = this;
      LinkList ownLinks = this.OwnLinks;
      if (this.ownLinks == null)
      {
        this.ownLinks = new LinkList();
        this.ownLinks.Parent = this;
      }
      if (this.Parent == null)
        this.ownLinks.Add(link);
      else
        this.ownLinks.Add(link);
      // ItemIndex comes from the child's template when it has one, otherwise from the link's
      // template. A template that has a LinkTemplate means the index is stored on the link instead
      // of the child row.
      Row childRow = link.ChildRow as Row;
      int num1 = 0;
      if (childRow != null)
      {
        PropertyTemplate propertyTemplate1 = childRow.PropertiesTemplates["ItemIndex"];
        if (propertyTemplate1 != null)
        {
          num1 = Convert.ToInt32(childRow["ItemIndex"]);
        }
        else
        {
          propertyTemplate1 = link.PropertiesTemplates["ItemIndex"];
          if (propertyTemplate1 != null)
            num1 = Convert.ToInt32(link["ItemIndex"]);
        }
        if (propertyTemplate1 != null)
        {
          bool flag = propertyTemplate1.LinkTemplate != null;
          int num2 = Convert.ToInt32(propertyTemplate1.GetValue(propertyTemplate1.DefaultValue, false));
          // Unset values, meaning the default or 0, get the highest index among links to the
          // child's chapter plus the default, taken from the top entry after a descending sort.
          // The new link is already in that list, so with one link it simply keeps the default.
          // With a default of 1 and existing indexes 1 and 2, the new link gets 3.
          if (num1 == num2 || num1 == 0)
          {
            num1 = num2;
            LinkList withChapterElement = this.ownLinks.FindChapterLinks(childRow.Chapter.IChapter);
            if (withChapterElement.Count > 1)
            {
              withChapterElement.Sort("ItemIndex", ListSortDirection.Descending, false);
              if (flag)
                num1 = ((dynamic) withChapterElement[0]).ItemIndex + num2;
              else
                num1 = ((dynamic) ((Link) withChapterElement[0]).ChildRow).ItemIndex + num2;
            }
            if (flag)
              link["ItemIndex"] = num1;
            else
              childRow["ItemIndex"] = num1;
          }
        }
      }
      LinkAddedEventArgs e = new LinkAddedEventArgs(link);
      this.OnLinkAdded(e);
      return true;
    }

    /// <summary>
    /// Never returns null. When nothing has been recorded, a new empty list that is not stored is
    /// returned.
    /// </summary>
    [Browsable(false)]
    public DBObjectList DeletedObjects
    {
      get
      {
        if (this.deletedObjects == null)
          return new DBObjectList();
        return this.deletedObjects;
      }
    }

    /// <summary>
    /// Empties the list without resetting the Deleted flag on its entries. When nothing was ever
    /// recorded, a throwaway list is cleared.
    /// </summary>
    public void ClearDeleted()
    {
      this.DeletedObjects.Clear();
    }

    /// <summary>
    /// Virtual objects and virtual links are neither marked as deleted nor recorded. The list is
    /// not checked for duplicates, so the same object can appear in it twice.
    /// </summary>
    public void AddDeleted(DBObject obj)
    {
      if (this.deletedObjects == null)
        this.deletedObjects = new DBObjectList();
      if (obj is ObjectBase && ((ObjectBase) obj).FlagExist(ObjectFlags.Virtual) || obj is Link && ((Link) obj).FlagExist(LinkFlags.Virtual))
        return;
      obj.Deleted = true;
      this.DeletedObjects.Add(obj);
    }

    /// <summary>
    /// Does nothing for objects that are not in the list. Otherwise it removes the first occurrence
    /// and clears the object's Deleted flag.
    /// </summary>
    public void RemoveDeleted(DBObject obj)
    {
      if (this.deletedObjects == null || !this.DeletedObjects.Contains(obj))
        return;
      this.DeletedObjects.Remove(obj);
      obj.Deleted = false;
    }

    [Browsable(false)]
    public DBObjectList ChangedObjects
    {
      get
      {
        return this.changedObjects;
      }
    }

    /// <summary>
    /// Entries are appended without a duplicate check.
    /// </summary>
    public void AddChangedObjects(DBObject obj)
    {
      if (this.changedObjects == null)
        this.changedObjects = new DBObjectList();
      this.changedObjects.Add(obj);
    }

    /// <summary>
    /// Appends the whole list without a duplicate check.
    /// </summary>
    public void AddChangedObjects(DBObjectList objs)
    {
      if (this.changedObjects == null)
        this.changedObjects = new DBObjectList();
      this.changedObjects.AddRange(objs);
    }

    /// <summary>
    /// Tolerates a list that was never created.
    /// </summary>
    public void RemoveChangedObjects(DBObject obj)
    {
      if (this.changedObjects == null)
        return;
      this.changedObjects.Remove(obj);
    }

    /// <summary>
    /// The link-removed event and the true result come in every case, even when the link was not
    /// among the own links.
    /// </summary>
    public virtual bool RemoveLink(Link lnk)
    {
      if (this.Parent == null)
      {
        if (this.OwnLinks.Contains(lnk))
        {
          this.OwnLinks.Remove(lnk);
          this.AddDeleted(lnk);
          // When there is no parent, every remaining own link with the same ObjectId, such as
          // other versions, is also deleted. The loop runs backwards so a removal does not skip
          // entries.
          for (int index = this.OwnLinks.Count - 1; index >= 0; --index)
          {
            if (this.OwnLinks[index].ObjectId == lnk.ObjectId)
            {
              this.AddDeleted(this.OwnLinks[index]);
              this.OwnLinks.Remove(this.OwnLinks[index]);
            }
          }
          // Removing a virtual-template link also detaches the child: its ParentLinkId becomes 0,
          // and it is marked as changed and recorded in ChangedObjects so that the detachment is
          // saved.
          if (lnk.LinkTemplate.LinkTemplateType == LinkTemplateType.Virtual)
          {
            lnk.ChildRow.ParentLinkId = 0;
            lnk.ChildRow.IsChanged = true;
            this.AddChangedObjects(lnk.ChildRow);
          }
        }
      }
      else if (this.OwnLinks.Contains(lnk))
      {
        this.OwnLinks.Remove(lnk);
        this.AddDeleted(lnk);
      }
      this.OnLinkRemoved(new LinkRemovedEventArgs(lnk));
      return true;
    }

    /// <summary>
    /// The link is looked up by the row's ProductId first and by its ObjectId second. Without a
    /// match the result is false and no event is raised.
    /// </summary>
    public virtual bool RemoveLink(Row row)
    {
      Link link = this.OwnLinks.FindByChildRowId(row.ProductId).First as Link;
      if (link == null)
        link = this.OwnLinks.FindByChildRowId(row.ObjectId).First as Link;
      return link != null && this.RemoveLink(link);
    }

    /// <summary>
    /// Turning AutoLoad on drops empty cached lists, so the next read of OwnLinks or ChildRows
    /// queries again instead of returning the empty cache.
    /// </summary>
    public override bool AutoLoad
    {
      get
      {
        return base.AutoLoad;
      }
      set
      {
        base.AutoLoad = value;
        if (this.AutoLoad)
        {
          if (this.ownLinks != null && this.ownLinks.Count == 0)
            this.ownLinks = null;
          if (this.childRows != null && this.childRows.Count == 0)
            this.childRows = null;
        }
      }
    }

    [XmlIgnore]
    [Browsable(false)]
    public virtual LinkList OwnLinks
    {
      get
      {
        NeedLinksEventArgs e = null;
        // New rows always get real empty storage bound to this row, because they have nothing to
        // load.
        if (this.IsNew && this.ownLinks == null)
        {
          this.ownLinks = new LinkList();
          this.ownLinks.Parent = this;
        }
        if (this.HasStatus(ObjectStatusValues.Row_LinksLoaded) && this.ownLinks == null)
          this.ownLinks = new LinkList();
        // The NeedLinks event is raised whenever storage is null, and also on every read while
        // NotLoadAllTimes is not set, so handlers can replace loaded links on each access.
        if (this.ownLinks == null || this.ownLinks != null && !this.FlagExist(ObjectFlagsTemp.NotLoadAllTimes))
        {
          e = new NeedLinksEventArgs(this);
          this.OnNeedLinks(e);
        }
        if (e != null && e.Handled)
        {
          this.ownLinks = e.Links;
          this.ownLinks.Parent = this;
        }
        else if (this.ownLinks == null)
        {
          // Without handler data, links are loaded through the connector for this Id and chapter
          // at the date part of ActualDate, or left empty when AutoLoad is off.
          LinkList list;
          if (this.AutoLoad)
          {
            list = this.Connector.LoadLinks(this.Id, Guid.Empty, this.Chapter, 0, this.ObjectType, IxsafenDateTime.GetDate(this.ActualDate));
            list.Parent = this;
          }
          else
            list = new LinkList();
          this.ownLinks = list;
        }
        // The loaded status is recorded for auto-loading or cached rows. An empty result is then
        // stored as null and a new list is returned, the same as in ChildRows.
        if (this.AutoLoad || this.Cached)
          this.SetStatus(ObjectStatusValues.Row_LinksLoaded, true);
        if (this.ownLinks.Count == 0)
        {
          this.ownLinks = null;
          return new LinkList();
        }
        return this.ownLinks;
      }
      // Null clears storage. Any other list is bound to this row through its Parent.
      set
      {
        this.ownLinks = value;
        if (this.ownLinks == null)
          return;
        this.ownLinks.Parent = this;
      }
    }

    /// <summary>
    /// Storage hook for substitutes. At this level every read returns a new empty list bound to
    /// this row and writes are discarded.
    /// </summary>
    protected virtual SubstitutesList substitutes
    {
      get
      {
        return new SubstitutesList() { Parent = this };
      }
      set
      {
      }
    }

    /// <summary>
    /// The getter never returns null. The setter sets Parent on the value it receives, so it needs
    /// a non-null list.
    /// </summary>
    [Browsable(false)]
    public SubstitutesList OwnSubstitutes
    {
      get
      {
        if (this.substitutes != null)
          return this.substitutes;
        SubstitutesList list = new SubstitutesList();
        list.Parent = this;
        return list;
      }
      set
      {
        this.substitutes = value;
        this.substitutes.Parent = this;
      }
    }

    /// <summary>
    /// When parent links are used, own groups come first and parent groups are added only when no
    /// group with the same ObjectId is present, so an own group overrides the parent's group of the
    /// same id.
    /// </summary>
    [Browsable(false)]
    public SubstitutesList Substitutes
    {
      get
      {
        if (this.Parent != null && !this.FlagExist(ObjectFlags.NotUseParentLinks))
        {
          SubstitutesList substitutesList = new SubstitutesList();
          foreach (SubstitutesGroup ownSubstitute in this.OwnSubstitutes)
            substitutesList.Add(ownSubstitute);
          foreach (SubstitutesGroup substitutesGroup in ((Row) this.Parent).Substitutes)
          {
            if (substitutesList.FindById(substitutesGroup.ObjectId) == null)
              substitutesList.Add(substitutesGroup);
          }
          return substitutesList;
        }
        return this.OwnSubstitutes;
      }
    }

    /// <summary>
    /// Versioning needs both the base setting and a Versionable chapter.
    /// </summary>
    public override bool Versionable
    {
      get
      {
        return base.Versionable && this.Chapter.ChapterType == ChapterType.Versionable;
      }
    }

    [XmlIgnore]
    public override BaseChapter Chapter
    {
      get
      {
        return base.Chapter;
      }
      // ChapterId is kept equal to the ProductId of the assigned chapter. Assigning the chapter
      // that is already set does nothing.
      set
      {
        if (this.chapter != value)
        {
          base.Chapter = value;
          if (value.ProductId != this.ChapterId)
            this.ChapterId = this.chapter.ProductId;
        }
      }
    }

    /// <summary>
    /// A row can belong directly to a ChapterElement or to a Chapter that wraps one. Any other
    /// chapter kind gives null.
    /// </summary>
    [Browsable(false)]
    public ChapterElement ChapterElement
    {
      get
      {
        BaseChapter chapter = this.Chapter;
        switch (chapter)
        {
          case ChapterElement _:
            return chapter as ChapterElement;
          case Chapter _:
            return (chapter as Chapter).ChapterElement;
          default:
            return null;
        }
      }
    }

    [Browsable(false)]
    public override Guid ChapterId
    {
      get
      {
        return base.ChapterId;
      }
      set
      {
        base.ChapterId = value;
      }
    }

    /// <summary>
    /// After the base links the parent, each value property the parent returns from GetProperties
    /// is copied into this row through the indexer. Link properties are not part of that
    /// dictionary.
    /// </summary>
    public override void SetParent(ObjectBase parentObj)
    {
      base.SetParent(parentObj);
      foreach (KeyValuePair<string, object> property in ((IElementWithProperties) parentObj).GetProperties())
        this[property.Key] = property.Value;
    }

    /// <summary>
    /// Both snapshots are taken before the base detaches the parent. The merged Substitutes are
    /// frozen into OwnSubstitutes first, so the inherited groups stay after detaching. Afterwards,
    /// entries whose values are the same reference in both snapshots, compared with object ==, are
    /// written back into the row.
    /// </summary>
    public override void DeleteParent()
    {
      Dictionary<string, object> properties1 = ((IElementWithProperties) this.Parent).GetProperties();
      Dictionary<string, object> properties2 = ((IElementWithProperties) this.Parent).GetProperties();
      this.OwnSubstitutes = this.Substitutes;
      base.DeleteParent();
      foreach (KeyValuePair<string, object> keyValuePair in properties1)
      {
        if (keyValuePair.Value == properties2[keyValuePair.Key])
          this[keyValuePair.Key] = keyValuePair.Value;
      }
    }

    /// <summary>
    /// The whole save is left to FullRowSaver.
    /// </summary>
    public void SaveAll()
    {
      new FullRowSaver().SaveAll(this);
    }

    /// <summary>
    /// Writes XML through XmlSerializer, overwriting the file. The writer is closed in finally,
    /// even when serialization throws.
    /// </summary>
    public void Save(string filename)
    {
      XmlSerializer xmlSerializer = new XmlSerializer(typeof (Row));
      TextWriter textWriter = new StreamWriter(filename);
      try
      {
        xmlSerializer.Serialize(textWriter, this);
      }
      finally
      {
        textWriter.Close();
      }
    }

    /// <summary>
    /// Uses the binary SerializeHelper format through Save(Stream), not XML, and returns the bytes
    /// as Base64 text.
    /// </summary>
    public string SaveToBase64String()
    {
      IxsafenStream ixsafenStream = new IxsafenStream();
      this.Save(ixsafenStream);
      return Convert.ToBase64String(ixsafenStream.ToArray());
    }

    public void Save(Stream stream)
    {
      SerializeHelper.Save(stream, this);
    }

    /// <summary>
    /// Reads the XML written by Save(string). The result is null when the root does not deserialize
    /// to a Row, and the reader is closed in finally.
    /// </summary>
    public static Row Load(string filename)
    {
      XmlSerializer xmlSerializer = new XmlSerializer(typeof (Row));
      TextReader textReader = new StreamReader(filename);
      Row row;
      try
      {
        row = xmlSerializer.Deserialize(textReader) as Row;
      }
      finally
      {
        textReader.Close();
      }
      return row;
    }

    /// <summary>
    /// This overload takes no source and does nothing. Copying is done by CopyProperties(Row, ...).
    /// </summary>
    public void CopyProperties()
    {
    }

    /// <summary>
    /// Used by binary serialization. All of the state is restored by the base constructor.
    /// </summary>
    protected Row(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    public override Permissions Permission
    {
      get
      {
        return base.Permission;
      }
    }

    /// <summary>
    /// A check-out-mode row that is already stored, with Id above 0 and not new, stays editable
    /// only when its chapter has AutoCheckOut. An applied document, with ItemApplied true, is
    /// locked unless the options allow editing committed documents.
    /// </summary>
    public override bool CanEdit()
    {
      bool flag1 = base.CanEdit();
      if (flag1)
      {
        if (this.EditMode == EditMode.CheckOut && this.Id > 0 && !this.IsNew)
        {
          bool flag2 = this.ChapterElement != null && FlagsHelper.FlagExist(this.ChapterElement.BaseChapterFlags, BaseChapterFlagsEnum.AutoCheckOut);
          flag1 &= flag2;
          if (this.ChapterElement != null && this.ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.IsDocument) && (this.ChapterElement.Properties["ItemApplied"] != null && (bool) this["ItemApplied"]) && !this.ChapterElement.Options.DocOptions.CanEditCommited)
            flag1 = false;
        }
      }
      // The chapter script is consulted only after every other check has passed, so it can refuse
      // but never grant.
      if (flag1 && this.ChapterElement.ChapterScript is IDBObjectScript chapterScript)
        flag1 = chapterScript.CanEdit(this);
      return flag1;
    }

    /// <summary>
    /// Same pattern: the chapter script can only narrow a positive base result.
    /// </summary>
    public override bool CanManualEdit()
    {
      bool flag = base.CanManualEdit();
      if (flag && this.ChapterElement.ChapterScript is IDBObjectScript chapterScript)
        flag = chapterScript.CanManualEdit(this);
      return flag;
    }

    /// <summary>
    /// Same pattern: the chapter script can only narrow a positive base result.
    /// </summary>
    public override bool CanModify()
    {
      bool flag = base.CanModify();
      if (flag && this.ChapterElement.ChapterScript is IDBObjectScript chapterScript)
        flag = chapterScript.CanModify(this);
      return flag;
    }

    /// <summary>
    /// Same pattern: the chapter script can only narrow a positive base result.
    /// </summary>
    public override bool CanDelete()
    {
      bool flag = base.CanDelete();
      if (flag && this.ChapterElement.ChapterScript is IDBObjectScript chapterScript)
        flag = chapterScript.CanDelete(this);
      return flag;
    }

    /// <summary>
    /// A new version starts with Status cleared, and the chapter script's AfterCreateVersion then
    /// receives the new row first and the source row second.
    /// </summary>
    public override ObjectBase CreateVersion()
    {
      Row row = base.CreateVersion() as Row;
      if (row.PropertiesTemplates["Status"] != null)
        row["Status"] = null;
      if (row.ChapterElement.ChapterScript is IDBObjectScript chapterScript)
        chapterScript.AfterCreateVersion(row, this);
      return row;
    }

    /// <summary>
    /// Applied documents cannot be checked out unless committed documents may be edited. After
    /// that, the script can still refuse.
    /// </summary>
    public override bool CanCheckOut()
    {
      bool flag = base.CanCheckOut();
      if (this.ChapterElement != null && FlagsHelper.FlagExist(this.ChapterElement.ChapterElementFlags, ChapterElementFlagsEnum.IsDocument) && (this.ChapterElement.Properties["ItemApplied"] != null && (bool) this["ItemApplied"]) && !this.ChapterElement.Options.DocOptions.CanEditCommited)
        flag = false;
      if (flag && this.ChapterElement.ChapterScript is IDBObjectScript chapterScript)
        flag = chapterScript.CanCheckOut(this);
      return flag;
    }

    /// <summary>
    /// Commit is left entirely to DocumentHelper, with its flag argument set to false.
    /// </summary>
    public bool Commit()
    {
      return new DocumentHelper().Commit(this, false);
    }

    /// <summary>
    /// After a successful check-in, only links and child rows already held in storage are marked as
    /// checked in. Nothing is loaded for this.
    /// </summary>
    public override bool CheckIn(bool createHistory)
    {
      bool flag2;
      if ((flag2 = base.CheckIn(createHistory)) && this.ownLinks != null)
      {
        foreach (BaseLink ownLink in this.ownLinks)
          ownLink.SetCheckIn();
      }
      if (flag2 && this.childRows != null)
      {
        foreach (ObjectBase childRow in (List<DBObject>) this.childRows)
          childRow.SetCheckIn();
      }
      return flag2;
    }

    /// <summary>
    /// Undoing a check-out marks the held links and child rows as checked in, the same way CheckIn
    /// does.
    /// </summary>
    public override bool UndoCheckOut()
    {
      bool flag2;
      if ((flag2 = base.UndoCheckOut()) && this.ownLinks != null)
      {
        foreach (BaseLink ownLink in this.ownLinks)
          ownLink.SetCheckIn();
      }
      if (flag2 && this.childRows != null)
      {
        foreach (ObjectBase childRow in (List<DBObject>) this.childRows)
          childRow.SetCheckIn();
      }
      return flag2;
    }

    /// <summary>
    /// Unlike CheckIn, this goes through the OwnLinks and ChildRows getters after the storage
    /// check, so those reads can raise their load events.
    /// </summary>
    public override bool CheckOut()
    {
      bool flag1;
      if ((flag1 = base.CheckOut()) && this.ownLinks != null)
      {
        foreach (BaseLink ownLink in this.OwnLinks)
          ownLink.SetCheckOut();
      }
      if (flag1 && this.childRows != null)
      {
        foreach (Row childRow in (List<DBObject>) this.ChildRows)
          childRow.SetCheckOut();
      }
      return flag1;
    }

    /// <summary>
    /// A property is copied when manual changes may be overwritten, when the target value is not
    /// manually changed, or when the row was last changed before a fixed cut-off and has no
    /// prototype. It must also be saveable or not auto-calculated. BarCode is copied only between
    /// rows with the same ObjectId.
    /// </summary>
    public void CopyProperties(Row source, CopyFieldsMode mode = CopyFieldsMode.Copy, bool copyifManualChanged = true)
    {
      foreach (KeyValuePair<string, object> property in ((IElementWithProperties) source).GetProperties())
      {
        if ((copyifManualChanged || !this.PropertyFlagExist(property.Key, PropertyFlags.ManualChanged) || this.ChangedTime.Date < new DateTime(2022, 1, 29) && !this.FlagExist(ObjectFlags.HasPrototype)) && (this.PropertiesTemplates[property.Key].Saveble || !this.PropertiesTemplates[property.Key].AutoCalculate) && (!(property.Key == "BarCode") || !(this.ObjectId != source.ObjectId)))
        {
          object obj = property.Value;
          // Multi-values are cloned so that the two rows do not share one mutable value.
          if (obj is IMultiValue)
            obj = (obj as ICloneable).Clone();
          this[property.Key] = obj;
          PropertyFlags propertyFlags = ((IElementWithProperties) source).GetPropertyFlags(property.Key);
          // When manual changes are protected, the ManualChanged flag taken from the source is
          // cleared, so copied values do not count as manual edits.
          if (!copyifManualChanged)
            propertyFlags &= ~PropertyFlags.ManualChanged;
          this.SetPropertyFlags(property.Key, propertyFlags);
        }
      }
      foreach (KeyValuePair<string, Guid> linkProperty in ((IElementWithProperties) source).GetLinkProperties())
      {
        if (copyifManualChanged || !this.PropertyFlagExist(linkProperty.Key, PropertyFlags.ManualChanged) || this.ChangedTime.Date < new DateTime(2022, 1, 29) && !this.FlagExist(ObjectFlags.HasPrototype))
        {
          // Multi-valued link properties are cloned. For single links, the stored GUID is replaced
          // and the change recorded only when the GUIDs differ, which avoids change notifications
          // for equal values.
          if (this.PropertiesTemplates[linkProperty.Key].MultiValue && ((IElementWithProperties) source)[linkProperty.Key] is IMultiValue)
          {
            this[linkProperty.Key] = (((IElementWithProperties) source)[linkProperty.Key] as ICloneable).Clone();
          }
          else
          {
            Guid linkValue = ((IElementWithProperties) this).GetLinkValue(linkProperty.Key);
            if (linkProperty.Value != linkValue)
            {
              ((IElementWithProperties) this).SetDBValue(linkProperty.Key, linkProperty.Value);
              this.PropertyIsChanged(linkProperty.Key, linkValue, linkProperty.Value, true);
            }
          }
          PropertyFlags propertyFlags = ((IElementWithProperties) source).GetPropertyFlags(linkProperty.Key);
          if (!copyifManualChanged)
            propertyFlags &= ~PropertyFlags.ManualChanged;
          this.SetPropertyFlags(linkProperty.Key, propertyFlags);
          this.SetPropertyCaption(linkProperty.Key, ((IElementWithProperties) source).GetPropertyCaption(linkProperty.Key));
        }
      }
    }

    /// <summary>
    /// Unlike CopyProperties, every value and link property is copied without conditions. BarCode
    /// becomes an empty string in every mode except Copy, so a duplicate does not repeat its
    /// barcode.
    /// </summary>
    public override void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
    {
      base.CopyDataFields(source, mode);
      foreach (KeyValuePair<string, object> property in ((IElementWithProperties) source).GetProperties())
      {
        object obj = property.Value;
        if (property.Key == "BarCode" && mode != CopyFieldsMode.Copy)
          obj = "";
        if (obj is IMultiValue)
          obj = (obj as ICloneable).Clone();
        this[property.Key] = obj;
        this.SetPropertyFlags(property.Key, ((IElementWithProperties) source).GetPropertyFlags(property.Key));
      }
      foreach (KeyValuePair<string, Guid> linkProperty in ((IElementWithProperties) source).GetLinkProperties())
      {
        Guid linkValue = ((IElementWithProperties) this).GetLinkValue(linkProperty.Key);
        // Link GUIDs that differ are written and recorded as changes, and the row is marked
        // changed. Flags and captions are copied for every link property.
        if (linkProperty.Value != linkValue)
        {
          ((IElementWithProperties) this).SetDBValue(linkProperty.Key, linkProperty.Value);
          this.PropertyIsChanged(linkProperty.Key, linkValue, linkProperty.Value, true);
          this.IsChanged = true;
        }
        this.SetPropertyFlags(linkProperty.Key, ((IElementWithProperties) source).GetPropertyFlags(linkProperty.Key));
        this.SetPropertyCaption(linkProperty.Key, ((IElementWithProperties) source).GetPropertyCaption(linkProperty.Key));
      }
      // Own substitutes are replaced with clones of the source's groups.
      this.OwnSubstitutes.Clear();
      foreach (ICloneable ownSubstitute in ((Row) source).OwnSubstitutes)
        this.OwnSubstitutes.Add((SubstitutesGroup) ownSubstitute.Clone());
    }

    /// <summary>
    /// The new list is assigned before it is filled, so OwnLinks binds it to this row. The source's
    /// Link instances are added as they are, not cloned.
    /// </summary>
    public override void CopyDataReferences(DBObject source)
    {
      base.CopyDataReferences(source);
      LinkList linkList = new LinkList();
      this.OwnLinks = linkList;
      foreach (Link ownLink in ((Row) source).OwnLinks)
        linkList.Add(ownLink);
    }

    /// <summary>
    /// Each ICustomTypeDescriptor forwarder passes true for noCustomTypeDesc, so TypeDescriptor
    /// reads the class metadata and does not call back into this descriptor.
    /// </summary>
    AttributeCollection ICustomTypeDescriptor.GetAttributes()
    {
      return TypeDescriptor.GetAttributes(this, true);
    }

    string ICustomTypeDescriptor.GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    string ICustomTypeDescriptor.GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    TypeConverter ICustomTypeDescriptor.GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
    {
      return TypeDescriptor.GetDefaultProperty(this, true);
    }

    object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    /// <summary>
    /// Same as the filtered overload with an empty attribute filter.
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      return ((ICustomTypeDescriptor) this).GetProperties(new Attribute[0]);
    }

    /// <summary>
    /// The list is built in three stages. Template properties come first, then class properties
    /// whose names no template uses, then the helper's additional properties sorted by category,
    /// index and caption. The attribute filter applies only to the class properties.
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
    {
      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.GetType(), attributes);
      PropertyDescriptor[] array = null;
      List<PropertyDescriptor> propertyDescriptorList = new List<PropertyDescriptor>();
      // A descriptor becomes read-only when editing is disabled or manual edit is refused, unless
      // AllowEditing is set.
      bool manualChange = !this.DisableEditing;
      if (manualChange)
        manualChange = this.CanManualEdit();
      Dictionary<string, PropertyDescriptor> dictionary = new Dictionary<string, PropertyDescriptor>();
      if (this.PropertiesTemplates != null)
      {
        for (int index = 0; index < this.PropertiesTemplates.Count; ++index)
        {
          if (this.PropertiesTemplates[index].Name != string.Empty)
          {
            PropPropertyDescriptor propPropertyDescriptor = new PropPropertyDescriptor(this, this.PropertiesTemplates[index].Name);
            dictionary[propPropertyDescriptor.Name] = propPropertyDescriptor;
            if (!manualChange && !this.AllowEditing)
              propPropertyDescriptor.SetReadOnly(true);
            propertyDescriptorList.Add(propPropertyDescriptor);
          }
        }
      }
      for (int index = 0; index < properties.Count; ++index)
      {
        if (!dictionary.ContainsKey(properties[index].Name))
        {
          Calculation.Database.Service.CustomPropDescriptor customPropDescriptor = new Calculation.Database.Service.CustomPropDescriptor(properties[index], this);
          propertyDescriptorList.Add(customPropDescriptor);
          if (!manualChange && !this.AllowEditing)
            customPropDescriptor.SetReadOnly(true);
        }
      }
      if (this.RowPropertyHelper != null && this.RowPropertyHelper.AdditionalProperties != null)
      {
        List<AdditionalProperty> additionalPropertyList = new List<AdditionalProperty>();
        for (int index = 0; index < this.RowPropertyHelper.AdditionalProperties.Count; ++index)
        {
          if (this.RowPropertyHelper.AdditionalProperties[index].Name != string.Empty)
            additionalPropertyList.Add(this.RowPropertyHelper.AdditionalProperties[index] as AdditionalProperty);
        }
        additionalPropertyList.Sort(new Comparison<AdditionalProperty>(this.SortAdditionalProperties));
        foreach (AdditionalProperty additionalProperty in additionalPropertyList)
        {
          PropertyTemplate propertyTemplate = additionalProperty.PropertyTemplate;
          ValuePropPropertyDescriptor propPropertyDescriptor = new ValuePropPropertyDescriptor(this, additionalProperty.Name);
          dictionary[propPropertyDescriptor.Name] = propPropertyDescriptor;
          if (!manualChange && !this.AllowEditing)
            propPropertyDescriptor.SetReadOnly(true);
          propertyDescriptorList.Add(propPropertyDescriptor);
        }
      }
      array = new PropertyDescriptor[propertyDescriptorList.Count];
      propertyDescriptorList.CopyTo(array);
      properties = new PropertyDescriptorCollection(array);
      return properties;
    }

    /// <summary>
    /// Orders additional properties by category, then by template index, then by caption. For
    /// example, two properties in category "A" with indexes 2 and 1 are listed index 1 first.
    /// </summary>
    private int SortAdditionalProperties(AdditionalProperty x, AdditionalProperty y)
    {
      int num = x.PropertyTemplate.Category.CompareTo(y.PropertyTemplate.Category);
      if (num == 0)
        num = x.PropertyTemplate.Index.CompareTo(y.PropertyTemplate.Index);
      if (num == 0)
        num = x.PropertyTemplate.Caption.CompareTo(y.PropertyTemplate.Caption);
      return num;
    }

    object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }

    /// <summary>
    /// Every value change tells the chapter script and drops the cached caption so that Caption is
    /// rebuilt on its next read.
    /// </summary>
    protected override void OnIsChangedValue(IsChanged_EventArgs e)
    {
      base.OnIsChangedValue(e);
      if (this.ChapterElement != null && this.ChapterElement.ChapterScript is IChapterScript chapterScript)
        chapterScript.OnIsChangedRowValue(e);
      this.caption = null;
    }

    /// <summary>
    /// AutoLoad is switched off while values are read, so building the caption never loads data,
    /// and the finally block restores it. The row's type name is always appended. For example, Code
    /// "A1" and Name "Bolt" give "A1 - Bolt Row".
    /// </summary>
    public override string DebugCaption
    {
      get
      {
        bool autoLoad = this.AutoLoad;
        try
        {
          this.AutoLoad = false;
          string str1 = null;
          if (this.caption == null)
          {
            object obj1 = this["Name"];
            object obj2 = null;
            if (this.GetPropertyTemplate("Caption") != null)
              obj2 = this["Caption"];
            object obj3 = this["Code"];
            str1 = "";
            if (obj2 != null && Convert.ToString(obj2) != string.Empty)
              str1 = obj2.ToString();
            else if (this.ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.IsDocument))
            {
              object obj4 = this["DocNumber"];
              if (obj4 != null && Convert.ToString(obj4) != string.Empty)
                str1 += obj4.ToString();
            }
            else
            {
              if (obj3 != null && Convert.ToString(obj3) != string.Empty)
                str1 = str1 + obj3.ToString() + " - ";
              if (obj1 != null && Convert.ToString(obj1) != string.Empty)
                str1 += obj1.ToString();
            }
          }
          else
            str1 = this.caption;
          if (str1 == null || str1 == "")
            str1 = this.ChapterElement.Caption;
          return str1 +  " " + this.GetType().Name;
        }
        finally
        {
          this.AutoLoad = autoLoad;
        }
      }
    }

    /// <summary>
    /// Priority is Caption, then for documents "DocNumber ChapterCaption", otherwise Name. For
    /// example, DocNumber "15" in a chapter captioned "Invoice" gives "15 Invoice". An empty result
    /// falls back to the chapter element's caption and then to "Type Id", and the fallback is
    /// cached as well.
    /// </summary>
    public override string Caption
    {
      get
      {
        if (this.caption == null)
        {
          object obj1 = this["Name"];
          object obj2 = null;
          if (this.GetPropertyTemplate("Caption") != null)
          {
            // A failed read of Caption is ignored only under a system connector. Otherwise the
            // error reaches the caller.
            try
            {
              obj2 = this["Caption"];
            }
            catch
            {
              if (this.Chapter.Connector.IsSystem)
              {
                obj2 = null;
              }
              else
                throw;
            }
          }
          object obj3 = this["Code"];
          this.caption = "";
          if (obj2 != null && Convert.ToString(obj2) != string.Empty)
          {
            this.caption = obj2.ToString();
          }
          else
          {
            if (this.ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.IsDocument))
            {
              object obj4 = this["DocNumber"];
              if (obj4 != null && Convert.ToString(obj4) != string.Empty)
                this.caption = this.caption + obj4.ToString() +  " " + this.Chapter.Caption;
            }
            else
            {
              if (obj1 != null && Convert.ToString(obj1) != string.Empty)
                this.caption += obj1.ToString();
            }
          }
        }
        if (this.caption == null || this.caption == "")
          this.caption = this.ChapterElement.Caption;
        if (this.caption == null || this.caption == "")
          this.caption =  this.ChapterElement.Type +  " " + this.Id.ToString();
        return this.caption;
      }
    }

    public override string ToString()
    {
      return base.ToString();
    }

    /// <summary>
    /// Returns null when there are no own substitutes. Otherwise it returns the substitutes
    /// serialized with a writer that starts at size 100.
    /// </summary>
    public virtual byte[] GetObject()
    {
      if (this.OwnSubstitutes.Count <= 0)
        return null;
      SerializationWriter serializationWriter = SerializationWriter.GetWriter(100);
      serializationWriter.WriteRemotableObject(this.OwnSubstitutes);
      return serializationWriter.GetStream();
    }

    /// <summary>
    /// The guards skip pass id -1, a pass whose low 8 bits match the stored id, and deleted rows.
    /// The id is stored before any work, so a cycle in which A reaches B and B reaches A again
    /// stops when A sees its own pass id.
    /// </summary>
    public void Recalculate(int recalcId)
    {
      if (recalcId == -1 || (byte) recalcId == this.RecalcId || this.Deleted)
        return;
      this.RecalcId = recalcId;
      try
      {
        // The order is fixed: the chapter's BeforeCalculate script, then links and child rows with
        // change notifications locked, then each calculatable property, then AfterCalculate.
        // Client-side script recalculation runs last and only outside the server.
        this.ChapterElement.ExecuteScriptMethod(this.ChapterElement.BeforeCalculate, new object[] { this, null });
        try
        {
          ((ILockChanged) this).LockChanged();
          foreach (Link link in this.Links)
            link.Recalculate(recalcId);
          foreach (ObjectBase childRow in this.ChildRows)
          {
            Row row = childRow as Row;
            if (row != null)
              row.Recalculate(recalcId);
          }
        }
        finally
        {
          ((ILockChanged) this).UnlockChanged();
        }
        foreach (PropertyTemplate current in this.PropertiesTemplates.CalculatableProperties)
          this.RecalculateValue(current.Name, current, recalcId);
        this.ChapterElement.ExecuteScriptMethod(this.ChapterElement.AfterCalculate, new object[] { this, null });
        if (!DataSchema.Instance.Server)
          CalculateHelper.Instance.RecalculateScripts(this);
      }
      catch (Exception ex)
      {
        // A SilentException stops the pass without surfacing. Any other exception is rethrown.
        if (!(ex is SilentException))
          throw;
      }
    }

    /// <summary>
    /// Holds the last pass id seen by Recalculate and is compared against the incoming id there.
    /// </summary>
    [Browsable(false)]
    public int RecalcId
    {
      get
      {
        return this.recalcId;
      }
      set
      {
        // RecalcId is stored in a byte, so only the low 8 bits survive: setting 300 stores 44, and
        // Recalculate compares only the low 8 bits of the pass id. Passes whose ids differ by a
        // multiple of 256 look identical, so the second one is skipped.
        this.recalcId = (byte) value;
      }
    }

    /// <summary>
    /// The explicit and the static TypeId return the same constant, so either can identify Row.
    /// </summary>
    int IType.TypeId
    {
      get
      {
        return 1003;
      }
    }

    public static int TypeId
    {
      get
      {
        return 1003;
      }
    }

    public override void ReadAttributes(XmlReader reader)
    {
      base.ReadAttributes(reader);
    }

    public override void WriteAttributes(XmlWriter writer)
    {
      base.WriteAttributes(writer);
    }

    /// <summary>
    /// Own substitutes are written after the base elements, inside a Substitutes element that
    /// ReadElement recognises.
    /// </summary>
    public override void WriteElements(XmlWriter writer)
    {
      base.WriteElements(writer);
      writer.WriteStartElement("Substitutes");
      this.OwnSubstitutes.WriteXml(writer);
      writer.WriteEndElement();
    }

    /// <summary>
    /// The Properties element is skipped whole here. A Substitutes element replaces the own
    /// substitutes, and every other element is left to the base.
    /// </summary>
    public override void ReadElement(XmlReader reader)
    {
      switch (reader.LocalName)
      {
        case "Properties":
          reader.Skip();
          break;
        case "Substitutes":
          SubstitutesList substitutesList = new SubstitutesList();
          substitutesList.ReadXml(reader);
          this.OwnSubstitutes = substitutesList;
          break;
        default:
          base.ReadElement(reader);
          break;
      }
    }

    /// <summary>
    /// Own substitutes are stored under the name "Substitutes", and SetObjectData reads them back
    /// by the same name.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Substitutes", this.OwnSubstitutes);
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Writes straight to the storage hook, not through the OwnSubstitutes setter, so the list's
    /// Parent is not set here.
    /// </summary>
    public override void SetObjectData(SerializationInfo info, StreamingContext context)
    {
      this.substitutes = info.GetValue("Substitutes", typeof (SubstitutesList)) as SubstitutesList;
      base.SetObjectData(info, context);
    }

    /// <summary>
    /// Own substitutes are written after the base data, and Read expects exactly this order.
    /// </summary>
    public override void Write(SerializationWriter writer)
    {
      base.Write(writer);
      writer.WriteRemotableObject(this.OwnSubstitutes);
    }

    /// <summary>
    /// Reading runs with change notifications locked and unlocks in finally. Only a non-empty
    /// substitutes list replaces the current one. ResetChanged comes last, so a row that was just
    /// read does not count as changed.
    /// </summary>
    public override void Read(SerializationReader reader)
    {
      ((ILockChanged) this).LockChanged();
      try
      {
        base.Read(reader);
        SubstitutesList substitutesList = new SubstitutesList();
        reader.ReadObject(substitutesList);
        if (substitutesList.Count > 0)
          this.OwnSubstitutes = substitutesList;
      }
      finally
      {
        ((ILockChanged) this).UnlockChanged();
      }
      this.ResetChanged();
    }

    bool IElementWithProperties.PropertyFlagExist(string name, PropertyFlags flag)
    {
      return this.PropertyFlagExist(name, flag);
    }

    void IElementWithProperties.SetPropertyFlag(string name, PropertyFlags flag)
    {
      this.SetPropertyFlag(name, flag);
    }

    void IElementWithProperties.ResetPropertyFlag(string name, PropertyFlags flag)
    {
      this.ResetPropertyFlag(name, flag);
    }

    Dictionary<string, object> IElementWithProperties.GetProperties()
    {
      return this.GetProperties();
    }

    string IElementWithProperties.GetPropertyCaption(string name)
    {
      return this.GetPropertyCaption(name);
    }

    void IElementWithProperties.SetPropertyCaption(string name, string value)
    {
      this.SetPropertyCaption(name, value);
    }

    /// <summary>
    /// A read-only row makes every property read-only, whatever per-property setting the helper
    /// holds.
    /// </summary>
    bool IElementWithProperties.GetPropertyReadOnly(string name)
    {
      if (this.ReadOnly)
        return true;
      return this.rowPropertyHelper.GetPropertyReadOnly(name);
    }

    void IElementWithProperties.SetPropertyReadOnly(string name, bool readOnly)
    {
      this.rowPropertyHelper.SetPropertyReadOnly(name, readOnly);
    }

    string IElementWithProperties.GetPropertyDisplayName(string name)
    {
      return this.rowPropertyHelper.GetPropertyDisplayName(name);
    }

    void IElementWithProperties.SetPropertyDisplayName(string name, string value)
    {
      this.rowPropertyHelper.SetPropertyDisplayName(name, value);
    }

    bool IElementWithProperties.GetPropertyBrowsable(string name)
    {
      return this.rowPropertyHelper.GetPropertyBrowsable(name);
    }

    void IElementWithProperties.SetPropertyBrowsable(string name, bool browsable)
    {
      this.rowPropertyHelper.SetPropertyBrowsable(name, browsable);
    }

    /// <summary>
    /// The row template is searched first, then the helper's additional value properties. Null
    /// means neither one knows the name.
    /// </summary>
    public virtual PropertyTemplate GetPropertyTemplate(string name)
    {
      PropertyTemplate propertyTemplate = this.PropertiesTemplates[name];
      if (propertyTemplate == null)
        propertyTemplate = this.rowPropertyHelper.GetValuePropertyTemplate(name);
      return propertyTemplate;
    }

    Dictionary<string, Guid> IElementWithProperties.GetLinkProperties()
    {
      return this.GetLinkProperties();
    }

    void IElementWithProperties.RecalculateValue(string name, PropertyTemplate pt, int recalcId)
    {
      this.RecalculateValue(name, pt, recalcId);
    }

    bool IElementWithProperties.GetPropertyNullable(string name)
    {
      return this.rowPropertyHelper.GetPropertyNullable(name);
    }

    void IElementWithProperties.SetPropertyNullable(string name, bool nullable)
    {
      this.rowPropertyHelper.SetPropertyNullable(name, nullable);
    }

    object IElementWithProperties.GetDBValue(string name)
    {
      return this.GetDBValue(name);
    }

    void IElementWithProperties.SetDBValue(string name, object value)
    {
      this.SetDBValue(name, value);
    }

    object IElementWithProperties.GetFieldValue(string name)
    {
      return this.GetFieldValue(name);
    }

    void IElementWithProperties.SetFieldValue(string name, object value)
    {
      this.SetFieldValue(name, value);
    }

    int IElementWithProperties.GetRecalcId(string name)
    {
      return this.GetRecalcId(name);
    }

    ObjectBase IElementWithProperties.GetLinkObject(string name)
    {
      return this.GetLinkObject(name);
    }

    Guid IElementWithProperties.GetLinkValue(string name)
    {
      return this.GetLinkValue(name);
    }

    void IElementWithProperties.SetLinkValue(string name, Guid value)
    {
      this.SetLinkValue(name, value);
    }

    void IElementWithProperties.SetRecalcId(string name, int recalcId)
    {
      this.SetRecalcId(name, recalcId);
    }

    RowPropertyHelper IElementWithProperties.RowPropertyHelper
    {
      get
      {
        return this.rowPropertyHelper;
      }
    }

    internal RowPropertyHelper RowPropertyHelperInternal
    {
      get
      {
        return this.rowPropertyHelper;
      }
    }

    [Browsable(false)]
    public RowPropertyHelper RowPropertyHelper
    {
      get
      {
        return this.rowPropertyHelper;
      }
    }

    void IElementWithProperties.SetPropertyFlags(string name, PropertyFlags flag)
    {
      this.SetPropertyFlags(name, flag);
    }

    PropertyFlags IElementWithProperties.GetPropertyFlags(string name)
    {
      return this.GetPropertyFlags(name);
    }

    /// <summary>
    /// Flag hook. At this level no flag is ever reported, so IsPropertyManualChanged is false
    /// unless a derived type overrides it.
    /// </summary>
    public virtual bool PropertyFlagExist(string name, PropertyFlags flag)
    {
      return false;
    }

    /// <summary>
    /// Flag hook. At this level setting a flag has no effect.
    /// </summary>
    public virtual void SetPropertyFlag(string name, PropertyFlags flag)
    {
    }

    /// <summary>
    /// Convenience wrapper that goes through the virtual flag hooks.
    /// </summary>
    public virtual void ResetPropertyManualChanged(string name)
    {
      this.ResetPropertyFlag(name, PropertyFlags.ManualChanged);
    }

    public virtual void SetPropertyManualChanged(string name)
    {
      this.SetPropertyFlag(name, PropertyFlags.ManualChanged);
    }

    public virtual bool IsPropertyManualChanged(string name)
    {
      return this.PropertyFlagExist(name, PropertyFlags.ManualChanged);
    }

    /// <summary>
    /// Flag hook. At this level clearing a flag has no effect.
    /// </summary>
    public virtual void ResetPropertyFlag(string name, PropertyFlags flag)
    {
    }

    /// <summary>
    /// At this level the row has no value properties, so SetParent and the copy methods copy
    /// nothing.
    /// </summary>
    protected virtual Dictionary<string, object> GetProperties()
    {
      return new Dictionary<string, object>();
    }

    /// <summary>
    /// At this level the row has no link properties, so the Connector setter and the copy methods
    /// find none.
    /// </summary>
    protected virtual Dictionary<string, Guid> GetLinkProperties()
    {
      return new Dictionary<string, Guid>();
    }

    /// <summary>
    /// Per-property recalculation is left entirely to the helper.
    /// </summary>
    protected virtual void RecalculateValue(string name, PropertyTemplate pt, int recalcId)
    {
      this.rowPropertyHelper.RecalculateValue(pt, name, recalcId);
    }

    protected virtual bool GetPropertyNullable(string name)
    {
      return this.rowPropertyHelper.GetPropertyNullable(name);
    }

    protected virtual void SetPropertyNullable(string name, bool nullable)
    {
      this.rowPropertyHelper.SetPropertyNullable(name, nullable);
    }

    /// <summary>
    /// Caption hook. At this level every caption reads as an empty string.
    /// </summary>
    protected virtual string GetPropertyCaption(string name)
    {
      return "";
    }

    protected virtual void SetPropertyCaption(string name, string value)
    {
    }

    /// <summary>
    /// Stored-value hook. At this level every name reads as DBNull.Value.
    /// </summary>
    protected virtual object GetDBValue(string name)
    {
      return DBNull.Value;
    }

    protected virtual void SetDBValue(string name, object value)
    {
    }

    /// <summary>
    /// Loaded-object hook. At this level every name reads as null, so DocumentRow always resolves
    /// again.
    /// </summary>
    protected virtual object GetFieldValue(string name)
    {
      return null;
    }

    protected virtual void SetFieldValue(string name, object value)
    {
    }

    /// <summary>
    /// Recalculation id hook. At this level every property reports -1.
    /// </summary>
    protected virtual int GetRecalcId(string name)
    {
      return -1;
    }

    protected virtual ObjectBase GetLinkObject(string name)
    {
      return null;
    }

    /// <summary>
    /// Link hook. At this level every link reads as Guid.Empty, so DocumentRowID and DocumentRow
    /// find nothing.
    /// </summary>
    public virtual Guid GetLinkValue(string name)
    {
      return Guid.Empty;
    }

    /// <summary>
    /// Writing a link is left to the helper, which receives this row explicitly.
    /// </summary>
    public virtual void SetLinkValue(string name, Guid value)
    {
      this.RowPropertyHelper.SetLinkValue(this, name, value);
    }

    protected virtual void SetRecalcId(string name, int recalcId)
    {
    }

    protected virtual void SetPropertyFlags(string name, PropertyFlags flag)
    {
    }

    protected virtual PropertyFlags GetPropertyFlags(string name)
    {
      return PropertyFlags.Normal;
    }

    /// <summary>
    /// Falls back to the base whenever the indexer gives null, including template properties whose
    /// value is null.
    /// </summary>
    public override object GetVisualValue(string name)
    {
      object obj = this[name];
      if (obj == null)
        obj = base.GetVisualValue(name);
      return obj;
    }

    /// <summary>
    /// Names known to the row template go through the indexer. Every other name goes to the base.
    /// </summary>
    public override void SetVisualValue(string name, object value)
    {
      if (this.PropertiesTemplates[name] != null)
        this[name] = value;
      else
        base.SetVisualValue(name, value);
    }

    public override bool HasValue(string name)
    {
      return this.PropertiesTemplates[name] != null || base.HasValue(name);
    }

    /// <summary>
    /// Unlike the descriptor list, DisableEditing here makes the descriptor read-only even when
    /// AllowEditing is set. Names that are not in the template go to the base.
    /// </summary>
    public override PropertyDescriptor GetDescriptor(string name)
    {
      if (this.PropertiesTemplates[name] != null)
      {
        PropPropertyDescriptor propPropertyDescriptor = new PropPropertyDescriptor(this, name);
        if (this.DisableEditing)
          propPropertyDescriptor.SetReadOnly(true);
        else if (!this.CanManualEdit() && !this.AllowEditing)
          propPropertyDescriptor.SetReadOnly(true);
        return propPropertyDescriptor;
      }
      return base.GetDescriptor(name);
    }
  }
}
