using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using Calculation.Controls.Converters;
using Calculation.Database;
using Service;
using Xunit;

namespace Controls.Tests
{
  public class ConvertersTests
  {
    public ConvertersTests()
    {
      // Init adds its converters under fixed keys, so it can run only once in a process.
      if (!UIHelper.Converters.ContainsKey("ChapterConverter"))
        global::Controls.ControlsRegister.Init();
    }

    [Fact]
    public void AfterInitTheModelPropertiesShowAndEditThroughTheRegisteredConverters()
    {
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(PropertyTemplate));
      BaseChapterList chapters = new BaseChapterList(new BaseChapter[] { new ChapterElement { Caption = "Изделия" }, new ChapterElement { Caption = "Детали" } });

      TypeConverter converter = props["PropertyChapters"].Converter;

      Assert.Equal("Изделия, Детали", converter.ConvertToString(chapters));
      Assert.False(converter.CanConvertFrom(typeof(string)));
      Assert.IsType<PropertyElemParentEditor>(props["Parent"].GetEditor(typeof(UITypeEditor)));
      Assert.IsType<ChapterFormNameEditor>(TypeDescriptor.GetProperties(typeof(ChapterElement))["FormName"].GetEditor(typeof(UITypeEditor)));
    }

    // The calculator of a number's drop-down, shown at 5, with its buttons clicked: the value it ends with.
    private static double Calculate(params string[] buttons)
    {
      using (Form form = new Form())
      {
        frmCalculator calculator = new frmCalculator();
        form.Controls.Add(calculator);
        form.Show();
        calculator.Start(5);
        foreach (string text in buttons)
          calculator.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        return calculator.Value;
      }
    }

    [Fact]
    public void ASecondOperatorOnlyReplacesTheFirst()
    {
      Assert.Equal(10.0, Calculate("+", "*", "2", "="));
    }

    [Fact]
    public void TheSeparatorAfterAnOperatorStartsTheNewOperand()
    {
      string separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      Assert.Equal(5.5, Calculate("+", separator, "5", "="));
    }
  }
}
