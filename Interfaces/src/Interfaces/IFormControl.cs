/*
 * Form that runs with variadic arguments and exposes its variables in a name-keyed dictionary.
 */
using System;
using System.Collections.Generic;

namespace Interfaces
{
	public interface IFormControl
	{
		void Execute(params Object[] values);

		Dictionary<string, object> Variables { get; }
	
	}
}
