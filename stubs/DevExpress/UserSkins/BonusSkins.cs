// Stands in for DevExpress.UserSkins.BonusSkins: registers the extra skin set for the program.
namespace DevExpress.UserSkins
{
    public class BonusSkins
    {
        public static bool Registered { get; private set; }

        public static void Register()
        {
            Registered = true;
        }
    }
}
