/*
 * Row type for signature graphs, whose name and caption both come from the SignGraph_Name
 * property.
 */
using System;
using System.IO;
using System.ComponentModel;

using Calculation.Service;

namespace Calculation.Database
{
    public class SignGraphRow : Row, Calculation.Interfaces.IType
    {
        public SignGraphRow() : base()
        { }
        
        int Calculation.Interfaces.IType.TypeId
        {
            get { return 1029; }
        }

        public static int TypeId
        {
            // Same value as the explicit IType.TypeId, and readable without an instance.
            get { return 1029; }
        }

        [Browsable(false)]
        public string Name
        {
            get
            {
                // Convert.ToString turns a missing value into an empty string.
                return Convert.ToString(this["SignGraph_Name"]);
            }
            set
            {
                this["SignGraph_Name"] = value;
            }
        }

        public override string Caption
        {
            get
            {
                // Reads the same property as Name, so the caption always equals the name.
                return Convert.ToString(this["SignGraph_Name"]);
            }
        }

        public override void InitNew()
        {
            base.InitNew();
        }

        public override void Create(bool edit)
        {
            base.Create(edit);
        }
    }
}
