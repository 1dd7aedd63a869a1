using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class SerializationTests
	{
		public SerializationTests()
		{
			DataSchema.Instance = new DataSchema();
		}

		[Fact]
		public void RowValuesSurviveTheWireFormat()
		{
			TestRow row = new TestRow();
			row.Id = 12;
			row.ObjectId = Guid.NewGuid();
			row.ProductId = Guid.NewGuid();
			row.PrevId = Guid.NewGuid();
			row.ParentObjId = 3;
			row.Version = VersionType.CloneVersion;
			row.CreationTime = new DateTime(2024, 5, 6, 7, 8, 9);
			row.ObjectFlags = ObjectFlags.Hidden | ObjectFlags.Imported;
			Guid owner = Guid.NewGuid();
			row["Name"] = "Деталь";
			row["Price"] = 12.5;
			row["Date"] = new DateTime(2023, 1, 2);
			row["Active"] = true;
			row["Code"] = Guid.NewGuid();
			row["Data"] = new byte[] { 1, 2, 3 };
			row["Owner"] = owner;

			SerializationWriter writer = SerializationWriter.GetWriter(100);
			writer.WriteRemotableObject(row);
			TestRow copy = new TestRow();
			SerializationReader.GetReader(writer.GetStream()).ReadObject(copy);

			Assert.Equal(row.Id, copy.Id);
			Assert.Equal(row.ObjectId, copy.ObjectId);
			Assert.Equal(row.ProductId, copy.ProductId);
			Assert.Equal(row.PrevId, copy.PrevId);
			Assert.Equal(3, copy.ParentObjId);
			Assert.Equal(VersionType.CloneVersion, copy.Version);
			Assert.Equal(row.CreationTime, copy.CreationTime);
			Assert.True(copy.FlagExist(ObjectFlags.Hidden) && copy.FlagExist(ObjectFlags.Imported));
			foreach (string name in new[] { "Name", "Price", "Date", "Active", "Code", "Data" })
				Assert.Equal(row[name], copy[name]);
			Assert.Equal(owner, copy.GetLinkValue("Owner"));
			Assert.False(copy.IsChanged);
		}

		[Fact]
		public void LinkOptionsSurviveTheWireFormat()
		{
			LinkOptimizationOptions options = new LinkOptimizationOptions { CheckExistance = false, CanReplace = false, SaveFlags = false };
			SerializationWriter writer = SerializationWriter.GetWriter(100);
			writer.WriteRemotableObject(options);
			LinkOptimizationOptions copy = new LinkOptimizationOptions();
			SerializationReader.GetReader(writer.GetStream()).ReadObject(copy);

			Assert.False(copy.CheckExistance);
			Assert.False(copy.CanReplace);
			Assert.True(copy.CanSubstitute);
			Assert.True(copy.CreateByDocuments);
			Assert.False(copy.SaveFlags);
		}

		[Fact]
		public void AdditionalFieldWithOnlyAPrototypeSurvivesTheWireFormat()
		{
			TestRow prototype = new TestRow();
			prototype.ObjectId = Guid.NewGuid();
			prototype.ChapterId = Guid.NewGuid();
			AdditionalProperty prop = new AdditionalProperty();
			prop.Prototype = prototype;
			byte[] data = prop.AdditionalPropertyDataToStream();

			AdditionalProperty copy = new AdditionalProperty();
			Assert.True(copy.AdditionalPropertyDataFromStream(data));
			Assert.Equal(data, copy.AdditionalPropertyDataToStream());
		}

		[Fact]
		public void ChapterKeptInTheCommonTableStaysThereAfterReload()
		{
			Guid chapter = Guid.NewGuid();
			MainConfigChapter config = new MainConfigChapter();
			config.OptimizationOptionsDict[chapter] = new OptimizationOptions { CustomTable = false };
			config.OptimizationOptionsDict[Guid.NewGuid()] = new OptimizationOptions();

			MainConfigChapter copy = new MainConfigChapter();
			copy.SetObject(config.GetObject());

			Assert.True(copy.OptimizationOptionsDict.ContainsKey(chapter));
			Assert.False(copy.OptimizationOptionsDict[chapter].CustomTable);
		}

		[Fact]
		public void MultiValueNumbersAndDatesReadBackUnderARussianLocale()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
			try
			{
				MultiValueDouble number = new MultiValueDouble(2.5);
				MultiValueDouble numberCopy = new MultiValueDouble();
				numberCopy.SetValue(number.GetFieldStringValue());
				Assert.Equal(2.5, numberCopy.Value);

				MultiValueDate date = new MultiValueDate(new DateTime(2024, 1, 13, 7, 8, 9));
				MultiValueDate dateCopy = new MultiValueDate();
				dateCopy.SetValue(date.GetFieldStringValue());
				Assert.Equal(new DateTime(2024, 1, 13, 7, 8, 9), dateCopy.Value);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void NullStringAndNullBytesStayNull()
		{
			SerializationWriter writer = SerializationWriter.GetWriter(100);
			writer.Write((string)null);
			writer.Write((byte[])null);
			writer.Write(new byte[0]);
			writer.WriteObject(null);
			writer.WriteObject(42L);
			SerializationReader reader = SerializationReader.GetReader(writer.GetStream());
			Assert.Equal(100, reader.Version);
			Assert.Null(reader.ReadString());
			Assert.Null(reader.ReadByteArray());
			Assert.Empty(reader.ReadByteArray());
			Assert.Null(reader.ReadObject());
			Assert.Equal(42L, reader.ReadObject());
		}

		[Fact]
		public void OwnSelectRightSurvivesTheXmlWhenTheGroupDeniesIt()
		{
			UsersGroup group = new UsersGroup { Id = 3 };
			group.Permission.Select = false;
			User user = new User { Id = 4, Group = group };

			Assert.True(Permissions.SetObject(user.Permission.GetObject()).Select);
		}

		[Fact]
		public void DeniedViewCommitAndSelectSurviveTheBinaryFormatter()
		{
			Permissions perm = new Permissions { View = false, Commit = false, Select = false };
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, perm);
			stream.Position = 0;

			Permissions copy = (Permissions)new BinaryFormatter().Deserialize(stream);
			Assert.False(copy.View || copy.Commit || copy.Select);
		}

		[Fact]
		public void PropertyRightsListSurvivesTheWireFormat()
		{
			PropertyPermissionsList list = new PropertyPermissionsList();
			list.Add(new PropertyPermissions { UserId = 5, Edit = false });

			object copy = PropertyPermissionsList.SetObject(list.GetObject());

			PropertyPermissions perm = Assert.Single(Assert.IsType<PropertyPermissionsList>(copy));
			Assert.Equal(5, perm.UserId);
			Assert.False(perm.Edit);
		}
	}
}
