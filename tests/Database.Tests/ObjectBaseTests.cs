using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class ObjectBaseTests
	{
		public ObjectBaseTests()
		{
			DataSchema.Instance = new DataSchema();
			DatabaseHelper.Connector = FakeConnector.Create(new FakeConnector());
		}

		[Fact]
		public void StoredFlagsMarkChangedAndTemporaryOnesDoNot()
		{
			TestRow row = new TestRow();
			row.SetFlag(ObjectFlagsTemp.Loaded);
			Assert.True(row.FlagExist(ObjectFlagsTemp.Loaded));
			Assert.False(row.IsChanged);

			row.SetFlag(ObjectFlags.Hidden | ObjectFlags.Imported);
			Assert.True(row.IsChanged);
			row.ResetFlag(ObjectFlags.Hidden);
			Assert.False(row.FlagExist(ObjectFlags.Hidden));
			Assert.True(row.FlagExist(ObjectFlags.Imported));
			row.ResetFlag(ObjectFlags.Hidden);
			Assert.False(row.FlagExist(ObjectFlags.Hidden));
			row.Deleted = true;
			Assert.True(row.FlagExist(ObjectFlags.Deleted));
		}

		[Fact]
		public void CheckOutMakesIdsNegativeAndCheckInRestoresThem()
		{
			TestRow row = new TestRow { Id = 40, ParentObjId = 4 };
			row.SetCheckOut();
			Assert.Equal(-40, row.Id);
			Assert.Equal(-4, row.ParentObjId);
			Assert.Equal(User.CurrentUser.Id, row.UserId);
			row.SetCheckOut();
			Assert.Equal(-40, row.Id);
			row.SetCheckIn();
			Assert.Equal(40, row.Id);
			Assert.Equal(4, row.ParentObjId);
			Assert.Equal(0, row.UserId);
		}

		[Fact]
		public void SaveThatTheServerRefusesIsReported()
		{
			FakeConnector fake = new FakeConnector { SaveError = new InvalidOperationException("refused") };
			DatabaseHelper.Connector = FakeConnector.Create(fake);
			TestRow row = new TestRow { Id = 40 };
			row.Connector = DatabaseHelper.Connector;
			row.Chapter = new ChapterElement();
			row.SetCheckOut();
			row.IsChanged = true;

			Assert.Throws<InvalidOperationException>(() => row.SaveAll());
		}

		[Fact]
		public void RowOfWhichTheServerCreatesNothingComesBackNull()
		{
			RemoteConnector connector = new RemoteConnector(FakeConnector.Create(new FakeConnector())) { ServerMode = true };
			TestRow row = new TestRow { Chapter = new ChapterElement() };

			Assert.Null(connector.CreateRow(row, false));
		}

		[Fact]
		public void PartSetOnTheServersConnectorIsTheLocalConnectorsPart()
		{
			RemoteConnector connector = new RemoteConnector(FakeConnector.Create(new FakeConnector())) { ServerMode = true };
			Part part = new Part();

			connector.CurrentPart = part;
			Assert.Same(part, connector.CurrentPart);
		}

		[Fact]
		public void LinkTheServerDidNotSaveStaysNew()
		{
			RemoteConnector connector = new RemoteConnector(FakeConnector.Create(new FakeConnector { Saved = false })) { ServerMode = true };
			BaseLinkImp link = new BaseLinkImp { IsNew = true };

			Assert.False(connector.SaveLink(link));
			Assert.True(link.IsNew);
		}

		[Fact]
		public void VersionLoadedForALaterDateIsNotTheOneCachedForAnEarlierDate()
		{
			FakeConnector fake = new FakeConnector();
			RemoteConnector connector = new RemoteConnector(FakeConnector.Create(fake)) { ServerMode = true };
			ChapterElement chapter = new ChapterElement { ProductId = Guid.NewGuid(), ChapterType = ChapterType.Versionable };
			Guid product = Guid.NewGuid();
			TestRow march = new TestRow { Id = 41, ObjectId = Guid.NewGuid(), ProductId = product, Chapter = chapter };
			fake.Rows.Add(new TestRow { Id = 40, ObjectId = Guid.NewGuid(), ProductId = product, Chapter = chapter });
			connector.LoadObject(product, 1, new DateTime(2026, 1, 10), true, ObjectType.Normal, chapter);
			fake.Rows[0] = march;

			Assert.Equal(march.ObjectId, connector.LoadObject(product, 1, new DateTime(2026, 3, 10), true, ObjectType.Normal, chapter).ObjectId);
		}

		[Fact]
		public void DeletingTheBaseVersionMakesTheNewestVersionBase()
		{
			FakeConnector fake = new FakeConnector();
			DatabaseHelper.Connector = FakeConnector.Create(fake);
			RemoteConnector connector = new RemoteConnector(DatabaseHelper.Connector) { ServerMode = true };
			ChapterElement chapter = new ChapterElement { ChapterType = ChapterType.Versionable };
			TestRow older = new TestRow { Id = 41, Chapter = chapter, Version = VersionType.Version, Connector = DatabaseHelper.Connector };
			TestRow newer = new TestRow { Id = 42, Chapter = chapter, Version = VersionType.Version, Connector = DatabaseHelper.Connector };
			fake.Rows.Add(older);
			fake.Rows.Add(newer);

			Assert.True(connector.DeleteObject(new TestRow { Id = 40, Chapter = chapter, Version = VersionType.BaseVersion, Connector = DatabaseHelper.Connector }));
			Assert.Equal(VersionType.BaseVersion, newer.Version);
			Assert.Equal(VersionType.Version, older.Version);
		}

		private class UnloadedOwnerRow : TestRow
		{
			protected override object GetProperty(string n)
			{
				return n == "Owner" ? null : base.GetProperty(n);
			}
		}

		[Fact]
		public void RowWhoseLinkIsNotLoadedIsFoundByItUntilRemoved()
		{
			Guid owner = Guid.NewGuid();
			UnloadedOwnerRow row = new UnloadedOwnerRow();
			row["Owner"] = owner;
			ObjectBaseList list = new ObjectBaseList();
			list.AddIndex("Owner", PropertyType.Link);
			list.Add(row);

			Assert.Contains(row, list.FindByProperty("Owner", owner));
			list.Remove(row);
			Assert.Empty(list.FindByProperty("Owner", owner));
		}

		[Fact]
		public void LinkLeftAfterRemovingItsOtherVersionIsStillListedInItsChapter()
		{
			ChapterElement chapter = new ChapterElement { ProductId = Guid.NewGuid() };
			LinkList links = new LinkList();
			for (int i = 0; i < 5; i++)
				links.Add(new Link { ObjectId = Guid.NewGuid(), ChildChapterId = chapter.ProductId, ChildRowId = Guid.NewGuid() });
			Guid id = Guid.NewGuid();
			Link older = new Link { ObjectId = id, ChildChapterId = chapter.ProductId, ChildRowId = Guid.NewGuid() };
			Link newer = new Link { ObjectId = id, ChildChapterId = chapter.ProductId, ChildRowId = Guid.NewGuid() };
			links.Add(older);
			links.Add(newer);

			links.Remove(older);

			Assert.True(links.SearchableLinks);
			Assert.True(links.FindChapterLinks(chapter).Contains(newer));
		}

		[Fact]
		public void SetParentCopiesValuesAndDeleteParentDetaches()
		{
			TestRow parent = new TestRow { ObjectId = Guid.NewGuid() };
			parent["Name"] = "Прототип";
			TestRow row = new TestRow();
			row.SetParent(parent);
			Assert.Same(parent, row.Parent);
			Assert.Equal("Прототип", row["Name"]);
			row.DeleteParent();
			Assert.Null(row.Parent);
			Assert.Equal(Guid.Empty, row.ParentId);
		}

		[Fact]
		public void RowXmlWithAnElementTheRowDoesNotKnowLoads()
		{
			Guid id = Guid.NewGuid();
			string xml = "<Row Id=\"5\" ObjectId=\"" + id + "\" OwnerId=\"0\" PartId=\"1\"><DocBody>AQID</DocBody><Substitutes /></Row>";
			TestRow row = new TestRow();
			Task read = Task.Run(() =>
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
				{
					reader.MoveToContent();
					row.ReadXml(reader);
				}
			});

			Assert.True(read.Wait(10000), "reading the row does not end");
			Assert.Equal(5, row.Id);
			Assert.Equal(id, row.ObjectId);
		}

		[Fact]
		public void IndexedListFindsWhatItHoldsById()
		{
			DBObjectList list = new DBObjectList();
			list.Searchable = true;
			TestRow row = new TestRow { Id = 40 };
			row.SetCheckOut();
			list.Add(row);
			Assert.Same(row, list.FindById(40));

			list.Remove(row);
			Assert.Null(list.FindById(-40));
		}
	}
}
