// Stands in for DevExpress.XtraPrinting.Native.Helper: small string helpers.
namespace DevExpress.XtraPrinting.Native
{
    public static class Helper
    {
        public static bool IsEmpty(string s)
        {
            return string.IsNullOrEmpty(s);
        }
    }
}
