/*
 * CustomProperty subclass that adds only a fixed IType identifier, 1007; storage and serialization
 * are inherited unchanged.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Data.Common;
using Service;
using Calculation.Interfaces;

namespace Calculation.Database
{
	[Serializable]
	public class StringProperty : CustomProperty, IType
	{

        //operators
		public StringProperty(): base()
		{
		}

		#region IType Members

		public int TypeId
		{
			get
			{
				return 1007;
			}
		}

		#endregion
	}
}
