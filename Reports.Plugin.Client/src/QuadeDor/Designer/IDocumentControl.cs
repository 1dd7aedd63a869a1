namespace QuadeDor.Designer
{
    /// <summary>
    /// A control that shows a layout (the designer's sheet or the viewer's document) and repaints it.
    /// </summary>
    public interface IDocumentControl
    {
        bool IsRefreshing { get; }

        void Refresh();
    }
}
