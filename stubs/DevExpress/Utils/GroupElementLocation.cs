// Stands in for DevExpress.Utils.GroupElementLocation: where header elements stand relative to a group's caption text.
namespace DevExpress.Utils
{
    public enum GroupElementLocation
    {
        Default,
        BeforeText,
        AfterText
    }
}
