/*
 * Hosts another designer form inside this control, found by name at run time, and passes data
 * objects and change notices through to it. Setting PropName drops any loaded form and calls
 * ShowForm. ShowForm asks FormManager for a FormUserControl, docks it to fill and raises this
 * control's change notice when that form changes. Becoming visible also calls ShowForm, which
 * keeps a loaded form unless reload is true. SetObjects and SetObject shift positions by Index, so
 * the hosted form sees this element's object at position zero.
 */
using System;
using DevExpress.Utils.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using Calculation.Database.Filters;
using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
   [ToolboxBitmap(typeof(FormExternalForm), "ToolBox.Form.png")]
    public class FormExternalForm:BaseFormControl, IXtraResizableControl, ISupportInitialize, IDataFormElement, IShowElement
    {
        public FormExternalForm()
        {
          
        }
        public void ShowForm(bool reload=false)
        {
            // In the designer the hosted form is never built, so the design surface shows an empty
            // control.
            if (DesignMode)
            {          
                Controls.Clear();
            }
            else
            {
                // A form that is already loaded is kept. Only reload, or contr being cleared by
                // PropName, builds it again.
                if (contr!=null && !reload)
                    return;
                contr = Calculation.Controls.FormManager.Instance.GetFormByName(propName);
                if (contr != null)
                {
                    Controls.Clear();
                    contr.Dock = DockStyle.Fill;
                    Controls.Add(contr);
                    contr.Changed += new EventHandler(contr_Changed);
                }
                else
                {
                    // When no form matches the name, an empty filler control takes its place so
                    // the area is still drawn. contr stays null, so the data calls below do
                    // nothing.
                    Controls.Clear();
                    XtraUserControl c = new XtraUserControl();
                    c.Dock = DockStyle.Fill;                        
                    Controls.Add(c);
                }
            }
        }

        void contr_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                ShowForm(false);
        }
        FormUserControl contr;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FormUserControl FormUserControl
        {
            get { return contr; }
            set
            {
                contr = value;
            }
        }
        string propName=string.Empty;
        [DisplayName("Имя формы")]
        [Category("Данные")]
        [Editor(typeof(FormsDesigner.Controls.Converters.FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PropName
        {
            get { return propName; }
            set
            { 
                propName=value;
                // Clearing the cached form makes the ShowForm call below load the form for the new
                // name instead of returning early.
                contr = null;
                ShowForm(false);
                
            }
        }

        /// <summary>
        /// Handlers added through this interface are discarded, so layout listeners get no change
        /// notices from this control.
        /// </summary>
        event EventHandler IXtraResizableControl.Changed
        {
            add { }
            remove { }
        }

        bool IXtraResizableControl.IsCaptionVisible
        {
            get { return false; }
        }

        System.Drawing.Size IXtraResizableControl.MaxSize
        {
            get { return System.Drawing.Size.Empty; }
        }

        System.Drawing.Size IXtraResizableControl.MinSize
        {
            get { return System.Drawing.Size.Empty; }
        }

        void ISupportInitialize.BeginInit()
        {
          
        }

        void ISupportInitialize.EndInit()
        {
          
        }
        bool hidded = false;
        public bool Hidded
        {
            get
            {
                return hidded;
            }
            set
            {
                hidded = value;
            }
        }
        public void SetObjects(DBObjectList objs)
        {
            Calculation.Database.DBObjectList objs2 = new DBObjectList();
            // Copies objects from Index to the end, so the hosted form's position 0 is this
            // element's object. For Index 2 and five objects, objs[2], objs[3] and objs[4] become
            // positions 0 to 2.
            for (int i = Index; i < objs.Count; i++)
            {
                objs2.Add(objs[i]);
            }
            if (contr != null)
                contr.SetObjects(objs2);
        }
        void IDataFormElement.SetObject(DBObject obj, int index)
        {            
            // Maps the form-wide position to the hosted form's position. Index 3 with Index 2
            // gives 1, and positions before Index give negative results and are dropped.
            int index2 = index - Index;

            if (contr != null && index2 >= 0)
                contr.SetObject(obj, index2);
        }
        bool objectSetted = false;
        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }
    }

}
