/*
 * Holds a report item that shows text: its font, colour, alignment, wrapping, trimming, line
 * spacing, horizontal rule and output mask. It also handles writing and reading these settings as
 * XML, filling them from a data cell, and editing the text in place. When the item has a Template,
 * the XML stores only the values that differ from the template, and reading fills every missing
 * value back from it. A data cell's value becomes the item's text. Either the Mask formats it, or
 * it is shown raw when the document control asks for real numbers. An in-place TextEditor is
 * opened by ActivateEditor and closed by ApplyChandges, CancelChanges or by losing focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using Service;
using System.Drawing.Design;
using System.Drawing.Imaging;
using Reports.Plugin.QuadeDor.Items.Service;
using QuadeDor.UI;
using System.Windows.Forms;
namespace QuadeDor.Items
{
	/// <summary>
	/// Базовый класс для элементов отчета, поддерживающих текст.
	/// </summary>
	public class BaseTextItem : RectangleItem
	{
		#region Fields

		private TextEditor editor;

		string text;

		/// <summary>
		/// Defaults here must match the values WriteAttributes treats as "not written" when there
		/// is no template (true for WordWrap and Trim, Black, DefaultFont, zero line height).
		/// </summary>
		bool wordWrap = true;

		/// <summary>
		/// Zero is the default, and WriteAttributes omits it when there is no template; any
		/// positive value also forces HorzLine to get a width.
		/// </summary>
		Single lineHeigth = 0;

		BorderLine horzLine = new BorderLine();

		bool trim = true;

		Color foreColor = Color.Black;

		Font font = DrawUtils.DefaultFont;

		Reports.Plugin.QuadeDor.Items.Service.Mask mask = Reports.Plugin.QuadeDor.Items.Service.Mask.Default;

		#endregion
		/// <summary>
		/// Gives this item its own copies of the Font, HorzLine and Mask objects through Clone, so
		/// later edits to the copy do not change the source; the other values are assigned
		/// directly. The source must be a BaseTextItem.
		/// </summary>
		protected override void CopyParams(BaseItem source)
		{
			base.CopyParams(source);
			BaseTextItem s = source as BaseTextItem;
			this.ForeColor = s.ForeColor;
			this.Font = s.Font.Clone() as Font;
			this.HorzAlign = s.HorzAlign;
			this.VertAlign = s.VertAlign;
			this.WordWrap = s.WordWrap;
			this.Trim = s.Trim;
			this.Text = s.Text;
			this.LineHeigth = s.LineHeigth;
			this.HorzLine = s.HorzLine.Clone();
			this.Mask = s.Mask.Clone() as Reports.Plugin.QuadeDor.Items.Service.Mask;
			this.Orientation = s.Orientation;
		}

		/// <summary>
		/// Copies only the text from the source, on top of whatever the base class copies for data.
		/// </summary>
		public override void CopyDataParams(BaseItem source)
		{
			base.CopyDataParams(source);
			BaseTextItem s = source as BaseTextItem;
			this.Text = s.Text;
		}

		#region IDrawItem Members
		#region IReportItem xml members

		public override void WriteAttributes(System.Xml.XmlWriter writer)
		{
			base.WriteAttributes(writer);
			// An attribute is written only when it differs from the built-in default or, with a
			// template, from the template's value, so items linked to a template store only their overrides.
			if (this.Template == null ? this.ForeColor != Color.Black : (this.Template as BaseTextItem).ForeColor != this.ForeColor)
				writer.WriteAttributeString("ForeColor", this.ForeColor.ToArgb().ToString());
			// The font is compared with Equals and stored through its TypeConverter in invariant
			// form, which is the same form ReadAttributes parses back.
			if (this.Template == null ? !this.Font.Equals(DrawUtils.DefaultFont) : !(this.Template as BaseTextItem).Font.Equals(this.Font))
				writer.WriteAttributeString("Font", System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(this.Font));
			if (this.Template == null ? this.HorzAlign != HorzAlign.Left : (this.Template as BaseTextItem).HorzAlign != this.HorzAlign)
				writer.WriteAttributeString("HorzAlign", ((int)this.HorzAlign).ToString());
			if (this.Template == null ? this.VertAlign != VertAlign.Top : (this.Template as BaseTextItem).VertAlign != this.VertAlign)
				writer.WriteAttributeString("VertAlign", ((int)this.VertAlign).ToString());
			if (this.Template == null ? !this.WordWrap : (this.Template as BaseTextItem).WordWrap != this.WordWrap)
				writer.WriteAttributeString("WordWrap", this.WordWrap.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (this.Template == null ? !this.Trim : (this.Template as BaseTextItem).Trim != this.Trim)
				writer.WriteAttributeString("Trim", this.Trim.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (this.Template == null ? this.LineHeigth != 0 : (this.Template as BaseTextItem).LineHeigth != this.LineHeigth)
				writer.WriteAttributeString("LineHeigth", this.LineHeigth.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (this.Template == null ? this.Orientation != Orientation.Normal : (this.Template as BaseTextItem).Orientation != this.Orientation)
				writer.WriteAttributeString("Orientation", ((int)this.Orientation).ToString());
		}

		/// <summary>
		/// Получить прямоугольник, заданный в GraphUnit
		/// </summary>
		/// <param name="bounds">Прямоугольник, заданный в GraphUnit</param>
		/// <returns></returns>
		internal System.Drawing.RectangleF GetTextBounds(RectangleF bounds)
		{
			// Shrinks the bounds inward by Padding on each side; for example, bounds 0,0,100,20
			// with a left padding of 1 give a rectangle from x 1 to 100, which is 99 wide.
			RectangleF rect = bounds;
			rect = RectangleF.FromLTRB(
				rect.Left + this.Padding.Left,
				rect.Top + this.Padding.Top,
				rect.Right - this.Padding.Right,
				rect.Bottom - this.Padding.Bottom);
			return rect;
		}

		/// <summary>
		/// Each attribute present in the XML is parsed and applied. A missing attribute takes the
		/// template's value when there is a template, and otherwise leaves the current value, which
		/// normally is the field default, in place. This mirrors WriteAttributes, which leaves out
		/// the values equal to those defaults or to the template.
		/// </summary>
		public override void ReadAttributes(System.Xml.XmlReader reader)
		{
			base.ReadAttributes(reader);
			String attribute;
			attribute = reader.GetAttribute("ForeColor");
			// ForeColor is stored as a single ARGB integer by WriteAttributes, so it is rebuilt
			// with FromArgb.
			if (attribute != null) this.ForeColor = Color.FromArgb(int.Parse(attribute)); else
			{
				if (this.Template != null)
				{
					this.ForeColor = (this.Template as BaseTextItem).ForeColor;
				}
			}
			attribute = reader.GetAttribute("Font");
			if (attribute != null) this.Font = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(attribute) as Font; else
			{
				if (this.Template != null)
				{
					this.Font = (this.Template as BaseTextItem).Font;
				}
			}
			attribute = reader.GetAttribute("HorzAlign");
			if (attribute != null) this.HorzAlign = (HorzAlign)int.Parse(attribute, System.Globalization.CultureInfo.InvariantCulture); else
			{
				if (this.Template != null)
				{
					this.HorzAlign = (this.Template as BaseTextItem).HorzAlign;
				}
			}
			attribute = reader.GetAttribute("VertAlign");
			if (attribute != null) this.VertAlign = (VertAlign)int.Parse(attribute, System.Globalization.CultureInfo.InvariantCulture); else
			{
				if (this.Template != null)
				{
					this.VertAlign = (this.Template as BaseTextItem).VertAlign;
				}
			}
			attribute = reader.GetAttribute("Orientation");
			if (attribute != null) this.Orientation = (Orientation)int.Parse(attribute, System.Globalization.CultureInfo.InvariantCulture); else
			{
				if (this.Template != null)
				{
					this.Orientation = (this.Template as BaseTextItem).Orientation;
				}
			}
			attribute = reader.GetAttribute("WordWrap");
			if (attribute != null) this.WordWrap = Convert.ToBoolean(attribute, System.Globalization.CultureInfo.InvariantCulture); else
			{
				if (this.Template != null)
				{
					this.WordWrap = (this.Template as BaseTextItem).WordWrap;
				}
			}
			attribute = reader.GetAttribute("Trim");
			if (attribute != null) this.Trim = Convert.ToBoolean(attribute, System.Globalization.CultureInfo.InvariantCulture); else
			{
				if (this.Template != null)
				{
					this.Trim = (this.Template as BaseTextItem).Trim;
				}
			}
			attribute = reader.GetAttribute("LineHeigth");
			if (attribute != null) this.LineHeigth = Convert.ToSingle(attribute, System.Globalization.CultureInfo.InvariantCulture); else
			{
				if (this.Template != null)
				{
					this.LineHeigth = (this.Template as BaseTextItem).LineHeigth;
				}
			}
		}

		/// <summary>
		/// Writes the Text, HorzLine and Mask child elements under the same "only if different"
		/// rule as the attributes. Without a template, Text is written only when non-empty and
		/// HorzLine only when not empty; a null Mask is never written.
		/// </summary>
		public override void WriteElements(System.Xml.XmlWriter writer)
		{
			base.WriteElements(writer);
			if (this.Template == null && this.Text != null && this.Text != String.Empty || this.Template != null && (this.Template as BaseTextItem).Text != this.Text)
				writer.WriteElementString("Text", this.Text);
			if (this.Template == null ? !this.HorzLine.IsEmpty() : !(this.Template as BaseTextItem).HorzLine.Equals(this.HorzLine))
			{
				writer.WriteStartElement("HorzLine");
				this.HorzLine.WriteXml(writer);
				writer.WriteEndElement();
			}
			if (this.Mask != null && (this.Template == null ? !this.Mask.Equals(Reports.Plugin.QuadeDor.Items.Service.Mask.Default) : !(this.Template as BaseTextItem).Mask.Equals(this.Mask)))
			{
				writer.WriteStartElement("Mask");
				this.Mask.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		public override void ReadElement(System.Xml.XmlReader reader)
		{
			switch (reader.LocalName)
			{
				case "HorzLine":
					if (this.HorzLine == null)
						this.HorzLine = new BorderLine();
					this.HorzLine.ReadXml(reader);
					// The read line is tied back to this item as its Owner after loading.
					this.HorzLine.Owner = this;
					break;
				case "Mask":
					// A fresh Mask is created for every Mask element, so the loaded mask never
					// shares an object with Mask.Default or a template.
					this.Mask = new Reports.Plugin.QuadeDor.Items.Service.Mask();
					this.Mask.ReadXml(reader);
					break;
				case "Text":
					var str = reader.ReadElementString();
					this.Text = str;
					break;
					
				default:
					base.ReadElement(reader);
					break;
			}
		}

		/// <summary>
		/// With a template, Text, HorzLine and Mask are first set to null as markers. After the
		/// base class reads the child elements, any still null was absent from the XML and is taken
		/// from the template, with the line and mask cloned so this item does not share them.
		/// Without a template, HorzLine is reset to empty so that a missing element means no line.
		/// </summary>
		public override void ReadElements(System.Xml.XmlReader reader)
		{
			if (this.Template == null)
			{
				this.HorzLine = BorderLine.GetEmpty();
			}
			else
			{
				this.Text = null;
				this.HorzLine = null;
				this.Mask = null;
			}
			base.ReadElements(reader);
			if (this.Template != null)
			{
				if (this.Mask == null)
				{
					this.Mask = (this.Template as BaseTextItem).Mask.Clone() as Reports.Plugin.QuadeDor.Items.Service.Mask;
				}
				if (this.Text == null)
				{
					this.Text = (this.Template as BaseTextItem).Text;
				}
				if (this.HorzLine == null)
				{
					this.HorzLine = (this.Template as BaseTextItem).HorzLine.Clone();
				}
			}
		}

		/// <summary>
		/// Stores formatted text only when the mask is inactive; with an active mask the Text
		/// getter formats the data cell's value on every read instead.
		/// </summary>
		internal void SetMaskedText(object val)
		{
			if (!this.Mask.Active)
				this.Text = Reports.Plugin.QuadeDor.Items.Service.Mask.GetMaskedText(this.Mask, val, this);

		}

		/// <summary>
		/// Applies a data cell to the item in a fixed order: mask, base data, text, then font and
		/// colour. The mask is set first so the text formatting below already uses it.
		/// </summary>
		public override void SetDataValue(Reports.Plugin.TableCell cell)
		{
			if (cell.Mask != null)
			{
				this.Mask = Reports.Plugin.QuadeDor.Items.Service.Mask.Default;
				// A cell with a non-null Precision of zero or more is formatted as a number; any
				// other cell is formatted as text.
				Reports.Plugin.QuadeDor.Items.Service.MaskType type = (cell.Precision != null && cell.Precision >= 0) ? MaskType.Number : MaskType.Text;
				this.Mask.MaskString = Reports.Plugin.QuadeDor.Items.Service.Mask.GetString(cell.Mask, type);
				this.Mask.MaskType = type;
			}
			base.SetDataValue(cell);
			if (cell.Value == null)
				this.Text = "";
			else
			{
				// When the document control shows real numbers, the raw ToString of the value is
				// used and the mask is bypassed.
				if (this.ItemUI.DocumentControl != null && this.ItemUI.DocumentControl.IsShowRealNumber)
					this.Text = cell.Value.ToString();
				else
					this.SetMaskedText(cell.Value);
			}
			if (cell.Value is DateTime)
			{
				// A DateTime equal to IxsafenDateTime.MinValue is displayed as blank, overriding
				// the text set above.
				if ((DateTime)cell.Value == IxsafenDateTime.MinValue)
				{
					this.Text = "";
				}
			}
			// The font is rebuilt when the cell overrides a style or a positive size, or when
			// Reference is set. Style flags and a size the cell leaves unset are taken from the
			// current font. For example, Arial 10 Italic with cell Bold true and nothing else set
			// becomes Arial 10 Bold Italic. Only the name, size and style carry over to the new
			// font.
			if (cell.Bold != null || cell.Italic != null || cell.Underline != null || cell.Size > 0 || this.Reference != null)
			{
				FontStyle fs = FontStyle.Regular;
				bool bold = (cell.Bold != null ? cell.Bold.Value : this.Font.Bold);
				bool italic = (cell.Italic != null ? cell.Italic.Value : this.Font.Italic);
				bool underline = (cell.Underline != null ? cell.Underline.Value : this.Font.Underline);
				if (bold) fs |= FontStyle.Bold;
				if (italic) fs |= FontStyle.Italic;
				if (underline) fs |= FontStyle.Underline;
				float sz = (cell.Size == null || cell.Size <= 0) ? this.Font.Size : (Single)cell.Size;
				String name = this.Font.Name;
				this.Font = new Font(name, sz, fs);
			}
			if (cell.ForeColor != Color.Empty)
			{
				this.ForeColor = cell.ForeColor;
			}
		}

		/// <summary>
		/// Создает новый элемент отчета в заполняет его ним содержимое
		/// </summary>
		/// <returns></returns>
		public override void InitNew(bool dynamic)
		{
			base.InitNew(dynamic);
			this.VertAlign = QuadeDor.Items.VertAlign.Center;
			this.Padding = new System.Windows.Forms.Padding(1, 0, 0, 0);
		}
		public override string DataCellName
		{
			get
			{
				return base.DataCellName;
			}
			// While the item sits on a sheet, a non-empty data cell name is also put into Text as
			// a visible placeholder. The Text setter clears that placeholder again for items with
			// a TemplateId.
			set
			{
				base.DataCellName = value;
				if ((this.ItemUI != null)&& (this.ItemUI.Sheet!=null))
				{
					if(!String.IsNullOrEmpty(value))
					this.Text = value;
				}
			}
		}
		#endregion
		#endregion

		#region Properties
		/// <summary>
		/// Переносить текст, если не влезает в ячейку по ширине
		/// </summary>
		[DisplayName("Переносить текст")]
		[Category("Текст")]
		[Description("Переносить текст")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public Boolean WordWrap
		{
			get { return this.wordWrap; }
			set
			{
				this.wordWrap = value;
			}
		}

		/// <summary>
		/// Высота строки текста
		/// </summary>
		[DisplayName("Высота строки текста")]
		[Category("Текст")]
		[Description("Высота строки текста")]
		public Single LineHeigth
		{
			get { return this.lineHeigth; }
			set
			{
				this.lineHeigth = value;
				// HorzLine must be non-null whenever a positive value is set here. An empty line
				// gets a width of 0.01 so the rule between lines becomes drawable.
				if (this.lineHeigth > 0 && this.HorzLine.IsEmpty())
				{
					this.HorzLine.Width = 0.01f;
				}
			}
		}

		/// <summary>
		/// Горизонтальная линия отделящая строки
		/// </summary>
		[DisplayName("Горизонтальная линия")]
		[Category("Текст")]
		[Description("Горизонтальная линия отделяющая строки текста")]
		public BorderLine HorzLine
		{
			get { return this.horzLine; }
			set
			{
				this.horzLine = value;
			}
		}

		/// <summary>
		/// Обрезать текст или нет
		/// </summary>
		[DisplayName("Обрезать текст")]
		[Category("Текст")]
		[Description("Обрезать текст не влазящий в ячейку")]
		[TypeConverter(typeof(CustomBooleanConverter))]
		public Boolean Trim
		{
			get { return this.trim; }
			set
			{
				this.trim = value;
			}
		}

		/// <summary>
		/// Цвет шрифта
		/// </summary>
		[DisplayName("Цвет текста")]
		[Category("Текст")]
		[Description("Цвет текста")]
		public Color ForeColor
		{
			get { return this.foreColor; }
			set
			{
				this.foreColor = value;
			}
		}

		/// <summary>
		/// Шрифт текста
		/// </summary>
		[DisplayName("Шрифт")]
		[Category("Текст")]
		[Description("Шрифт")]
		public Font Font
		{
			get { return this.font; }
			set
			{
				this.font = value;
			}
		}

		/// <summary>
		/// Наименование шрифта текста
		/// </summary>
		[DisplayName("Наименование шрифта")]
		[Category("Текст")]
		[Description("Наименование шрифта")]
		[TypeConverter(typeof(System.Drawing.FontConverter.FontNameConverter))]
		public String FontFamily
		{
			get { return this.font.FontFamily.Name; }
			// Replaces the Font object with a new one of the chosen family. It keeps size, style,
			// unit, GDI charset and the vertical flag.
			set { this.font = new Font(value, this.font.Size, this.font.Style, this.font.Unit, this.font.GdiCharSet, this.font.GdiVerticalFont); }
		}

		/// <summary>
		/// Текст
		/// </summary>
		[DisplayName("Текст")]
		[Category("Текст")]
		[Description("Текст элемента")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		public String Text
		{
			get
			{
				// With an active mask and a TopDocument, the text is computed on each read from
				// the data cell's value, or from null when there is no cell, and the stored text
				// is ignored.
				if (this.Mask != null && this.Mask.Active && this.TopDocument != null)
				{
					Object val = (this.DataCell != null)?this.DataCell.Value:null;
					return Reports.Plugin.QuadeDor.Items.Service.Mask.GetMaskedText(this.Mask, val, this);
				}
				return this.text;
			}
			set
			{
				this.text = value;
				// For items with a non-empty TemplateId, text equal to the data cell name is
				// stored as empty, so the placeholder is not kept as real content.
				if (TemplateId != String.Empty && TemplateId != null && this.text != null && this.text == DataCellName)
					this.text = "";
			}
		}

		/// <summary>
		/// Ориентация
		/// </summary>
		[DisplayName("Ориентация")]
		[Category("Текст")]
		[Description("Ориентация текста в ячейке")]
		[DefaultValue(Orientation.Normal)]
		[TypeConverter(typeof(EnumCustomConverter))]
		public Orientation Orientation
		{
			get { return this.orientation; }
			set
			{
				this.orientation = value;
			}
		}

		/// <summary>
		/// Горизонтальное выравнивание
		/// </summary>
		[DisplayName("Горизонтальное выравнивание")]
		[Category("Текст")]
		[Description("Горизонтальное выравнивание текста в ячейке")]
		[DefaultValue(QuadeDor.Items.HorzAlign.Left)]
		[TypeConverter(typeof(EnumCustomConverter))]
		public HorzAlign HorzAlign
		{
			get { return this.horzAlign; }
			set
			{
				this.horzAlign = value;
			}
		}

		/// <summary>
		/// Маска вывода
		/// </summary>
		[DisplayName("Маска вывода")]
		[Category("Текст")]
		[Description("Маска вывода текста в ячейке")]
		[Editor(typeof(QuadeDor.TypeEditors.MaskUIEditor), typeof(UITypeEditor))]
		public Reports.Plugin.QuadeDor.Items.Service.Mask Mask
		{
			get { return this.mask; }
			set
			{
				this.mask = value;
			}
		}

		/// <summary>
		/// Вертикальное выравнивание
		/// </summary>
		[DisplayName("Вертикальное выравнивание")]
		[Category("Текст")]
		[Description("Вертикальное выравнивание текста в ячейке")]
		[DefaultValue(QuadeDor.Items.VertAlign.Top)]
		[TypeConverter(typeof(EnumCustomConverter))]
		public VertAlign VertAlign
		{
			get { return this.vertAlign; }
			set
			{
				this.vertAlign = value;
			}
		}

		private Orientation orientation;
		private HorzAlign horzAlign;
		private VertAlign vertAlign;


		internal TextEditor Editor
		{
			get { return this.editor; }
			set
			{
				// Replacing or clearing the editor first detaches the old one. It unsubscribes
				// from LostFocus, removes the control from its parent and disposes it, so at most
				// one editor control per item stays on the sheet.
				if (this.editor != null)
				{
					this.editor.LostFocus -= new EventHandler(editor_LostFocus);
					this.Editor.Parent.Controls.Remove(this.Editor);
					this.editor.Dispose();
				}
				this.editor = value;
				if (this.editor != null)
				{
					// Losing focus commits the edit through ApplyChandges.
					this.editor.LostFocus += new EventHandler(editor_LostFocus);
					this.ItemUI.Sheet.Controls.Add(this.Editor);
				}

			}
		}

		private void editor_LostFocus(object sender, EventArgs e)
		{
			this.ApplyChandges(); ;
		}
		#endregion

		#region Extension Methods - переопределить в наследниках
		/// <summary>
		/// Opens an in-place editor over the item. Its bounds are converted from millimetres to
		/// pixels and then mapped to sheet coordinates, and it takes the page zoom, the item's font
		/// and its current text. Layout is suspended while the control is set up; the method always
		/// reports success.
		/// </summary>
		internal override Boolean ActivateEditor()
		{
			this.ItemUI.Sheet.SuspendLayout();

			this.Editor = new TextEditor();
			this.Editor.Bounds = this.Page.Converter.ConvertMMToPixels(this.GetBounds(), false);
			this.Editor.Location = this.ItemUI.Sheet.GetSheetPoint(this.Editor.Location);
			this.Editor.ZoomFactor = this.Page.Converter.Zoom; 
			this.Editor.Font = this.Font;
			this.Editor.Text = this.Text;
			this.Editor.Focus();

			this.ItemUI.Sheet.ResumeLayout(true);
			
			return true;
		}

		/// <summary>
		/// Closes the editor through the Editor setter without copying its text back.
		/// </summary>
		internal override void CancelChanges()
		{
			this.Editor = null;
			
			
		}

		internal override void ApplyChandges()
		{
			// The editor's text has to be read before the Editor setter disposes the control.
			if (this.Editor != null)
				this.Text = this.Editor.Text;
			this.Editor = null;
		}


		#endregion
	}
}
