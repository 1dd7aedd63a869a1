// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit: the range and step of a SpinEdit.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemSpinEdit()
        {
            Buttons.Clear();
            Buttons.AddDefault(new Controls.EditorButton(Controls.ButtonPredefines.Up));
            Buttons.AddDefault(new Controls.EditorButton(Controls.ButtonPredefines.Down));
        }

        // Both 0: no limit.
        public decimal MinValue { get; set; }

        public decimal MaxValue { get; set; }

        public decimal Increment { get; set; } = 1;

        public bool IsFloatValue { get; set; } = true;

        internal override BaseEdit CreateEditorControl()
        {
            return new SpinEdit();
        }
    }
}
