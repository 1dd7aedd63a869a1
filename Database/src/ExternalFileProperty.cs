/*
 * Declares a string property named "Document" by default, with the fixed type identifier 1047.
 * That identifier is exposed both as a static TypeId that hides the base one and through the IType
 * interface.
 */
using System;
using Calculation.Service;

namespace Calculation.Database
{
    [Serializable]
    public class ExternalFileProperty: StringProperty, Calculation.Interfaces.IType
    {
        public ExternalFileProperty():base()
        {
            Name = "Document";
        }		
		
		/// <summary>
		/// The explicit interface member returns the static value, so code holding an IType and
		/// code using the class name see the same identifier.
		/// </summary>
		int Calculation.Interfaces.IType.TypeId
		{
			get
			{
				return ExternalFileProperty.TypeId;
			}
		}
        public new static int TypeId
        {
            get
            {
                return 1047;
            }
        }
        public override String Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }
    }
}
