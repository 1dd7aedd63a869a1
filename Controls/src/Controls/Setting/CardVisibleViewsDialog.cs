/*
 * Shows a checklist with one instance of each view type that a new Card reports, and turns the
 * user's choice back into a string of hidden view type names. The caller assigns
 * InVisibleCardViews before showing the dialog, OnShown fills and checks the list, and Result is
 * read after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;

namespace Calculation.Controls.Setting
{
    public class CardVisibleViewsDialog : OKCancelDialog
    {
        List<string> invisibleCardViews = null;
        private IxsafenCheckedListbox alnezaCheckedListBox1;

        private System.ComponentModel.IContainer components = null;

        public CardVisibleViewsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Names of view types to show unchecked; it must be assigned before the dialog is shown,
        /// because OnShown calls Contains on it.
        /// </summary>
        public List<string> InVisibleCardViews
        {
            get { return invisibleCardViews; }
            set { invisibleCardViews = value; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Card card = new Card();

            // Each list item is a live instance created with the type's parameterless constructor;
            // it is checked unless its type name is in InVisibleCardViews.
            foreach (Type ty in card.AllViewsTypes)
            {
                object obj = Activator.CreateInstance(ty);
                
                int i = alnezaCheckedListBox1.Items.Add(obj);
                if(InVisibleCardViews.Contains(ty.Name))
                  alnezaCheckedListBox1.SetItemChecked(i, false);
                else
                  alnezaCheckedListBox1.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Every item not fully Checked (an Indeterminate item too) contributes its type name plus
        /// ";"; with unchecked types A and B the result is "A;B;", and the result is an empty
        /// string when all items are checked.
        /// </summary>
        public string Result
        {
            get
            {
                string result = string.Empty;
                for (int i = 0; i < alnezaCheckedListBox1.Items.Count; i++)
                {
                    if(alnezaCheckedListBox1.GetItemCheckState(i) != System.Windows.Forms.CheckState.Checked)
                    {
                        object ob = alnezaCheckedListBox1.Items[i];
                        result += ob.GetType().Name + ";";
                    }
                }
                return result;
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


        private void InitializeComponent()
        {
            this.alnezaCheckedListBox1 = new Calculation.BaseControls.IxsafenCheckedListbox();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.alnezaCheckedListBox1);
            this.panel1.Size = new System.Drawing.Size(376, 362);
            // 
            // okCancelBar
            // 
            this.okCancelBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.okCancelBar.Location = new System.Drawing.Point(0, 362);
            this.okCancelBar.Size = new System.Drawing.Size(376, 49);
            // 
            // alnezaCheckedListBox1
            // 
            this.alnezaCheckedListBox1.CheckOnClick = true;
            this.alnezaCheckedListBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alnezaCheckedListBox1.Location = new System.Drawing.Point(0, 0);
            this.alnezaCheckedListBox1.Name = "alnezaCheckedListBox1";
            this.alnezaCheckedListBox1.Size = new System.Drawing.Size(376, 362);
            this.alnezaCheckedListBox1.TabIndex = 0;
            // 
            // CardVisibleViewsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(376, 411);
            this.Name = "CardVisibleViewsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Выбор закладок";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

}
