using System.Collections.Generic;
using Calculation.Controls.CommonControls.Updater;
using Calculation.Database.Service;
using Xunit;

namespace Controls.Tests
{
  public class EventsUpdaterTests
  {
    [Fact]
    public void AFormulaHandlerWhoseNameHoldsPrKeepsItsNameWhenItsSignatureIsRewritten()
    {
      List<string> lines = new List<string>
      {
        "public class Script",
        "{",
        "[Calculation.Database.Service.EventType(Calculation.Database.Service.EventType.Formula)]",
        "public object CalcExpression(Property prop)",
        "{",
        "return prop.Value;",
        "}",
        "}",
      };

      EventsUpdater.UpdateEvent(EventType.Formula, "CalcExpression", lines);

      Assert.Equal("public object CalcExpression(Property prop)", lines[3]);
    }
  }
}
