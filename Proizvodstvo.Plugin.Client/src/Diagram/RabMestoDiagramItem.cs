/*
 * Diagram element that stands for a workplace row. It keeps the row's Guid in code and loads the
 * row lazily from it, or, with no code, by matching the label text against InvNomer. Its label
 * shows a chosen property of that row. Drawing adds a fill bar for a percentage value, a camera
 * icon when a camera path is set and a worker icon when a worker is linked, and GetLabelBounds
 * moves the label clear of them. The code, the caption mode and the property name are saved as XML
 * attributes.
 */
using System;
using Alneza.DiagramNet;
using Calculation.Database;
using System.Drawing;
using System.Xml;
using Calculation;
using Calculation.Controls.Dialogs;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Resources;
using Service;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    public class RabMestoDiagramItem : RectangleElement
    {
        public RabMestoDiagramItem()
            : this(0, 0, 100, 100)
        {
        }

        /// <summary>
        /// Guid string of the linked workplace, and empty means no link. UpdateLabel sets it,
        /// WriteAttributes saves it and the RabMesto getter loads from it.
        /// </summary>
        string code = "";

        public RabMestoDiagramItem(Rectangle rec)
            : this(rec.Location, rec.Size)
        {
        }

        bool showRabMestoCaption = false;

        [DisplayName("Показывать заголовок рабочего места")]
        public bool ShowRabMestoCaption
        {
            get
            {
                return showRabMestoCaption;
            }
            set
            {
                showRabMestoCaption = value;
                // Switches only between the two defaults, InvNomer and Caption; a property name
                // picked in the editor is kept as it is.
                if (showRabMestoCaption && PropertyName == "InvNomer")
                {
                    PropertyName = "Caption";
                }
                if (!showRabMestoCaption && PropertyName == "Caption")
                {
                    PropertyName = "InvNomer";
                }
                UpdateLabel();
            }
        }

        /// <summary>
        /// Name passed to GetVisualValue to build the label text.
        /// </summary>
        string propertyName = "InvNomer";

        [DisplayName("Название свойства в заголовке")]
        [Editor(typeof(RabMestoPropertyNameEditor), typeof(UITypeEditor))]
        public string PropertyName
        {
            get
            {
                return propertyName;
            }
            set
            {
                propertyName = value;
                UpdateLabel();
            }
        }

        /// <summary>
        /// Camera icon, loaded from the embedded resource on the first Draw and reused after that.
        /// </summary>
        Image cameraImage = null;

        public RabMestoDiagramItem(Point l, Size s)
            : this(l.X, l.Y, s.Width, s.Height)
        {
        }

        /// <summary>
        /// Every other constructor ends here; the parameterless one gives a 100 by 100 item at 0,0.
        /// </summary>
        public RabMestoDiagramItem(int top, int left, int width, int height)
            : base(top, left, width, height)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public override string ElementTypeName
        {
            get
            {
                return "rmdi";
            }
        }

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

        public string CameraPath
        {
            get
            {
                return GetAttribute("CameraPath");
            }
            set
            {
                SetAttribute("CameraPath", value);
            }
        }

        public Row Worker
        {
            get { return GetValue("Worker") as Row; }
            set { SetValue("Worker", value); }
        }

        public ObjectBaseList Workers
        {
            get { return GetValue("Workers") as ObjectBaseList; }
            set { SetValue("Workers", value); }
        }

        public int Procent
        {
            get
            {
                // -1 means no value, and Draw and GetLabelBounds leave out the bar when they see
                // it. Convert.ToInt32 accepts whatever numeric type was stored.
                object val = GetValue("Procent");
                if (val == null)
                    return -1;
                else
                    return Convert.ToInt32(val);
            }
            set
            {
                SetValue("Procent", value);
            }
        }

        Row rabMesto;

        [TypeConverter(typeof(RabMestoObjectLinkConverter))]
        [Editor(typeof(RabMestoObjectLinkEditor), typeof(UITypeEditor))]
        [DisplayName("Рабочее место")]
        public Row RabMesto
        {
            get
            {
                // Cached once found. With a code, the row is loaded by Guid from the RabMesto
                // chapter, and a code that is not a Guid makes new Guid throw. Without a code, the
                // first row whose InvNomer equals the label text is used. If nothing is found the
                // field stays null and the lookup runs again on the next read.
                if (rabMesto == null)
                {
                    if (code != "")
                    {
                        Guid objectId = new Guid(code);
                        rabMesto = Part.GetChapter("RabMesto").LoadObject(objectId, true) as Row;
                    }
                    else
                    {
                        if (Label.Text != "")
                        {
                            rabMesto = Query.CreateNormal("SELECT * FROM RabMesto WHERE InvNomer = ?", Label.Text).LoadRows().First as Row;
                        }
                    }                    
                }
                return rabMesto;
            }
            set
            {
                rabMesto = value;
                // Null clears both the link and the label; a row sets them through UpdateLabel.
                if (value == null)
                {
                    code = "";
                    Label.Text = "";
                }
                UpdateLabel();
            }
        }

        private void UpdateLabel()
        {
            // Reads the field, not the property, so it never triggers loading and does nothing
            // until a row is cached.
            if (rabMesto != null)
            {
                code = rabMesto.ObjectId.ToString(); 
                Label.Text = Convert.ToString(rabMesto.GetVisualValue(PropertyName));
            }
        }


        string status;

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

        public override string GetToolbarCaption()
        {
            return "Рабочее место";
        }


        public override Image GetToolbarImage()
        {
            Bitmap bit = new Bitmap(40, 40);
            Location = new PointF(1, 1);
            Size = new SizeF(38, 38);
            FillColor1 = Color.LightSeaGreen;
            FillColor2 = Color.LightSeaGreen;
            using (Graphics g = Graphics.FromImage(bit))
            {
                Draw(g);
                Image image = Part.GetChapter("RabMesto").Image as Image;
                int x = (40 - image.Width) / 2;
                int y = (40 - image.Height) / 2;
                g.DrawImage(image, new Point(x, y));
            }
            return bit;
        }

        /// <summary>
        /// True when the CameraPath attribute is non-empty.
        /// </summary>
        bool CameraExist
        {
            get
            {
                return !String.IsNullOrEmpty(CameraPath);
            }
        }


        protected override void Draw(Graphics g)
        {
            if (cameraImage == null)
                cameraImage = Service.ImageHelper.LoadImage(GetType(), "Proizvodstvo.Plugin.Client.Resources.camera.png");

            base.Draw(g);
            // The bar is a 45-pixel strip at the left, white, filled from the bottom in
            // proportion: with height 80 and Procent 25, h = 20 and the fill covers the last 20
            // pixels. The number is written a quarter of the height above the bottom.
            if (Procent != -1)
            {
                RectangleF rec = GetUnsignedRectangle();
                int h = (int)(rec.Height * ((double)Procent / 100));
                RectangleF prLeft = new RectangleF(X, Y, 45, rec.Height);
                g.FillRectangle(Brushes.White, prLeft);
                RectangleF prFill = new RectangleF(X, rec.Bottom - h, 45, h);
                g.FillRectangle(Brushes.GreenYellow, prFill);

                DrawBorder(g, prLeft);

                Brush brush = Label.GetBrushForeColor(prLeft);
                g.DrawString(Procent.ToString() + "%", Label.Font, brush, new PointF(X + 1, rec.Bottom - rec.Height / 4f));
            }
            // The camera icon sits at the top-left corner and the worker icon 18 pixels lower,
            // both inside the left margin that GetLabelBounds leaves free.
            if (CameraExist)
                g.DrawImage(cameraImage, new PointF(X + 1, Y + 1));
            if (Worker != null)
            {
                g.DrawImage(Part.GetChapter("Worker").Image as Image, new PointF(X + 1, Y + 19));
            }
        }

        protected override RectangleF GetLabelBounds()
        {
            RectangleF label = base.GetLabelBounds();
            int left = 0;
            // The margin is 22 when any icon or the bar is shown, and 45 for the bar so it matches
            // the bar's width; the label narrows by the same amount.
            if (CameraExist || Worker != null || Procent != -1)
                left = 22;
            if (Procent != -1)
                left = 45;

            label = new RectangleF(label.X + left, label.Y, label.Width - left, label.Height);
            return label;
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString("code", Code);
            writer.WriteAttributeString("showRabMestoCaption", ShowRabMestoCaption.ToString());
            writer.WriteAttributeString("propertyName", PropertyName.ToString());
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string s = reader.GetAttribute("code");
            if (s != null)
                Code = s;
            // Read order matters: setting ShowRabMestoCaption may flip PropertyName, and then the
            // saved propertyName overwrites it, so the saved name wins. Both setters call
            // UpdateLabel, which acts only once a row is cached.
            s = reader.GetAttribute("showRabMestoCaption");
            if (s != null)
                ShowRabMestoCaption = bool.Parse(s);
            s = reader.GetAttribute("propertyName");
            if (s != null)
                PropertyName = s;
        }
    }
}
