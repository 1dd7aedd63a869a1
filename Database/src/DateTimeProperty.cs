/*
 * CustomProperty subclass that exposes its type identifier, 1020, as a static property so it can
 * be read without an instance. It forwards IType.TypeId to that value.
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
	public class DateTimeProperty : CustomProperty, IType
	{
        //operators
		public DateTimeProperty(): base()
		{
		}

		#region IType Members
		int IType.TypeId
		{
			get
			{
				return TypeId;
			}
		}

		public static int TypeId
		{
			get
			{
				return 1020;
			}
		}

		#endregion
	}
}
