/*
 * Defines a diagram rectangle linked to a row of the "Cell" chapter, along with a property-grid
 * converter and two modal editors that let a user pick that row and the property shown as its
 * label. The element stores the row's id as a string in code and loads the row lazily through
 * Part.GetChapter("Cell") the first time Cell is read. UpdateLabel keeps code and the label text
 * in step with the cached row. Drawing refreshes the label, draws the base shape and then fills a
 * bottom band whose height follows Procent. Only code and propertyName are written to XML; after
 * reading, the row is reloaded from the id.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Service;
using Controls;
using Controls.Dialogs;
using Alneza.DiagramNet;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    /// <summary>
    /// Класс графического объекта - Ячейка.
    /// </summary>
    public class CellItem : RectangleElement
    {
        /// <summary>
        /// Id объекта базы данных.
        /// </summary>
        private string code = "";
        /// <summary>
        /// Name of the row property whose visual value becomes the label text; it stays "Caption"
        /// until changed in the property grid or read from XML.
        /// </summary>
        private string propertyName = "Caption";
        /// <summary>
        /// Cached row, filled lazily by the Cell getter from code or directly by the Cell setter;
        /// the Code setter does not touch it.
        /// </summary>
        private Row obj;
        /// <summary>
        /// Fill level in percent used by Draw; for example, 30 fills the lower 30% of the shape,
        /// and the value is used as given.
        /// </summary>
        private int procent = 0;
        private string status;
        /// <summary>
        /// Brush colour for the percent band; it keeps the default Color value until ProcentColor
        /// is set.
        /// </summary>
        private Color procentColor;


        /// <summary>
        /// Инициализация класса.
        /// </summary>
        public CellItem()
            : this(0, 0, 100, 100)
        {
        }

        /// <summary>
        /// Инициализация класса.
        /// </summary>
        public CellItem(Rectangle rec)
            : this(rec.Location, rec.Size)
        {
        }

        /// <summary>
        /// Инициализация класса.
        /// </summary>
        public CellItem(Point l, Size s)
            : this(l.X, l.Y, s.Width, s.Height)
        {
        }

        /// <summary>
        /// Инициализация класса.
        /// </summary>
        public CellItem(int top, int left, int width, int height)
            : base(top, left, width, height)
        {
        }

        /// <summary>
        /// Графическое имя элемента.
        /// </summary>
        public override string ElementTypeName
        {
            get
            {
                // Element type name reported to the diagram library; it differs from the "shelfdi"
                // used by ShelfItem.
                return "celldi";
            }
        }

        /// <summary>
        /// Id объекта базы данных.
        /// </summary>
        [Browsable(false)]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        /// <summary>
        /// Percentage of the shape height filled from the bottom in Draw; it is set from outside
        /// and is not saved by WriteAttributes.
        /// </summary>
        public int Procent
        {
            get { return procent; }
            set { procent = value; }
        }


        public Color ProcentColor
        {
            get { return procentColor; }
            set { procentColor = value; }
        }

        /// <summary>
        /// Объект базы данных.
        /// </summary>
        [TypeConverter(typeof(CellObjectLinkConverter))]
        [Editor(typeof(CellObjectLinkEditor), typeof(UITypeEditor))]
        [DisplayName("Ячейка")]
        public Row Cell
        {
            get
            {
                // The row is fetched by its GUID from the "Cell" chapter only when no row is
                // cached and code is non-empty. new Guid throws FormatException if code is not a
                // GUID string, and obj stays null if LoadObject returns something that is not a
                // Row.
                if (obj == null)
                {
                    if (code != "")
                    {
                        Guid ob_id = new Guid(code);
                        obj = Part.GetChapter("Cell").LoadObject(ob_id) as Row;
                    }
                }
                return obj;
            }
            set
            {
                // A non-null row does not set code here; UpdateLabel copies the row's ObjectId
                // into code. Assigning null clears code so the getter will not reload the old row.
                obj = value;
                if (value == null)
                    code = "";
                UpdateLabel();
            }
        }

        /// <summary>
        /// Обновления текста элемента.
        /// </summary>
        private void UpdateLabel()
        {
            // Reading Cell may trigger the lazy load, after which obj holds that row; with no row
            // and an empty code the label text is left as it was.
            if (Cell != null)
            {
                // Keeps the stored id in step with whichever row is cached, which is how a row
                // picked in the editor reaches WriteAttributes.
                code = obj.ObjectId.ToString();
                // The label shows GetVisualValue of the property named by PropertyName, converted
                // to a string.
                Label.Text = Convert.ToString(obj.GetVisualValue(PropertyName));
            }
        }

        /// <summary>
        /// Статус работы.
        /// </summary>
        [Browsable(false)]
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        /// <summary>
        /// Заголовок кнопки-инструмента для создания данного графичексого элемента.
        /// </summary>
        public override string GetToolbarCaption()
        {
            return "Ячейка";
        }

        /// <summary>
        /// Изображение кнопки-инструмента для создания данного графичексого элемента.
        /// </summary>
        public override Image GetToolbarImage()
        {
            // Renders this element itself into a 40×40 bitmap, overwriting the instance's
            // Location, Size and both fill colours to do so; the shape is 38×38 at (1,1), leaving
            // a 1-pixel margin.
            Bitmap bmp = new Bitmap(40, 40);
            Location = new Point(1, 1);
            Size = new Size(38, 38);
            FillColor1 = Color.LightSeaGreen;
            FillColor2 = Color.LightSeaGreen;
            using (Graphics g = Graphics.FromImage(bmp))
            {
                Draw(g);
                // The chapter icon is centred: a 24×24 image gives x = y = (40 − 24) / 2 = 8.
                Image img = Part.GetChapter("Cell").Image as Image;
                int x = (40 - img.Width) / 2;
                int y = (40 - img.Height) / 2;
                g.DrawImage(img, new Point(x, y));
            }
            return bmp;
        }

        /// <summary>
        /// Название свойства объекта, которое выводится в фигуре.
        /// </summary>
        [DisplayName("Название свойства в заголовке")]
        [Editor(typeof(CellPropertyNameEditor), typeof(UITypeEditor))]
        public string PropertyName
        {
            get
            {
                return propertyName;
            }
            set
            {
                // Setting the name refreshes the label at once, which also triggers the lazy row
                // load when code is set.
                propertyName = value;
                UpdateLabel();
            }
        }

        /// <summary>
        /// Отрисовка графического элемента.
        /// </summary>
        protected override void Draw(Graphics g)
        {
            // The label is refreshed before base.Draw so that the text drawn reflects the current
            // row and property.
            UpdateLabel();
            base.Draw(g);
            IsInvalidated = false;
            // The band is painted after the base shape, on top of it; its top is Bottom − Height ×
            // procent / 100, so a height of 80 with procent 25 gives a 20-pixel band at the
            // bottom.
            RectangleF target = this.GetUnsignedRectangle();
            float procent_height = target.Height * ((float)procent / 100);
            target = RectangleF.FromLTRB(target.Left, target.Bottom - procent_height, target.Right, target.Bottom);
            Brush brush = new SolidBrush(this.ProcentColor);
            g.FillRectangle(brush, target);
            brush.Dispose();
        }
        /// <summary>
        /// Корректировка области фигуры, занимаемой текстом
        /// </summary>
        protected override RectangleF GetLabelBounds()
        {
            // With w2 at 0 the rectangle equals the base label bounds; w2 is the width that would
            // be taken off the left edge.
            RectangleF rec = base.GetLabelBounds();
            int w2 = 0;
            rec = new RectangleF(rec.X + w2, rec.Y, rec.Width - w2, rec.Height);
            return rec;
        }

        /// <summary>
        /// Сохранение объекта в файл.
        /// </summary>
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Only the row id and the property name are stored; Procent, ProcentColor and Status
            // are not saved.
            writer.WriteAttributeString("code", Code);
            writer.WriteAttributeString("propertyName", PropertyName.ToString());
        }

        /// <summary>
        /// Загрузка объекта из файла.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            // Code is restored before PropertyName so that the PropertyName setter, through
            // UpdateLabel, can already load the row and set the label; a missing attribute keeps
            // the current value.
            String attr = reader.GetAttribute("code");
            if (attr != null)
                Code = attr;
            attr = reader.GetAttribute("propertyName");
            if (attr != null)
                PropertyName = attr;
        }

    }


    /// <summary>
    /// Shows a linked row in the property grid as its Caption; because text cannot be converted
    /// back, the row can only be set through CellObjectLinkEditor.
    /// </summary>
    public class CellObjectLinkConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return false;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is ObjectBase)
                    return (value as ObjectBase).Caption;
            }
            // Values that are not ObjectBase, and targets other than string, fall back to the base
            // TypeConverter.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }


    /// <summary>
    /// Modal editor for PropertyName: it lists the properties of the "Cell" chapter and returns the
    /// Name of the chosen one.
    /// </summary>
    class CellPropertyNameEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Calculation.Database.BaseChapter ch = Part.GetChapter("Cell");
            if (ch != null)
            {
                SelectPropertyDialog spd = new SelectPropertyDialog(ch.Part, ch as ChapterElement);
                // Cancel, or a missing chapter, returns the original value unchanged.
                if (spd.ShowDialog() == DialogResult.OK)
                {
                    value = spd.Selected.Name;
                }
                spd.Dispose();
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }

    /// <summary>
    /// Modal editor for Cell: it opens a single-selection LinkDialog over the "Cell" chapter,
    /// passing Service.IxsafenDateTime.MaxTime.
    /// </summary>
    class CellObjectLinkEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Calculation.Database.BaseChapter ch = Part.GetChapter("Cell");
            if (ch != null)
            {
                LinkDialog ld = new LinkDialog(ch, Service.IxsafenDateTime.MaxTime);
                ld.MultiSelect = false;
                if (ld.ShowDialog() == DialogResult.OK)
                {
                    // OK with nothing selected yields null, which the Cell setter turns into an
                    // empty code; Cancel keeps the previous row.
                    if (ld.SelectedRows.Count > 0)
                        value = ld.SelectedRows[0];
                    else
                        value = null;
                }
                ld.Dispose();
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
