/*
 * Defines a report document type that is saved to the database and identified by a fixed type id.
 * It carries one untyped ReportItem value. The property descriptors are computed once per type in
 * the static constructor and shared by all instances.
 */
using System;
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;

using Calculation.Interfaces;
using Calculation.Database;
using Service;

namespace Reports.Plugin.Server
{
    public class ReportDocument : Document, IType
    {

        static ReportDocument()
        {
            if (_descrs == null) _descrs = TypeDescriptor.GetProperties(typeof(ReportDocument));
        }

        #region Properties
        protected override bool SaveInDatabase { get { return true; } }

        private static PropertyDescriptorCollection _descrs = null;
        protected override PropertyDescriptorCollection Descriptors
        {
            get
            {
                return _descrs;
            }
        }
        #endregion

        #region IType Members
        /// <summary>
        /// The explicit interface member returns the static TypeId, so both lookups give the same
        /// number that InitPlugin registers.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return ReportDocument.TypeId;
            }
        }
        public static int TypeId
        {
            get { return 9102; }
        }
        #endregion

        private Object reportItem;

        public Object ReportItem
        {
            get { return reportItem; }
            set { reportItem = value; }
        }
    }
}
