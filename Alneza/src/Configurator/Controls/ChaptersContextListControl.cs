/*
 * Lets the user choose which chapter elements belong to one ChapterContext. Setting Context fills
 * the private chapters list with every ChapterElement under Context.Chapter whose own Context
 * equals it, then redraws. Add stamps the context onto newly picked elements and Remove clears it
 * from the selected ones, so the link lives on each element and the list only mirrors it. Every
 * change ends in UpdateControls, which rebuilds the list box from chapters and calls UpdateStatus
 * last, so its button rules win.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;

namespace Calculation.Configurator.Controls
{
    public partial class ChaptersContextListControl : UserControl
    {
        private ChapterContext context;


        public ChaptersContextListControl()
        {
            InitializeComponent();
        }

        private BaseChapterList chapters = new BaseChapterList();

        private void bAdd_Click(object sender, EventArgs e)
        {
            // The dialog allows several chapters at once. Only ChapterElement instances not
            // already in chapters are taken, so picking one twice adds it once.
            BaseChapterList list = Calculation.Controls.Dialogs.ChapterSelectorDlg.ExecuteList(Part.ActivePart.Config.AllChapters, true);
            foreach (BaseChapter chapter in list)
                if (chapter is ChapterElement)
                {
                    if (!chapters.Contains(chapter))
                    {
                        // Добавление раздела
                        ((ChapterElement)chapter).Context = Context;
                        chapters.Add(chapter);
                        // This runs once per added chapter, so picking three new chapters redraws
                        // the list three times.
                        UpdateControls();
                    }
                }
        }

        private void UpdateStatus()
        {
            bAdd.Enabled = Context != null;
            // Remove needs a context and a selection.
            bRemove.Enabled = Context != null && ixsafenListBox3.SelectedItem != null;
        }

        public void UpdateControls()
        {
            if (Context != null)
            {
                ixsafenLabel1.Text = "Использующиеся разделы";

                try
                {
                    //Сохранение выбранного элемента
                    Object selectedObject = ixsafenListBox3.SelectedItem;

                    // Items and images are cleared together, and each item takes the image index
                    // returned by Add, so the indexes stay matched to the rebuilt images.
                    ixsafenListBox3.Items.Clear();
                    ixsafenListBox3.Images.Images.Clear();

                    foreach (BaseChapter chapter in chapters)
                    {
                        if (chapter != null)
                        {
                            // An empty Caption falls back to the chapter's Type as the shown text.
                            IxsafenListBoxItem newItem = new IxsafenListBoxItem(chapter.Caption != string.Empty ? chapter.Caption : chapter.Type, chapter);
                            newItem.ImageIndex = ixsafenListBox3.Images.Images.Add(chapter.Image as Image, Color.Transparent);
                            ixsafenListBox3.Items.Add(newItem);
                        }
                    }

                    //Восстановление выбранного элемента
                    ixsafenListBox3.SelectedItem = selectedObject;

                    bAdd.Enabled = true;
                    bRemove.Enabled = ixsafenListBox3.SelectedItem != null;
                }
                finally
                {
                }
            }
            else
            {
                // With no context, the label and the list are emptied and both buttons are
                // disabled.
                ixsafenLabel1.Text = "";
                ixsafenListBox3.Items.Clear();
                bAdd.Enabled = false;
                bRemove.Enabled = false;
            }

           // Runs after the branches above, so its enable rules override the values they set.
           UpdateStatus();
        }


        public ChapterContext Context
        {
            get { return context; }

            set
            {
                context = value;
                // Clearing before the null check means setting Context to null also empties the
                // list.
                chapters.Clear();

                if (Context != null)
                {
                    chapters.Clear();

                    // Only elements whose Context compares equal to this context are collected;
                    // others under the same chapter are ignored.
                    BaseChapterList allChapters = Context.Chapter.GetAllChapters();
                    foreach (BaseChapter oChapter in allChapters)
                    {
                        ChapterElement oChapterElement = oChapter as ChapterElement;
                        if (oChapterElement != null)
                        {
                            if (oChapterElement.Context == Context)
                            {
                                chapters.Add(oChapterElement);
                            }
                        }
                    }
                }
                UpdateControls();
            }
        }

        /// <summary>
        /// Handles every selected item, since the list allows extended multi-selection. Items that
        /// are not ChapterElement stay in the list.
        /// </summary>
        private void bRemove_Click(object sender, EventArgs e)
        {
            foreach (IxsafenListBoxItem item in ixsafenListBox3.SelectedItems)
            {
                BaseChapter chapter = item.Object as BaseChapter;
                if (chapter is ChapterElement)
                {
                    ((ChapterElement)chapter).Context = null;
                    chapters.Remove(chapter);
                }
            }
            UpdateControls();
        }

        private void ixsafenListBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        public event EventHandler Changed;

        /// <summary>
        /// Raises Changed with this control as sender; with no handler attached it does nothing.
        /// </summary>
        public void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}
