namespace Calculation.Database
{
	/// <summary>
	/// How a link template refers to its child object.
	/// </summary>
	public enum LinkTemplateType
	{
		Copy = 0,
		ProductId = 0,
		General = 0,
		Delegate = 1,
		ObjectId = 1,
		Virtual = 2,
		Abstract = 3,
		Self = 4,
		Dynamic = 5,
		Type1 = 6,
		ToObjects = 7
	}
}
