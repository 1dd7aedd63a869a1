/*
 * Returns the server's local time and its UTC time.
 */
using System;

namespace Calculation.Interfaces
{
	public interface IServerTimeService
	{
		DateTime GetServerTime();
		DateTime GetServerTimeUtc();
	}
}
