/*
 * Represents one toolbar as a row of ToolBarChapter and exposes its name, the toolbar it follows
 * and its vertical level as typed getters over the chapter's template values.
 */
using System;
using System.ComponentModel;
using Calculation.Interfaces;

namespace Calculation.Database
{
    public class ToolBarRow : Row, IType
    {
        public ToolBarRow()
        {
        }

        int IType.TypeId
        {
            get
            {
                return ToolBarRow.TypeId;
            }
        }

        /// <summary>
        /// Row type id 1016, next to 1015 used by CommandRow; the IType member above returns this
        /// value.
        /// </summary>
        public static int TypeId
        {
            get { return 1016; }
        }

        public override void InitNew()
        {
            base.InitNew();
        }

        public override void Create(bool edit)
        {
            base.Create(edit);
        }

        [Browsable(false)]
        public string Name
        {
            get
            {
                return Convert.ToString(this["ToolBar_Name"]);
            }
        }

        /// <summary>
        /// The row's text is its name, an empty string when ToolBar_Name holds null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        [Browsable(false)]
        public string ToolBarBefore
        {
            get
            {
                return Convert.ToString(this["ToolBar_ToolBarBefore"]);
            }
        }

        [Browsable(false)]
        public int ToolBarY
        {
            get
            {
                // A null level converts to 0.
                return Convert.ToInt32(this["ToolBar_Y"]);
            }
        }
    }
}
