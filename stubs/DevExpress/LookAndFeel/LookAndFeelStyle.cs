// Stands in for DevExpress.LookAndFeel.LookAndFeelStyle: the painting style of a look and feel.
namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle
    {
        Flat,
        UltraFlat,
        Style3D,
        Office2003,
        Skin
    }
}
