/*
 * Draws a barcode item on a report page by setting up a reusable DevExpress BarCodeControl from
 * the item's text, alignment and barcode settings, then capturing that control as a metafile.
 * Paint calls SetupEditor, which creates the control on first use and copies the item's properties
 * into it on every call, so the capture shows the current values. Module, ShowText and Symbology
 * are stored as XML attributes. WriteAttributes leaves out values that match the default or the
 * template, and ReadAttributes takes missing values from the template, so the two methods must
 * stay in step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Xml;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraPrinting.BarCode.Native;

namespace QuadeDor.Items
{
    public class BarCodeItem : BaseTextItem
    {
        public BarCodeItem()
        {
            Name = "Штрихкод";
        }

        /// <summary>
        /// Created by SetupEditor on first use and then reused. Here it is only rendered into
        /// metafiles.
        /// </summary>
        private BarCodeControl editor;

        internal override Image Image
        {
            get
            {
                // The image is cached per type through GetImage and SetImage, so later items read
                // it from the cache instead of loading the resource again.
                if (image == null)
                {
                    image = GetImage(typeof(BarCodeItem));
                    if (image == null)
                    {
                        base.Image = global::Service.ImageHelper.LoadImage(GetType(), "Reports.Plugin.Resources.Bar Code.png");
                        SetImage(typeof(BarCodeItem), image);
                    }
                }
                return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }

        public override void Paint(PaintArgs e)
        {
            base.Paint(e);
            // Barcodes are drawn only in the Printing layout. Other layouts get just the base
            // rendering.
            if (e.LayoutType != LayoutType.Printing) return;
            // Nothing is drawn for an empty area or blank text, because the control would have
            // nothing to encode.
            if (GetBounds() == RectangleF.Empty 
                || string.IsNullOrWhiteSpace(Text)) return;
            
            // SetupEditor must run before the capture so the metafile shows the current text, size
            // and symbology.
            SetupEditor();
            var metafileUI = DevExpress.XtraReports.Native.XRControlPaint.GetControlImage(editor, DevExpress.XtraReports.UI.WinControlDrawMethod_Utils.UseWMPaint, DevExpress.XtraReports.UI.WinControlImageType_Utils.Metafile) as Metafile;
            var metafileReport = DevExpress.XtraReports.Native.XRControlPaint.GetControlImage(editor, DevExpress.XtraReports.UI.WinControlDrawMethod_Utils.UseWMPaint, DevExpress.XtraReports.UI.WinControlImageType_Utils.Metafile) as Metafile;
            var bounds = GetTextBounds(GetBounds());
            // For screen painting the bounds are converted from millimetres to pixels. In Print
            // mode they are used as GetTextBounds returns them.
            if (e.PaintMode != PaintMode.Print)
            {
                bounds = Page.Converter.ConvertMMToPixelsF(bounds);
            }
            // Each Paint call captures new metafiles, so they are disposed right after drawing.
            if (metafileUI != null) e.Graphics.DrawImage(metafileUI, bounds);
            if (metafileUI != null) metafileUI.Dispose();
            if (metafileReport != null) metafileReport.Dispose();

        }

        /// <summary>
        /// A value of 0 switches the control to automatic module sizing (see SetupEditor). Any
        /// other value is passed through as the module. The default is 1.
        /// </summary>
        [DisplayName("Масштаб"),
       Category("Внешний вид"),
       Description("Масштаб штрихкода")]
        public double Module
        {
            get
            {
                return module;
            }
            set
            {
                module = value;
            }
        }
        private double module = 1;

        [DisplayName("Показывать текст"),
        Category("Внешний вид"),
        Description("Показывать текст штрихкода")]
        public bool ShowText
        {
            get
            {
                return showText;
            }
            set
            {
                showText = value;
            }
        }
        private bool showText = true;

        /// <summary>
        /// The default is UPCA. In XML it is stored as the enum's integer value.
        /// </summary>
        [DisplayName("Тип штрихкода"),
        Category("Внешний вид"),
        Description("Тип штрихкода")]
        public BarCodeSymbology Symbology
        {
            get
            {
                return symbology;
            }
            set
            {
                symbology = value;
            }
        }
        BarCodeSymbology symbology = BarCodeSymbology.UPCA;

        /// <summary>
        /// The source must be a BarCodeItem. With any other type the cast yields null and the
        /// property reads throw NullReferenceException.
        /// </summary>
        protected override void CopyParams(BaseItem source)
        {
            base.CopyParams(source);
            var c = source as BarCodeItem;
            this.Module = c.Module;
            this.ShowText = c.ShowText;
            this.Symbology = c.Symbology;
        }
        /// <summary>
        /// An attribute is written only when it differs from the default, or, with a template, from
        /// the template's value, so the XML stays minimal and inherits the template value on reload.
        /// </summary>
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Without a template ShowText is only ever saved as false, since true is the default.
            if(Template == null ? ShowText == false : (Template as BarCodeItem).ShowText != ShowText) writer.WriteAttributeString("ShowText", ShowText.ToString(CultureInfo.InvariantCulture));
            // Module is compared against its default of 1. For example, 1.5 is written as "1.5"
            // with the invariant culture, so it parses back the same way on any locale.
            if (Template == null ? Module != 1 : (Template as BarCodeItem).Module != Module) writer.WriteAttributeString("Module", Module.ToString(CultureInfo.InvariantCulture));
            // Symbology is written as its integer value, which matches the int.Parse cast in
            // ReadAttributes.
            if (Template == null ? Symbology != BarCodeSymbology.UPCA : (Template as BarCodeItem).Symbology != Symbology) writer.WriteAttributeString("Symbology", ((int)Symbology).ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// A missing attribute falls back to the template's value. With no template the current
        /// value is kept, which for a new item is the field default. A present but malformed value
        /// makes the Parse calls throw FormatException.
        /// </summary>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            string val = reader.GetAttribute("ShowText");
            if (val != null) ShowText = bool.Parse(val);
            else
            {
                if (Template != null)
                {
                    ShowText = (Template as BarCodeItem).ShowText;
                }
            }
            val = reader.GetAttribute("Module");
            if (val != null) Module = double.Parse(val, CultureInfo.InvariantCulture);
            else
            {
                if (Template != null)
                {
                    Module = (Template as BarCodeItem).Module;
                }
            }
            val = reader.GetAttribute("Symbology");
            if (val != null) Symbology = (BarCodeSymbology)int.Parse(val, CultureInfo.InvariantCulture);
            else
            {
                if (Template != null)
                {
                    Symbology = (Template as BarCodeItem).Symbology;
                }
            }
        }

        /// <summary>
        /// Sets every barcode setting on the shared control at each call, so values from an earlier
        /// paint do not carry over. Horizontal alignment under Justify is the exception.
        /// </summary>
        private void SetupEditor()
        {
            if (editor == null) editor = new BarCodeControl();
            Rectangle bounds = Page.Converter.ConvertMMToPixels(GetTextBounds(GetBounds()), true);
            editor.Bounds = bounds;
            editor.Text = Text;
            // Module 0 turns on AutoModule. Otherwise, for example with Module 2, AutoModule is
            // false and the control's module is set to 2.
            editor.AutoModule = Module == 0;
            if (Module != 0) editor.Module = Module;
            editor.ShowText = ShowText;
            editor.BackColor = Color.White;
            editor.BorderStyle = BorderStyles.Default;
            switch (HorzAlign)
            {
                case HorzAlign.Left:
                    editor.HorizontalAlignment = DevExpress.Utils.HorzAlignment.Near;
                    break;
                case HorzAlign.Center:
                    editor.HorizontalAlignment = DevExpress.Utils.HorzAlignment.Center;
                    break;
                case HorzAlign.Right:
                    editor.HorizontalAlignment = DevExpress.Utils.HorzAlignment.Far;
                    break;
                // Justify has no barcode equivalent, so the control keeps whatever horizontal
                // alignment it already had.
                case HorzAlign.Justify:
                    break;
            }
            switch (VertAlign)
            {
                case VertAlign.Top:
                    editor.VerticalAlignment = DevExpress.Utils.VertAlignment.Top;
                    break;
                case VertAlign.Center:
                    editor.VerticalAlignment = DevExpress.Utils.VertAlignment.Center;
                    break;
                case VertAlign.Bottom:
                    editor.VerticalAlignment = DevExpress.Utils.VertAlignment.Bottom;
                    break;
            }
            // A new generator is created on every call, so the options set below are applied again
            // each time.
            editor.Symbology = DevExpress.XtraPrinting.BarCode.Native.BarCodeGeneratorFactory.Create(Symbology);

            // QR codes use byte mode, which can encode any text rather than only digits or
            // alphanumerics.
            if (editor.Symbology is QRCodeGenerator)
            {
                (editor.Symbology as QRCodeGenerator).CompactionMode = QRCodeCompactionMode.Byte;
            }

            // DataMatrix uses text compaction and a fixed 18x18 symbol, so the symbol size does
            // not change with the length of the text.
            if (editor.Symbology is DataMatrixGenerator)
            {
                (editor.Symbology as DataMatrixGenerator).CompactionMode = DataMatrixCompactionMode.Text;
                (editor.Symbology as DataMatrixGenerator).MatrixSize = DataMatrixSize.Matrix18x18;
            }
        }
    }
}
