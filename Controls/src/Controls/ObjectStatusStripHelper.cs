/*
 * Keeps a DevExpress bar in step with one database object: a creation-date item plus one item per
 * row tag, each showing the tag's state image and text. Items are found by Name, so later calls
 * update the items that earlier calls added instead of adding copies.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Database;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Menu;

namespace Calculation.Controls
{
    public class ObjectStatusStripHelper
    {
        /// <summary>
        /// Adds the creation-date item once and refreshes its caption on every call. Tag items are
        /// added when missing, refreshed on every call, and removed when the object lacks the tag.
        /// </summary>
        public static void SetStatus(Bar strip, Calculation.Database.ObjectBase obj)
        {
            Dictionary<string, SubRowTag> tags = ObjectsGridView.GetRowTags(obj);
            IxsafenToolStripItem ttb = FindItem(strip, "CreationDate");
            if (ttb == null)
            {
                // The initial full date text is replaced by the short date string right after the
                // block.
                ttb = new IxsafenToolStripItem(obj.CreationTime.Date.ToString(), null);
                ttb.ToolTipText("Дата создания");
                ttb.Name = "CreationDate";
                strip.LinksPersistInfo.Add(new LinkPersistInfo(ttb));
            }
            ttb.Caption = obj.CreationTime.Date.ToShortDateString();

            // Walks backward so RemoveAt does not shift entries that have not been visited yet.
            for (int i = strip.LinksPersistInfo.Count - 1; i >= 0; i--)
            {
                BarItem item = strip.LinksPersistInfo[i].Item;
                // Only IxsafenToolStripItem entries can be removed; other bar items stay, and the
                // creation-date item is always kept.
                if (item is IxsafenToolStripItem && item.Name != "CreationDate" && !tags.ContainsKey(item.Name))
                {
                    strip.LinksPersistInfo.RemoveAt(i);
                }
            }

            foreach (KeyValuePair<string, SubRowTag> data in tags)
            {
                IxsafenToolStripItem ti = FindItem(strip, data.Key);
                if (ti == null)
                {
                    ti = new IxsafenToolStripItem("", null);
                    ti.Name = data.Key;
                    strip.LinksPersistInfo.Add(new LinkPersistInfo(ti));
                }
                ti.Glyph = data.Value.StateImage;
                ti.ToolTipText(data.Value.StateText);
            }
        }

        static IxsafenToolStripItem FindItem(Bar strip, string name)
        {
            // Returns the first item with the name; if that item is not an IxsafenToolStripItem,
            // the as cast yields null and callers add a new item.
            foreach (LinkPersistInfo ti in strip.LinksPersistInfo)
            {
                if (ti.Item.Name == name)
                {
                    return ti.Item as IxsafenToolStripItem;
                }
            }
            return null;
        }
    }
}
