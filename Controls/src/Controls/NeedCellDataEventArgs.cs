/*
 * Event data for a cell-data request. It bundles the database object, its CellTag and the grid
 * cell, all fixed at construction and read-only.
 */
using System;
using Calculation.Database;
using System.Windows.Forms;

namespace Calculation.Controls
{
    /// <summary>
    /// Auslöser um das Aussehen einer Zelle anzupassen, Zell Dekorationen bzw Value Konvertierung
    /// </summary>
    public class NeedCellDataEventArgs : EventArgs
    {
        private DataGridViewCell cell;
        private CellTag tag;
        private DBObject obj;
        /// <summary>
        /// Starts false and is the only member a handler can set on these args, though the CellTag
        /// and cell it exposes remain mutable.
        /// </summary>
        private bool handled = false;

        public NeedCellDataEventArgs(DBObject obj, CellTag tag, DataGridViewCell cell)
        {
            this.obj = obj;
            this.tag = tag;
            this.cell = cell;
        }

        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }
        
        public DataGridViewCell Cell
        {
            get { return cell; }
        }
        

        public CellTag Tag
        {
            get { return tag; }
        }

        public DBObject Object
        {
            get { return obj; }
        }
    }
}
