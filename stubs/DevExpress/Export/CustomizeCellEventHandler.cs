// Stands in for DevExpress.Export.CustomizeCellEventHandler: the handler that customizes one exported cell.
namespace DevExpress.Export
{
    public delegate void CustomizeCellEventHandler(CustomizeCellEventArgs e);
}
