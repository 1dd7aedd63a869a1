using System.ComponentModel;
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
  }
}
