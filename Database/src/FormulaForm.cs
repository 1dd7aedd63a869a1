using System;
using Calculation.Interfaces;

namespace Calculation.Database
{
	/// <summary>
	/// Calculation script of a chapter type (rows of the formula forms chapter).
	/// </summary>
	[Serializable]
	public class FormulaForm : DataForm, IType
	{
		public new static int TypeId
		{
			get { return 1030; }
		}

		int IType.TypeId
		{
			get { return TypeId; }
		}
	}
}
