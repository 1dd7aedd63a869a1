/*
 * Form builder whose overridable methods build nothing: UseService is false, and both methods
 * return null and set errors to null.
 */
using System;
using Calculation.Service;
using Calculation.Database.Interfaces;

namespace Calculation.Database.Service
{
	public class NetCoreFormBuilder :INetCoreFormBuilder
	{
		public bool UseService => false;

		public virtual Type CreateFormType( FormBase form, out string errors, bool updateExist)
		{
			errors = null;
			return null;
		}

		public virtual byte[] GetAssembly(FormBase form, out string errors, bool updateExist)
		{
            errors = null;
			return null;
		}
	}
}
