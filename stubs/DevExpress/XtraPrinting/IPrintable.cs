// Stands in for DevExpress.XtraPrinting.IPrintable: a control a PrintableComponentLink can print.
namespace DevExpress.XtraPrinting
{
    public interface IPrintable : System.ComponentModel.IComponent
    {
    }
}
