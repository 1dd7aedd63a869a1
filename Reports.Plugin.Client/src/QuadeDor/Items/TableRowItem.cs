/*
 * Table row item that accepts only cell children and can only be placed in a table. Its height
 * follows the tallest qualifying cell, and setting its bounds pushes the row height to every cell.
 * Row flags are saved to XML only when they differ from the template, and are refilled from the
 * template on read. The main table is resolved from MainTableId on first use and cached until the
 * id changes. GetNoneCropRows collects rows chained by DontCrop that must stay together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using Reports.Plugin;
using QuadeDor.Service;
using System.Xml;
using System.Globalization;
using System.Drawing.Design;
using QuadeDor.UI;
using QuadeDor.Items.Converters;
using Service;

namespace QuadeDor.Items
{
	public class TableRowItem: RectangleItem
	{
		public TableRowItem()
		{
			Name = "Строка";
		}
		
		public override bool CanAddItem(BaseItem item)
		{
			return item is TableCellItem && base.CanAddItem(item);
		}

		public override bool IsVisibleNow
		{
			get
			{
				// A row is hidden whenever its parent is hidden, whatever its own state.
				if (!Parent.IsVisibleNow) return false;
				return base.IsVisibleNow;
			}
		}

        public override bool CanAddItemTo(BaseItem item)
        {
            return item is TableItem && base.CanAddItemTo(item);
        }
		
		/// <summary>
		/// A flag is written when it differs from the template's value, or when it is true and there
		/// is no template; PercentHeight is written only when non-zero and different from the
		/// template's. An omitted attribute is refilled from the
		/// template by ReadAttributes.
		/// </summary>
		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes (writer);
			if (this.PercentHeight!=0 && (Template == null || ((TableRowItem)Template).PercentHeight != this.PercentHeight))
					writer.WriteAttributeString("p", PercentHeight.ToString(CultureInfo.InvariantCulture));
			if (Template == null ? this.Variant : ((TableRowItem)Template).Variant != this.Variant)
					writer.WriteAttributeString("Variant", Variant.ToString(CultureInfo.InvariantCulture));
			if (Template == null ? this.AutoCreate : ((TableRowItem)Template).AutoCreate != this.AutoCreate)
					writer.WriteAttributeString("AutoCreate", AutoCreate.ToString(CultureInfo.InvariantCulture));
			if (Template == null ? this.DontCrop : ((TableRowItem)Template).DontCrop != this.DontCrop)
					writer.WriteAttributeString("DontCrop", DontCrop.ToString(CultureInfo.InvariantCulture));
			if (Template == null ? this.DontCropAfter : ((TableRowItem)Template).DontCropAfter != this.DontCropAfter)
					writer.WriteAttributeString("DontCropAfter", DontCropAfter.ToString(CultureInfo.InvariantCulture));
			// MainTableId is written whenever it is set, without comparing it to the template.
			if(this.MainTableId != null)
				writer.WriteAttributeString("MainTableId", MainTableId);
		}
		
		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes (reader);
			// Boolean.Parse accepts only "True" or "False" in any letter case, and throws on
			// anything else.
			string s = reader.GetAttribute("Variant");
			if (s != null)  this.Variant = Boolean.Parse(s); else if (Template != null) this.Variant = ((TableRowItem)Template).Variant;
            
			s = reader.GetAttribute("DontCrop");
			if (s != null)  this.DontCrop = Boolean.Parse(s); else if (Template != null) this.DontCrop = ((TableRowItem)Template).DontCrop;

			s = reader.GetAttribute("DontCropAfter");
			if (s != null)  this.DontCropAfter = Boolean.Parse(s); else if (Template != null) this.DontCropAfter = ((TableRowItem)Template).DontCropAfter;

			s = GetAttribute(reader, "p");
			// Invariant culture matches WriteAttributes, so "12.5" reads the same under any
			// locale; when "p" is missing, PercentHeight keeps its current value rather than the
			// template's.
			if (s != null)  this.PercentHeight = float.Parse(s, CultureInfo.InvariantCulture);

			s = reader.GetAttribute("AutoCreate");
			if (s != null)  this.AutoCreate = Boolean.Parse(s); else if (Template != null) this.AutoCreate = ((TableRowItem)Template).AutoCreate;

			s = reader.GetAttribute("MainTableId");
			if (s != null) this.MainTableId = s;
		}
		
		public TableCellItem GetItem(TableColumnItem col)
		{
			// Linear search by column; returns null when no cell in this row belongs to col.
			foreach(TableCellItem cell in Items)
				if (cell.Column == col)
				{
					return cell;
				}
			return null;
		}
		
		protected override void CopyParams(BaseItem source)
		{
			// The source must be a TableRowItem; row settings are copied before base.CopyParams
			// runs.
			TableRowItem item = source as TableRowItem;
			this.Variant = item.Variant;
			this.AutoCreate = item.AutoCreate;
			this.DontCrop = item.DontCrop;
			this.DontCropAfter = item.DontCropAfter;
			this.MainTableId = item.MainTableId;
			this.PercentHeight = item.PercentHeight;
			base.CopyParams (source);
		}
		
		protected override bool PaintBorders()
		{
			return false;
		}
		
		[Category("Данные")]
		[DisplayName("Вариант")]
		[Description("Строка является вариантом")]
		[TypeConverter(typeof(global::Service.CustomBooleanConverter))]
		public bool Variant
		{
			get {return variant;}
			set {variant = value;}
		}
		bool variant = false;

		[Category("Размеры")]
		[DisplayName("Высота в процентах")]
		[Description("Высота строки указывается в процентах. 0 высота в миллиметрах")]
		[TypeConverter(typeof(Calculation.Service.FloatConverter))]
		public float PercentHeight
		{
			get {return percentHeight;}
			set {percentHeight = value;}
		}
		float percentHeight = 0;

		[Category("Геометрия")]
		[DisplayName("Автосоздание")]
		[Description("Строка создается автоматически для заполнения таблицы")]
		[TypeConverter(typeof(global::Service.CustomBooleanConverter))]
		public bool AutoCreate
		{
			get {return autoCreate;}
			set {autoCreate = value;}
		}
		bool autoCreate = false;

		[Reports.Plugin.QuadeDor.Service.DebugBrowsable]
		public Reports.Plugin.TableRow DataRow
		{
			get {return dataRow;}
			set {dataRow = value;}
		}
		Reports.Plugin.TableRow dataRow;

		[Category("Геометрия")]
		[DisplayName("Не отрывать от предыдущей")]
		[Description("Не отрывать от предыдущей строки")]
		public bool DontCrop
		{
			get {return dontCrop;}
			set {dontCrop = value;}
		}

		bool dontCrop = false;

		[Category("Геометрия")]
		[DisplayName("Не отрывать от следующей")]
		[Description("Не отрывать от следующей строки")]
		public bool DontCropAfter
		{
			get { return dontCropAfter; }
			set { dontCropAfter = value; }
		}

		bool dontCropAfter = false;

		TableItem mainTable = null;
		[Browsable(false)]
		public TableItem MainTable
		{
			get {
				// The lookup is cached only when it succeeds; if no table matches, it runs again
				// on the next access.
				if (mainTable == null) mainTable = TopParent.FindById(MainTableId) as TableItem;
				return mainTable;
			}
		}

		[Reports.Plugin.QuadeDor.Service.DebugBrowsable]
		public string MainTableId
		{
			get {
				return mainTableId;
			}
			set{
				mainTableId = value;
				// Clearing the cache makes the next MainTable access look up the new id.
				mainTable = null;
			}
		}
		string mainTableId = null;

		internal override System.Drawing.Image Image
		{
			get
			{
				if (image == null)
				{
					image = GetImage(typeof(TableRowItem));
					if (image == null)
					{
						base.Image = global::Service.ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.Grid-Select Row-2.png");
						SetImage(typeof(TableRowItem), image);
					}
				}
				return base.Image;
			}
			set
			{
				base.Image = value;
			}
		}
		internal override bool NeedUpdateAnchors
		{
			get
			{
				return false;
			}
		}
		public override void UpdateLayout()
		{
			base.UpdateLayout();
            // Starts at -1, so with no qualifying cell the row keeps its height; otherwise this is
            // the tallest cell that is not covered by a span and has positive height, or
            // auto-sizes outside a template.
            float height = -1;
            foreach (TableCellItem cell in Items)
            {
                if (cell.SpanX > 0 && cell.SpanY > 0)
                {
                    if (cell.Height > 0 || cell.AutoSize && !IsTemplate)
                        height = Math.Max(height, cell.Height);
                }
            }
            // For example, cells 8 and 12 with MinHeight 10 give a row height of 12.
            if (height >= MinHeight) Height = height;
		}

		public override System.Drawing.RectangleF Bounds
		{
			get
			{
				return base.Bounds;
			}
			set
			{
				// Only a real change is applied; every cell then takes the row's height so cells
				// stay flush with the row.
				if (Bounds != value)
				{
					base.Bounds = value;
					float height = Height;
					foreach (TableCellItem cell in Items)
						cell.Height = height;
				}
			}
		}

		DistributeFlags objectFlags = DistributeFlags.Normal;

		internal bool FlagExist(DistributeFlags flag)
		{
			// True only when every bit of flag is set.
			return (objectFlags & flag) == flag;
		}

		internal void SetFlag(DistributeFlags flag)
		{
			objectFlags |= flag;
		}

		internal void ResetFlag(DistributeFlags flag)
		{
			// XOR toggles bits, so the check makes it clear only flags that are fully set; for
			// example, A|B with ResetFlag(A) gives B.
			if (FlagExist(flag))
				objectFlags ^= flag;
		}


		internal List<TableRowItem> GetNoneCropRows()
		{
			// The result is this row plus the following rows linked by DontCrop. It stops at the
			// first row without DontCrop, or right after adding a Variant row. A Variant row
			// returns only itself. For example, with rows 4 and 5 DontCrop and 5 Variant, calling
			// on row 3 gives rows 3, 4 and 5.
			List<TableRowItem> result = new List<TableRowItem>() {this};
			if (!Variant)
			{
				for (int i = Index + 1; i < Parent.Items.Count; i++)
				{
					var row = Parent.Items[i] as TableRowItem;
					if (row.DontCrop)
					{
						result.Add(row);
						if (row.Variant) break;
					}
					else
						break;
				}
			}
			return result;
		}

		protected override BaseUI GetUI()
		{
			return new TableRowUI();
		}

        public override void InitNew(bool dynamic)
        {
            base.InitNew(dynamic);
        }
    }
}
