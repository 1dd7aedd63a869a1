/*
 * Edits one string property of an object as an ordered list of names separated by ';'. SetObject
 * finds the property on the object by reflection. UpdateControls reads the value, splits it into
 * list items and sets the button states. The add, remove and move handlers change the list, join
 * it back with GetString, write it through the descriptor, then call UpdateControls to rebuild the
 * list from the stored value. PropName must be set before SetObject, since the property lookup
 * happens only there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Configurator.Controls
{
    public partial class FormList : UserControl
    {
        string formName;

        public string FormName
        {
            get { return formName; }
            set { formName = value; }
        }

        public FormList()
        {
            InitializeComponent();
        }

        private void ixsafenButton1_Click( object sender, EventArgs e )
        {
            // The selected entry's text is used as the form name for the editor; the second
            // argument is passed as null.
            string formName = ixsafenListBox3.SelectedValue.ToString();
            Calculation.Editors.FormEditor.OpenEditor( formName, null );
        }

        private void bCard_Click( object sender, EventArgs e )
        {
            string formName = ixsafenListBox3.SelectedValue.ToString();
            // The card dialog opens only when a form with that name is found, but the list is
            // refreshed either way so it shows any value the dialog changed.
            DataForm form = Calculation.Controls.FormManager.Instance.GetDataFormByName( formName, true );

            // Проверяем наличие
            if( form != null )
            {
                Calculation.Controls.Dialogs.CardForm c = new Calculation.Controls.Dialogs.CardForm();
                c.CurrentObject = form;
                c.ShowDialog();
            }
            UpdateControls();
        }

        /// <summary>
        /// Joins the current items with ';' and no trailing separator, the inverse of the split in
        /// UpdateControls; items A, B, C give "A;B;C", and an empty list gives "".
        /// </summary>
        string GetString()
        {
            string s = "";
            for( int i = 0; i < ixsafenListBox3.Items.Count; i++ )
            {
                string n = Convert.ToString( ixsafenListBox3.Items[i] );
                if( i != 0 ) s += ";";
                s += n;
            }
            return s;
        }

        private void bAdd_Click( object sender, EventArgs e )
        {
            // The picker lists the forms chapter of the active schema part; if that chapter is
            // missing, the button does nothing.
            BaseChapter c = DataSchema.Instance.ActivePart.FindChapter( global::Service.GuidHelper.Forms );
            if( c != null )
            {
                Calculation.Controls.Dialogs.LinkDialog d = new Calculation.Controls.Dialogs.LinkDialog( c, global::Service.IxsafenDateTime.MaxTime );
                d.MultiSelect = false;
                // Multi-select is off, so only the first selected row is taken.
                if( d.ShowDialog() == DialogResult.OK && d.SelectedRows.Count > 0 )
                {
                    FormBase f = d.SelectedRows[0] as FormBase;
                    if( f != null )
                    {
                        string newValue = f.Name;
                        string s = GetString();
                        // An empty or whitespace-only current value makes the new name the whole
                        // value, so no leading ';' appears; "A;B" plus C gives "A;B;C".
                        if( s.Trim() != string.Empty )
                        {
                            newValue = s + ";" + f.Name;
                        }
                        pd.SetValue( Instance, newValue );
                        UpdateControls();
                        // After the rebuild, the last item is the name just appended, so it is
                        // selected.
                        ixsafenListBox3.SelectedIndex = ixsafenListBox3.Items.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Установить выбранный объект
        /// </summary>
        /// <param name="obj"></param>
        internal void SetObject( object obj )
        {
            try
            {
                Instance = obj;
                if( Instance != null )
                {
                    // Only a browsable property whose name equals PropName is accepted; with no
                    // match pd stays null and UpdateControls shows the empty state.
                    PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties( Instance );
                    pd = null;
                    foreach( PropertyDescriptor p in pdc )
                    {
                        if( p.Name == PropName && p.IsBrowsable )
                        {
                            pd = p;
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

        /// <summary>
        /// обновить статус
        /// </summary>
        void UpdateStatus()
        {
            // Down is disabled on the last item and up on the first, so the move handlers never
            // index outside the list.
            bCard.Enabled = ( ixsafenListBox3.SelectedItem != null );
            bAdd.Enabled = true;
            bRemove.Enabled = ( ixsafenListBox3.SelectedItem != null );
            bDown.Enabled = ixsafenListBox3.SelectedItem != null && ( ixsafenListBox3.SelectedIndex != ixsafenListBox3.Items.Count - 1 );
            bUp.Enabled = ixsafenListBox3.SelectedItem != null && ixsafenListBox3.SelectedIndex != 0;
        }

        /// <summary>
        /// Обновить данные на контроле
        /// </summary>
        public void UpdateControls()
        {
            if( Instance != null && pd != null )
            {
                ixsafenLabel1.Text = pd.DisplayName;
                ixsafenLabel1.ToolTip = pd.Description;
                try
                {
                    // Запоминаем текущее значение
                    object obj = ixsafenListBox3.SelectedItem;

                    string s = Convert.ToString( pd.GetValue( Instance ) );
                    ixsafenListBox3.Items.Clear();
                    // An empty value still splits into one empty item, and "A;B" gives two items.
                    string[] st = s.Split( ';' );
                    if( st != null )
                    {
                        foreach( string n in st )
                        {
                            ixsafenListBox3.Items.Add( n );
                        }
                    }
                    ixsafenListBox3.SelectedItem = obj;
                    // These states are only provisional: UpdateStatus, called at the end, sets the
                    // card, add and remove buttons again from the current selection.
                    bCard.Enabled = s != string.Empty;
                    bAdd.Enabled = true;
                    bRemove.Enabled = ( s != null );
                }
                finally
                {
                }
            }
            else
            {
                ixsafenLabel1.Text = "";
                ixsafenListBox3.Items.Clear();
                bCard.Enabled = false;
                // UpdateStatus still sets the add button to enabled after this branch.
                bAdd.Enabled = false;
                bRemove.Enabled = false;
            }
            UpdateStatus();
        }

        string propName;

        /// <summary>
        /// Название свойства для редактирования
        /// </summary>
        [DisplayName( "Имя свойства" )]
        [Category( "Данные" )]
        public string PropName
        {
            get { return propName; }
            set { propName = value; }
        }

        /// <summary>
        /// Объект свойства для редактирования
        /// </summary>
        object Instance;

        /// <summary>
        /// Дескриптор свойства для редактирования
        /// </summary>
        PropertyDescriptor pd;

        private void bRemove_Click( object sender, EventArgs e )
        {
            // The remaining items are joined and written back, then the list is rebuilt from the
            // stored value.
            ixsafenListBox3.Items.Remove( ixsafenListBox3.SelectedItem );
            string s = GetString();
            pd.SetValue( Instance, s );
            UpdateControls();
        }

        private void bDown_Click( object sender, EventArgs e )
        {
            // Swaps the selected item with the next one; with A;B;C and B selected at index 1, the
            // value becomes A;C;B and index 2 is selected.
            int index = ixsafenListBox3.SelectedIndex;
            object item = ixsafenListBox3.SelectedItem;
            ixsafenListBox3.Items.RemoveAt( index );
            ixsafenListBox3.Items.Insert( index + 1, item );
            string s = GetString();
            pd.SetValue( Instance, s );
            UpdateControls();
            // The selection is set after UpdateControls because the rebuild clears and refills the
            // items.
            ixsafenListBox3.SelectedIndex = index + 1;
        }

        private void bUp_Click( object sender, EventArgs e )
        {
            // Mirror of the down move; with A;B;C and B selected, the value becomes B;A;C and
            // index 0 is selected.
            int index = ixsafenListBox3.SelectedIndex;
            object item = ixsafenListBox3.SelectedItem;
            ixsafenListBox3.Items.RemoveAt( index );
            ixsafenListBox3.Items.Insert( index - 1, item );
            string s = GetString();
            pd.SetValue( Instance, s );
            UpdateControls();
            ixsafenListBox3.SelectedIndex = index - 1;
        }

        private void ixsafenListBox3_SelectedIndexChanged( object sender, EventArgs e )
        {
            // A change of selection refreshes only the button states, not the list contents.
            UpdateStatus();
        }

        public event EventHandler Changed;
        /// <summary>
        /// Raises Changed with this control as sender; none of the handlers here call it.
        /// </summary>
        public void OnChanged()
        {
            if( Changed != null ) Changed.Invoke( this, EventArgs.Empty );
        }
    }
}
