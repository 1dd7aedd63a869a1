/*
 * CustomProperty subclass whose only addition is the fixed IType identifier 1001; everything else
 * is inherited.
 */
using System;
using System.Data.SqlClient;

using Calculation.Interfaces;

using Service;

namespace Calculation.Database
{
	[Serializable]
	public class BinaryProperty : CustomProperty, IType
	{
		//operator(s)
		public BinaryProperty()
		{
		}

        public int TypeId
        {
            get { return 1001; }
        }
	}
}
