using System.Data;
using System.Data.Common;
using Calculation.Database.Service;
using Calculation.Interfaces;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// SQL helper of a local connector: query parameters and the columns objects and links are loaded with.
	/// </summary>
	public interface ILocalConnectorHelper
	{
		string CreateParam(object value);
		string CreateParam(DbType type, object value);
		DbParameter CreateParam(string name, object value);
		DbParameter CreateParam(DbType type, string name, object value);
		ObjectLoadFields GetObjectLoadFields(ICustomTableChapter ch);
		LinkLoadFields GetLinkLoadFields(LinkTemplate lt);
	}
}
