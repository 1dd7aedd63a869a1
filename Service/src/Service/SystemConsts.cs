/*
 * Names five integer codes as static fields, not constants, so they can be reassigned at runtime.
 */
namespace Service
{
    public class SystemConsts
    {

        public static int CommonPart = 0;
        public static int EkonomistPart = 1;
        public static int ProizvodstvoPart = 2;
        public static int ConstructorPart = 5;
        public static int EmptyPart = -1;

        public SystemConsts()
        {
        }
    }
}
