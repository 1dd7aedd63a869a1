/*
 * A nine-button alignment picker. Every button's Click goes to one handler, which raises Selected
 * with the button's Tag code (such as "NW" or "C") in TableSizeEventArgs.Name.
 */
using System;
using System.Windows.Forms;
using Calculation.BaseControls;

namespace QuadeDor.ToolStrip
{
    public delegate void TableSizeSelectedEventHandler(object sender, TableSizeEventArgs e);

    public partial class AlignControl : UserControl
    {
        public AlignControl()
        {
            InitializeComponent();
        }

        private void alnezaButton1_Click(object sender, EventArgs e)
        {
            // Every button must have a non-null Tag, or ToString throws here.
            OnSelected(new TableSizeEventArgs((sender as Control).Tag.ToString()));
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected virtual void OnSelected(TableSizeEventArgs e)
        {
            if (Selected != null)
                Selected(this, e);
        }

        public event TableSizeSelectedEventHandler Selected;
    }

    public class TableSizeEventArgs : EventArgs
    {
        private string name;

        public TableSizeEventArgs(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
