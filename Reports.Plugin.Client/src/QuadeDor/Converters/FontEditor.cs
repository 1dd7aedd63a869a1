using System.Drawing;
using System.Windows.Forms;
using Calculation.Service;

namespace QuadeDor.Converters
{
    /// <summary>
    /// Edits a font whose unset parts (null) differ between the selected items; the font dialog starts from the set parts.
    /// </summary>
    public static class FontEditor
    {
        public static IxsafenFont EditFont(IxsafenFont font)
        {
            FontStyle style = (font.Bold == true ? FontStyle.Bold : 0) | (font.Italic == true ? FontStyle.Italic : 0)
                | (font.Underline == true ? FontStyle.Underline : 0) | (font.Strikeout == true ? FontStyle.Strikeout : 0);
            using (var dialog = new FontDialog())
            {
                dialog.Font = new Font(string.IsNullOrEmpty(font.Name) ? SystemFonts.DefaultFont.Name : font.Name,
                    font.Size ?? SystemFonts.DefaultFont.Size, style, font.Unit ?? GraphicsUnit.Point);
                if (dialog.ShowDialog() != DialogResult.OK) return font;
                return new IxsafenFont(dialog.Font);
            }
        }
    }
}
