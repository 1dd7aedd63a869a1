using System;

namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// An exchange file that could not be read; FileText keeps its raw text.
	/// </summary>
	public class DObjectFileException : Exception
	{
		public DObjectFileException(string message, string fileText)
			: base(message)
		{
			FileText = fileText;
		}

		public string FileText { get; private set; }
	}
}
