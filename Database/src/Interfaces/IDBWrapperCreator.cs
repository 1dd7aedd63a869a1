using System;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Builds the row class of a chapter.
	/// </summary>
	public interface IDBWrapperCreator
	{
		Type GetCodeType(Chapter ch);
	}
}
