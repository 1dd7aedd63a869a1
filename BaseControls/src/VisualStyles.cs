namespace Calculation.BaseControls
{
    /// <summary>
    /// How an IxsafenSplitter draws its grip.
    /// </summary>
    public enum VisualStyles
    {
        Mozilla,
        Windows2000
    }
}
