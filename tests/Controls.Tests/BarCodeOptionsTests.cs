using System.IO.Ports;
using System.Xml;
using Calculation.Controls.Setting;
using Xunit;

namespace Controls.Tests
{
  public class BarCodeOptionsTests
  {
    [Fact]
    public void SavedPortSettingsLoadBackAndCastToTheSerialPortValues()
    {
      BarCodeOptions saved = new BarCodeOptions();
      saved.StopBits = StopBitsEnum.OnePointFive;
      saved.Parity = ParityEnum.Even;
      saved.BaudRate = 19200;
      XmlDocument doc = new XmlDocument();
      doc.AppendChild(doc.CreateElement("Options"));
      saved.Save(doc);

      BarCodeOptions loaded = new BarCodeOptions();
      loaded.Load(doc);

      Assert.Equal(19200, loaded.BaudRate);
      // The listener casts the stored values straight to the System.IO.Ports enums.
      Assert.Equal(StopBits.OnePointFive, (StopBits)loaded.StopBits);
      Assert.Equal(Parity.Even, (Parity)loaded.Parity);
    }
  }
}
