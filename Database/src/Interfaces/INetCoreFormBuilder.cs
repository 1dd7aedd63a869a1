using System;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Form compiler that may run as a separate service.
	/// </summary>
	public interface INetCoreFormBuilder
	{
		bool UseService { get; }
		Type CreateFormType(FormBase form, out string errors, bool updateExist);
		byte[] GetAssembly(FormBase form, out string errors, bool updateExist);
	}
}
