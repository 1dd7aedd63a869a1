/*
 * Diagram element for a production area row. It keeps the row's Guid in code, loads the row lazily
 * from the Uchastok chapter, and on assignment shows the row's caption as its label. It draws as
 * the base rectangle, renders a toolbar icon from itself, and saves only the code as an XML
 * attribute.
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
using Proizvodstvo.ObjectTypes;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    public class UchastokDiagramItem : RectangleElement
    {
        public UchastokDiagramItem()
            : this(0, 0, 100, 100)
        {
        }

        /// <summary>
        /// Guid string of the linked area, and empty means none.
        /// </summary>
        string code = "";

        public UchastokDiagramItem(Rectangle rec)
            : this(rec.Location, rec.Size)
        {
        }

        public UchastokDiagramItem(Point l, Size s)
            : this(l.X, l.Y, s.Width, s.Height)
        {
        }

        public UchastokDiagramItem(int top, int left, int width, int height)
            : base(top, left, width, height)
        {
        }

        public override string ElementTypeName
        {
            get
            {
                return "uchdi";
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

        Row uchastok;

        [TypeConverter(typeof(UchastokObjectLinkConverter))]
        [Editor(typeof(UchastokObjectLinkEditor), typeof(UITypeEditor))]
        [DisplayName("Участок")]
        public Row Uchastok
        {
            get
            {
                // Loaded lazily by Guid and then cached. Unlike the workplace item there is no
                // fallback by label text, and a failed load leaves the field null so the next read
                // tries again.
                if (uchastok == null)
                {
                    if (code != "")
                    {
                        Guid objectId = new Guid(code);
                        uchastok = Part.GetChapter("Uchastok").LoadObject(objectId, true) as Row;
                    }
                }
                return uchastok;
            }
            set
            {
                uchastok = value;
                // The row must be an Uchastok object, because the as-cast gives null for other
                // types and its Caption is then read. Null clears only the code; the label text
                // stays.
                if (uchastok != null)
                {
                    code = uchastok.ObjectId.ToString();
                    Label.Text = (uchastok as Proizvodstvo.ObjectTypes.Uchastok).Caption;
                }
                else
                    code = "";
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
            return "Участок";
        }


        public override Image GetToolbarImage()
        {
            // Same icon scheme as the workplace item: the item is drawn at (1,1) with size 38 in a
            // 40 by 40 bitmap, with the chapter image centred on it.
            Bitmap bit = new Bitmap(40, 40);
            Location = new PointF(1, 1);
            Size = new SizeF(38, 38);
            FillColor1 = Color.YellowGreen;
            FillColor2 = Color.YellowGreen;
            using (Graphics g = Graphics.FromImage(bit))
            {
                Draw(g);
                Image image = Part.GetChapter("Uchastok").Image as Image;
                int x = (40 - image.Width) / 2;
                int y = (40 - image.Height) / 2;
                g.DrawImage(image, new Point(x, y));
            }
            return bit;
        }

        protected override void Draw(Graphics g)
        {
            base.Draw(g);
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString("code", Code);
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            // Only the code is restored; the row is loaded on the first Uchastok read.
            string s = reader.GetAttribute("code");
            if (s != null)
                Code = s;
        }

    }
}
