/*
 * Describes one table column: a width that is either a percentage or an absolute value, an
 * optional name, a variant flag, and a back-reference to the owning TableItem that gives the
 * column its position. The column saves itself as short XML attributes formatted with the
 * invariant culture, and reads them back through the base GetAttribute helper, which is given both
 * a short and a long name. Clone and CopyParams duplicate the saved values only, so a copy has no
 * owner until a table attaches it.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Reports.Plugin.QuadeDor.Service;

namespace QuadeDor.Items
{
    public class TableColumnItem : SaveableItem, ICloneable
    {
        /// <summary>
        /// A default column is 10 wide and absolute, since Percent defaults to false.
        /// </summary>
        public TableColumnItem()
        {
            Width = 10;
        }

        public TableColumnItem(float width, bool percent)
        {
            this.Width = width;
            this.Percent = percent;
        }

        /// <summary>
        /// Set by TableItem whenever it adds, inserts, reads or lays out columns.
        /// </summary>
        private TableItem owner;
        [DebugBrowsable]
        public int Index
        {
            // The position is looked up in the owner's Columns, which may be a linked previous
            // table's list. A column without an owner, or missing from that list, reports -1.
            get
            {
                if (Owner != null)
                    return Owner.Columns.IndexOf(this);
                return -1;
            }
        }
        internal TableItem Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        bool variant = false;

        [DisplayName("Вариант")]
        [Category("Общие")]
        [Description("Колонка является вариантом")]
        [TypeConverter(typeof(global::Service.CustomBooleanConverter))]
        public bool Variant
        {
            get { return variant; }
            set { variant = value; }
        }

        string name;

        [DisplayName("Имя")]
        [Category("Общие")]
        [Description("Имя колонки")]
        public string ColumnName
        {
            get { return name; }
            set { name = value; }
        }

        float width;

        [DisplayName("Ширина колонки")]
        [Category("Общие")]
        [Description("Ширина колонки")]
        public float Width
        {
            get { return width; }
            set { width = value; }
        }


        bool percent = false;

        [DisplayName("Ширина в процентах")]
        [Category("Общие")]
        [Description("Ширина колонки указывается в процентах или милиметрах")]
        [TypeConverter(typeof(global::Service.CustomBooleanConverter))]
        public bool Percent
        {
            get { return percent; }
            set { percent = value; }
        }


        #region Saveable III
        /// <summary>
        /// Width is always written. Percent and Variant are written only when true, and the name
        /// only when non-empty, so their absence on read means the defaults.
        /// </summary>
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            if (Percent)
                writer.WriteAttributeString("p", Percent.ToString(System.Globalization.CultureInfo.InvariantCulture));

            writer.WriteAttributeString("w", Width.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (this.Variant)
                writer.WriteAttributeString("v", Variant.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (this.ColumnName != null && this.ColumnName != string.Empty)
                writer.WriteAttributeString("n", this.ColumnName);
        }


        /// <summary>
        /// Width has no fallback and is always parsed with the invariant culture, matching how it
        /// is written. Percent and Variant keep their current values when absent. ColumnName is
        /// always overwritten with the helper's result.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string str = GetAttribute(reader, "p", "Percent");
            if (str != null)
                Percent = bool.Parse(str);
            Width = float.Parse(GetAttribute(reader, "w", "Width"), System.Globalization.CultureInfo.InvariantCulture);
            str = GetAttribute(reader, "v", "Variant");
            if (str != null)
                Variant = bool.Parse(str);
            ColumnName = GetAttribute(reader, "n", "Name");
        }
        #endregion
        #region Misc
        /// <summary>
        /// Builds a label from the name, the width and the owner's Id. Example: name "A", width 25,
        /// Percent true and owner Id "T1" give "A - шир.25% T1". The width here uses the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            if (this.ColumnName != null)
            {
                s += this.ColumnName + " - ";
            }
            s += "шир." + Width.ToString();
            if (Percent)
                s += "%";
            if (Owner != null)
                s += " " + Owner.Id;
            return s;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// The new column gets the four saved values but no Owner. TableItem.CopyParams attaches
        /// clones through AddColumn.
        /// </summary>
        public object Clone()
        {
            TableColumnItem col = new TableColumnItem();
            col.CopyParams(this);
            return col;
        }
        #endregion


        internal virtual void CopyParams(TableColumnItem source)
        {
            Percent = source.Percent;
            Width = source.Width;
            this.ColumnName = source.ColumnName;
            this.Variant = source.Variant;
        }
    }
}
