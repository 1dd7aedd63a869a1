using System.Collections.Generic;

namespace Calculation.Database
{
	/// <summary>
	/// List of coefficients; the string indexer gives the value of the coefficient of that name,
	/// null when there is none.
	/// </summary>
	public class CoefList : ObjectBaseList
	{
		public CoefList()
		{
		}

		public CoefList(IEnumerable<DBObject> list)
			: base(list)
		{
		}

		public Coefficient FindByName(string name)
		{
			foreach (DBObject obj in this)
			{
				Coefficient coef = obj as Coefficient;
				if (coef != null && coef.Name == name)
					return coef;
			}
			return null;
		}

		public object this[string name]
		{
			get
			{
				Coefficient coef = FindByName(name);
				if (coef == null)
					return null;
				return coef.Value;
			}
		}
	}
}
