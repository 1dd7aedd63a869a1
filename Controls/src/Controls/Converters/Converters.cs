/*
 * Drop-down editors for two timestamp properties in the property grid. Each EditValue shows a
 * CreationTimeUI picker through the grid's IWindowsFormsEditorService, waits for the drop-down to
 * close, and returns the picked time. CreationTimeEditor also loads the sibling versions of the
 * edited object from the database and rejects a time outside its neighbours' creation times.
 * ChangedTimeEditor offers the drop-down only to objects that carry the Changed flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Interfaces;
using Service;

namespace Calculation.Controls.Converters
{
    internal class CreationTimeEditor : UITypeEditor
    {
        public override bool IsDropDownResizable { get { return base.IsDropDownResizable; } }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Convert.ToDateTime returns DateTime.MinValue for null, and the picker's Value setter
            // rejects that as below its MinDate, so the next line substitutes the current time.
            DateTime temp = Convert.ToDateTime(value);
            if (value == null) temp = IxsafenDateTime.CurrentTime;
            
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Uses custom control to display text:
            CreationTimeUI ui = new CreationTimeUI(edSvc);
            ui.Value = temp;
            // DropDownControl blocks until the drop-down closes, so the next line reads the user's
            // final choice.
            edSvc.DropDownControl(ui);
            temp = ui.Value;

            // Реализуем проверку наличия версий в корректных временных отрезках
            ObjectBase ob = context.Instance as ObjectBase;
            if (ob != null)
            {
                ObjectBase prevObject = null;
                ObjectBase nextObject = null;
                // For the first version no rows are loaded, so both neighbours stay null and no
                // range check applies.
                if (ob.Version != VersionType.First)
                {                
                    ObjectBaseList objList = DatabaseHelper.Connector.LoadRows(ob.ProductId, Guid.Empty, ob.PartId, 0, ObjectType.Template, ob.Chapter);
                    foreach (ObjectBase obj in objList)
                    {
                        // Example: editing version 3 matches rows with versions 2 and 4. The new
                        // time must then be strictly later than version 2's creation time and
                        // strictly earlier than version 4's.
                        if (obj.Version == ob.Version - 1) prevObject = obj;
                        if (obj.Version == ob.Version + 1) nextObject = obj;
                    }
                }
                if (prevObject != null && temp <= prevObject.CreationTime) throw new Exception("Значение меньше времени создания предыдущей версии");
                if (nextObject != null && temp >= nextObject.CreationTime) throw new Exception("Значение больше времени создания следующей версии");
            }
            return temp;
        }
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }
    }

    public class ChangedTimeEditor : UITypeEditor
    {
        public override bool IsDropDownResizable { get { return base.IsDropDownResizable; } }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // No null substitution happens here, so the value must be a boxed DateTime.
            DateTime temp = (DateTime)value;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Uses custom control to display text:
            CreationTimeUI ui = new CreationTimeUI(edSvc);
            ui.Value = temp;
            edSvc.DropDownControl(ui);
            temp = ui.Value;

            ObjectBase ob = context.Instance as ObjectBase;
            if (ob != null)
            {
                
            }
            return temp;
        }
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            ObjectBase ob = context.Instance as ObjectBase;
            if (ob != null)
            {
                // Without the Changed flag there is no edit button, so the timestamp is read-only
                // in the grid. Instances that are not ObjectBase get the base style.
                if ((ob.FlagExist(ObjectFlags.Changed)))
                    return UITypeEditorEditStyle.DropDown;
                else
                   return UITypeEditorEditStyle.None;
            }
            return base.GetEditStyle(context);
        }
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }
    }

}
