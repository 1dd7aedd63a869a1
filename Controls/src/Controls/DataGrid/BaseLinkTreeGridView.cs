/*
 * Shows link rows in a DevExpress tree grid: it colours each row, builds its status icons and
 * fills its unbound cells from the link or from the object the link points to. SetNodeStyle picks
 * row colours from the link's flags, its deletion state and the user id it carries. GetRowTags
 * turns link and child-object state into keyed icon sub-tags. CustomUnboundColumnData resolves
 * each cell through property descriptors and caches the result in RowTags and CellTags, keyed by
 * object id and field name, so later requests for the same cell skip the lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Calculation.Controls;
using Calculation.Database;

namespace Controls.DataGrid
{
    /// <summary>
    /// Класс отвечает за отображение связей в DataGrid.
    /// </summary>
    public class BaseLinkTreeGridView : Calculation.Controls.IxsafenDXTreeGridView 
    {
        #region Components
        internal System.Windows.Forms.ImageList ImageList;  
        #endregion
        #region Override
        /// <summary>
        /// Returns true when any colour was set. A later rule overwrites an earlier one, so the row
        /// tag's own BackColor always wins over every flag-based colour.
        /// </summary>
        protected override bool SetNodeStyle(Calculation.Database.DBObject obj, Calculation.Controls.RowTag tag, DevExpress.Utils.AppearanceObject e)
        {
            if (!SetNodesStyle)
                return false;
            bool failed = false;
            Calculation.Database.BaseLink link = obj as Calculation.Database.BaseLink;
            if (link != null)
            {
                // An End-flagged link is greyed whether or not it has a child row.
                if (link.FlagExist(LinkFlags.End))
                {
                    e.BackColor = Color.LightGray;
                    failed = true;
                }

                // Deletion and user colours apply only when the link has a child row, though they
                // test the link's own Deleted and UserId.
                Calculation.Database.DBObject child = link.ChildRow;
                if (child != null)
                {
                    if (obj.Deleted)
                    {
                        e.BackColor = Color.LightGray;
                        e.ForeColor = Color.Gray;
                        failed = true;
                    }
                    if (!obj.Deleted)
                    {
                        // A UserId of 0 means no colouring. The two tests are exclusive: another
                        // user's id gives LightGreen and the current user's id gives LightBlue.
                        if ((obj.UserId != 0) && (obj.UserId != Calculation.Database.DatabaseHelper.Connector.CurrentUser.Id))
                        {
                            e.BackColor = Color.LightGreen;
                            failed = true;
                        }
                        if ((obj.UserId != 0) && (obj.UserId == Calculation.Database.DatabaseHelper.Connector.CurrentUser.Id))
                        {
                            e.BackColor = Color.LightBlue;
                            failed = true;
                        }
                    }
                }
            }
            if (tag.BackColor != null)
            {
                e.BackColor = tag.BackColor.Value;
                failed = true;
            }
            return failed;
        }


        public override Type FilterType
        {
            get { return typeof(Calculation.Database.Filters.LinkGridColumnFilter); }
        }

        /// <summary>
        /// Возвращает множество подстрок таблицы по данному объекту
        /// </summary>
        protected override Dictionary<string, SubRowTag> GetRowTags(DBObject obj)
        {
            // Each key is a distinct literal added at most once, so Add never meets a duplicate
            // key; the keys identify the icons on the row.
            Dictionary<string, SubRowTag> result = new Dictionary<string, SubRowTag>();
            Calculation.Database.BaseLink link = obj as Calculation.Database.BaseLink;
            if (link != null)
            {
                // Substitute state gives at most one icon. Active and main gives
                // ActiveMainSubstitute, active only gives ActiveNonMainSubstitute, main only gives
                // MainSubstitute, and neither gives none.
                if (link.IsActiveSubstitute)
                {
                    if (link.IsMainSubstitute)
                    {
                        result.Add("ActiveMainSubstitute", new SubRowTag(Service.IxsafenIcons.ActiveMainSubstitute, "Основной активный заменитель"));                        
                    }
                    else
                    {
                        result.Add("ActiveNonMainSubstitute", new SubRowTag(Service.IxsafenIcons.ActiveNonMainSubstitute, "Неосновной активный заменитель"));
                    }
                }
                else
                {
                    if (link.IsMainSubstitute)
                    {
                        result.Add("MainSubstitute", new SubRowTag(Service.IxsafenIcons.MainSubstitute, "Основной заменитель"));
                    }
                }
                if (link.FlagExist(LinkFlags.Import))
                    result.Add("Imported", new SubRowTag(Service.IxsafenIcons.Imported, "Импортирован"));
                
                if (link.FlagExist(LinkFlags.Delete))
                    result.Add("MarkDeleted", new SubRowTag(Service.IxsafenIcons.MarkDeleted, "Связь помечена на удаление"));

                // Only a concrete Link with a RealRow counts as having a parent link.
                if (link is Link && (link as Link).RealRow != null)
                    result.Add("HaveParent", new SubRowTag(Service.IxsafenIcons.HaveParent, "Родительская связь"));

                if (link.ReplacedId != Guid.Empty)
                    result.Add("Replaced", new SubRowTag(Service.IxsafenIcons.Replaced, "Заменен"));

                ObjectBase objectBase = link.ChildRow as ObjectBase;
                if (objectBase != null)
                {
                    string text = "";
                    // Both checks read the same Version value, so at most one version icon is
                    // added.
                    if (objectBase.Version == VersionType.baseVersion)
                    {
                        result.Add("BaseVersion", new SubRowTag(Service.IxsafenIcons.BaseVersion, "Базовая версия"));
                    }
                    if (objectBase.Version == VersionType.cloneVersion)
                    {
                        result.Add("CloneVersion", new SubRowTag(Service.IxsafenIcons.CloneVersion, "Копия"));
                    }
                    // Locked holds a user id. The tooltip reads "Заблокирован" alone when that id
                    // is not found among AllUsers, and has " пользователем " plus the user's
                    // caption appended when it is.
                    if (objectBase.Locked != 0)
                    {
                        text = "Заблокирован";
                        User u = Calculation.Database.DataSchema.Instance.AllUsers.FindById(objectBase.Locked) as User;
                        if (u != null)
                            text += " пользователем " + u.Caption;
                        result.Add("Locked", new SubRowTag(Service.IxsafenIcons.Locked, text));
                    }
                    if (objectBase.ParentObjId != 0)
                    {
                        result.Add("HaveParentObject", new SubRowTag(Service.IxsafenIcons.HaveParentObject, "Принадлежит объекту"));
                    }
                    if (objectBase.FlagExist(ObjectFlags.Fix))
                    {
                        result.Add("Fixed", new SubRowTag(Service.IxsafenIcons.Fixed, "Зафиксирован"));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Expands the master row of every item in a list data source; any other data source does
        /// nothing.
        /// </summary>
        public void ExpandAll()
        {
            if (this.DataSource is System.Collections.IList)
            {
                // BeginUpdate and EndUpdate wrap the loop so the grid redraws once, not after each
                // expansion.
                BeginUpdate();
                for (int i = 0; i < (this.DataSource as System.Collections.IList).Count; i++)
                {
                    // Maps each list index to a view row handle, because ExpandMasterRow takes
                    // handles rather than data indices.
                    int handle = this.ColumnView.GetRowHandle(i);
                    (this.ColumnView as DevExpress.XtraGrid.Views.Grid.GridView).ExpandMasterRow(handle);
                }
                EndUpdate();
            }            
        }

        /// <summary>
        /// Finds the link a link-property column reads from; by default that is the row object
        /// itself if it is a Link. Subclasses can override it to locate another link for the
        /// property.
        /// </summary>
        protected virtual Calculation.Database.Link GetLink(Calculation.Database.Filters.Prop p, Calculation.Database.DBObject obj)
        {
            return obj as Calculation.Database.Link;
        }
        /// <summary>
        /// Передача данных в незаполненные ячейки таблицы
        /// </summary>
        protected override void CustomUnboundColumnData(DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            // Cells are cached per row object id and then per field name; a cached CellTag returns
            // its stored Value without recomputing it.
            base.CustomUnboundColumnData(e);
            Calculation.Database.DBObject dbo = e.Row as Calculation.Database.DBObject;
            if (dbo == null) return;
            Calculation.Database.BaseLink link = dbo as Calculation.Database.BaseLink;
            Calculation.Database.ObjectBase c = link != null ? link.ChildRow : null;
            CellTag cell = null;
            RowTag row = null;
            string n = e.Column.Name;
            string fn = e.Column.FieldName;
            if (RowTags.ContainsKey(dbo.ObjectId))
            {
                row = RowTags[dbo.ObjectId];
            }
            if (row != null)
            {
                if (row.CellTags.ContainsKey(fn))
                    cell = row.CellTags[fn];
            }
            else row = CreateRowTag(dbo);

            if (cell != null)
                e.Value = cell.Value;
            else
            {                
                cell = new CellTag() { ColumnName = fn };
                row.CellTags[fn] = cell;
                // _RowImage and _State are built-in columns filled below; every other column is
                // read through the Prop in the column's Tag.
                if (n != "_RowImage" && n != "_State")
                {
                    Calculation.Database.Filters.Prop p = e.Column.Tag as Calculation.Database.Filters.Prop;

                    if (p != null)
                    {
                        try
                        {
                            // Any exception from external cell-data handlers is swallowed, so the
                            // descriptor lookup below still runs.
                            Calculation.Controls.DataGridManager.Instance.OnNeedCellData(new NeedCellDataEventArgs(dbo, cell, null));
                        }
                        catch { }

                        IVisualElementWithProperties descriptorReceiver = null;
                        // LinkProp chooses where the property is read: on the link itself, or
                        // otherwise on the link's child object.
                        if (p.LinkProp && link != null)
                        {
                            //обращение к свойствам связи
                            descriptorReceiver = link as IVisualElementWithProperties;
                        }
                        if (!p.LinkProp && c != null)
                        {
                            descriptorReceiver = c;
                        }
                        // A non-empty SecondName means a two-step path. FirstName is read on the
                        // receiver to get a nested DBObject, and SecondName is then looked up on
                        // that object. For example FirstName "A" and SecondName "B" read A.B. If
                        // FirstName has no descriptor, SecondName is looked up on the original
                        // receiver.
                        if (p.SecondName != "" && descriptorReceiver != null)
                        {
                            n = p.SecondName;
                            PropertyDescriptor mainDescriptor = descriptorReceiver.GetDescriptor(p.FirstName);
                            if (mainDescriptor != null)
                            {
                                // dbo is replaced by the nested object, so GetLink below receives
                                // it instead of the row object.
                                dbo = mainDescriptor.GetValue(descriptorReceiver) as DBObject;
                                descriptorReceiver = dbo as IVisualElementWithProperties;
                            }
                        }
                        if (descriptorReceiver != null)
                        {
                            // The descriptor comes from the receiver, but for link properties its
                            // value is read from GetLink's result, which may be a different
                            // object.
                            PropertyDescriptor descriptor = descriptorReceiver.GetDescriptor(n);
                            if (descriptor != null)
                            {
                                cell.PropertyDescriptor = descriptor;
                                Object val = null;
                                if (p.LinkProp)
                                {
                                    Calculation.Database.Link l = GetLink(p, dbo);
                                    if (l != null)
                                    {
                                        // по свойству
                                        val = descriptor.GetValue(l);
                                        cell.Object = l;
                                    }
                                }
                                else
                                {
                                    // по свойству
                                    val = descriptor.GetValue(descriptorReceiver);
                                    cell.Object = descriptorReceiver as Calculation.Database.DBObject;
                                }
                                DateTime value;
                                if (val is DateTime)
                                {
                                    value = ((DateTime)val);
                                    // A DateTime equal to IxsafenDateTime.MinValue is turned into
                                    // null so the cell shows empty.
                                    if (value == Service.IxsafenDateTime.MinValue)
                                    {
                                        val = null;
                                    }
                                }

                                // The grid gets the raw value. DisplayText gets the
                                // TypeConverter's string, made with a context that holds the
                                // owning object and the descriptor.
                                e.Value = val;
                                TypeConverter con = descriptor.Converter;
                                if (con != null)
                                    val = con.ConvertTo(new Calculation.Controls.DataGrid.Editor.GridEditorDescriptorContext(cell.Object, descriptor), System.Globalization.CultureInfo.CurrentCulture, val, typeof(string));
                                cell.DisplayText = val.ToString();
                            }
                            else e.Value = "-";
                        }
                    }
                }
                if (n == "_RowImage")
                {
                    // The row tag's chapter is used as set. Only when it is null is one derived:
                    // an ObjectBase gives its SubChapter, or its Chapter when there is no
                    // SubChapter. A Link with a child row gives the child's Chapter instead, since
                    // that test comes last.
                    BaseChapter chapter = row.Chapter;
                    if (chapter == null)
                    {
                        if (dbo is ObjectBase && (dbo as ObjectBase).Chapter != null)
                        {
                            if ((dbo as ObjectBase).SubChapter != null)
                            {
                                chapter = (dbo as ObjectBase).SubChapter;
                            }
                            else
                            {
                                chapter = (dbo as ObjectBase).Chapter;
                            }
                        }
                        if (dbo is Link && (dbo as Link).ChildRow != null)
                        {
                            chapter = (dbo as Link).ChildRow.Chapter;
                        }
                        // The image is set only when the chapter has one, and cell.Tag keeps the
                        // chapter that supplied it.
                        if (chapter != null && chapter.Image != null)
                        {
                            e.Value = chapter.Image;
                            cell.Tag = chapter;
                        }
                    }
                }
                if (n == "_State")
                {
                    if (row != null)
                    {
                        e.Value = row.StateImage;
                    }
                }
                // Storing the value lets the next request for this row and field take the cached
                // branch above.
                cell.Value = e.Value;
            }
        }
        #endregion
    }
}
