/*
 * Output sink that prints strings or exceptions and can be cleared.
 */
using System;

namespace Interfaces
{
	public interface IOutput
	{
		void Print(string str);

		void Print(Exception e);

		void Clear();
	}
}
