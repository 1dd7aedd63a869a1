/*
 * Diagram element for a workplace that can be moved while data is shown. It remembers the position
 * it was given in edit mode and an optional default work zone, and returns to that position before
 * each data update. It draws as an ellipse instead of the parent's rectangle. Its controller is
 * chosen by the document's edit mode. The default position and the zone id are saved as XML
 * attributes alongside the parent's.
 */
using System;
using Calculation.Database;
using Alneza.DiagramNet;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    public class DynamicRabMestoDiagramItem : RabMestoDiagramItem, IControllable
    {
        /// <summary>
        /// Guid of the default work zone as a string, and empty means none. This string is what
        /// gets saved, while defaultRabZone caches the loaded row.
        /// </summary>
        string defaultRabZoneId = "";
        Row defaultRabZone;

        [NonSerialized]
        RectangleController controller;

        [TypeConverter(typeof(RabZoneObjectLinkConverter))]
        [Editor(typeof(RabZoneObjectLinkEditor), typeof(UITypeEditor))]
        [DisplayName("Рабочая зона по умолчанию")]
        public Row DefaultRabZone
        {
            get
            {
                // Loads lazily, only while no row is cached and the id is non-empty, from the
                // RabZone chapter. An id that is not a Guid makes new Guid throw FormatException,
                // and a null load result leaves the field null, so the next read tries again.
                if (defaultRabZone == null)
                {
                    if (!String.IsNullOrEmpty(defaultRabZoneId))
                    {
                        Guid objectId = new Guid(defaultRabZoneId);
                        defaultRabZone = Part.GetChapter("RabZone").LoadObject(objectId, true) as Row;
                    }
                }
                return defaultRabZone;
            }
            set
            {
                // Keeps the id in step with the row so WriteAttributes saves it, and null resets
                // the id to empty.
                defaultRabZone = value;
                if (defaultRabZone != null)
                {
                    defaultRabZoneId = defaultRabZone.ObjectId.ToString();
                }
                else
                {
                    defaultRabZoneId = "";
                }
            }
        }

        /// <summary>
        /// Position the item returns to in BeforeUpdateData; it stays Empty, that is (0,0), until
        /// set in edit mode or read from XML.
        /// </summary>
        PointF defaultLocation = PointF.Empty;

        public DynamicRabMestoDiagramItem()
            : this(0, 0, 100, 100)
        {
        }

        public DynamicRabMestoDiagramItem(Rectangle rec)
            : this(rec.Location, rec.Size)
        {
        }

        public DynamicRabMestoDiagramItem(Point l, Size s)
            : this(l.X, l.Y, s.Width, s.Height)
        {
        }

        /// <summary>
        /// Every other constructor ends here; the parameterless one gives a 100 by 100 item at 0,0.
        /// </summary>
        public DynamicRabMestoDiagramItem(int top, int left, int width, int height)
            : base(top, left, width, height)
        {
        }

        public override PointF Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
                // Only moves made while the document is in edit mode become the default position,
                // so BeforeUpdateData can undo moves made at run time. The null check covers an
                // item not yet placed in a document.
                if (Document != null && Document.EditMode)
                {
                    DefaultLocation = value;
                }
            }
        }

        public override void Init()
        {
            base.Init();
        }

        IController IControllable.GetController()
        {
            // The controller is created once and cached, so the type picked by EditMode on the
            // first call stays for the item's life. Document must be non-null here.
            if (controller == null)
            {
                if (!Document.EditMode)
                    controller = new DynamicRabMestoItemController(this);
                else
                    controller = new RectangleController(this);
            }
            return controller;
        }

        public override void BeforeUpdateData()
        {
            base.BeforeUpdateData();
            // Clears the zone link and goes back to the designed position, so each update places
            // the item from the same start.
            ZoneDiagramItem = null;
            Location = DefaultLocation;
        }


        public bool ZoneItem
        {
            get
            {
                // An unset value reads as false.
                bool result = false;
                object val = GetValue("ZoneItem");
                if (val != null)
                    result = (bool)val;
                return result;
            }
            set
            {
                SetValue("ZoneItem", value);
            }
        }

        public Row RabZone
        {
            get { return GetValue("RabZone") as Row; }
            set { SetValue("RabZone", value); }
        }

        public override string ElementTypeName
        {
            get
            {
                return "drmdi";
            }
        }

        public PointF DefaultLocation
        {
            get
            {
                return defaultLocation;
            }
            set
            {
                defaultLocation = value;
            }
        }

        RabZoneDiagramItem zoneDiagramItem;

        public RabZoneDiagramItem ZoneDiagramItem
        {
            get
            {
                return zoneDiagramItem;
            }
            set
            {
                zoneDiagramItem = value;
            }
        }


        public override string GetToolbarCaption()
        {
            return "Динамическое рабочее место";
        }

        public override Image GetToolbarImage()
        {
            // Draws the item itself as the icon: it is moved to (1,1) and sized 38 so the 40 by 40
            // bitmap keeps a one-pixel margin, then the RabMesto chapter image is centred; a
            // 16-pixel image gets x = (40 - 16) / 2 = 12. The item keeps this location, size and
            // these colours afterwards.
            Bitmap bit = new Bitmap(40, 40);
            Location = new PointF(1, 1);
            Size = new SizeF(38, 38);
            FillColor1 = Color.Beige;
            FillColor2 = Color.Beige;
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

        protected override void Draw(Graphics g)
        {
            // Draws only an ellipse and skips the parent's Draw, so the percentage bar and the
            // camera and worker icons are not drawn.
            IsInvalidated = false;
            PointF location = this.location;
            RectangleF rec = GetUnsignedRectangle(new RectangleF(location.X, location.Y, size.Width, size.Height));

            Color c1;
            Color c2;
            // Opacity is a percentage turned into alpha: 50 gives (int)(255 * 0.5) = 127, and 100
            // keeps the colours as they are.
            if (this.opacity == 100)
            {
                c1 = fillColor1;
                c2 = fillColor2;
            }
            else
            {
                c1 = Color.FromArgb((int)(255 * ((float)this.opacity / 100)), fillColor1);
                c2 = Color.FromArgb((int)(255 * ((float)this.opacity / 100)), fillColor2);
            }

            Brush brush;
            // An empty second colour gives a solid fill; otherwise a horizontal gradient over a
            // rectangle one pixel larger in each direction.
            if (fillColor2 == Color.Empty)
                brush = new SolidBrush(c1);
            else
            {
                RectangleF fillRec = new RectangleF(rec.X, rec.Y, rec.Width + 1, rec.Height + 1);
                brush = new System.Drawing.Drawing2D.LinearGradientBrush(fillRec, c1, c2, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
            }
            g.FillEllipse(brush, rec);

            Pen pen = new Pen(borderColor, borderWidth);

            g.DrawEllipse(pen, rec);
            pen.Dispose();
            brush.Dispose();
        }

        protected override RectangleF GetLabelBounds()
        {
            RectangleF label = base.GetLabelBounds();
            // No offset is added, so the result is the parent's bounds, which already shift for
            // the camera, worker or percentage.
            int left = 0;

            label = new RectangleF(label.X + left, label.Y, label.Width - left, label.Height);
            return label;
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Invariant culture fixes the decimal point, so 12.5 is written as 12.5 in any locale,
            // and ReadAttributes parses it back the same way.
            writer.WriteAttributeString("defl", this.DefaultLocation.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteAttributeString("deft", this.DefaultLocation.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteAttributeString("drzId", defaultRabZoneId);
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            // A missing attribute leaves that coordinate at 0.
            float x = 0;
            float y = 0;
            string s = reader.GetAttribute("defl");
            if (s != null)
                x = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            s = reader.GetAttribute("deft");
            if (s != null)
                y = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            DefaultLocation = new PointF(x, y);

            // Only the id is set here; the row is loaded on the next DefaultRabZone read if none
            // is cached.
            s = reader.GetAttribute("drzId");
            if (s != null)
                defaultRabZoneId = s;
        }
    }
}
