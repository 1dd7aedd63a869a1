// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit: the settings of a picture cell (the image's place in the cell).
using System.Drawing;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public ContentAlignment PictureAlignment { get; set; } = ContentAlignment.MiddleCenter;

        // A picture has no text.
        public override string GetDisplayText(object editValue)
        {
            return editValue is Image || editValue is byte[] ? string.Empty : base.GetDisplayText(editValue);
        }
    }
}
