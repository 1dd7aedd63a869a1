/*
 * Gives the program an IView that holds no data and does nothing. Both list getters return a new,
 * empty DBObjectList on each read, and every setter and row-source method discards its input.
 * ReplaceObject reports failure and Chapter is null. Only the designer setup and disposal do any
 * work.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Calculation;
using Calculation.Database;
using Calculation.Controls.CommonControls;


using DevExpress.Data;
using DevExpress.XtraGrid.Columns;


namespace Calculation.Common
{
    internal class EmptyView : UserControl, IView
    {
        private System.ComponentModel.IContainer components = null;

        public EmptyView()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Each read builds a fresh empty list, so a caller that changes the result never affects a
        /// later read.
        /// </summary>
        public Calculation.Database.DBObjectList Selected
        {
            get
            {
                return new Calculation.Database.DBObjectList();
            }
            set
            { }
        }

        public Calculation.Database.DBObjectList RowSource
        {
            get
            {
                return new Calculation.Database.DBObjectList();
            }
            set
            { }
        }

        public void AssignRowSource(DBObjectList rowSource)
        {
            
        }

        /// <summary>
        /// Returns false for every object, so callers always see that no row was replaced.
        /// </summary>
        public bool ReplaceObject(DBObject sObj)
        {
            return false;
        }

        public void AddToRowsource(ObjectBase obj, bool refresh)
        {
           
        }

        public void DeleteFromRowsource(ObjectBase obj, bool refresh)
        {
            
        }

        public void SelectRows(ObjectBaseList rows, bool refresh)
        {
            
        }

        /// <summary>
        /// cancelAction is neither stored nor invoked, and EndLoadData has nothing to finish.
        /// </summary>
        public void BeginLoadData(Action cancelAction)
        {
           
        }

        public void EndLoadData()
        {
            
        }

        public event EventHandler NeedGridRowSource;
        public event EventHandler SelectionChanged;
        
       
        /// <summary>
        /// The getter always returns null, so callers must cope with a view that has no chapter.
        /// </summary>
        public BaseChapter Chapter
        {
            set
            { }
            get
            {
                return null;
            }
        }

       #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container is released only on an explicit dispose; the base call runs in both
            // cases.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#endregion

        /// <summary>
        /// Sets font-based scaling and a 400 by 322 size and adds no child controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // EmptyView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "EmptyView";
            this.Size = new System.Drawing.Size(400, 322);
            this.ResumeLayout(false);

        }
    }
}
