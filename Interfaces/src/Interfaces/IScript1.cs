/*
 * Script entry point that runs with variadic arguments and returns an object, unlike
 * IScript.Execute, which returns nothing.
 */
using System;

namespace Interfaces
{
	public interface IScript1
	{
		Object Execute1(params Object[] values);

	}
}
