/*
 * Shows a storage-place record from the "Sklad" chapter as a diagram rectangle, labelled with one
 * chosen property of that record. Code holds the record's Guid as text, and the Sklad getter turns
 * it into a row on first read. UpdateLabel copies the property named by PropertyName into the
 * label on every paint, on a PropertyName change and on a Sklad assignment. The property grid
 * picks the record with SkladObjectLinkEditor, shows it through SkladObjectLinkConverter and picks
 * the property with SkladPropertyNameEditor.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Calculation.Database;
using Alneza.DiagramNet;
using Proizvodstvo;
using Proizvodstvo.ObjectTypes;
using Service;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Controls.Dialogs;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    public class SkladItem : RectangleElement
    {
        public SkladItem()
            : this(0, 0, 100, 100)
        { }

        public SkladItem(Rectangle rec)
            : this(rec.Location, rec.Size)
        { }

        public SkladItem(Point l, Size s)
            : this(l.X, l.Y, s.Width, s.Height)
        { }

        public SkladItem(int top, int left, int width, int height)
            : base(top, left, width, height)
        {
        }

		public override string ElementTypeName { get { return "skladdi"; } }

		/// <summary>
		/// Empty means no link. Any other value must be in Guid format, or the Sklad getter throws
		/// a FormatException.
		/// </summary>
		private string code = "";

		[Browsable(false)]
		public string Code
		{
			get { return code; }
			set 
			{
				code = value; 
			}
		}

		Row sklad = null;
		[TypeConverter(typeof(SkladObjectLinkConverter))]
		[Editor(typeof(SkladObjectLinkEditor), typeof(UITypeEditor))]
		[DisplayName("Место хранения")]
		public Row Sklad
		{
			get
			{
				// Once loaded, the row is kept. A failed lookup leaves it null, so the next read
				// tries again.
				if (sklad == null)
				{
					if (Code != "")
					{
						Guid id = new Guid(Code);
						sklad = Part.GetChapter("Sklad").LoadObject(id) as Row;
                    }
				}
				return sklad;
			}
			set
			{
				sklad = value;
				// Clearing code before UpdateLabel stops the getter from reloading the previous
				// storage place. A non-null value gets its ObjectId written into code by
				// UpdateLabel.
				if (value == null)
					code = "";
				UpdateLabel();
			}
		}

        private void UpdateLabel()
        {
            // The Sklad getter here performs the lazy load. When no record is linked, the label is
            // not touched.
            if (Sklad != null)
            {
                code = sklad.ObjectId.ToString();
                // Convert.ToString turns a null property value into an empty string.
                Label.Text = Convert.ToString(sklad.GetVisualValue(PropertyName));
            }
        }

        private string status;

        [Browsable(false)]
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

		public override string GetToolbarCaption()
		{
			return "Место хранения";
		}

		public override Image GetToolbarImage()
		{
			Bitmap image = new Bitmap(40, 40);
			// This element's own position, size and fill are changed to paint it into the 40×40
			// bitmap before the chapter image is centred on top.
			Location = new Point(1, 1);
			Size = new Size(38, 38);
			FillColor1 = Color.LightSeaGreen;
			FillColor2 = Color.LightSeaGreen;

			using (Graphics g = Graphics.FromImage(image))
			{
				Draw(g);

				Image img = Part.GetChapter("Sklad").Image as Image;
				int rX = (40 - img.Width) / 2;
				int rY = (40 - img.Height) / 2;
				g.DrawImage(img, new Point(rX, rY));
			}

			return image;
		}

        /// <summary>
        /// "Caption" is the default property shown until another is chosen.
        /// </summary>
        private string propertyName = "Caption";
        [DisplayName("Название свойства в заголовке")]
        [Editor(typeof(SkladPropertyNameEditor), typeof(UITypeEditor))]
        public string PropertyName
        {
            get { return propertyName; }
            set 
            { 
                propertyName = value;
                UpdateLabel();
            }
        }

        protected override void Draw(System.Drawing.Graphics g)
        {
            // Refreshing the label before painting keeps it in step with the record's current
            // property value.
            UpdateLabel();
            base.Draw(g);
        }

        protected override System.Drawing.RectangleF GetLabelBounds()
        {
            System.Drawing.RectangleF res = base.GetLabelBounds();
            int lx = 0;
            // lx is 0, so the base label bounds are returned as they are.
            res = new System.Drawing.RectangleF(res.X + lx, res.Y, res.Width - lx, res.Height);
            return res;
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);

            writer.WriteAttributeString("code", Code);
            writer.WriteAttributeString("propertyName", propertyName.ToString());
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);

            // Code must be read first, because the PropertyName setter calls UpdateLabel, which
            // loads the record from Code.
            string s = reader.GetAttribute("code");
            if (s != null) Code = s;
            s = reader.GetAttribute("propertyName");
            if (s != null) PropertyName = s;
        }
    }

    /// <summary>
    /// Display-only: a linked ObjectBase is shown by its Caption, and text typed in the grid cannot
    /// be converted back.
    /// </summary>
    public class SkladObjectLinkConverter : TypeConverter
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
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }

    class SkladPropertyNameEditor : UITypeEditor
    {
        /// <summary>
        /// Returns the Name of the property picked in SelectPropertyDialog for the "Sklad" chapter.
        /// Cancel, or a missing chapter, keeps the current name.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
            object value) 
        {
            BaseChapter chapter = Calculation.Database.Part.GetChapter("Sklad");
            if (chapter != null)
            {
                SelectPropertyDialog dlg = new SelectPropertyDialog(chapter.Part, chapter as ChapterElement);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    value = dlg.Selected.Name;
                }
                dlg.Dispose();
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

    class SkladObjectLinkEditor : UITypeEditor
    {
        /// <summary>
        /// Single-select pick from the "Sklad" chapter. OK returns the first selected row, or null
        /// when none is selected, which clears the link. Cancel keeps the current value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            BaseChapter chapter = Calculation.Database.Part.GetChapter("Sklad");
            if (chapter != null)
            {
                LinkDialog dlg = new LinkDialog(chapter, IxsafenDateTime.MaxTime);
                dlg.MultiSelect = false;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (dlg.SelectedRows.Count > 0)
                        value = dlg.SelectedRows[0];
                    else
                        value = null;
                }
                dlg.Dispose();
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
