namespace Calculation.Controls
{
    /// <summary>
    /// Splitter whose grip hides and shows ControlToHide, with the grip styles of Controls.
    /// </summary>
    public class CollapsibleSplitter : Calculation.BaseControls.IxsafenSplitter
    {
        private VisualStyles visualStyle = VisualStyles.Mozilla;

        /// <summary>
        /// Mozilla draws the dotted grip; every other style draws the raised bar.
        /// </summary>
        public new VisualStyles VisualStyle
        {
            get { return visualStyle; }
            set
            {
                visualStyle = value;
                base.VisualStyle = value == VisualStyles.Mozilla ? Calculation.BaseControls.VisualStyles.Mozilla : Calculation.BaseControls.VisualStyles.Windows2000;
                Invalidate();
            }
        }
    }
}
