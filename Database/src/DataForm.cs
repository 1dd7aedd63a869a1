using System;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// A data form or script of the forms chapter; compiled by the form builder service.
	/// </summary>
	[Serializable]
	public class DataForm : FormBase, IType
	{
		public DataForm()
		{
		}

		public static int TypeId
		{
			get { return 1010; }
		}

		int IType.TypeId
		{
			get { return TypeId; }
		}

		/// <summary>
		/// Compiles the form through the registered builder (the service one when it is in use);
		/// null with the errors when it fails or no builder is registered.
		/// </summary>
		public Type CreateFormType(out string errors, bool updateExist)
		{
			INetCoreFormBuilder netCore = ServiceProvider.GetService<INetCoreFormBuilder>();
			if (netCore != null && netCore.UseService)
				return netCore.CreateFormType(this, out errors, updateExist);
			IFormBuilder builder = ServiceProvider.GetService<IFormBuilder>();
			if (builder == null)
			{
				errors = "Не найден построитель форм";
				return null;
			}
			return builder.CreateFormType(this, out errors, updateExist);
		}
	}
}
