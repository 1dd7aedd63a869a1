namespace Calculation.Database
{
	/// <summary>
	/// Settings a property template overrides from its parent.
	/// </summary>
	[System.Flags]
	public enum PropertyTemplateOverrides
	{
		None = 0,
		Caption = 1,
		Decription = 2,
		Type = 4,
		DefaultValue = 8,
		DefaultValues = 16,
		ReadOnly = 32,
		Browsable = 64,
		Saveble = 128,
		DigitsCount = 256,
		ScriptString = 512,
		PropChapterGuid = 1024,
		IsOverriding = 2048
	}
}
