using System;
using Calculation.Database.Service;

namespace Calculation.Database
{
    /// <summary>
    /// The INetCoreFormBuilder of the .NET Framework program. It uses no build service
    /// (UseService is false), so forms are built by the IFormBuilder; direct calls are handed on
    /// to FormBuilder.
    /// </summary>
    public class NetFrameworkFormBuilder : NetCoreFormBuilder
    {
        public override Type CreateFormType(FormBase form, out string errors, bool updateExist)
        {
            return new FormBuilder().CreateFormType(form, out errors, updateExist);
        }

        public override byte[] GetAssembly(FormBase form, out string errors, bool updateExist)
        {
            return new FormBuilder().GetAssembly(form, out errors, updateExist);
        }
    }
}
