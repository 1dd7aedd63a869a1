using System;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Compiles the forms of the configuration.
	/// </summary>
	public interface IFormBuilder
	{
		Type CreateFormType(FormBase form, out string errors, bool updateExist);
		byte[] GetAssembly(FormBase form, out string errors, bool updateExist);
	}
}
