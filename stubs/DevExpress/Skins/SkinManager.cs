// Stands in for DevExpress.Skins.SkinManager: switches skinned form borders on for the program.
namespace DevExpress.Skins
{
    public class SkinManager
    {
        public static bool AllowFormSkins { get; private set; }

        public static void EnableFormSkins()
        {
            AllowFormSkins = true;
        }
    }
}
