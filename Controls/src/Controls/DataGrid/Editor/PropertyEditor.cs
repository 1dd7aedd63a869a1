/*
 * Hosts a user control inside a DevExpress editor. The control comes from Properties.EditorControl
 * whenever a ControlType is set. Setting EditValue pushes the value and Dictionary into the hosted
 * control through IEditValue. The hosted control's EditValueChanged pulls its value back and marks
 * the editor modified. For auto-height, the editor asks an IHeightAdaptable view info for its
 * height, and it raises HeightChanged whenever its properties change so the host asks again.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Calculation.Controls.DataGrid.Editor
{
    class PropertyEditor : BaseEdit, IAutoHeightControl
    {
        #region IAutoHeightControl Members

        /// <summary>
        /// Returning true tells the host to call CalcHeight instead of using a fixed row height.
        /// </summary>
        bool IAutoHeightControl.SupportsAutoHeight
        {
            // Indicates whether the UseCustomHeightForAutoHeight
            // property needs to be used to calculate the editor's height.

            get { return true; }
        }

        /// <summary>
        /// Backing delegate for the interface event; the explicit add and remove below forward to
        /// it.
        /// </summary>
        public event EventHandler heightChanged;
        event EventHandler IAutoHeightControl.HeightChanged
        {
            add { heightChanged += value; }
            remove { heightChanged -= value; }
        }

        protected void RaiseHeightChanged()
        {
            if (heightChanged != null) heightChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Before the view info is ready, or if it is not height-adaptable, the current Height is
        /// returned unchanged.
        /// </summary>
        int IAutoHeightControl.CalcHeight(GraphicsCache cache)
        {
            // Calculates the editor's required height.

            if (ViewInfo.IsReady)
            {
                DevExpress.XtraEditors.ViewInfo.IHeightAdaptable viewInfo =
                    ViewInfo as DevExpress.XtraEditors.ViewInfo.IHeightAdaptable;
                if (viewInfo != null)
                    return viewInfo.CalcHeight(cache, Width);
            }
            return Height;
        }

        #endregion

        /// <summary>
        /// Runs once, before the first instance is created, so the repository item is registered
        /// before the constructor reads Properties.
        /// </summary>
        static PropertyEditor()
        {

            PropertyGridEditorRepositoryItem.Register();
        }
        /// <summary>
        /// Fallback map, used only when neither Tag nor Properties supplies one.
        /// </summary>
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        public PropertyEditor()
        {


            // Changing ControlType later rebuilds the hosted control through UpdateControls.
            Properties.ControlTypeChanged += new EventHandler(Properties_ControlTypeChanged);

            UpdateControls();
        }

        void Properties_ControlTypeChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        private void UpdateControls()
        {

            // Clearing first means a type change replaces the old hosted control instead of adding
            // beside it. With no ControlType, the editor is left empty.
            Controls.Clear();
            if (this.Properties.ControlType == null) return;

            Controls.Add(Properties.EditorControl);

            (Properties.EditorControl as IEditValue).EditValueChanged += new EventHandler(editor_EditValueChanged);

            (Properties.EditorControl as IEditValue).SetEditValue(EditValue, Dictionary);

        }
        /// <summary>
        /// Lookup order: a repository item in Tag wins, then Properties, then the local dictionary.
        /// </summary>
        public Dictionary<string,object> Dictionary
        {
            get 
            {
                if (this.Tag is PropertyGridEditorRepositoryItem)
                    return (this.Tag as PropertyGridEditorRepositoryItem).Dictionary;
                else
                if (Properties != null) return Properties.Dictionary;
                else return dictionary;
            }
        }
        /// <summary>
        /// Writes base.EditValue instead of this.EditValue, so the value is not pushed back into
        /// the hosted control it just came from.
        /// </summary>
        void editor_EditValueChanged(object sender, EventArgs e)
        {   
            base.EditValue = (Properties.EditorControl as IEditValue).GetEditValue();
            IsModified = true;
            
        }


        #region BaseEdit
        /// <summary>
        /// The painter's DrawEditors uses this name as its key into ControlRepositories.
        /// </summary>
        public override string EditorTypeName
        {
            get
            {
                return "Custom Control";
            }
        }

        /// <summary>
        /// Hides the base Properties with a typed view. The "as" cast gives null if a different
        /// repository item type is attached. Content serialization makes the designer save the
        /// item's inner settings.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public new PropertyGridEditorRepositoryItem Properties
        {
            get { return base.Properties as PropertyGridEditorRepositoryItem; }
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            // Lets the host recalculate row height after any property change, for example a new
            // ControlType.
            RaiseHeightChanged();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Passes focus straight to the hosted control so keyboard input reaches it.
            Properties.EditorControl.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnEditorKeyPress(KeyPressEventArgs e)
        {
            base.OnEditorKeyPress(e);
        }

        protected override void OnEditorKeyDown(KeyEventArgs e)
        {
            base.OnEditorKeyDown(e);
        }

        public override void SelectAll()
        {
            base.SelectAll();
        }



        public override object EditValue
        {
            get
            {
                return base.EditValue;
            }
            set
            {
                // The value just stored is read back through the getter and sent with the current
                // Dictionary, which keeps the hosted control in sync with programmatic sets.
                base.EditValue = value;
                (Properties.EditorControl as IEditValue).SetEditValue(EditValue, Dictionary);
            }
        }

        #endregion
    }
}
