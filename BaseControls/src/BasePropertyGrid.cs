using System.Reflection;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Property grid of the program's editors.
    /// </summary>
    public class BasePropertyGrid : PropertyGrid
    {
        /// <summary>
        /// Whether the splitter between names and values has been placed by the owner.
        /// </summary>
        public bool SpliterSet { get; set; }

        private bool enabledChanging;

        /// <summary>
        /// Mono repaints a control whose Enabled changes with Refresh, and Mono's PropertyGrid.Refresh reloads the rows and
        /// selects the first; ShowDialog disables the owner form while an editor's dialog is open, so the rows are kept here.
        /// </summary>
        protected override void OnEnabledChanged(System.EventArgs e)
        {
            enabledChanging = true;
            base.OnEnabledChanged(e);
            enabledChanging = false;
        }

        /// <summary>
        /// Reloads the rows, unless only Enabled changed.
        /// </summary>
        public override void Refresh()
        {
            if (!enabledChanging)
                base.Refresh();
        }

        /// <summary>
        /// Draws the grid's tool bar.
        /// </summary>
        public ToolStripRenderer Renderer
        {
            get { return ToolStripRenderer; }
            set { ToolStripRenderer = value; }
        }

        /// <summary>
        /// Places the splitter between names and values at x pixels from the left.
        /// </summary>
        protected void SetSplitter(int x)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            Control view = null;
            foreach (FieldInfo field in typeof(PropertyGrid).GetFields(flags))
                if (field.FieldType.Name == "PropertyGridView")
                    view = field.GetValue(this) as Control;
            if (view == null) return;
            // .NET Framework moves the splitter with MoveSplitterTo; Mono keeps it as a share of the width.
            MethodInfo move = view.GetType().GetMethod("MoveSplitterTo", flags, null, new[] { typeof(int) }, null);
            PropertyInfo percent = view.GetType().GetProperty("SplitterPercent", flags);
            if (move != null) move.Invoke(view, new object[] { x });
            else if (percent != null && percent.CanWrite && view.Width > 0) percent.SetValue(view, (double)x / view.Width, null);
        }
    }
}
