using System;
using System.IO;
using Calculation.Database;
using Service;

namespace Controls.Tests
{
  /// <summary>
  /// A small part in memory, made as the configurator makes it: chapters Izdelie (Name, Price)
  /// and Detal (Name), and the link Izdelie → Detal with the property Qty. The connector is the
  /// server's over an in-memory store.
  /// </summary>
  public class PartSchema
  {
    public Part Part;
    public ChapterElement Izdelie;
    public ChapterElement Detal;
    public LinkTemplate Sostav;
    public ServerConnector Connector = new ServerConnector();

    public PartSchema(int partId)
    {
      // The server registers Controls.dll's services (row class builder, SQL helper) once.
      if (!UIHelper.Converters.ContainsKey("ChapterConverter"))
        global::Controls.ControlsRegister.Init();
      DataSchema.Instance = new DataSchema();
      DataSchema.Instance.Server = true;
      DatabaseHelper.Connector = Connector;
      Connector.CurrentUser = new User { Id = 1 };
      Part = new Part();
      Part.Id = partId;
      Config config = new Config(Part);
      Part.Config = config;
      Part.Connector = DatabaseHelper.Connector;
      Connector.CurrentPart = Part;
      DataSchema.Instance.Parts.Add(Part);
      DataSchema.Instance.ActivePart = Part;
      config.CreateDefaultChapters();

      Izdelie = AddChapter(config, "Izdelie", "Изделия");
      Izdelie.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
      Izdelie.Properties.Add(new PropertyTemplate("Price", "Цена") { Type = PropertyType.Double });
      Detal = AddChapter(config, "Detal", "Детали");
      Detal.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });

      Sostav = new LinkTemplate(Detal);
      Sostav.Properties.Add(new PropertyTemplate("Qty", "Количество") { Type = PropertyType.Double });
      Izdelie.ConsistedChapters.Add(Sostav);
    }

    private static ChapterElement AddChapter(Config config, string type, string caption)
    {
      ChapterElement chapter = (ChapterElement)config.MainChapter.CreateChapter();
      chapter.Type = type;
      chapter.Caption = caption;
      config.MainChapter.Chapters.Add(chapter);
      return chapter;
    }

    /// <summary>
    /// Program, data and project paths in a fresh temp folder, beside the assemblies of the tests.
    /// </summary>
    public static string UseTempFolder()
    {
      string dir = Path.Combine(Path.GetTempPath(), "controls-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
      Directory.CreateDirectory(dir);
      string program = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      ApplicationOptions.ProgramPath = program;
      ApplicationOptions.DataPath = dir;
      ApplicationOptions.ProjectPath = dir;
      ApplicationOptions.TempPath = dir;
      return dir;
    }
  }
}
