using System;
using Calculation.Database;

namespace Controls.Tests
{
  /// <summary>
  /// Keeps the current schema, connector and database type and puts them back at the end of a
  /// test, so the tests that follow find them as they were.
  /// </summary>
  public class SavedState : IDisposable
  {
    private readonly DataSchema schema = DataSchema.Instance;
    private readonly IDatabaseConnector connector = DatabaseHelper.Connector;
    private readonly DBType type = DatabaseHelper.DBType;

    public void Dispose()
    {
      DataSchema.Instance = schema;
      DatabaseHelper.Connector = connector;
      DatabaseHelper.DBType = type;
    }
  }
}
