using System;

namespace Service
{
    /// <summary>
    /// Постоянные идентификаторы системных разделов, общие для клиента, сервера и базы.
    /// The values were chosen once for this build and must not change: stored data refers to them.
    /// </summary>
    public static class GuidHelper
    {
        public static readonly Guid AllChapter = new Guid("c4ad517b-5314-462b-bab0-aa7f3c4c5353");
        public static readonly Guid AllOper = new Guid("a28355dd-d455-4a99-abb8-08fb03c450d0");
        public static readonly Guid AllPocup = new Guid("1e80df6f-3ea4-46ec-b596-49d671ecc8eb");
        public static readonly Guid CalcFormulaForms = new Guid("c38b7470-f9cc-404f-9d22-cdb3ec9a5a64");
        public static readonly Guid CalculationRule = new Guid("571901e2-a208-434c-b17e-b0b2708150f5");
        public static readonly Guid CommandScripts = new Guid("54a1d81f-5a27-438b-bad3-d2173d0f192c");
        public static readonly Guid Commands = new Guid("1f47f461-1ae9-4549-b092-64471209f4f2");
        public static readonly Guid CommonWorkCalendar = new Guid("1afb769a-9573-4569-af40-7f4dac411566");
        public static readonly Guid CustomForms = new Guid("26d834aa-8f63-4785-8083-5bae40162081");
        public static readonly Guid DataCollector = new Guid("8942b517-0883-4d96-9460-6cb616721cb7");
        public static readonly Guid Det = new Guid("f9c7017d-5f7d-4f4b-bc07-07b872a0d9b4");
        public static readonly Guid DialogsForms = new Guid("76e84978-21dd-4b5d-82a2-bf59bdec810f");
        public static readonly Guid DocTemplates = new Guid("1528eddc-1a89-45ee-b90f-928be6a0f03d");
        public static readonly Guid DocsTypesScripts = new Guid("860d0039-de9e-4d0d-905a-f5c0bdedd166");
        public static readonly Guid Documents = new Guid("51b8657d-8d16-4e5a-828b-f5f924f8e9cb");
        public static readonly Guid Events = new Guid("b7b89d45-f1fa-4639-b3e0-66707b5e6a17");
        public static readonly Guid FormForDocs = new Guid("25bd38c9-b588-46ba-9ef7-7212737ffead");
        public static readonly Guid Forms = new Guid("5153ed94-9845-454e-918f-999399fd3ed6");
        public static readonly Guid FormulaForms = new Guid("2c17dd83-b40d-4786-bb74-2ae9230e110d");
        public static readonly Guid GridFilterScripts = new Guid("7abf92c4-c44a-4d64-9cde-107a02141b5b");
        public static readonly Guid ImportChanges = new Guid("e04ff26e-aeb0-4507-8d76-a8e0955d41f2");
        public static readonly Guid Izdelie = new Guid("3837d3ee-4062-4c0d-82c5-95ef6c6ac4be");
        public static readonly Guid Journal = new Guid("4f0c9557-a20a-42aa-b9a5-bea62c7a5276");
        public static readonly Guid Koefs = new Guid("9e80fada-5b51-4457-9f57-9fb43e215436");
        public static readonly Guid MainCommands = new Guid("3aaa3551-468c-4e51-a630-d76fdbba10b2");
        public static readonly Guid MainEnum = new Guid("2c04268d-807d-4937-ad4d-26dead09a2c1");
        public static readonly Guid MainRegistr = new Guid("cccbad24-e346-488b-9266-de8dc3cc162e");
        public static readonly Guid MainStatus = new Guid("ffcd2b41-7ee8-4c8a-a470-91068408320e");
        public static readonly Guid Mater = new Guid("33180264-37b9-43a6-86d7-8e9244991ddf");
        public static readonly Guid ObjForms = new Guid("e57ac7d4-124b-4889-b2b5-b59d4183d9a8");
        public static readonly Guid ObjectTypesScripts = new Guid("6aaa7bf6-0900-43a7-8f88-f8165727f3ac");
        public static readonly Guid Objects = new Guid("e4f8ea9b-70d4-425b-bc26-ac98cb618235");
        public static readonly Guid Oper = new Guid("284591ad-be39-46a8-b5b4-ce25ffe8e9d9");
        public static readonly Guid OperCena = new Guid("7cdef3f7-81d1-4fc8-92cd-d0391a31a78f");
        public static readonly Guid OperTime = new Guid("70efbd78-60e9-48c7-be71-4c76a8c4d41e");
        public static readonly Guid OperType = new Guid("10d9c3c7-f38b-4a83-a298-2d78d4d8db2e");
        public static readonly Guid OsnMater = new Guid("f97678ca-fc3b-4349-a842-2b06e3bab397");
        public static readonly Guid Othodi = new Guid("b9929fec-28cb-4255-8a7c-34944157e27b");
        public static readonly Guid Permissions = new Guid("79a30042-cc12-44eb-86f5-b650fc35976d");
        public static readonly Guid Pocup = new Guid("93de7309-fadf-4bb4-a6ac-4f233dc29f8a");
        public static readonly Guid PodrazdDocDayPlane = new Guid("959039ce-5e82-4b6f-971c-fad74c92784a");
        public static readonly Guid RabMesto = new Guid("02cb1a04-7c8d-4066-85cd-301ada41f723");
        public static readonly Guid Role = new Guid("d97f09ad-5f76-45ff-819e-27e5dfe9b914");
        public static readonly Guid Sb = new Guid("8abed4c8-9bd9-4ecb-a637-a15cb4c5999a");
        public static readonly Guid ScriptForms = new Guid("3c0a2659-fbf0-4b52-aaf3-cb7897303c3f");
        public static readonly Guid SelectionScripts = new Guid("43d922a7-d653-41b8-8973-fd73d06d03bf");
        public static readonly Guid SignGraphs = new Guid("9f641103-1055-451a-aaba-0da15f2402ff");
        public static readonly Guid Signs = new Guid("6d22cb46-7130-407f-bb56-dc97eaac5f47");
        public static readonly Guid Sotrudnik = new Guid("1d5a3859-66e2-464a-9588-00a08587e860");
        public static readonly Guid Status = new Guid("7021ce46-baf8-4864-ab0a-789deb936c21");
        public static readonly Guid StatusSchema = new Guid("7aaf851f-0726-40a5-a2fa-4d20696a302f");
        public static readonly Guid Storon = new Guid("000a11a4-268e-4730-91fb-a94e4e21ec98");
        public static readonly Guid Substitutes = new Guid("c1f48a78-c5c8-4c3d-a94a-03e57c4b7838");
        public static readonly Guid TaskScripts = new Guid("bc4bb138-c60d-4e19-8a65-ba11775dc82a");
        public static readonly Guid Tasks = new Guid("a3e8ab2d-7d8b-439a-b0ef-b0e079409e76");
        public static readonly Guid ToolBars = new Guid("886b6a04-9765-4ee2-9ad3-ebe847520c09");
        public static readonly Guid Users = new Guid("a818b7e7-ed36-4a32-b362-e4025440a26d");
        public static readonly Guid VspomogMater = new Guid("dd5c0c45-6f41-45a9-a3f7-e5a8d0825bb3");
        public static readonly Guid WorkCalendar = new Guid("80829586-d77a-4a93-a28b-becc6c576f63");
        public static readonly Guid Workers = new Guid("a2b662f7-54c9-49b9-85d1-8700f3a2da3e");
        public static readonly Guid Zakaz = new Guid("b5d28f1f-e31f-4800-807e-750928b9ef12");

        /// <summary>
        /// Строка является идентификатором
        /// </summary>
        public static bool IsGuid(string value)
        {
            Guid guid;
            return Guid.TryParse(value, out guid);
        }
    }
}
