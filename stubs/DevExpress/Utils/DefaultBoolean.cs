// Stands in for DevExpress.Utils.DefaultBoolean: a three-state boolean (true, false, or the default).
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True = 0,
        False = 1,
        Default = 2
    }
}
