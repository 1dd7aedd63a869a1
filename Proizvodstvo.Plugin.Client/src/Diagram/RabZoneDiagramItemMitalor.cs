/*
 * Shows a work-zone record as a diagram rectangle. The link is kept as Guid text in Code, and the
 * RabZone getter loads the record from the "RabZone" chapter the first time it is read. In the
 * property grid, the record shows as its caption through RabZoneObjectLinkConverter and is picked
 * through RabZoneObjectLinkEditor's single-select LinkDialog. After a data update, the zone
 * collects the DynamicRabMestoDiagramItem elements in the document that belong to it, points each
 * one back at itself and flows them in rows inside its bounds.
 */
using System;
using System.Collections.Generic;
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

namespace Proizvodstvo.Plugin.Client.Diagram
{
    public class RabZoneDiagramItem : RectangleElement
    {
        public RabZoneDiagramItem()
            : this(0, 0, 100, 100)
        { }

        public RabZoneDiagramItem(Rectangle rec)
            : this(rec.Location, rec.Size)
        { }

        public RabZoneDiagramItem(Point l, Size s)
            : this(l.X, l.Y, s.Width, s.Height)
        { }

        /// <summary>
        /// Reading always yields 10; an assigned value only goes to the base property.
        /// </summary>
        public override int SelectPriority
        {
            get
            {
                return 10;
            }
            set
            {
                base.SelectPriority = value;
            }
        }

        public RabZoneDiagramItem(int top, int left, int width, int height)
            : base(top, left, width, height)
        {
        }

		public override string ElementTypeName { get { return "rzdi"; } }

		/// <summary>
		/// Empty means no link. Any other value must parse as a Guid, or the RabZone getter throws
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

        public string CameraPath
        {
            get { return GetAttribute("CameraPath"); }
            set { SetAttribute("CameraPath", value); }
        }

		Row rabZone = null;
		[TypeConverter(typeof(RabZoneObjectLinkConverter))]
		[Editor(typeof(RabZoneObjectLinkEditor), typeof(UITypeEditor))]
		[DisplayName("Рабочая зона")]
		public Row RabZone
		{
			get
			{
				// A loaded row is cached. If the lookup gives nothing or a non-Row, the field
				// stays null and the load is retried on the next read.
				if (rabZone == null)
				{
					if (Code != "")
					{
						Guid id = new Guid(Code);
						rabZone = Part.GetChapter("RabZone").LoadObject(id) as Row;
                    }
				}
				return rabZone;
			}
			set
			{
				rabZone = value;
				// A non-null row rewrites code from its ObjectId, so the link is saved, and the
				// label takes the zone's Name. Null clears code, so the getter cannot reload the
				// old record.
				if (rabZone != null)
				{
					code = rabZone.ObjectId.ToString();
					RabZone rz = rabZone as RabZone;
					Label.Text = rz.Name;
				}
				else
					code = "";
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
			return "Рабочая зона";
		}

		public override Image GetToolbarImage()
		{
			Bitmap image = new Bitmap(40, 40);
			// As a side effect, this element is moved, resized and recoloured to fill a 40×40
			// bitmap with a 1-pixel margin. The chapter icon is then centred; for example, a 16×16
			// icon lands at (40 − 16) / 2 = 12 on both axes.
			Location = new Point(1, 1);
			Size = new Size(38, 38);
			FillColor1 = Color.Cornsilk;
			FillColor2 = Color.Cornsilk;

            using (Graphics g = Graphics.FromImage(image))
            {
                Draw(g);

                Image img = Part.GetChapter("RabZone").Image as Image;
                int rX = (40 - img.Width) / 2;
                int rY = (40 - img.Height) / 2;
                g.DrawImage(img, new Point(rX, rY));
            }

			return image;
		}

		public override void Init()
		{
			base.Init();
			// The transparent fill lets elements below the zone show through, and Near line
			// alignment puts the label at the top.
			FillColor1 = Color.Transparent;
			FillColor2 = Color.Transparent;
            Label.LineAlignment = StringAlignment.Near;
		}

        private bool CameraExist { 
            get{return !string.IsNullOrEmpty(CameraPath);}
        }

        Image cameraImage = null;

        protected override void Draw(Graphics g)
        {
            // The camera icon is loaded from the embedded resource once per element and reused on
            // later paints. It is drawn after the base so it sits on top, 1 pixel in from the
            // top-left corner.
            if (cameraImage == null)
                cameraImage = ImageHelper.LoadImage(GetType(), "Proizvodstvo.Plugin.Client.Resources.camera.png");
            base.Draw(g);
            if(CameraExist)
                g.DrawImage(cameraImage, new PointF(X + 1, Y + 1));
                
        }

        protected override RectangleF GetLabelBounds()
        {
            RectangleF res = base.GetLabelBounds();
            // When a camera is shown, the label moves 18 pixels right and loses 18 in width to
            // clear the icon; base X=10, Width=100 becomes X=28, Width=82.
            int lx = 0;
            if(CameraExist)
                lx = 18;
            res = new RectangleF(res.X + lx, res.Y, res.Width - lx, res.Height);
            return res;
        }

        public override void AfterUpdateData()
        {
            // Without a linked zone, nothing is laid out and base.AfterUpdateData is skipped.
            if (RabZone == null)
                return;
            base.AfterUpdateData();
            List<DynamicRabMestoDiagramItem> planList = new List<DynamicRabMestoDiagramItem>();
            foreach (var i in Document.Elements)
            {
                var item = i as DynamicRabMestoDiagramItem;
                // An item belongs here when its RabZone equals this zone, or when it has none and
                // its DefaultRabZone does.
                if (item != null && (item.RabZone == RabZone || item.RabZone == null && item.DefaultRabZone == RabZone))
                {
                    planList.Add(item);
                    item.ZoneDiagramItem = this;
                }
            }
            // Items start 25 pixels (Dist * 5) in from the top-left and go left to right with
            // 5-pixel gaps. maxRight holds the lowest bottom edge plus gap so far, and it becomes
            // the Y of the next row.
            int Dist = 5;
            float maxRight = Location.Y;
            PointF p = new PointF(Location.X + Dist * 5, Location.Y + Dist * 5);
            foreach (DynamicRabMestoDiagramItem item in planList)
            {
                // For a zone at (0,0) that is 200 wide, with 60×40 items: the first item goes to
                // (25,25) and maxRight becomes 70, and the second goes to (90,25). The third would
                // reach 155 + 60 > 200, so it wraps to (25,70).
                if (p.X + item.Size.Width > Location.X + Size.Width)
                {
                    p.Y = maxRight;
                    p.X = Location.X + Dist * 5;
                }
                item.Location =new PointF(p.X, p.Y);
                p.X = p.X + item.Size.Width + Dist;
                if (p.Y + item.Size.Height + Dist > maxRight)
                    maxRight = p.Y + item.Size.Height + Dist;
            }
        }

        public override void UpdateData()
        {
            base.UpdateData();
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);

            // Only the Guid text is stored; the row is reloaded from it on the next read of
            // RabZone.
            writer.WriteAttributeString("code", Code);
        }

        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);

            string s = reader.GetAttribute("code");
            // A missing attribute keeps the current code.
            if (s != null) Code = s;
        }
    }

    /// <summary>
    /// The conversion is for display only: a linked ObjectBase shows as its Caption. Nothing
    /// converts back from text, so the value changes only through the editor.
    /// </summary>
    public class RabZoneObjectLinkConverter : TypeConverter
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

    class RabZoneObjectLinkEditor : UITypeEditor
    {
        /// <summary>
        /// Opens the "RabZone" chapter for a single pick. OK with a selection returns the first
        /// row, and OK with none returns null, which the setter turns into a cleared link. Cancel,
        /// or a missing chapter, returns the value unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            BaseChapter chapter = Calculation.Database.Part.GetChapter("RabZone");
            if (chapter != null)
            {
                using (LinkDialog dlg = new LinkDialog(chapter, IxsafenDateTime.MaxTime))
                {
                    dlg.MultiSelect = false;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        if (dlg.SelectedRows.Count > 0)
                            value = dlg.SelectedRows[0];
                        else
                            value = null;
                    }
                }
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
