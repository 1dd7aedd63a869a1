/*
 * Shows the chapter links of a LinkTemplateList in a list box, each with its chapter's caption and
 * image, and lets the user add and remove links. Assigning Links rebuilds the rows. The buttons
 * change the assigned collection, rebuild the rows and raise Changed. A selection change refreshes
 * the buttons and raises SelectionChanged.
 */
using System;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using Calculation.Database;

namespace Calculation.Configurator.Controls
{
    /// <summary>
    /// Summary description for LinkListControl.
    /// </summary>
    public partial class LinkListControl : UserControl
    {
        LinkTemplateList links;

        public LinkListControl()
        {
            InitializeComponent();
        }

        public LinkTemplateList Links
        {
            get { return links; }
            // Setting the value rebuilds the rows at once, so the caller need not call
            // UpdateControls.
            set
            {
                links = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Ôóíêöèÿ äîáàâëåíèÿ ñâÿçè
        /// </summary>
        private void bAdd_Click(object sender, EventArgs e)
        {
            // If the dialog returns null or something other than a ChapterElement, nothing is
            // added.
            ChapterElement chapter = ChapterSelectorDlg.Execute(Database.DataSchema.Instance.ActivePart.Config.AllChapters, true) as ChapterElement;
            if (chapter != null)
            {
                LinkTemplate link = new LinkTemplate(chapter);
                Links.Add(link);
                UpdateControls();
                OnChanged();
                // The link is selected only after the rebuild, because UpdateControls clears every
                // row.
                ixsafenListBox3.SelectedValue = link;
            }
        }

        /// <summary>
        /// Îáíîâëåíèå äîñòóïíîñòè ñâÿçè
        /// </summary>
        private void UpdateStatus()
        {
            bAdd.Enabled = true;
            bRemove.Enabled = ixsafenListBox3.SelectedItem != null;
        }

        /// <summary>
        /// Îáíîâëåíèå ñïèñêà
        /// </summary>
        public void UpdateControls()
        {
            ixsafenListBox3.Items.Clear();
            // With no list assigned the box stays empty and the image collection is not cleared.
            if (Links != null)
            {
                ixsafenListBox3.Images.Images.Clear();
                foreach (var link in Links)
                {
                    // Links with no child chapter get no row, so three links with one chapter
                    // missing show two rows.
                    if (link.ChildChapter != null)
                    {
                        IxsafenListBoxItem item = new IxsafenListBoxItem(link.ChildChapter.Caption, link);
                        // The chapter image goes into the shared image collection, and the index
                        // that Add returns becomes the row's ImageIndex.
                        item.ImageIndex = ixsafenListBox3.Images.Images.Add(link.ChildChapter.Image as System.Drawing.Image, System.Drawing.Color.Transparent);
                        ixsafenListBox3.Items.Add(item);
                    }
                }
            }
            UpdateStatus();
        }

        /// <summary>
        /// Âûäàë òåêóùóþ ñâÿçü
        /// </summary>
        public LinkTemplate Selected
        {
            get { return ixsafenListBox3.SelectedValue as LinkTemplate; }
        }

        /// <summary>
        /// Ôóíêöèÿ óäàëåíèÿ ñâÿçè
        /// </summary>
        private void bRemove_Click(object sender, EventArgs e)
        {
            Links.Remove(Selected);
            UpdateControls();
            OnChanged();
        }

        /// <summary>
        /// Ôóíêöèÿ âûáîðà ñâÿçè
        /// </summary>
        private void ixsafenListBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStatus();
            OnSelectionChanged();
        }

        public event EventHandler Changed;
        public void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        public event EventHandler SelectionChanged;
        public void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }
    }
}
