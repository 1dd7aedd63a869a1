/*
 * Registers the built-in data object and chapter types with DataTypes in one call. The first
 * registered type, BinaryProperty, doubles as a guard: once it has a nonzero id, later calls
 * return at once, so calling RegisterTypes repeatedly is harmless. Types passed alone get their id
 * from a temporary instance's TypeId, which needs a public parameterless constructor; the others
 * pass a static TypeId. A duplicate id or type makes AddType throw and stops the remaining
 * registrations.
 */
namespace Calculation.Database
{
	using Calculation.Interfaces;

	using Service;
	/// <summary>
	/// Summary description for DataTypesRegister.
	/// </summary>
	public class DataTypesRegister
	{

		public static void RegisterTypes()
		{
			// GetTypeId returns 0 for an unknown type, so a nonzero result means this method
			// already ran at least up to its first registration.
			if (DataTypes.GetTypeId(typeof(BinaryProperty)) != 0)
				return;
			// BinaryProperty must stay first: if any later AddType throws, it is already
			// registered and a repeated call returns at the guard without registering the rest.
			DataTypes.AddType(typeof(BinaryProperty));
			DataTypes.AddType(typeof(Property));
			DataTypes.AddType(typeof(Part));
            // These types supply their id as a static TypeId instead of through an instance.
            DataTypes.AddType(typeof(Link), Link.TypeId);
            DataTypes.AddType(typeof(Coefficient));
			DataTypes.AddType(typeof(Row),Row.TypeId);
			DataTypes.AddType(typeof(Document), Document.TypeId);
			DataTypes.AddType(typeof(StringProperty));
			DataTypes.AddType(typeof(User));
			DataTypes.AddType(typeof(UsersGroup));
			DataTypes.AddType(typeof(DataForm), DataForm.TypeId);
			DataTypes.AddType(typeof(ObjectTypeForm), ObjectTypeForm.TypeId);
			DataTypes.AddType(typeof(EnumRow), EnumRow.TypeId);
			DataTypes.AddType(typeof(CustomProperty));
			DataTypes.AddType(typeof(SelectionLink), SelectionLink.TypeId);
			DataTypes.AddType(typeof(CommandRow), CommandRow.TypeId);
			DataTypes.AddType(typeof(ToolBarRow), ToolBarRow.TypeId);
			
			// Each static TypeId here must differ from every other registered id, or
			// Dictionary.Add throws ArgumentException.
			DataTypes.AddType(typeof(RegistrRow), RegistrRow.TypeId);
			DataTypes.AddType(typeof(PermissionsRow), PermissionsRow.TypeId);
			DataTypes.AddType(typeof(TaskRow), TaskRow.TypeId);
			DataTypes.AddType(typeof(DateTimeProperty), DateTimeProperty.TypeId);
			DataTypes.AddType(typeof(StatusRow), StatusRow.TypeId);
			DataTypes.AddType(typeof(StatusSchemaRow), StatusSchemaRow.TypeId);
			DataTypes.AddType(typeof(FilePathProperty));
			DataTypes.AddType(typeof(AdditionalProperty));
			DataTypes.AddType(typeof(DocumentLink));
			DataTypes.AddType(typeof(DataCollectorRow));
			DataTypes.AddType(typeof(EventRow));
			DataTypes.AddType(typeof(FormulaForm));
			DataTypes.AddType(typeof(ExternalFileProperty));
			DataTypes.AddType(typeof(SignRow));
			DataTypes.AddType(typeof(SignGraphRow));
			DataTypes.AddType(typeof(MainConfigChapter));
			DataTypes.AddType(typeof(ChapterElement));
			DataTypes.AddType(typeof(MainChapter));
			DataTypes.AddType(typeof(SubChapter));
			DataTypes.AddType(typeof(MainKoefChapter));
			DataTypes.AddType(typeof(KoefSubChapter));
			DataTypes.AddType(typeof(DocumentsChapter));
			DataTypes.AddType(typeof(DocumentsSubChapter));
			DataTypes.AddType(typeof(MainDocumentsChapter));
			DataTypes.AddType(typeof(TemplateDocumentsChapter));
			DataTypes.AddType(typeof(MainFormsChapter));
			DataTypes.AddType(typeof(ObjectTypeFormsChapter));
			DataTypes.AddType(typeof(SelectionChapter));
			DataTypes.AddType(typeof(FolderChapter));
			DataTypes.AddType(typeof(BaseFormsChapter));
			DataTypes.AddType(typeof(MainRegistrChapter));
			DataTypes.AddType(typeof(RegistrChapter));
			DataTypes.AddType(typeof(MainEnumChapter));
			DataTypes.AddType(typeof(EnumChapter));
			DataTypes.AddType(typeof(MainCommandsChapter));
			DataTypes.AddType(typeof(CommandChapter));
			DataTypes.AddType(typeof(ToolBarChapter));
			DataTypes.AddType(typeof(PermissionsChapter));
			DataTypes.AddType(typeof(TaskChapter));
			DataTypes.AddType(typeof(MainStatusChapter));
			DataTypes.AddType(typeof(StatusChapter));
			DataTypes.AddType(typeof(StatusSchemaChapter));
			DataTypes.AddType(typeof(DataCollectorChapter));
			DataTypes.AddType(typeof(EventsChapter));
			DataTypes.AddType(typeof(FormulaFormsChapter));
			DataTypes.AddType(typeof(SignChapter));
			DataTypes.AddType(typeof(SignGraphChapter));
		}
	}
}
