/*
 * Result codes for events and imports, with several alias names mapped onto Ok and Error.
 */
namespace Calculation.Interfaces
{
	public enum EventResult
	{
		Ok,
		Error,
		Warning,
		Cancel,
		Finish,
		SoftError,
		None,
		/// <summary>
		/// Each alias takes the value of the member it names, so OK, Success, SUCCESS, Sucessful
		/// and Normal all compare equal to Ok, and turning such a value back into text may give any
		/// of these names.
		/// </summary>
		OK = Ok,
		Success = Ok,
		SUCCESS = Ok,
		Sucessful = Ok,
		Normal = Ok,
		ERROR = Error,
		Failed = Error,
		Bad = Error
	}
}
