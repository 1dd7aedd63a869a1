// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit: the settings of a CheckEdit.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = "Check";
        private bool allowGrayed;
        private CheckStyles checkStyle = CheckStyles.Standard;

        public override ViewInfo.BaseEditViewInfo CreateViewInfo()
        {
            return new ViewInfo.CheckEditViewInfo(this);
        }

        public override Drawing.BaseEditPainter CreatePainter()
        {
            return new Drawing.CheckEditPainter();
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; OnPropertiesChanged(); }
        }

        public bool AllowGrayed
        {
            get { return allowGrayed; }
            set { allowGrayed = value; OnPropertiesChanged(); }
        }

        public CheckStyles CheckStyle
        {
            get { return checkStyle; }
            set { checkStyle = value; OnPropertiesChanged(); }
        }

        // Check edits with the same index above -1 in one parent act as one radio group.
        public int RadioGroupIndex { get; set; } = -1;

        internal override BaseEdit CreateEditorControl()
        {
            return new CheckEdit();
        }
    }
}
