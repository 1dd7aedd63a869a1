// Stands in for DevExpress.XtraSplashScreen.SplashFormStartPosition: where a splash or wait form appears.
namespace DevExpress.XtraSplashScreen
{
    public enum SplashFormStartPosition
    {
        Default = 0,
        Manual = 1
    }
}
