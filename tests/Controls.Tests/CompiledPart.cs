using System;
using Calculation.Database;
using Xunit;

namespace Controls.Tests
{
  /// <summary>
  /// The part of PartSchema with its row classes compiled once (Part_6.dll), as the server
  /// builds them at start; each test puts it back as the current schema.
  /// </summary>
  public class CompiledPart
  {
    public readonly PartSchema Schema;
    private readonly DataSchema dataSchema;

    public CompiledPart()
    {
      using (new SavedState())
      {
        PartSchema.UseTempFolder();
        Schema = new PartSchema(6);
        DBWrapperCreator.UpdateData(Schema.Part);
        dataSchema = DataSchema.Instance;
      }
    }

    public PartSchema Use()
    {
      DataSchema.Instance = dataSchema;
      DatabaseHelper.Connector = Schema.Connector;
      return Schema;
    }
  }

  [CollectionDefinition("Compiled part")]
  public class CompiledPartCollection : ICollectionFixture<CompiledPart>
  {
  }
}
