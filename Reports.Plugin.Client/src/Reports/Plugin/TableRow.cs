/*
 * Holds an in-memory report table as rows of named cells. A TableRow keeps an array of TableCell
 * objects reached by position, by name through the string indexer, or as dynamic members whose
 * names match cell names. Assigning a Table fills empty slots and names unnamed cells after the
 * table's columns, so the array must be sized before Table is set. Row-level style setters copy
 * their value onto every existing cell, and SetBackColor can also walk into cells whose Value is
 * itself a Table. TableColumn stores a column's name, caption, image and owner.
 */
namespace Reports.Plugin
{
    using System;
    using System.Dynamic;
    using Calculation.Database;
    using Calculation.Controls;
    using Service;
    using System.Drawing;

    /// <summary>
    /// The row's style fields record what was last pushed to its cells; a cell changed afterwards
    /// can differ from its row.
    /// </summary>
    public class TableRow : DynamicObject
    {
        private Table table;
        private TableCell[] values;
        private object key = null;
        private string variantName = "";
        private bool split = false;
        private Color backColor = Color.Empty;
        private bool? bold = null;
        private bool? italic = null;
        private bool? underline = null;
        /// <summary>
        /// Starts at 0 rather than null, unlike the other font settings.
        /// </summary>
        private float? fontsize = 0;
        private string rowcaption = null;
        private Color foreColor = Color.Empty;

        /// <summary>
        /// Each source value gets a new cell; when the value is already a TableCell only its Value
        /// and Name are copied, not its styling, mask or spans. Example: {5, cellA} gives cells (no
        /// name, 5) and (A, cellA's value).
        /// </summary>
        public TableRow(object[] values)
        {            
            this.values = new TableCell[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                TableCell tc = new TableCell(values[i]);
                if (values[i] is TableCell)
                {
                    tc = new TableCell((values[i] as TableCell).Value);
                    tc.Name = (values[i] as TableCell).Name;
                }
                this.values[i] = tc;
            }
        }

        /// <summary>
        /// Creates count unnamed cells holding null; a count of zero gives an empty row.
        /// </summary>
        public TableRow(int count)
        {
            this.values = new TableCell[count];
            for (int i = 0; i < values.Length; i++)
            {
                TableCell tc = new TableCell(null);
                this.values[i] = tc;
            }
        }

        /// <summary>
        /// Values is allocated first because the Table setter walks that array to create and name
        /// the cells.
        /// </summary>
        public TableRow(Table table)
        {
            this.values = new TableCell[table.Columns.Count];
            this.Table = table;
        }

        public TableRow(Table table,object key)
        {
            this.values = new TableCell[table.Columns.Count];
            this.Table = table;
            this.Key = key;
        }
		/// <summary>
		/// Compares the dynamic member name with the cell names, first match wins, and writes that
		/// cell's Value; with no match the DynamicObject default returns false, so the dynamic
		/// assignment fails at run time.
		/// </summary>
		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			for (int i = 0; i < values.Length; i++)
			{
				TableCell tc = values[i];
				if (tc.Name == binder.Name)
				{
					tc.Value = value;
					return true;
				}

			}
			return base.TrySetMember(binder, value);
		}
		/// <summary>
		/// Reads the first matching cell's Value; an unmatched name makes the dynamic read fail the
		/// same way.
		/// </summary>
		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			for (int i = 0; i < values.Length; i++)
			{
				TableCell tc = values[i];
				if (tc.Name == binder.Name)
				{
					result = tc.Value;
					return true;
				}

			}
			return base.TryGetMember(binder, out result);
		}
		public object Key
        {
            get { return key; }
            set { key = value; }
        }


        /// <summary>
        /// Reading at or beyond the array length returns null instead of throwing.
        /// </summary>
        public TableCell this[int index]
        {
            get 
            {
                if (index < values.Length) return values[index];
                else return null;
            }
            set 
            {  
                values[index] = value;
            }
        } 

        /// <summary>
        /// Returns the first cell with that name, or null.
        /// </summary>
        public TableCell this[string name]
        {
            get 
            {
                for (int index = 0; index < values.Length; index++)
                {
                    TableCell tc = values[index];
                    if (tc.Name == name) return tc;
                }
                return null;
            }
            set 
            {  
                // An existing cell of that name is replaced; otherwise the array grows by one and
                // the cell is appended. Either way the assigned cell is renamed to name.
                int index = GetIndex(name);
                if(index != -1)
                    values[index] = value;
                else
                {
                    Array.Resize<TableCell>(ref this.values, values.Length + 1);
                    values[values.Length-1] = value; 
                }
                value.Name = name;
            }
        } 

        /// <summary>
        /// Position of the first cell with that name, or -1.
        /// </summary>
        private int GetIndex(string name)
        {
            for (int index = 0; index < values.Length; index++)
            {
                TableCell tc = values[index];
                if (tc.Name == name) return index;
            }
            return -1;            
        }

        public string VariantName
        {
            get { return variantName; }
            set { variantName = value; }
        }

        public Table Table
        {
            get 
            { 
                return table; 
            }
            set 
            {
                table = value;
                // Only positions below the column count are filled or named, and a cell that
                // already has a name keeps it. Example: columns Name and Description with an empty
                // two-slot array give cells (Name, null) and (Description, null).
                for (int i = 0; i < values.Length; i++)
                {
                    TableCell tc = values[i];
                    if (tc == null && i < table.Columns.Count)
                    {
                        tc = new TableCell(null);
                        values[i] = tc;
                    }
                    if (tc.Name == null && i < table.Columns.Count)
                    {
                        tc.Name = table.Columns[i].Name;
                    }
                }
            }
        }        

        /// <summary>
        /// The cell array is passed as object[] through array covariance, so the first constructor
        /// sees each element as a TableCell. The copy carries only cell Values and Names plus
        /// VariantName; Key, Table, Split, caption and styles start at their defaults.
        /// </summary>
        public TableRow Clone()
        {
            TableRow tableRow;

            object[] vals = values;
            tableRow = new TableRow(vals);
            tableRow.VariantName = VariantName;

            return tableRow;
        }

        public bool Split
        {
            get { return split; }
            set { split = value; }
        }

        public Color BackColor
        {
            get { return backColor; }
            set
            {
                // Pushes the color to each non-null cell but not into nested tables; SetBackColor
                // does that.
                backColor = value;
                foreach (TableCell tc in values)
                {
                    if (tc != null) tc.BackColor = value;
                }
            }
        }

        public bool? Bold
        {
            get { return bold; }
            set 
            {
                bold = value;
                foreach (TableCell tc in values)
                {
                    if (tc != null) tc.Bold = value;
                }
            }
        }

        public bool? Italic
        {
            get { return italic; }
            set 
            {
                italic = value;
                foreach (TableCell tc in values)
                {
                    if (tc != null) tc.Italic = value;
                }
            }
        }

        public bool? Underline
        {
            get { return underline; }
            set 
            {
                underline = value;
                foreach (TableCell tc in values)
                {
                    if (tc != null) tc.Underline = value;
                }
            }
        }

        public float? FontSize
        {
            get { return fontsize; }
            set 
            {
                fontsize = value;
                foreach (TableCell tc in values)
                {
                    if (tc != null) tc.Size = value;
                }
            }
        }

        public string RowCaption
        {
            get { return rowcaption; }
            set { rowcaption = value; }
        }

        /// <summary>
        /// Returns RowCaption, which is null until set.
        /// </summary>
        public override string ToString() { return RowCaption; }

        /// <summary>
        /// Sets the field directly rather than through BackColor, then lets each cell apply the
        /// color; with recursive true this reaches every row of every nested Table.
        /// </summary>
        public void SetBackColor(Color color,bool recursive) 
        {
            backColor = color;
            foreach(TableCell c in values)
            {
                if (c!=null) 
                {
                    c.SetBackColor(color,recursive);
                }
            }
        }

        /// <summary>
        /// Kept only on the row; unlike the other style properties it is not copied to the cells.
        /// </summary>
        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }
    }

    /// <summary>
    /// One value with its name, optional Reference, number format, spans and display styling.
    /// </summary>
    public class TableCell
    {
        private Reference reference;
        private object value;
        private string name;
        private string mask = null;
        private int? prec = null;
        /// <summary>
        /// Both spans start at -1.
        /// </summary>
        private int spanX = -1;
        private int spanY = -1;
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Empty;
        private bool? bold = null;
        private bool? italic = null;
        private bool? underline = null;
        private System.Windows.Forms.Padding padding = System.Windows.Forms.Padding.Empty;
        private float? size = 0;

        public TableCell(object value)
        {
            this.value = value;
        }

        public Reference Reference
        {
            get { return reference; }
            set { reference = value; }
        }

        public override string ToString()
        {
            // Convert.ToString turns a null Value into an empty string, so the result is the name
            // followed by a space.
            return Name + " " + Convert.ToString(Value);
        }

        public string Mask
        {
            get { return mask; }
            set 
            {
                // Setting a mask directly clears Precision.
                mask = value;
                prec = null;
            }
        }

        public int? Precision
        {
            get { return prec; }
            set
            {
                prec = value;
                    // A non-negative precision rebuilds the mask as "#,0." followed by that many
                    // '#', so 2 gives "#,0.##" and 0 gives "#,0."; null or negative values keep
                    // the previous mask.
                    if (value.HasValue && value.Value >= 0)
                    {
                        mask = "#,0.";
                        for (int i = 0; i < value.Value; i++) mask += "#";
                    }                
            }
        }

		public int SpanX { 
			get { return spanX; }
			set { spanX = value; }
		}

		public int SpanY
		{
			get { return spanY; }
			set { spanY = value; }
		}
		
		public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

        /// <summary>
        /// With recursive set and a Table as Value, the color goes to every row of that table,
        /// which passes it on to the row's cells.
        /// </summary>
        public void SetBackColor(Color color, bool recursive)
        {
            BackColor = color;
            if (recursive)
            {
                if (Value is Table)
                {
                    foreach(TableRow row in (Value as Table).Rows)
                    {
                        row.SetBackColor(color,recursive);
                    }
                }
            }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }

        public bool? Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        public bool? Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        public bool? Underline
        {
            get { return underline; }
            set { underline = value; }
        }

        public System.Windows.Forms.Padding Padding
        {
            get { return padding; }
            set { padding = value; }
        }

        public float? Size
        {
            get { return size; }
            set { size = value; }
        }
    }

    public class TableColumn
    {
        private Table owner;
        private string name;
        private string caption;
        public Table Owner { get { return owner; } set { owner = value; } }

        private Image image = null;

        public TableColumn(string name)
        {
            Name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public override string ToString() { return Name; }

        public string Caption { get { return caption; } set { caption = value; } }
        public Image Image { get { return image; } set { image = value; } }

    }
}
