// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemTextEdit: the settings of a TextEdit.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;
        private char passwordChar;
        private CharacterCasing characterCasing = CharacterCasing.Normal;

        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; OnPropertiesChanged(); }
        }

        public char PasswordChar
        {
            get { return passwordChar; }
            set { passwordChar = value; OnPropertiesChanged(); }
        }

        public CharacterCasing CharacterCasing
        {
            get { return characterCasing; }
            set { characterCasing = value; OnPropertiesChanged(); }
        }

        public MaskProperties Mask { get; } = new MaskProperties();

        // The mask's format string, as older designer code sets it.
        public string EditMask
        {
            get { return Mask.EditMask; }
            set { Mask.EditMask = value; }
        }

        // An image for the front of the text (kept with the settings; the stand-in's editors show the text only).
        public Image ContextImage { get; set; }

        public BorderStyles BorderStyle { get; set; }

        // With UseMaskAsDisplayFormat the value is shown in the mask's format.
        public override string GetDisplayText(object editValue)
        {
            System.IFormattable f = editValue as System.IFormattable;
            if (Mask.UseMaskAsDisplayFormat && f != null && !string.IsNullOrEmpty(Mask.EditMask)) return f.ToString(Mask.EditMask, null);
            return base.GetDisplayText(editValue);
        }
    }
}
