/*
 * Shows a rack record as a diagram rectangle whose label is one chosen property of that record.
 * The link is Guid text in Code, and the Rack getter loads the record from the "Rack" chapter when
 * it is first read. PropertyName names the shown property. It is picked through
 * RackPropertyNameEditor and read with GetVisualValue whenever UpdateLabel runs: on every paint,
 * on a PropertyName change and on a Rack assignment. Code and PropertyName are written to and read
 * from XML attributes.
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
    public class RackItem : RectangleElement
    {
        public RackItem()
            : this(0, 0, 100, 100)
        { }

        public RackItem(Rectangle rec)
            : this(rec.Location, rec.Size)
        { }

        public RackItem(Point l, Size s)
            : this(l.X, l.Y, s.Width, s.Height)
        { }

        public RackItem(int top, int left, int width, int height)
            : base(top, left, width, height)
        {
        }

		public override void Init()
		{
			base.Init ();
		}

		public override string ElementTypeName { get { return "rackdi"; } }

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

		Row rack = null;
		[TypeConverter(typeof(RackObjectLinkConverter))]
		[Editor(typeof(RackObjectLinkEditor), typeof(UITypeEditor))]
		[DisplayName("Стеллаж")]
		public Row Rack
		{
			get
			{
				// The row is cached after the first successful load; while it is null and Code is
				// set, every read retries the chapter lookup.
				if (rack == null)
				{
					if (Code != "")
					{
						Guid id = new Guid(Code);
						rack = Part.GetChapter("Rack").LoadObject(id) as Row;
                    }
				}
				return rack;
			}
			set
			{
				rack = value;
				// code is cleared before UpdateLabel so that the getter cannot reload the previous
				// rack from the old text. For a non-null value, UpdateLabel writes the new
				// ObjectId into code.
				if (value == null)
					code = "";
				UpdateLabel();
			}
		}

        private void UpdateLabel()
        {
            // Reading Rack here triggers the lazy load. With no rack, the label text is left as it
            // was.
            if (Rack != null)
            {
                code = rack.ObjectId.ToString();
                // A null property value becomes an empty string through Convert.ToString.
                Label.Text = Convert.ToString(rack.GetVisualValue(PropertyName));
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
			return "Стеллаж";
		}

		public override Image GetToolbarImage()
		{
			// This element is moved, resized and recoloured to draw itself into the 40×40 bitmap.
			Bitmap image = new Bitmap(40, 40);
			Location = new Point(1, 1);
			Size = new Size(38, 38);
			FillColor1 = Color.LightSeaGreen;
			FillColor2 = Color.LightSeaGreen;

			using (Graphics g = Graphics.FromImage(image))
			{
				Draw(g);

				// If the chapter or its image is absent, the bitmap holds only the drawn
				// rectangle; otherwise the icon is centred.
				if (Part.GetChapter("Rack") != null)
				{
					Image img = Part.GetChapter("Rack").Image as Image;
					if (img != null)
					{
						int rX = (40 - img.Width) / 2;
						int rY = (40 - img.Height) / 2;
						g.DrawImage(img, new Point(rX, rY));
					}
				}
			}

			return image;
		}

        /// <summary>
        /// Defaults to "Caption", so a new element labels itself with the record's caption.
        /// </summary>
        private string propertyName = "Caption";
        [DisplayName("Название свойства в заголовке")]
        [Editor(typeof(RackPropertyNameEditor), typeof(UITypeEditor))]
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
            // Refreshing before every paint picks up changes in the record's property without
            // reassigning Rack.
            UpdateLabel();
            base.Draw(g);
        }

        protected override System.Drawing.RectangleF GetLabelBounds()
        {
            System.Drawing.RectangleF res = base.GetLabelBounds();
            // With lx at 0, the rectangle equals the base label bounds.
            int lx = 0;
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

            // Code is read before PropertyName so the PropertyName setter can already load the
            // rack for the label. Without a propertyName attribute, the default stays and the
            // label fills on the next paint.
            string s = reader.GetAttribute("code");
            if (s != null) Code = s;
            s = reader.GetAttribute("propertyName");
            if (s != null) PropertyName = s;
        }
    }

    /// <summary>
    /// Shows a linked ObjectBase as its Caption. Since nothing converts from text, the value
    /// changes only through RackObjectLinkEditor.
    /// </summary>
    public class RackObjectLinkConverter : TypeConverter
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

    class RackPropertyNameEditor : UITypeEditor
    {
        /// <summary>
        /// Lists the "Rack" chapter's properties in SelectPropertyDialog and returns the chosen
        /// property's Name as the new PropertyName. Cancel, or a missing chapter, keeps the old
        /// name.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
            object value) 
        {
            BaseChapter chapter = Calculation.Database.Part.GetChapter("Rack");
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

    class RackObjectLinkEditor : UITypeEditor
    {
        /// <summary>
        /// Opens a single-select LinkDialog over the "Rack" chapter. OK with a pick returns the
        /// first selected row, and OK with none returns null, which makes the Rack setter clear
        /// Code. Cancel returns the value unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            BaseChapter chapter = Calculation.Database.Part.GetChapter("Rack");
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
