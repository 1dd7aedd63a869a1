using System;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class DocumentHelperTests
	{
		private readonly FakeConnector fake = new FakeConnector();

		public DocumentHelperTests()
		{
			DataSchema.Instance = new DataSchema();
			DatabaseHelper.Connector = FakeConnector.Create(fake);
		}

		private TestRow NewDocument(string commitScript)
		{
			ChapterElement chapter = new ChapterElement();
			chapter.CommitScript = commitScript;
			chapter.Properties.Add(new PropertyTemplate("ItemApplied", "Применен") { Type = PropertyType.Boolean });
			TestRow row = new TestRow();
			row.Connector = DatabaseHelper.Connector;
			row.Chapter = chapter;
			return row;
		}

		[Fact]
		public void OnlyADocumentFreeOrHeldByTheUserCanBeCommitted()
		{
			DocumentHelper documents = new DocumentHelper();
			TestRow document = NewDocument("Commit();");
			Assert.True(documents.IsDocument(document));
			Assert.True(documents.CanCommit(document, true));

			document.UserId = fake.User.Id + 1;
			Assert.False(documents.CanCommit(document, false));

			TestRow plain = NewDocument("");
			Assert.False(documents.IsDocument(plain));
			Assert.False(documents.CanCommit(plain, false));
		}

		[Fact]
		public void CheckInThatFailsToSaveKeepsTheWorkingCopy()
		{
			WorkingDocument document = new WorkingDocument { Path = System.IO.Path.GetTempFileName() };
			System.IO.File.WriteAllText(document.Path, "правка");
			fake.SaveError = new InvalidOperationException("нет связи");

			Assert.Throws<InvalidOperationException>(() => document.CheckIn(false));
			Assert.True(System.IO.File.Exists(document.Path));
			System.IO.File.Delete(document.Path);
		}

		private class WorkingDocument : Document
		{
			public string Path;
			public override string FileName { get { return Path; } set { } }
		}
	}
}
