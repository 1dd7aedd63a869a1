/*
 * Modal dialog for choosing which weekdays are working days in a WorkCalendar. The constructor
 * lists seven days and checks each one missing from the calendar's DefaultWeekend. On close, every
 * unchecked day becomes a key of a new dictionary that replaces DefaultWeekend. The only button
 * acts as Cancel, yet the changes are written back however the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace Calculation.Controls.WorkCalendars
{
    public class DaysForm : global::BaseControls.IxsafenForm
    {
        #region Поля

        Calculation.Database.WorkCalendar calendar;

        private IxsafenPanel ixsafenPanel1;
        private Calculation.BaseControls.IxsafenButton ixsafenButton1;
        private DevExpress.XtraEditors.CheckedListBoxControl checkedListBoxControl;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Конструкторы

        public DaysForm(Calculation.Database.WorkCalendar c)
        {
            InitializeComponent();

            this.calendar = c;

            // The fixed start date is a Monday, so adding one day per pass lists Monday through
            // Sunday.
            DateTime data = new DateTime(2011, 3, 14);
            for (int i = 0; i < 7; i++)
            {
                CheckedListBoxItem item = new CheckedListBoxItem();

                // "dddd" gives the full day name in the current culture; the DateTime itself is
                // kept as the item value for reading back.
                item.Description = data.ToString("dddd");
                item.Value = data;

                int index = checkedListBoxControl.Items.Add(item);

                // A day counts as a working day, and is checked, when it is not a key in
                // DefaultWeekend.
                if (!c.DefaultWeekend.ContainsKey(data.DayOfWeek))
                    checkedListBoxControl.SetItemChecked(index, true);

                data = data.AddDays(1);
            }
        }

        #endregion

        #region Переопределенные методы

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Only the keys matter; each value is null.
            var d = new Dictionary<DayOfWeek, object>();


            for (int i = 0; i < checkedListBoxControl.Items.Count; i++)
            {
                CheckedListBoxItem item = checkedListBoxControl.Items[i];

                if (!checkedListBoxControl.GetItemChecked(i))
                    d[((DateTime)item.Value).DayOfWeek] = null;
            }

            // The whole weekend dictionary is replaced, so if every day is checked the calendar
            // ends up with no weekend days.
            calendar.DefaultWeekend = d;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Методы

        private void InitializeComponent()
        {
            this.ixsafenPanel1 = new IxsafenPanel();
            this.ixsafenButton1 = new Calculation.BaseControls.IxsafenButton();
            this.checkedListBoxControl = new DevExpress.XtraEditors.CheckedListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.ixsafenButton1);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 312);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(378, 54);
            this.ixsafenPanel1.TabIndex = 2;
            // 
            // ixsafenButton1
            // 
            this.ixsafenButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ixsafenButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ixsafenButton1.Location = new System.Drawing.Point(276, 17);
            this.ixsafenButton1.Name = "ixsafenButton1";
            this.ixsafenButton1.Size = new System.Drawing.Size(90, 25);
            this.ixsafenButton1.TabIndex = 0;
            this.ixsafenButton1.Text = "Закрыть";
            // 
            // checkedListBoxControl
            // 
            this.checkedListBoxControl.CheckOnClick = true;
            this.checkedListBoxControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListBoxControl.Location = new System.Drawing.Point(0, 0);
            this.checkedListBoxControl.Name = "checkedListBoxControl";
            this.checkedListBoxControl.Size = new System.Drawing.Size(378, 312);
            this.checkedListBoxControl.TabIndex = 3;
            // 
            // DaysForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ixsafenButton1;
            this.ClientSize = new System.Drawing.Size(378, 366);
            this.Controls.Add(this.checkedListBoxControl);
            this.Controls.Add(this.ixsafenPanel1);
            this.Name = "DaysForm";
            this.Text = "Рабочие дни";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
