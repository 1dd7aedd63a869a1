namespace Calculation.BaseControls
{
    public delegate void IxsafenTreeViewEventHandler(object sender, IxsafenTreeViewEventArgs e);
}
