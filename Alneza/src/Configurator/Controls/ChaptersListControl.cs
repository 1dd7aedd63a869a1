/*
 * Edits one string property of any object as a list of chapters. SetObject stores the object and
 * finds its browsable property named PropName through TypeDescriptor, so PropName must be set
 * before SetObject is called. UpdateControls reads the value, splits it on ';', resolves each
 * piece with Part.GetChapter and lists the chapters found. Add and Remove change the list box,
 * rebuild the string from the listed chapters with GetString, write it back through the descriptor
 * and reload from it. The Chapters property only stores a string that no other member here reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;

namespace Calculation.Configurator.Controls
{
    public partial class ChaptersListControl : UserControl
    {
        private string chapters;

        public ChaptersListControl()
        {
            InitializeComponent();


        }

        public string Chapters
        {
            get { return chapters; }
            set { chapters = value; }
        }

        /// <summary>
        /// Joins the Type of each listed chapter in list order with ';' between them. Types "A" and
        /// "B" give "A;B", and an empty list gives "".
        /// </summary>
        private String GetString()
        {
            String result = "";
            for (int i = 0; i < ixsafenListBox3.Items.Count; i++)
            {
                String str = Convert.ToString(((ixsafenListBox3.Items[i] as IxsafenListBoxItem).Object as BaseChapter).Type);
                if (i != 0)
                    result += ";";
                result += str;
            }
            return result;
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            // Single selection. A null result, such as a cancelled dialog, changes nothing.
            // Duplicates are not checked, so picking "A" twice stores "A;A".
            BaseChapter chapter = Calculation.Controls.Dialogs.ChapterSelectorDlg.Execute(Part.ActivePart.Config.AllChapters, true);
            if (chapter != null)
            {   
                    IxsafenListBoxItem newItem = new IxsafenListBoxItem(chapter.Caption != string.Empty ? chapter.Caption : chapter.Type, chapter);
                    ixsafenListBox3.Items.Add(newItem);
                    String str = GetString();
                    // The value must be written before UpdateControls, because UpdateControls
                    // rebuilds the list from the property and would drop the new item otherwise.
                    pd.SetValue(Instance, str);
                    UpdateControls();
            }

        }

        internal void SetObject(Object obj)
        {
            try
            {
                Instance = obj;
                if (Instance != null)
                {
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(Instance);
                    // Reset before the search so that an object without a matching property leaves
                    // pd null, which disables the control.
                    pd = null;
                    foreach (PropertyDescriptor item in props)
                    {
                        // Needs an exact name match on a browsable property. The first match wins.
                        if (item.Name == PropName && item.IsBrowsable)
                        {
                            pd = item;
                            break;
                        }
                    }

                    UpdateControls();
                }
                else
                {
                    Instance = null;
                    pd = null;
                    UpdateControls();
                }
            }
            finally
            {
            }
        }

        private void UpdateStatus()
        {
            bAdd.Enabled = Instance != null && pd != null;
            // Remove is available only with a bound property and a selection.
            bRemove.Enabled = Instance != null && pd != null && ixsafenListBox3.SelectedItem != null;
        }

        public void UpdateControls()
        {
            if (Instance != null && pd != null)
            {
                ixsafenLabel1.Text = pd.DisplayName;

                try
                {
                    //Сохранение выбранного элемента
                    Object selectedObject = ixsafenListBox3.SelectedItem;
                    // A null property value becomes an empty string here.
                    String val =Convert.ToString(pd.GetValue(Instance));
                    ixsafenListBox3.Items.Clear();
                    String[] list = val.Split(new Char[]{';'});
                    if (list!=null)
                    {
                        ixsafenListBox3.Images.Images.Clear();
                        foreach (String item in list)
                        {
                            // Pieces for which GetChapter returns null are not shown. They stay in
                            // the stored string until the next Add or Remove rewrites it from the
                            // listed chapters only.
                            BaseChapter chapter = Part.GetChapter(item);
                            if (chapter != null)
                            {
                                IxsafenListBoxItem newItem = new IxsafenListBoxItem(chapter.Caption != string.Empty ? chapter.Caption : chapter.Type, chapter);
                                newItem.ImageIndex = ixsafenListBox3.Images.Images.Add(chapter.Image as Image, Color.Transparent);
                                ixsafenListBox3.Items.Add(newItem);
                            }
                        }
                    }

                    //Восстановление выбранного элемента
                    ixsafenListBox3.SelectedItem = selectedObject;

                    bAdd.Enabled = true;
                    // This value is overridden by the UpdateStatus call at the end.
                    bRemove.Enabled = val!=null;
                }
                finally
                {
                }
            }
            else
            {
                ixsafenLabel1.Text = "";
                ixsafenListBox3.Items.Clear();
                bAdd.Enabled = false;
                bRemove.Enabled = false;
            }
            UpdateStatus();
        }

        private String propName;
        [DisplayName("Имя свойства"), Category("Данные")]
        public String PropName
        {
            get { return propName; }
            set { propName = value; }
        }

        private void bRemove_Click(object sender, EventArgs e)
        {
            // Removes only the single selected item, then writes and reloads the string as Add
            // does.
            ixsafenListBox3.Items.Remove(ixsafenListBox3.SelectedItem);
            String str = GetString();
            pd.SetValue(Instance, str);
            UpdateControls();
        }

        private void ixsafenListBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        public event EventHandler Changed;

        public void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// This is the edited object, and pd is PropName's descriptor on it. Both are null when no
        /// object or no matching property is set.
        /// </summary>
        private Object Instance;
        private PropertyDescriptor pd;
    }
}
