using System;

public static class AssemblyInfo
{
	public const string AssemblyVersion = "4.12.0.0";
	/// <summary>
	/// Starts with a comma so it can be appended to an assembly name, giving a full
	/// assembly-qualified name at the current version.
	/// </summary>
	public const string AssemblyControlsDesign = ", Controls, Version=" + AssemblyInfo.AssemblyVersion + ", Culture=neutral, PublicKeyToken=null";
	/// <summary>
	/// The full type name of the designer editor base class, usable in attributes that take a type
	/// name as a string.
	/// </summary>
	public const string UITypeEditor = "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
}
