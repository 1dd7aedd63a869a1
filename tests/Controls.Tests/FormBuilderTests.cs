using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Service;
using Xunit;

namespace Controls.Tests
{
  public class FormBuilderTests : IDisposable
  {
    private readonly bool debugMode = ApplicationOptions.DebugMode;

    public void Dispose()
    {
      ApplicationOptions.DebugMode = debugMode;
    }

    /// <summary>
    /// A form as the designer stores it: the class of the form control under the placeholder
    /// names that the builder replaces.
    /// </summary>
    private const string DesignScript =
      "namespace formUserControl1Namespace\n" +
      "{\n" +
      "  public class formUserControl1 : Calculation.Controls.FormsDesigner.Controls.FormUserControl\n" +
      "  {\n" +
      "    public formUserControl1() { Name = \"formUserControl1\"; }\n" +
      "  }\n" +
      "}\n";

    /// <summary>
    /// Builds go to a fresh temp folder; the referenced assemblies are the ones beside the tests.
    /// Debug mode loads the built file without a loaded schema, as a debug run does.
    /// </summary>
    private static void UseTempFolder()
    {
      ApplicationOptions.TempPath = Path.Combine(Path.GetTempPath(), "formbuilder-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
      string program = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      ApplicationOptions.ProgramPath = program;
      ApplicationOptions.DataPath = program;
      ApplicationOptions.DebugMode = true;
      Directory.CreateDirectory(ApplicationOptions.TempPath);
    }

    [Fact]
    public void CreateFormTypeCompilesTheScriptAndTheFormControlIsCreated()
    {
      UseTempFolder();

      DataForm form = new DataForm();
      form.Name = "Заказ.Карточка";
      form.DesignScriptBody = Encoding.Unicode.GetBytes(DesignScript);

      string errors;
      Type type = new NetFrameworkFormBuilder().CreateFormType(form, out errors, true);

      Assert.True(type != null, errors);
      Assert.Equal("NamespaceЗаказ_Карточка.ClassЗаказ_Карточка", type.FullName);
      using (Control control = (Control)Activator.CreateInstance(type))
      {
        Assert.IsAssignableFrom<FormUserControl>(control);
        Assert.Equal("ClassЗаказ_Карточка", control.Name);
      }
    }

    [Fact]
    public void AScriptThatDoesNotCompileGivesNoTypeAndTheCompilerErrors()
    {
      UseTempFolder();

      DataForm form = new DataForm();
      form.Name = "Broken";
      form.DesignScriptBody = Encoding.Unicode.GetBytes(DesignScript.Replace("Name = ", "Name == "));

      string errors;
      Type type = new NetFrameworkFormBuilder().CreateFormType(form, out errors, true);

      Assert.Null(type);
      Assert.Contains("Line: 5", errors);
    }
  }
}
