namespace QuadeDor.Designer
{
    /// <summary>
    /// A document control of the viewer, which can show numbers unrounded.
    /// </summary>
    public interface IViewDocumentControl
    {
        bool IsShowRealNumber { get; set; }
    }
}
