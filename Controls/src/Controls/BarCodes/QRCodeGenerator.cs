/*
 * Renders text as a QR code or GS1 DataMatrix bitmap of a requested size. Each method configures a
 * temporary DevExpress BarCodeControl, paints it to an image and disposes the control. The
 * returned bitmap belongs to the caller.
 */
using System;
using DevExpress.XtraPrinting.BarCode;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting.BarCode.Native;

namespace Calculation.Controls.BarCodes
{
    // https://docs.devexpress.com/WindowsForms/DevExpress.XtraEditors.BarCodeControl
    public class QRCodeGenerator
    {
        /// <summary>
        /// AutoModule fits the module size to the requested control size. Byte compaction is chosen
        /// so the text is encoded as bytes instead of numeric or alphanumeric modes.
        /// </summary>
        public System.Drawing.Bitmap GenerateQRCode(string text, System.Drawing.Size size)
        {
            DevExpress.XtraEditors.BarCodeControl qr = new DevExpress.XtraEditors.BarCodeControl();

            qr.Size = size;
            qr.Text = text;
            qr.AutoModule = true;
            qr.ShowText = false;

            qr.Symbology = new DevExpress.XtraPrinting.BarCode.QRCodeGenerator();

            (qr.Symbology as DevExpress.XtraPrinting.BarCode.QRCodeGenerator).CompactionMode = DevExpress.XtraPrinting.BarCode.QRCodeCompactionMode.Byte;

          
            // The painted image is cast with as, so a result that is not a Bitmap comes back as
            // null.
            System.Drawing.Bitmap newImage = XRControlPaint.GetControlImage(qr,
              WinControlDrawMethod_Utils.Default, WinControlImageType_Utils.Bitmap) as System.Drawing.Bitmap;
            qr.Dispose();



            return newImage;
        }

        /// <summary>
        /// Produces a GS1 DataMatrix with a white background. Text compaction and a fixed 18x18
        /// symbol size are applied only when the factory returns a DataMatrixGenerator; otherwise
        /// its defaults stay in place.
        /// </summary>
        public System.Drawing.Bitmap GenerateDataMatrix(string text, System.Drawing.Size size)
        {
            DevExpress.XtraEditors.BarCodeControl barCode = new DevExpress.XtraEditors.BarCodeControl();

            barCode.Size = size;
            barCode.Text = text;
            barCode.AutoModule = true;

            barCode.ShowText = false;
            barCode.BackColor = System.Drawing.Color.White;

            barCode.Symbology = BarCodeGeneratorFactory.Create(BarCodeSymbology.DataMatrixGS1);

            var dm = (barCode.Symbology as DevExpress.XtraPrinting.BarCode.DataMatrixGenerator);

            if (dm != null)
            {
                dm.CompactionMode = DevExpress.XtraPrinting.BarCode.DataMatrixCompactionMode.Text;
                dm.MatrixSize = DevExpress.XtraPrinting.BarCode.DataMatrixSize.Matrix18x18;
            }

            System.Drawing.Bitmap newImage = XRControlPaint.GetControlImage(barCode,
              WinControlDrawMethod_Utils.Default, WinControlImageType_Utils.Bitmap) as System.Drawing.Bitmap;
            // The control is disposed only after its image has been captured.
            barCode.Dispose();

            return newImage;
        }
    }
}
