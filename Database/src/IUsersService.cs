using System.Collections.Generic;

namespace Calculation.Database
{
	/// <summary>
	/// Server service that lists the names of the users.
	/// </summary>
	public interface IUsersService
	{
		List<string> GetUsernames();
	}
}
