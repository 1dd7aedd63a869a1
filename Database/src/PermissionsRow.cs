using System;
using Calculation.Interfaces;

namespace Calculation.Database
{
	/// <summary>
	/// Row of the permissions chapter: the permissions list of an object kind.
	/// </summary>
	[Serializable]
	public class PermissionsRow : Row, IType
	{
		public new static int TypeId
		{
			get { return 1018; }
		}

		int IType.TypeId
		{
			get { return TypeId; }
		}
	}
}
