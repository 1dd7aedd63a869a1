/*
 * Per-user string properties keyed by user id and name: set one, get one, or get them all as a
 * dictionary.
 */
using System.Collections.Generic;

namespace Calculation.Interfaces
{
	public interface IUserPropertiesService
	{
		void SetProperty(int userId, string name, string value);

		string GetProperty(int userId, string name);

		Dictionary<string, string> GetProperties(int userId);
	}
}
