/*
 * Edits a TimeSpan as two spin boxes, whole hours and minutes. SetEditValue takes the value plus a
 * dictionary whose "Descriptor" and "Object" entries pass through SetObject into UpdateControls,
 * which copies the span into the spins under a change lock. When the user turns either spin, its
 * handler rebuilds Val from both spins and raises EditValueChanged. GetEditValue then returns that
 * rebuilt value. UpdateControls does nothing while the control is hidden and runs again from
 * OnVisibleChanged once it is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Calculation.Database;
using Service;

namespace Calculation.Controls.DataGrid.Editor
{
    public class TimeSpanGridEditorControl : UserControl, IEditValue
    {
        System.Drawing.Image buttonIm = null;
        protected PropPropertyDescriptor pd;
        internal object obj;
        public object Val;
        string propName;

        GridEditorDescriptorContext context;
        /// <summary>
        /// Nesting counter behind LockChanged/UnLockChanged. While it is above zero, the spin
        /// handlers ignore the EditValueChanged events that programmatic writes cause.
        /// </summary>
        int lockedChange = 0;

        internal bool LockButton;
        internal Timer Timer;
        private DevExpress.XtraEditors.SpinEdit numericHours;
        private DevExpress.XtraEditors.SpinEdit numericMinites;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        bool needChanged = false;
        private System.ComponentModel.IContainer components = null;

        public TimeSpanGridEditorControl()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                if (!DesignMode && ServiceManager.Instance != null && ServiceManager.Instance.MainForm != null)
                {

                }

            }
            buttonIm = ImageLoader.LoadImage("bullet_arrow_down.png");
        }
        /// <summary>
        /// Val and the context are set only when both obj and the pd argument are non-null. The
        /// check tests the argument, so a descriptor that is not a PropPropertyDescriptor still
        /// stores Val, but this.pd is null and UpdateControls disables both spins.
        /// </summary>
        internal void SetObject(object obj, PropertyDescriptor pd, object value)
        {
            try
            {

                this.obj = obj;
                this.pd = pd as PropPropertyDescriptor;
                if (obj != null)
                {

                    if (pd != null)
                    {
                        Val = value;

                        context = new GridEditorDescriptorContext(obj, pd);
                    }
                    else
                    {

                    }

                    UpdateControls();
                }
                else
                {
                    this.obj = null;
                    this.pd = null;
                    UpdateControls();

                }

            }
            finally
            {
            }

        }
        


        /// <summary>
        /// Copies Val back into the spins before repainting, so outside changes to EditValue become
        /// visible.
        /// </summary>
        public override void Refresh()
        {
            UpdateControls();
           
            base.Refresh();
        }

        public PropPropertyDescriptor PropertyDescriptor
        {
            get
            {
                return pd;
            }
            set
            {
                pd = value;
            }
        }

        public object Object
        {
            get
            {
                return obj;
            }
            set
            {
                obj = value;
            }
        }

        public string PropName
        {
            get
            {
                return propName;
            }
            set
            {
                propName = value;
            }
        }

        
        public void UpdateControls()
        {

            // A hidden control is not filled here; OnVisibleChanged calls this again when it is
            // shown.
            if (!this.Visible) return;

            // Writing numericHours.Value and numericMinites.Value fires their EditValueChanged
            // handlers; without the lock they would rebuild Val and raise OnChanged for a value
            // the user never edited.
            LockChanged();
            try
            {
                if (pd != null)
                {

                    if (Val is TimeSpan)
                    {
                        TimeSpan ts = (TimeSpan)Val;
                        numericHours.Enabled = true;
                        numericMinites.Enabled = true;
                        
                        // TotalHours includes days and is truncated toward zero, while Minutes is
                        // the minute component. For example, 1 day 2:30:45 shows 26 h and 30 m,
                        // and the 45 seconds are not shown.
                        numericHours.Value = (int)ts.TotalHours;
                        numericMinites.Value = ts.Minutes;
                    }
                    else
                    {
                        // A null or non-TimeSpan value leaves nothing to edit, so both spins are
                        // disabled and blanked.
                        numericHours.Enabled = false;
                        numericMinites.Enabled = false;

                        numericHours.ResetText();
                        numericMinites.ResetText();
                    }


                    // Both spins follow the descriptor's read-only flag. They stay enabled so the
                    // value remains visible.
                    numericHours.Properties.ReadOnly = this.pd.IsReadOnly;
                    this.numericMinites.Properties.ReadOnly = this.pd.IsReadOnly;
                   
                }
                else
                {
                    numericHours.Enabled = false;
                    numericMinites.Enabled = false;

                    numericHours.ResetText();
                    numericMinites.ResetText();
                }
                    


            }
            finally
            {
                UnLockChanged();
            }
        }

        void SetImage()
        {

        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible) UpdateControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

        }

        public void OnChanged()
        {
            if (EditValueChanged == null) return;
            EditValueChanged(this, EventArgs.Empty);
        }
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

        }
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }
        private void bAction_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Makes the 200 ms timer one-shot: the first tick stops it and clears LockButton.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            Timer.Stop();
            LockButton = false;
        }

        private void textBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }

        private void textBox_EditValueChanged(object sender, EventArgs e)
        {

            // Only records that an edit happened. The flag is set only for changes made outside
            // the lock while an object is bound.
            if (!IsLockedChanged && obj != null)
                needChanged = true;

        }


        /// <summary>
        /// Calls nest, and each LockChanged needs one UnLockChanged. UnLockChanged never lets the
        /// counter go below zero, so an extra unlock is harmless.
        /// </summary>
        public void LockChanged()
        {
            lockedChange++;
        }
        public void UnLockChanged()
        {
            if (lockedChange > 0)
                lockedChange--;
        }

        public bool IsLockedChanged
        {
            get
            {
                return lockedChange > 0;
            }
        }

        /// <summary>
        /// The setter only stores the value. The spins show it only after UpdateControls, Refresh
        /// or SetEditValue runs.
        /// </summary>
        public object EditValue
        {
            get
            {
                return Val;
            }
            set
            {
                Val = value;
            }

        }

        public Dictionary<string, object> Dictionary
        {
            get
            {
                return dictionary;
            }
            set
            {
                dictionary = value;
            }

        }

        public event EventHandler EditValueChanged;



        /// <summary>
        /// The dictionary must not be null, because ContainsKey is called on it directly. A missing
        /// key, or a descriptor of the wrong type, leaves pd or obj null, and SetObject then
        /// disables the spins.
        /// </summary>
        public void SetEditValue(object val, Dictionary<string, object> dictionary)
        {
            this.EditValue = val;
            this.Dictionary = dictionary;

            if (dictionary.ContainsKey("Descriptor"))
            {
                pd = dictionary["Descriptor"] as PropPropertyDescriptor;
            }
            else
                pd = null;

            if (dictionary.ContainsKey("Object"))
                obj = dictionary["Object"];
            else
            {
                obj = null;
            }

            SetObject(obj, pd, val);

        }

        public object GetEditValue()
        {
            return EditValue;
        }

       

        /// <summary>
        /// Reads the bound property's current value on obj through the descriptor. This throws
        /// NullReferenceException when no descriptor is set, and yields null when the value is not
        /// an ObjectBase.
        /// </summary>
        [Browsable(false)]
        ObjectBase ObjectBase
        {
            get
            {
                return PropertyDescriptor.GetValue(obj) as ObjectBase;
            }
        }
        /// <summary>
        /// The "UseCachedObject" entry must exist and hold a bool. A missing key throws
        /// KeyNotFoundException, and an entry of another type fails the unboxing cast.
        /// </summary>
        public bool UseCachedObject
        {
            get
            {
                return (bool)this.Dictionary["UseCachedObject"];
            }
        }
        /// <summary>
        /// Minutes field changed. The new span is built from both fields. When Val is not a
        /// TimeSpan, nothing changes and no event is raised. Minutes above 59 carry into hours
        /// through the TimeSpan constructor.
        /// </summary>
        private void spinEdit2_EditValueChanged(object sender, EventArgs e)
        {
            if (!IsLockedChanged && obj != null)
            {
                if (!(Val is TimeSpan))
                    return;
                // The previous span is kept so that a rejected combination can be rolled back.
                TimeSpan oldVal = (TimeSpan)Val;
                try
                {
                    Val = new TimeSpan((int)this.numericHours.Value, (int)this.numericMinites.Value, 0);
                    this.OnChanged();
                }
                catch (Exception ex)
                {
                    // Restores the old span and rewrites both spins under the lock, so the display
                    // matches Val again before the error text is shown.
                    Val = oldVal;
                    UpdateControls();
                    MessageBox.Show(ex.Message);
                }

            }
        }
    

        /// <summary>
        /// Hours field changed. It does the same rebuild as the minutes handler, from both spins.
        /// For example, 2 h with 75 m gives 3:15:00, and the decimal spin values are truncated by
        /// the int casts.
        /// </summary>
        private void spinEdit1_EditValueChanged(object sender, EventArgs e)
        {
            if (!IsLockedChanged && obj != null)
            {
                if (!(Val is TimeSpan))
                    return;
                TimeSpan oldVal = (TimeSpan)Val;
                try
                {
                    // The TimeSpan constructor throws ArgumentOutOfRangeException when the hours
                    // exceed the TimeSpan range. The catch below then restores the previous value.
                    Val = new TimeSpan((int)this.numericHours.Value, (int)this.numericMinites.Value, 0);
                    this.OnChanged();
                }
                catch (Exception ex)
                {
                    Val = oldVal;
                    UpdateControls();
                    MessageBox.Show(ex.Message);
                }

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both spins start at 600 until UpdateControls overwrites or blanks them. The "d" masks
        /// limit input to integers. The hours spin sits at x=0 and the minutes spin at x=51, each
        /// followed by its unit label, inside a 100×20 control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Timer = new System.Windows.Forms.Timer(this.components);
            this.numericHours = new DevExpress.XtraEditors.SpinEdit();
            this.numericMinites = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.numericHours.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinites.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Timer
            // 
            this.Timer.Interval = 200;
            this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // numericHours
            // 
            this.numericHours.EditValue = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numericHours.Location = new System.Drawing.Point(0, 0);
            this.numericHours.Name = "numericHours";
            this.numericHours.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.numericHours.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.numericHours.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.numericHours.Properties.Mask.EditMask = "d";
            this.numericHours.Size = new System.Drawing.Size(40, 20);
            this.numericHours.TabIndex = 0;
            this.numericHours.EditValueChanged += new System.EventHandler(this.spinEdit1_EditValueChanged);
            // 
            // numericMinites
            // 
            this.numericMinites.EditValue = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numericMinites.Location = new System.Drawing.Point(51, 0);
            this.numericMinites.Name = "numericMinites";
            this.numericMinites.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.numericMinites.Properties.Mask.EditMask = "d";
            this.numericMinites.Size = new System.Drawing.Size(40, 20);
            this.numericMinites.TabIndex = 1;
            this.numericMinites.EditValueChanged += new System.EventHandler(this.spinEdit2_EditValueChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(42, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(6, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "ч";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(93, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(6, 13);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "м";
            // 
            // TimeSpanGridEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.numericMinites);
            this.Controls.Add(this.numericHours);
            this.Name = "TimeSpanGridEditorControl";
            this.Size = new System.Drawing.Size(100, 20);
            ((System.ComponentModel.ISupportInitialize)(this.numericHours.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMinites.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
