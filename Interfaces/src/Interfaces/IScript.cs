/*
 * Script contract: run with variadic arguments, a data form name, barcode text for a row, and a
 * barcode check whose dynamic result has its members resolved at runtime.
 */
using System;

namespace Interfaces
{
	public interface IScript
	{
		void Execute(params Object[] values);

		String DataFormName { get;set;}

		string GetBarCode(object row);

		dynamic CheckBarCode(string barcode);

	}
}
