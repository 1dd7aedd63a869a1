namespace Calculation.Editors
{
    /// <summary>
    /// Marks the control a document editor shows a document in.
    /// </summary>
    public interface IViewer
    {
    }
}
