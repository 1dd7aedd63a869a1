namespace Calculation.BaseControls
{
    public delegate void IxsafenTreeViewCancelEventHandler(object sender, IxsafenTreeViewCancelEventArgs e);
}
