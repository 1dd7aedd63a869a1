using Calculation.Database;
using Service;
using Xunit;

namespace Database.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void NewConfigGetsTheSystemChapters()
		{
			FakeConnector fake = new FakeConnector();
			DatabaseHelper.Connector = FakeConnector.Create(fake);
			DataSchema.Instance = new DataSchema();
			Part part = new Part();
			part.Id = 1;
			DataSchema.Instance.Parts.Add(part);
			Config config = new Config(part);

			config.CreateDefaultChapters();

			Assert.Equal(GuidHelper.AllChapter, config.AllChapters.ProductId);
			Assert.IsType<MainChapter>(part.FindChapter(GuidHelper.Objects));
			Assert.IsType<MainKoefChapter>(part.FindChapter(GuidHelper.Koefs));
			Assert.IsType<MainDocumentsChapter>(part.FindChapter(GuidHelper.Documents));
			Assert.IsType<TemplateDocumentsChapter>(part.FindChapter(GuidHelper.DocTemplates));
			Assert.Equal(ChapterType.Abstract, part.FindChapter(GuidHelper.Journal).ChapterType);
			Assert.Same(part.FindChapter(GuidHelper.Objects), part.FindChapter("Main"));
			Assert.Equal(fake.User.Id, config.MainChapter.OwnerId);

			// A second run finds every chapter and adds none.
			int count = config.AllChapters.Chapters.Count;
			config.CreateDefaultChapters();
			Assert.Equal(count, config.AllChapters.Chapters.Count);
		}

		[Fact]
		public void DocumentTemplatesAndJournalsAreTheirOwnSections()
		{
			DatabaseHelper.Connector = FakeConnector.Create(new FakeConnector());
			DataSchema.Instance = new DataSchema();
			Part part = new Part();
			part.Id = 1;
			DataSchema.Instance.Parts.Add(part);
			Config config = new Config(part);
			config.CreateDefaultChapters();

			Assert.NotNull(config.DocumentsChapter);
			Assert.Same(part.FindChapter(GuidHelper.DocTemplates), config.DocumentsTemplateChapter);
			Assert.Single(config.AllChapters.Chapters, c => c.ProductId == GuidHelper.Journal);
		}
	}
}
