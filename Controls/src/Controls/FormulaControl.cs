/*
 * Binds one text box to one named property of any object, reading and writing it through
 * TypeDescriptor, with a label showing the property's display name. SetObject finds the browsable
 * property whose name matches PropName and then calls UpdateControls to fill or clear the two
 * child controls. UpdateControls does nothing until SetObject has run at least once, so designer
 * text stays until then. Typing writes each change straight back to the object. Through
 * IDataFormElement, only the first object of a list is bound.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using Calculation.Database;
using Calculation.BaseControls;
using DevExpress.XtraGrid.Columns;
using Calculation.Controls.FormsDesigner.Controls;

namespace Calculation.Controls
{
    public class FormulaControl : UserControl, IDataFormElement,IShowElement
    {
        private object Instance;
        private PropertyDescriptor pd;
        private string propName;

        [DisplayName("Имя свойства"), Category("Данные")]
        public string PropName
        {
            get { return propName; }
            set { propName = value; }
        }

        private bool hidded = false;
        public bool Hidded
        {
            get { return hidded; }
            set { hidded = value; }
        }

        public string ScriptName { get; set; }

        public Calculation.Database.Service.EventType EventType { get; set; }

        public FormulaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns an empty string when no property matched, and also when the property value is
        /// null, because Convert.ToString gives "" for null.
        /// </summary>
        internal string GetValue()
        {
            string s = "";
            if (pd != null)
                s = Convert.ToString(pd.GetValue(Instance));
            return s;
        }
        public void SetObject(object obj)
        {
            
            try
            {
                // Set even for a null object, so UpdateControls clears the controls instead of
                // returning early.
                objectSetted = true;
                Instance = obj;
                if (Instance != null)
                {

                    PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(Instance);
                    // Reset before the search, so a descriptor from the previous object does not
                    // survive when the new type has no matching property.
                    pd = null;
                    foreach (PropertyDescriptor p in pds)
                    {
                        // The name match is exact and case-sensitive, and non-browsable properties
                        // are skipped; the first match wins.
                        if (p.Name == PropName && p.IsBrowsable)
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

        private bool objectSetted = false;
        private bool updating = false;

        public void UpdateControls()
        {
            
            if (!objectSetted)
                return;

            // Both checks are needed: the object can be non-null while no property named PropName
            // was found.
            if (Instance!=null && pd != null)
            {
                ixsafenLabel1.Text = pd.DisplayName;
                try
                {
                    string str = Convert.ToString(pd.GetValue(Instance));
                    // Setting Text raises TextChanged; the flag keeps it from writing the value
                    // back through the descriptor.
                    updating = true;
                    ixsafenTextBox1.Text = str;
                    ixsafenTextBox1.Enabled = true;
                    // Re-enables the box, which the else branch disables when nothing is bound.
                    ixsafenTextBox1.ReadOnly = false;
                }
                finally
                {
                    updating = false;
                    
                }
                

            }
            else
            {

                // The box is disabled but ReadOnly is left unchanged.
                ixsafenLabel1.Text = "";
                ixsafenTextBox1.Enabled = false;
                ixsafenTextBox1.Text = "";
            }
            

        }
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            // An empty list is ignored, leaving the previously bound object and its values on
            // screen.
            if (objs.Count > 0)
                SetObject(objs[0]);
        }

        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }

        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            // The index is ignored; the object is bound the same way as in the public SetObject.
            SetObject(obj);
        }

        private void ixsafenTextBox1_TextChanged(object sender, EventArgs e)
        {
            // The raw string is passed as is on every keystroke; no conversion to the property's
            // type happens here.
            if (!updating && pd != null && Instance != null)
                pd.SetValue(Instance, ixsafenTextBox1.Text);
        }

        private IxsafenTextBox ixsafenTextBox1;
        private IxsafenLabel ixsafenLabel1;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ixsafenTextBox1 = new IxsafenTextBox();
            this.ixsafenLabel1 = new IxsafenLabel();
            this.SuspendLayout();
            // 
            // ixsafenTextBox1
            // 
            this.ixsafenTextBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ixsafenTextBox1.Location = new System.Drawing.Point(3, 23);
            this.ixsafenTextBox1.Name = "ixsafenTextBox1";
            this.ixsafenTextBox1.Size = new System.Drawing.Size(266, 20);
            this.ixsafenTextBox1.TabIndex = 0;
            this.ixsafenTextBox1.Text = "ixsafenTextBox1";
            this.ixsafenTextBox1.TextChanged += new System.EventHandler(this.ixsafenTextBox1_TextChanged);
            // 
            // ixsafenLabel1
            // 
            this.ixsafenLabel1.Location = new System.Drawing.Point(0, 2);
            this.ixsafenLabel1.Name = "ixsafenLabel1";
            this.ixsafenLabel1.Size = new System.Drawing.Size(66, 20);
            this.ixsafenLabel1.TabIndex = 3;
            this.ixsafenLabel1.Text = "ixsafenLabel1";
            // 
            // FormulaControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.ixsafenLabel1);
            this.Controls.Add(this.ixsafenTextBox1);
            this.Name = "FormulaControl";
            this.Size = new System.Drawing.Size(272, 46);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
