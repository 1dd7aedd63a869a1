/*
 * A check-edit repository item whose GetEvent uses reflection to get the delegate list subscribed
 * to its edit-value-changed event. The two Raise overrides only call the base methods.
 */
using System;
using DevExpress.XtraEditors.Repository;
using System.Reflection;
using DevExpress.XtraEditors.Mask;

namespace Calculation.Controls.DataGrid.Editor
{
    class IxsafenRepositoryItemCheckEdit : RepositoryItemCheckEdit
    {
        public EventHandler GetEvent()
        {
            // The field's value is the key under which the handlers are stored in the Events list.
            FieldInfo infoField = this.GetType().GetField("editValueChanged", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);

            if (infoField != null)
            {
                object BaseEditObject = infoField.GetValue(this);
                return (EventHandler)Events[BaseEditObject];
            }
            // Returns null when the field is not found on the runtime type. It can also return
            // null when no handler is stored under the key.
            return null;
        }
        protected override void RaiseEditValueChanged(EventArgs e)
        {
            base.RaiseEditValueChanged(e);
         

        }
        protected override void RaiseEditValueChangedCore(EventArgs e)
        {
            base.RaiseEditValueChangedCore(e);
          
        }
        
    }
}
