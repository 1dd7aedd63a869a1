public static class AssemblyInfo
{
    public const string AssemblyControlsDesign = ", Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null";
    public const string UITypeEditor = "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
    public const string AssemblyVersion = "4.12.0.0";
}
