using System;
using Calculation.Interfaces;

namespace Calculation.Database
{
	/// <summary>
	/// Form of a kind of objects (rows of the object type forms chapter).
	/// </summary>
	[Serializable]
	public class ObjectTypeForm : DataForm, IType
	{
		public new static int TypeId
		{
			get { return 1011; }
		}

		int IType.TypeId
		{
			get { return TypeId; }
		}
	}
}
