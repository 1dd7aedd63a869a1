namespace Calculation.BaseControls
{
    /// <summary>
    /// Shows and hides the wait form; registered in ServiceProvider.
    /// </summary>
    public interface IWaitProvider
    {
        object Form { get; set; }

        bool Visible { get; set; }

        void ShowWaitForm(bool fadeIn, string caption = "");

        void HideWaitForm(bool fadeOut);
    }
}
