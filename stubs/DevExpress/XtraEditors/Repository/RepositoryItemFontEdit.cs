// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemFontEdit: the settings of a font name editor, a combo box of the installed families.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemFontEdit : RepositoryItemComboBox
    {
        public RepositoryItemFontEdit()
        {
            foreach (System.Drawing.FontFamily f in System.Drawing.FontFamily.Families)
                Items.Add(f.Name);
        }
    }
}
