// Stands in for DevExpress.XtraEditors.Mask.MaskProperties: the input mask of a text editor.

namespace DevExpress.XtraEditors.Mask
{
    public class MaskProperties
    {
        public MaskType MaskType { get; set; }

        public string EditMask { get; set; } = string.Empty;

        public bool UseMaskAsDisplayFormat { get; set; }

        public bool IgnoreMaskBlank { get; set; } = true;

        public bool SaveLiteral { get; set; } = true;
    }
}
