using System;
using System.IO;
using Calculation.Database;
using Service;
using Xunit;

namespace Controls.Tests
{
  public class DBWrapperCreatorTests : IDisposable
  {
    private readonly SavedState saved = new SavedState();

    public void Dispose()
    {
      saved.Dispose();
    }

    [Fact]
    public void UpdateDataCompilesThePartAndItsRowClassReadsAStoredRowBack()
    {
      string dir = PartSchema.UseTempFolder();
      PartSchema schema = new PartSchema(5);
      schema.Izdelie.Properties.Add(new PropertyTemplate("Made", "Дата выпуска") { Type = PropertyType.Date });
      schema.Izdelie.Properties.Add(new PropertyTemplate("Active", "Действует") { Type = PropertyType.Boolean });
      schema.Izdelie.Properties.Add(new PropertyTemplate("Count", "Количество") { Type = PropertyType.Integer });
      schema.Izdelie.Properties.Add(new PropertyTemplate("Cycle", "Цикл") { Type = PropertyType.TimeSpan });
      schema.Izdelie.Properties.Add(new PropertyTemplate("Main", "Основная деталь") { Type = PropertyType.Link, PropChapterGuid = schema.Detal.ProductId.ToString() });

      DBWrapperCreator.UpdateData(schema.Part);

      Assert.True(File.Exists(Path.Combine(dir, "Part_5.dll")));
      Row row = (Row)schema.Izdelie.CreateObject();
      Assert.Equal("PartNamespace5.Izdelie", row.GetType().FullName);
      Row detal = (Row)schema.Detal.CreateObject();
      DateTime made = new DateTime(2024, 3, 1);
      row["Name"] = "Болт";
      row["Price"] = 2.5;
      row["Made"] = made;
      row["Active"] = true;
      row["Count"] = 7;
      row["Cycle"] = TimeSpan.FromMinutes(90);
      row["Main"] = detal;

      // The server writes each property into its column and reads the column back into a new row.
      Row stored = (Row)schema.Izdelie.CreateObject();
      foreach (PropertyTemplate pt in schema.Izdelie.Properties)
        ((IElementWithProperties)stored).SetDBValue(pt.Name, ((IElementWithProperties)row).GetDBValue(pt.Name));

      Assert.Equal("Болт", stored["Name"]);
      Assert.Equal(2.5, stored["Price"]);
      Assert.Equal(made, stored["Made"]);
      Assert.Equal(true, stored["Active"]);
      Assert.Equal(7, stored["Count"]);
      Assert.Equal(TimeSpan.FromMinutes(90), stored["Cycle"]);
      Assert.Equal(detal.ObjectId, stored.GetLinkValue("Main"));
    }

    [Fact]
    public void UpdateDataCompilesAPartWithALongProperty()
    {
      PartSchema.UseTempFolder();
      PartSchema schema = new PartSchema(7);
      schema.Izdelie.Properties.Add(new PropertyTemplate("Serial", "Серийный номер") { Type = PropertyType.Long });
      // Compile errors would go to a message box: without a provider they go to the log.
      IIxsafenMessageProvider messages = ServiceProvider.GetService<IIxsafenMessageProvider>();
      ServiceProvider.AddService<IIxsafenMessageProvider>(null);
      try
      {
        DBWrapperCreator.UpdateData(schema.Part);
      }
      finally
      {
        ServiceProvider.AddService<IIxsafenMessageProvider>(messages);
      }

      Row row = (Row)schema.Izdelie.CreateObject();
      Assert.Equal("PartNamespace7.Izdelie", row.GetType().FullName);
      row["Serial"] = 5000000000L;
      Assert.Equal(5000000000L, row["Serial"]);
    }
  }
}
