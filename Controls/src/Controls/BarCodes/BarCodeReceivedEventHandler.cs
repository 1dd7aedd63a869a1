/*
 * Handler signature receiving the scanned barcode as one string.
 */
namespace Calculation.Controls.BarCodes
{
    public delegate void BarCodeReceivedEventHandler(string barcode);
}
