/*
 * Generates C# source with CodeDOM from a part's chapter, link and property templates, compiles it
 * to a DLL on disk and loads the resulting types. GetCompile builds the compile unit: DBW_ wrapper
 * classes over DBWrapper, a Chapters class with chapter accessors and GetTypes/GetDataTypes
 * registries, one data class per chapter and per link template, and, for parts with a code,
 * Objects, Documents and enum types. GetCodeType1 builds each data class through CreateFields,
 * CreateReadWrite, CreatePropertyFlags, CreateGetProperties and then CreateObjectFields or
 * CreateLinkFields. Most member bodies are string snippets that refer to each other through names
 * made by the Get*Name helpers. GetCodeType compiles one chapter into TempPath; UpdateData
 * compiles a whole part into ProjectPath.
 */
using System.Collections.Generic;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Reflection;
using System.ComponentModel;
using Calculation.Database;
using Service;
using Calculation.Database.Service;
using Calculation.Database.Interfaces;

namespace Calculation.Database
{
    public class DBWrapperCreator : IDBWrapperCreator
    {

        /// <summary>
        /// Passes both arguments to DBAssemblyLoader unchanged and returns its result.
        /// </summary>
        public static Assembly LoadAssembly(string path, bool fromFile)
        {
            return DBAssemblyLoader.LoadAssembly(path, fromFile);
        }

        /// <summary>
        /// Thin pass-through to DBAssemblyLoader.GetAssembly with the same name, path and fromFile
        /// flag.
        /// </summary>
        public static Assembly GetAssembly(string name, string path, bool fromFile)
        {
            return DBAssemblyLoader.GetAssembly(name, path, fromFile);

        }
        /// <summary>
        /// Explicit interface member that forwards to the static GetCodeType(Chapter), so the same
        /// temporary compilation runs whether the call comes through the interface or directly.
        /// </summary>
        Type IDBWrapperCreator.GetCodeType(Calculation.Database.Chapter ch)
        {
            return DBWrapperCreator.GetCodeType(ch);
        }

        /// <summary>
        /// Builds the unit for a single chapter without compiling it, by calling GetCompile(null,
        /// ch). With no part, every namespace name falls back to PartNamespace0.
        /// </summary>
        public static CodeCompileUnit GetCompile(Calculation.Database.Chapter ch)
        {
            // Only a server instance returns null for a missing chapter; elsewhere execution goes
            // on to read ch.Type.
            if (DataSchema.Instance.Server)
                if (ch == null)
                    return null;
            // Mutates the caller's chapter: a null or empty Type is replaced by "Chapter", so the
            // generated class gets a usable name and the later lookup by Type has something to
            // match.
            if (ch.Type == null || ch.Type == string.Empty)
            {
                ch.Type = "Chapter";
            }

            CodeCompileUnit comp = GetCompile(null, ch);

            return comp;
        }

        /// <summary>
        /// Generates, compiles and loads a one-chapter assembly and returns the chapter's data
        /// type, or null when compilation fails or the type is not found. Each call writes a new
        /// Part_&lt;guid&gt;.cs and Part_&lt;guid&gt;.dll pair under ApplicationOptions.TempPath
        /// and loads that DLL, so repeated calls for the same chapter produce distinct assemblies
        /// and distinct Type objects.
        /// </summary>
        public static Type GetCodeType(Calculation.Database.Chapter ch)
        {

            if (DataSchema.Instance.Server)
                if (ch == null)
                    return null;
            // Same defaulting as in GetCompile(Chapter); the chapter keeps the "Chapter" type name
            // after this call.
            if (ch.Type == null || ch.Type == string.Empty)
            {
                ch.Type = "Chapter";
            }

            CodeCompileUnit comp = GetCompile(null, ch);

            ICodeCompiler CodeComp = new CSharpCodeProvider().CreateCompiler();
            CompilerParameters cp = new CompilerParameters();
            cp.GenerateInMemory = false;
            cp.IncludeDebugInformation = false;
            // One Guid names both the source file and the DLL, so each compiled assembly sits next
            // to the exact source it came from.
            Guid g = Guid.NewGuid();
            string outputFileName = ApplicationOptions.TempPath + "Part_" + g.ToString() + ".dll";
            string fileName = ApplicationOptions.TempPath + "Part_" + g.ToString() + ".cs";
            cp.OutputAssembly = outputFileName;
            // The source goes to disk first because compilation is done from the file, not from
            // the compile unit. The using block makes sure the writer is closed before the
            // compiler opens the file.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName))
            {


            System.CodeDom.Compiler.CodeGeneratorOptions opts = new System.CodeDom.Compiler.CodeGeneratorOptions();
            opts.BlankLinesBetweenMembers = true;
            // BlankLinesBetweenMembers only affects layout; the text written here is what gets
            // compiled and what compiler line numbers refer to.
            new CSharpCodeProvider().CreateGenerator().GenerateCodeFromCompileUnit(comp, sw, opts);

            sw.Flush();
            sw.Close();
            }
            // CompileAssemblyFromFile sees only the file. The references gathered in the unit
            // (framework DLLs, Database.dll, Interfaces.dll and each base type's assembly) must
            // therefore be copied into the compiler parameters, or the generated code will not
            // resolve its base types.
            string[] arr = new string[comp.ReferencedAssemblies.Count];
            comp.ReferencedAssemblies.CopyTo(arr, 0);
            cp.ReferencedAssemblies.AddRange(arr);
            CompilerResults cr = CodeComp.CompileAssemblyFromFile(cp, fileName);
            // On failure, every entry in Errors, warnings included, is listed as "Line: n - text"
            // under a count header and shown through IxsafenMessage.ShowError. Execution then
            // falls through to return null.
            if (cr.Errors.HasErrors)
            {
                string ss = "";
                ss = cr.Errors.Count.ToString() + " Errors:";
                for (int x = 0; x < cr.Errors.Count; x++)
                    ss = ss + "\r\nLine: " + cr.Errors[x].Line.ToString() + " - " + cr.Errors[x].ErrorText;
                IxsafenMessage.ShowError(ss);
            }
            else
            {
                // LoadFrom loads the assembly from the path the compiler reports, which is the
                // OutputAssembly set above.
                Assembly asm = Assembly.LoadFrom(cr.PathToAssembly);
                if (asm != null)
                {
                    // When exactly one public type was exported, as when only the object namespace
                    // is emitted for a virtual chapter, that type is returned without a name
                    // lookup. Otherwise wrapper and Chapters types are present too, and the object
                    // type is found by name.
                    Type[] arr1 = asm.GetExportedTypes();
                    if (arr1 != null && arr1.Length == 1)
                        return arr1[0];
                    // With no part, GetObjectsNamespace also yields PartNamespace0, so this name
                    // matches the namespace that holds the object class. For example, a chapter
                    // typed Goods is looked up as PartNamespace0.Goods.
                    string nmsps = "PartNamespace" + 0;
                    string nam = ch.Type;
                    return asm.GetType(nmsps + "." + nam);
                }
            }
            // Reached after compile errors or when LoadFrom gives no assembly.
            return null;
        }

        /// <summary>
        /// Returns the CLR type a chapter's generated data class should derive from, or null to
        /// skip the chapter. Only Row or a Row subclass qualifies. For a Chapter that is not itself
        /// a ChapterElement, a type equal to its element's type also yields null, so such a chapter
        /// gets no class of its own. Inputs that are not a Chapter always give null.
        /// </summary>
        static Type GetT(BaseChapter chap)
        {
            Chapter ch = (chap as Chapter);
            if (ch != null)
            {
                Type t = ch.GetDataType();
                Type subt = ch.ChapterElement.GetDataType();
                if (t != null)
                {
                    // Any type outside the Row hierarchy is discarded, because the generated class
                    // derives from it and relies on Row members such as RowPropertyHelper.
                    if (t.IsSubclassOf(typeof(Row)) || t == typeof(Row))
                    {
                        // A ChapterElement keeps its type even when it equals the element type;
                        // only plain chapters are filtered by that comparison.
                        if (!(chap is ChapterElement))
                        {
                            if (t.Equals(subt))
                            {
                                t = null;
                            }
                        }
                    }
                    else
                        t = null;
                }
                return t;
            }
            return null;
        }

        /// <summary>
        /// Main namespace name is PartNamespace plus the part id, or 0 without a part. For example,
        /// part 7 gives PartNamespace7.
        /// </summary>
        private static string GetMainNamespace(Part part)
        {
            int partId = 0;
            if (part != null)
            {
                partId = part.Id;
            }
            return "PartNamespace" + partId.ToString();
        }
        /// <summary>
        /// Namespace for chapter data classes is &lt;Code&gt;.ObjectTypes when the part has a
        /// non-empty Code, otherwise the main namespace name. Without a code, the main, object and
        /// link declarations therefore share one namespace name and merge in the compiled assembly.
        /// </summary>
        private static string GetObjectsNamespace(Part part)
        {
            string name = GetMainNamespace(part);
            if (part != null)
                if (part.Code != null && part.Code != string.Empty)
                {
                    name = part.Code;
                    return name + ".ObjectTypes";
                }
            return name;
        }

        /// <summary>
        /// Same rule as GetObjectsNamespace with the .LinkTypes suffix. For example, Code Shop
        /// gives Shop.LinkTypes, and no code with part id 7 gives PartNamespace7.
        /// </summary>
        private static string GetLinksNamespace(Part part)
        {
            string name = GetMainNamespace(part);
            if (part != null)
                if (part.Code != null && part.Code != string.Empty)
                {
                    name = part.Code;
                    return name + ".LinkTypes";
                }
            return name;
        }

        /// <summary>
        /// Builds the whole compile unit, either for a part (ch null, every configured chapter) or
        /// for a single chapter (part null). When ch is virtual, the main and link namespaces,
        /// wrappers, Chapters class and type registries are skipped, and only object classes are
        /// emitted. Nothing is compiled here; callers write the unit to a file and compile it.
        /// </summary>
        public static CodeCompileUnit GetCompile(Part part, Chapter ch)
        {
            // isVirt is false whenever ch is null, so whole-part builds from UpdateData always
            // take the full path.
            bool isVirt = ch != null && ch.IsVirtual;
            CodeCompileUnit re = new CodeCompileUnit();
            // The generated assembly version follows the configuration version when a part is
            // given; single-chapter builds use 1.0.0.0.
            string ver = "1.0.0.0";
            if (part != null) ver = part.Config.AllChapters.ConfigVersion.ToString();
            re.AssemblyCustomAttributes.Add(new CodeAttributeDeclaration("System.Reflection.AssemblyVersion", new CodeAttributeArgument(new CodePrimitiveExpression(ver))));
            re.AssemblyCustomAttributes.Add(new CodeAttributeDeclaration("System.Reflection.AssemblyFileVersion", new CodeAttributeArgument(new CodePrimitiveExpression(ver))));
            // Marks the generated assembly SecurityTransparent under SecurityRuleSet.Level1. The
            // enum value is emitted as a code snippet because CodeDOM has no primitive expression
            // for enum members.
            re.AssemblyCustomAttributes.Add(new CodeAttributeDeclaration("System.Security.SecurityTransparent"));
            re.AssemblyCustomAttributes.Add(new CodeAttributeDeclaration("System.Security.SecurityRules", new CodeAttributeArgument(new CodeSnippetExpression("System.Security.SecurityRuleSet.Level1"))));
            re.ReferencedAssemblies.Add("System.dll");
            re.ReferencedAssemblies.Add("System.Core.dll");
            re.ReferencedAssemblies.Add("System.Xml.dll");
            re.ReferencedAssemblies.Add("System.Xml.dll");
            re.ReferencedAssemblies.Add("System.Xml.dll");
            re.ReferencedAssemblies.Add("Microsoft.CSharp.dll");

            // Database.dll and Interfaces.dll are referenced from the location
            // ApplicationOptions.EncodePath gives for the %ProgramPath% prefix.
            string systemApp = ApplicationOptions.EncodePath("%ProgramPath%Database.dll");

            re.ReferencedAssemblies.Add(systemApp);
            re.ReferencedAssemblies.Add(ApplicationOptions.EncodePath("%ProgramPath%Interfaces.dll"));
            // For a part, chapters are gathered from the whole configuration and deduplicated by
            // ProductId, keeping the first occurrence, so a chapter reached twice yields one class
            // and one registry entry. For a single chapter, the list holds just ch.
            BaseChapterList chaps = new BaseChapterList();
            BaseChapterList baseChaps = null;
            int partId = 0;
            if (part != null)
            {
                baseChaps = part.Config.AllChapters.GetAllChapters();
                foreach (BaseChapter bch in baseChaps)
                {
                    if (chaps.FindByProductId(bch.ProductId) == null)
                    {
                        chaps.Add(bch);
                    }
                }
                // partId feeds the namespace names, the data-type registry keys and each class's
                // GetTypeName. It stays 0 for single-chapter builds.
                partId = part.Id;
            }
            else
            {
                chaps = new BaseChapterList();
                chaps.Add(ch);
            }

            // nms and chaptersType stay null for a virtual chapter. The main namespace, wrapper
            // types and Chapters class are only created otherwise.
            CodeNamespace nms = null;
            CodeTypeDeclaration chaptersType = null;
            if (!isVirt)
            {
                nms = new CodeNamespace(GetMainNamespace(part));
                nms.Imports.Add(new CodeNamespaceImport("System"));
                nms.Imports.Add(new CodeNamespaceImport("System.Reflection"));
                nms.Imports.Add(new CodeNamespaceImport("Calculation.Database"));
                nms.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
                nms.Imports.Add(new CodeNamespaceImport("System.ComponentModel"));
                nms.Imports.Add(new CodeNamespaceImport("System.Globalization"));
            }
            if (part != null)
                nms.Comments.Add(new CodeCommentStatement(part.Caption));

            CodeNamespace nmsObj = null;
            CodeNamespace nmsLinks = null;

            // The object namespace is created in every case, virtual or not, because it holds the
            // data classes that GetCodeType(Chapter) loads.
            nmsObj = new CodeNamespace(GetObjectsNamespace(part));
            nmsObj.Imports.Add(new CodeNamespaceImport("System"));
            nmsObj.Imports.Add(new CodeNamespaceImport("System.Reflection"));
            nmsObj.Imports.Add(new CodeNamespaceImport("Calculation.Database"));
            nmsObj.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
            nmsObj.Imports.Add(new CodeNamespaceImport("System.ComponentModel"));
            nmsObj.Imports.Add(new CodeNamespaceImport("System.Globalization"));

            if (part != null)
                nmsObj.Comments.Add(new CodeCommentStatement(part.Caption + "Объекты"));
            if (!isVirt)
            {
                nmsLinks = new CodeNamespace(GetLinksNamespace(part));
                nmsLinks.Imports.Add(new CodeNamespaceImport("System"));
                nmsLinks.Imports.Add(new CodeNamespaceImport("System.Reflection"));
                nmsLinks.Imports.Add(new CodeNamespaceImport("Calculation.Database"));
                nmsLinks.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
                nmsLinks.Imports.Add(new CodeNamespaceImport("System.ComponentModel"));
                nmsLinks.Imports.Add(new CodeNamespaceImport("System.Globalization"));
                if (part != null)
                    nmsLinks.Comments.Add(new CodeCommentStatement(part.Caption + "Связи"));
            }

            // These strings accumulate the source text of two generated methods, GetTypes and
            // GetDataTypes. They stay empty for a virtual build and are only opened, appended to
            // and attached when the build is not virtual.
            string declFunc = "";
            string declDataTypesFunc = "";



            if (!isVirt)
            {
                // First pass builds wrapper classes. Each ChapterElement other than a KoefChapter,
                // with a Type and a Row-based type from GetT, gets DBW_<Type>. Each of its link
                // templates with a child chapter gets DBW_<Parent>To<Child>. For example, element
                // Goods linked to Price yields DBW_Goods and DBW_GoodsToPrice.
                foreach (BaseChapter cha in chaps)
                {
                    // Here GetT only decides whether a wrapper is made; every wrapper derives from
                    // DBWrapper regardless of the type returned.
                    Type t = GetT(cha);

                    ChapterElement chEle = (cha as ChapterElement);
                    if (chEle != null && !(chEle is KoefChapter) && chEle.Type != null && chEle.Type != string.Empty && t != null)
                    {

                        string statTypeName = "DBW_" + chEle.Type;

                        if (chEle.Type != null && chEle.Type != string.Empty)
                            nms.Types.Add(GetCodeType(part, chEle, null, chEle.Type, statTypeName, chEle.Caption, chEle.Properties));
                        foreach (LinkTemplate lt in chEle.ConsistedChapters)
                        {
                            if (lt != null)
                                if (lt.ChildChapter != null)
                                {
                                    // The wrapper's target type name ParentToChild must match the
                                    // link class name emitted in the link namespace below, since
                                    // the wrapper casts Element to it.
                                    statTypeName = "DBW_" + lt.ParentChapter.Type + "To" + lt.ChildChapter.Type;
                                    if (statTypeName != null && statTypeName != string.Empty)
                                        nms.Types.Add(GetCodeType(part, null, lt, lt.ParentChapter.Type + "To" + lt.ChildChapter.Type, statTypeName, lt.ParentChapter.Caption + " и " + lt.ChildChapter.Caption, lt.Properties));
                                }
                        }
                    }
                }

                // Chapters gets one static accessor per chapter in the deduplicated list. GetTypes
                // and GetDataTypes are attached to it after the object loop has filled them.
                chaptersType = GetChaptersType(chaps);
                nms.Types.Add(chaptersType);

                // Opening of the generated GetTypes method, which returns a dictionary from type
                // key to generated Type. The object and link loop below adds one assignment line
                // per class.
                declFunc = "public Dictionary<string, Type> GetTypes()" + Environment.NewLine +
                                "{" + Environment.NewLine +
                                    "Dictionary<string, Type> re = new Dictionary<string, Type>();" + Environment.NewLine;

                // GetDataTypes holds the same types under keys suffixed with the part id, the form
                // returned by each class's GetTypeName.
                declDataTypesFunc = "public Dictionary<string, Type> GetDataTypes()" + Environment.NewLine +
                              "{" + Environment.NewLine +
                                  "Dictionary<string, Type> re = new Dictionary<string, Type>();" + Environment.NewLine;

            }

            //////обьекты
            foreach (BaseChapter cha in chaps)
            {
                // Second pass builds data classes. Every Chapter with a Type and a Row-based type
                // from GetT gets a class in the object namespace deriving from that type, and a
                // line is appended to each registry.
                Chapter ch1 = cha as Chapter;
                if (ch1 != null)
                {
                    Type t = GetT(ch1);

                    if (ch1.Type != null && ch1.Type != string.Empty && t != null)
                    {

                        // The base type comes from an already loaded assembly, so its Location is
                        // added to the references once; the Contains check keeps repeats out of
                        // the list.
                        string asmName = t.Assembly.Location;
                        string statTypeName = ch1.Type;
                        if (statTypeName == null) statTypeName = "";
                        if (!re.ReferencedAssemblies.Contains(asmName))
                            re.ReferencedAssemblies.Add(asmName);

                        // A chapter typed Reports is emitted and registered under the name Report.
                        if (statTypeName == "Reports")
                            statTypeName = "Report";
                        // Properties come from the chapter's element rather than the chapter.
                        // partId is passed on to the generated GetTypeName.
                        nmsObj.Types.Add(GetCodeType1(partId, statTypeName, ch1.ChapterElement, null, ch1.ChapterElement.Properties, ch1.Caption, t));
                        // For example, type Goods, part 5 and no part code give re["Goods"] =
                        // typeof(PartNamespace5.Goods); in GetTypes and re["Goods_5"] =
                        // typeof(PartNamespace5.Goods); in GetDataTypes.
                        string f = "re[\"{0}\"] = typeof({2}.{1});" + Environment.NewLine;
                        declFunc = declFunc + string.Format(f, statTypeName, statTypeName, GetObjectsNamespace(part));
                        f = "re[\"{0}_{1}\"] = typeof({3}.{2});" + Environment.NewLine;
                        declDataTypesFunc = declDataTypesFunc + string.Format(f, statTypeName, partId.ToString(), statTypeName, GetObjectsNamespace(part));
                    }
                    // Link classes come from the element's consisted chapters, only in non-virtual
                    // builds, and derive from Link. Their keys are ParentToChild, for example
                    // re["GoodsToPrice"] in GetTypes and re["GoodsToPrice_5"] in GetDataTypes.
                    ChapterElement chEle = (cha as ChapterElement);
                    if (chEle != null && !isVirt)
                    {

                        foreach (LinkTemplate lt in chEle.ConsistedChapters)
                        {
                            if (lt != null)
                                if (lt.ChildChapter != null)
                                {

                                    string lname = lt.ParentChapter.Type + "To" + lt.ChildChapter.Type;
                                    if (lname != null && lname != string.Empty)
                                        nmsLinks.Types.Add(GetCodeType1(partId, lname, null, lt, lt.Properties, lt.ParentChapter.Caption + " и " + lt.ChildChapter.Caption, typeof(Link)));
                                    string f = "re[\"{0}\"] = typeof({1}.{0});" + Environment.NewLine;
                                    declFunc = declFunc + string.Format(f, lname, GetLinksNamespace(part));
                                    f = "re[\"{0}_{1}\"] = typeof({3}.{2});" + Environment.NewLine;
                                    declDataTypesFunc = declDataTypesFunc + string.Format(f, lname, partId.ToString(), lname, GetLinksNamespace(part));
                                }
                        }
                    }
                }

            }
            ///////////////
            if (!isVirt)
            {
                // Both method texts are closed and attached to Chapters as raw snippet members.
                // CodeDOM does not parse snippets, so a malformed fragment only shows up as a
                // compiler error.
                declFunc = declFunc + "return re;" + Environment.NewLine +
                                    "}" + Environment.NewLine;

                declDataTypesFunc = declDataTypesFunc + "return re;" + Environment.NewLine +
                                    "}" + Environment.NewLine;
                chaptersType.Members.Add(new CodeSnippetTypeMember(declFunc));
                chaptersType.Members.Add(new CodeSnippetTypeMember(declDataTypesFunc));
            }

            // Namespaces are added in the order main, objects, links; any that were not created
            // are skipped.
            if (nms != null)
                re.Namespaces.Add(nms);
            if (nmsObj != null)
                re.Namespaces.Add(nmsObj);
            if (nmsLinks != null)
                re.Namespaces.Add(nmsLinks);

            // Parts with a Code also get a namespace named exactly Code, holding Objects and
            // Documents classes, and a Code.Enums namespace. Virtual builds and single-chapter
            // builds never reach this block.
            if (part != null)
                if (part.Code != null && part.Code != string.Empty && !isVirt)
                {
                    // the namespaces below import System.Drawing, which Mono's compiler does not reference by default
                    re.ReferencedAssemblies.Add("System.Drawing.dll");
                    nms = new System.CodeDom.CodeNamespace(part.Code);
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Reflection"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Drawing"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("Calculation.Database"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Collections.Generic"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.ComponentModel"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Globalization"));

                    nms.Comments.Add(new System.CodeDom.CodeCommentStatement(part.Caption));
                    // Objects has one static property per chapter under MainChapter, excluding the
                    // root itself, chapters without a Type and SelectionChapters.
                    System.CodeDom.CodeTypeDeclaration tpd = new System.CodeDom.CodeTypeDeclaration("Objects");
                    tpd.TypeAttributes = System.Reflection.TypeAttributes.Public;
                    foreach (BaseChapter chap in part.Config.MainChapter.GetAllChapters())
                    {
                        if (chap != part.Config.MainChapter)
                            if (chap.Type != null && chap.Type != string.Empty)
                                if (!(chap is SelectionChapter))
                                {
                                    CodeMemberProperty cd = new System.CodeDom.CodeMemberProperty();
                                    cd.Attributes = (MemberAttributes.Final | (MemberAttributes.Static | MemberAttributes.Public));
                                    // The later test overrides the earlier, so ChapterElement is
                                    // chosen over Chapter when both match, and BaseChapter is the
                                    // fallback.
                                    Type t = typeof(BaseChapter);
                                    if (chap is Chapter)
                                        t = typeof(Chapter);
                                    if (chap is Calculation.Database.ChapterElement)
                                        t = typeof(Calculation.Database.ChapterElement);
                                    cd.Type = new CodeTypeReference(t);
                                    cd.Name = chap.Type;
                                    cd.HasGet = true;
                                    // Captions become XML doc summaries; with the /doc option in
                                    // UpdateData they end up in Part_<id>.xml.
                                    cd.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", chap.Caption), true));
                                    CodeExpression expr = null;
                                    expr = new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(Part)), "ActivePart");
                                    // The getter finds the chapter at run time through
                                    // Part.ActivePart.FindChapter with the ProductId baked in as a
                                    // Guid string, and casts the result. It is emitted as new
                                    // Guid(string) because CodeDOM has no Guid primitive, so the
                                    // lookup runs on every read.
                                    CodeExpression cc = new CodeMethodInvokeExpression(expr, "FindChapter", new CodeExpression[] { new CodeObjectCreateExpression(typeof(Guid), new CodeExpression[] { new CodePrimitiveExpression(chap.ProductId.ToString()) }) });
                                    CodeExpression castExpr = new CodeCastExpression(t, cc);
                                    cd.GetStatements.Add(new CodeMethodReturnStatement(castExpr));
                                    tpd.Members.Add(cd);
                                }
                    }
                    nms.Types.Add(tpd);

                    // Documents applies the same accessor pattern to the chapters under
                    // JournalsChapter.
                    tpd = new System.CodeDom.CodeTypeDeclaration("Documents");
                    tpd.TypeAttributes = System.Reflection.TypeAttributes.Public;
                    foreach (BaseChapter chap in part.Config.JournalsChapter.GetAllChapters())
                    {
                        if (chap != part.Config.JournalsChapter)
                            if (chap.Type != null && chap.Type != string.Empty)
                                if (!(chap is SelectionChapter))
                                {
                                    CodeMemberProperty cd = new System.CodeDom.CodeMemberProperty();
                                    cd.Attributes = (MemberAttributes.Final | (MemberAttributes.Static | MemberAttributes.Public));
                                    Type t = typeof(BaseChapter);
                                    if (chap is Chapter)
                                        t = typeof(Chapter);
                                    if (chap is Calculation.Database.ChapterElement)
                                        t = typeof(Calculation.Database.ChapterElement);
                                    cd.Type = new CodeTypeReference(t);
                                    cd.Name = chap.Type;
                                    cd.HasGet = true;
                                    cd.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", chap.Caption), true));
                                    CodeExpression expr = null;
                                    expr = new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(Part)), "ActivePart");
                                    CodeExpression cc = new CodeMethodInvokeExpression(expr, "FindChapter", new CodeExpression[] { new CodeObjectCreateExpression(typeof(Guid), new CodeExpression[] { new CodePrimitiveExpression(chap.ProductId.ToString()) }) });
                                    CodeExpression castExpr = new CodeCastExpression(t, cc);
                                    cd.GetStatements.Add(new CodeMethodReturnStatement(castExpr));
                                    tpd.Members.Add(cd);
                                }
                    }
                    nms.Types.Add(tpd);
                    re.Namespaces.Add(nms);
                    // The enum namespace gets one enum per EnumChapter under the configuration's
                    // EnumChapter. Chapters with no items, or whose items fail to build, are left
                    // out.
                    nms = new System.CodeDom.CodeNamespace(part.Code + ".Enums");
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Reflection"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Drawing"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("Calculation.Database"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Collections.Generic"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.ComponentModel"));
                    nms.Imports.Add(new System.CodeDom.CodeNamespaceImport("System.Globalization"));
                    nms.Comments.Add(new System.CodeDom.CodeCommentStatement(part.Caption));
                    foreach (BaseChapter chap in part.Config.EnumChapter.GetAllChapters())
                    {
                        if (chap is EnumChapter)
                        {
                            System.CodeDom.CodeTypeDeclaration typeEnum = GetEnumCodeType(chap as EnumChapter);
                            if (typeEnum != null)
                                nms.Types.Add(typeEnum);
                        }
                    }
                    re.Namespaces.Add(nms);
                }

            return re;
        }

        /// <summary>
        /// Emits the Chapters class with one static read-only property per named, non-selection
        /// chapter in the list. For a ChapterElement named Goods the getter is return
        /// ((ChapterElement)(Part.ActivePart.FindChapter(new System.Guid("...")))); with that
        /// element's ProductId.
        /// </summary>
        static CodeTypeDeclaration GetChaptersType(BaseChapterList list)
        {
            CodeTypeDeclaration td = new CodeTypeDeclaration("Chapters");
            td.TypeAttributes = System.Reflection.TypeAttributes.Public;


            foreach (BaseChapter child in list)
            {
                if (child.Type != null && child.Type != string.Empty)
                    if (!(child is SelectionChapter))
                    {
                        CodeMemberProperty prop = new System.CodeDom.CodeMemberProperty();
                        prop.Attributes = MemberAttributes.Static | MemberAttributes.Public;
                        Type t = typeof(BaseChapter);
                        // As in the Objects class, the most specific of BaseChapter, Chapter and
                        // ChapterElement becomes both the property type and the cast.
                        if (child is Chapter)
                            t = typeof(Chapter);
                        if (child is Calculation.Database.ChapterElement)
                            t = typeof(Calculation.Database.ChapterElement);
                        prop.Type = new CodeTypeReference(t);
                        prop.Name = child.Type;
                        prop.HasGet = true;
                        prop.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", child.Caption), true));
                        CodeExpression expr = null;
                        expr = new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(Part)), "ActivePart");
                        CodeExpression cc = new CodeMethodInvokeExpression(expr, "FindChapter", new CodeExpression[] { new CodeObjectCreateExpression(typeof(Guid), new CodeExpression[] { new CodePrimitiveExpression(child.ProductId.ToString()) }) });
                        CodeExpression castExpr = new CodeCastExpression(t, cc);
                        prop.GetStatements.Add(new CodeMethodReturnStatement(castExpr));
                        td.Members.Add(prop);
                    }
            }
            return td;
        }

        /// <summary>
        /// Emits an enum named after the chapter's Type from its items. Each item key becomes the
        /// member value, and its caption becomes both the Description attribute and the XML doc.
        /// For example, an item {3: Name Open} yields Open = 3.
        /// </summary>
        static CodeTypeDeclaration GetEnumCodeType(EnumChapter enumChap)
        {
            try
            {
                Dictionary<int, EnumRow> dict = enumChap.GetItems();
                // An enum with no items returns null, and the caller then adds nothing for it.
                if (dict.Count == 0) return null;
                CodeTypeDeclaration nType = new System.CodeDom.CodeTypeDeclaration(enumChap.Type);
                nType.Comments.Add(new System.CodeDom.CodeCommentStatement(string.Format("<summary>{0}</summary>", enumChap.Caption), true));
                nType.IsEnum = true;

                // FlagsChapter adds [Flags], so the item keys are treated as combinable bits.
                if (enumChap.FlagsChapter)
                    nType.CustomAttributes.Add(new CodeAttributeDeclaration("System.FlagsAttribute"));

                // Items with an empty Name are skipped.
                foreach (KeyValuePair<int, EnumRow> pair in dict)
                    if (pair.Value.Name != string.Empty)
                    {
                        CodeMemberField tfield = new System.CodeDom.CodeMemberField("System.Int32", pair.Value.Name);
                        tfield.InitExpression = new CodePrimitiveExpression(pair.Key);
                        nType.Members.Add(tfield);
                        tfield.CustomAttributes.Add(new CodeAttributeDeclaration("System.ComponentModel.DescriptionAttribute", new CodeAttributeArgument(new CodePrimitiveExpression(pair.Value.Caption))));
                        tfield.Comments.Add(new System.CodeDom.CodeCommentStatement(string.Format("<summary>{0}</summary>", pair.Value.Caption), true));
                    }
                return nType;
            }
            catch
            {
                // Any exception while reading items or building members makes this enum null, so
                // one bad enum chapter does not stop the rest of the unit.
                return null;
            }
        }

        /// <summary>
        /// Emits a DBW_ wrapper class derived from DBWrapper, whose constructor passes an
        /// IElementWithProperties on to the base. Each named property becomes a strongly typed
        /// property that casts this.Element to the matching generated data class and forwards to
        /// its property of the same name.
        /// </summary>
        static CodeTypeDeclaration GetCodeType(Part part, BaseChapter ch, LinkTemplate lt, string typeName, string name, string comment, PropertyTemplateList properties)
        {
            CodeTypeDeclaration td = new CodeTypeDeclaration(name);
            td.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", comment), true));
            td.BaseTypes.Add(typeof(DBWrapper));
            td.TypeAttributes = System.Reflection.TypeAttributes.Public;
            CodeConstructor con = new CodeConstructor();
            con.Parameters.Add(new CodeParameterDeclarationExpression(typeof(IElementWithProperties), "elem"));
            con.BaseConstructorArgs.Add(new CodeSnippetExpression("elem"));
            con.Attributes = MemberAttributes.Public;
            td.Members.Add(con);
            foreach (PropertyTemplate pt in properties)
            {
                Type propType = null;
                string castType = "";
                // Templates with no name produce no member.
                if (pt.Name == null || pt.Name == string.Empty)
                    continue;

                // Maps the template type to the wrapper's property type. These line up with the
                // single-value public property types CreateFields gives the data class, with
                // Binary as int, Reference as TimeSpan and delegated links as Row.
                switch (pt.Type)
                {
                    case PropertyType.String:
                        propType = typeof(string);
                        castType = "ToString";
                        break;
                    case PropertyType.Integer:
                        propType = typeof(int);
                        castType = "ToInt32";
                        break;
                    case PropertyType.Long:
                        propType = typeof(long);
                        castType = "ToInt64";
                        break;
                    case PropertyType.Binary:
                        propType = typeof(int);
                        castType = "ToInt32";
                        break;
                    case PropertyType.Boolean:
                        propType = typeof(bool);
                        castType = "ToBoolean";
                        break;
                    case PropertyType.Real:
                        propType = typeof(double);
                        castType = "ToDouble";
                        break;
                    case PropertyType.Date:
                    case PropertyType.DateTime:
                    case PropertyType.Time:
                        propType = typeof(DateTime);
                        castType = "ToDateTime";
                        break;
                    case PropertyType.DelegatedLink:
                    case PropertyType.DelegatedList:
                        propType = typeof(Row);
                        break;
                    case PropertyType.Reference:
                        propType = typeof(TimeSpan);
                        break;
                    case PropertyType.Object:
                        propType = typeof(object);
                        break;

                }
                CodeMemberProperty prop = new System.CodeDom.CodeMemberProperty();
                prop.Attributes = (MemberAttributes.Final | MemberAttributes.Public);
                prop.Type = new CodeTypeReference(propType);
                prop.Name = pt.Name;
                prop.HasGet = true;
                // DisplayName comes from the template caption.
                prop.CustomAttributes.Add(new CodeAttributeDeclaration("System.ComponentModel.DisplayNameAttribute", new CodeAttributeArgument(new CodePrimitiveExpression(pt.Caption))));
                prop.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", pt.Caption), true));
                // The target class lives in the object namespace, or in the link namespace when a
                // link template is given. For example, Code Shop, type Goods and property Price
                // give return (this.Element as Shop.ObjectTypes.Goods).Price;.
                string nameSpace = GetObjectsNamespace(part);
                if (lt != null)
                    nameSpace = GetLinksNamespace(part);
                string s = string.Format("return (this.Element as {0}.{1}).{2};", nameSpace, typeName, pt.Name);
                prop.GetStatements.Add(new CodeSnippetStatement(s));
                // A setter is emitted unless the property is calculated or auto-calculated, but a
                // saveable calculated property still gets one.
                if (!(pt.Calculated || pt.AutoCalculate) || pt.Saveble)
                {
                    prop.HasSet = true;
                    string s1 = string.Format("(this.Element as {0}.{1}).{2} = value;", nameSpace, typeName, pt.Name);
                    prop.SetStatements.Add(new CodeSnippetStatement(s1));
                }
                td.Members.Add(prop);
            }
            return td;
        }


        /// <summary>
        /// Compiles the whole part into ProjectPath as Part_&lt;id&gt;.dll, with an XML
        /// documentation file Part_&lt;id&gt;.xml from the /doc option and the source
        /// Part_&lt;id&gt;.cs beside them. Returns null when the configuration has no AllChapters.
        /// Otherwise it returns the regenerated source text whether or not compilation succeeded,
        /// after DataTypes.LoadTypes has run.
        /// </summary>
        public static string UpdateData(Part part)
        {
            if (part.Config.AllChapters == null)
                return null;
            // Passing a null chapter makes the build non-virtual and covers every chapter of the
            // part.
            CodeCompileUnit comp = GetCompile(part, null);

            ICodeCompiler CodeComp = new CSharpCodeProvider().CreateCompiler();
            CompilerParameters cp = new CompilerParameters();
            cp.GenerateInMemory = false;
            cp.IncludeDebugInformation = false;
            // File names depend only on the part id, so each run overwrites the previous source
            // file for the same part.
            string xmlName = "Part_" + part.Id.ToString() + ".xml"; ;
            string xmlPath = ApplicationOptions.ProjectPath + xmlName;
            // The /doc output collects the summary comments emitted from captions for classes,
            // properties and enum members.
            cp.CompilerOptions += string.Format("/doc:\"{0}\"", xmlPath);
            string fName = "Part_" + part.Id.ToString() + ".dll"; ;
            string fileName = ApplicationOptions.ProjectPath + "Part_" + part.Id.ToString() + ".cs";
            cp.OutputAssembly = ApplicationOptions.ProjectPath + fName;
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName))
            {

            System.CodeDom.Compiler.CodeGeneratorOptions opts = new System.CodeDom.Compiler.CodeGeneratorOptions();
            opts.BlankLinesBetweenMembers = true;

            new CSharpCodeProvider().CreateGenerator().GenerateCodeFromCompileUnit(comp, sw, opts);

            sw.Flush();
            sw.Close();
            }

            // References are copied into the compiler parameters for the same reason as in
            // GetCodeType(Chapter): the compiler works from the file, not the unit.
            string[] arr = new string[comp.ReferencedAssemblies.Count];
            comp.ReferencedAssemblies.CopyTo(arr, 0);
            cp.ReferencedAssemblies.AddRange(arr);
            CompilerResults cr = CodeComp.CompileAssemblyFromFile(cp, fileName);
            // Unlike GetCodeType(Chapter), warnings are left out of the listed lines, although the
            // leading count still comes from the whole Errors collection.
            if (cr.Errors.HasErrors)
            {
                string ss = "";
                ss = cr.Errors.Count.ToString() + " Errors:";
                for (int x = 0; x < cr.Errors.Count; x++)
                {
                    if (!cr.Errors[x].IsWarning)
                    {
                        ss = ss + "\r\nLine: " + cr.Errors[x].Line.ToString() + " - " + cr.Errors[x].ErrorText;
                    }
                }
                IxsafenMessage.ShowError(ss);
            }
            else
            {

                // Only a successful build registers the DLL and XML files with SetupLog.
                SetupLog.Instance.AddFileToLog(fName, fName, ApplicationOptions.ProjectPath);
                SetupLog.Instance.AddFileToLog(xmlName, xmlName, ApplicationOptions.ProjectPath);
            }


            // The returned text comes from a second generation pass over the same unit, with
            // C-style bracing and four-space indentation, so its layout differs from the file that
            // was compiled.
            System.CodeDom.Compiler.CodeGeneratorOptions opts1 = new System.CodeDom.Compiler.CodeGeneratorOptions();

            opts1.BlankLinesBetweenMembers = true;
            opts1.BracingStyle = "C";
            opts1.ElseOnClosing = false;
            opts1.IndentString = "    ";

            System.IO.StringWriter stringWriter = new System.IO.StringWriter();

            CSharpCodeProvider codeProvider = new CSharpCodeProvider();
            ICodeGenerator generator = codeProvider.CreateGenerator();

            generator.GenerateCodeFromCompileUnit(comp, stringWriter, opts1);

            // LoadTypes runs after the compile attempt on both outcomes, before the source text is
            // returned.
            DataTypes.LoadTypes();
            return stringWriter.ToString();
        }

        //поле статическое
        static string GetStaticFieldName(string name)
        {
            // For example, Price becomes _Price_Static; the generated GetDBValue passes this field
            // to RowPropertyHelper.GetDBValue.
            return GetFieldName(name) + "_Static";
        }

        //приватная копия поля
        static string GetFieldName(string name)
        {
            // Backing field of a property: Price becomes _Price. Read, Write, SetFieldValue and
            // GetFieldValue use it directly, without the setter logic.
            return "_" + name;
        }
        static string GetDBFieldName(string name)
        {
            // Price becomes Price_DB.
            return name + "_DB";
        }
        static string GetFlagFieldName(string name)
        {
            // Price becomes Price_Flags, the byte field holding PropertyFlags bits.
            return name + "_Flags";
        }
        static string GetCaptionFieldName(string name)
        {
            // Price becomes Price_Caption, the property that stores a link's caption; its backing
            // field gets one more leading underscore, _Price_Caption.
            return name + "_Caption";
        }
        static string GetInternalPropertyName(string name)
        {
            // Price becomes Price_Internal, the object-typed property that the typed accessors and
            // the GetProperty/SetProperty switches go through, so value-change handling lives in
            // one place.
            return name + "_Internal";
        }

        static string GetPropertyName(string name)
        {
            // Public property names are the template name unchanged.
            return name;
        }
        static string GetRecalcFieldName(string name)
        {
            // Price becomes Price_recalcId.
            return name + "_recalcId";
        }

        /// <summary>
        /// Emits overrides that dispatch by property name through a switch; SetPropertyCaption uses
        /// an if chain instead. A template's Name1, when present, adds a second case label routed
        /// to the same fields as Name, so every Name and Name1 in the list must be distinct for the
        /// switch to compile. Names with no case get a neutral result: null, false, -1, Guid.Empty,
        /// PropertyFlags.Normal or no action.
        /// </summary>
        static void CreatePropertyFlags(string name, PropertyTemplateList properties, CodeTypeDeclaration td)
        {
            #region GetProperty
            // GetProperty returns the _Internal value, so reads by name go through the same logic
            // as the typed property, including calculation and link resolution.
            string sm = "protected override object GetProperty(string name)" + Environment.NewLine +
            "{" + Environment.NewLine +
            "   switch (name)" + Environment.NewLine +
            "{" + Environment.NewLine;

            // Unnamed templates contribute nothing. An empty Name1 only skips the alias case for
            // that template.
            foreach (PropertyTemplate pt in properties)
            {

                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                string s = "case \"{0}\":" + Environment.NewLine +
                           "return {1};" + Environment.NewLine;
                sm = sm + string.Format(s, GetPropertyName(pt.Name), GetInternalPropertyName(pt.Name));


                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                s = "case \"{0}\":" + Environment.NewLine +
                       "return {1};" + Environment.NewLine;
                sm = sm + string.Format(s, GetPropertyName(pt.Name1), GetInternalPropertyName(pt.Name));
            }
            sm = sm + "}" + Environment.NewLine +
                       "return null;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));
            #endregion
            #region SetProperty

            // SetProperty assigns through _Internal, so writes by name also run
            // RowPropertyHelper.SetValue and change notification.
            sm = "protected override void SetProperty(string name, object value)" + Environment.NewLine +
       "{" + Environment.NewLine +
       "   switch (name)" + Environment.NewLine +
       "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                string s = "case \"{0}\":" + Environment.NewLine +
                           "{1} = value;" + Environment.NewLine +
                           "return;" + Environment.NewLine;
                sm = sm + string.Format(s, GetPropertyName(pt.Name), GetInternalPropertyName(pt.Name));



                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                s = "case \"{0}\":" + Environment.NewLine +
                       "{1} = value;" + Environment.NewLine +
                       "return;" + Environment.NewLine;
                sm = sm + string.Format(s, GetPropertyName(pt.Name1), GetInternalPropertyName(pt.Name));
            }
            sm = sm + "}" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion


            #region PropertyFlagExist

            // PropertyFlagExist is true only when every bit of flag is set. For example, stored
            // 0b0110 with flag 0b0010 gives true, and with 0b0011 gives false.
            sm = " public override bool PropertyFlagExist(string name, PropertyFlags flag)" + Environment.NewLine +
            "{" + Environment.NewLine +
            "   switch (name)" + Environment.NewLine +
            "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                string s = "case \"{0}\":" + Environment.NewLine +
                           "return ((PropertyFlags){1} & flag) == flag;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name, GetFlagFieldName(pt.Name));


                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                s = "case \"{0}\":" + Environment.NewLine +
                           "return ((PropertyFlags){1} & flag) == flag;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name1, GetFlagFieldName(pt.Name));
            }
            sm = sm + "}" + Environment.NewLine +
                       "return false;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion

            #region SetPropertyFlag

            // SetPropertyFlag ORs the bits in, and reports PropertyFlagChanged with the old and
            // new flags, only when they were not all present already. A repeated call with the
            // same flag therefore raises no second notification.
            sm = "public override void SetPropertyFlag(string name, PropertyFlags flag)" + Environment.NewLine +
       "{" + Environment.NewLine +
       "   switch (name)" + Environment.NewLine +
       "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                string s = "case \"{0}\":" + Environment.NewLine +
                           " if (!PropertyFlagExist(name, flag))" + Environment.NewLine +
                           " {{" + Environment.NewLine +
                           " byte oldValue = {1};" + Environment.NewLine +
                           "  {1} = (byte)((PropertyFlags){1} | flag);" + Environment.NewLine +
                           "  PropertyFlagChanged(name, (PropertyFlags)oldValue, (PropertyFlags){1}, flag, true);" + Environment.NewLine +
                           " }}" + Environment.NewLine +
                           "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name, GetFlagFieldName(pt.Name));



                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                // For an alias, the presence check is made under Name, while the notification
                // carries the name that was passed in.
                s = "case \"{0}\":" + Environment.NewLine +
                           " if (!PropertyFlagExist(\"{2}\", flag))" + Environment.NewLine +
                           " {{" + Environment.NewLine +
                           " byte oldValue = {1};" + Environment.NewLine +
                           "  {1} = (byte)((PropertyFlags){1} | flag);" + Environment.NewLine +
                           "  PropertyFlagChanged(name, (PropertyFlags)oldValue, (PropertyFlags){1}, flag, true);" + Environment.NewLine +
                           " }}" + Environment.NewLine +
                           "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name1, GetFlagFieldName(pt.Name), pt.Name);


            }
            sm = sm + "}" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion

            #region ResetPropertyFlag
            // ResetPropertyFlag clears with XOR, which toggles bits. The PropertyFlagExist guard
            // ensures every bit of flag is set first, so the XOR only clears. For example, 0b0110
            // reset by 0b0100 gives 0b0010.
            sm = "public override void ResetPropertyFlag(string name, PropertyFlags flag)" + Environment.NewLine +
       "{" + Environment.NewLine +
       "   switch (name)" + Environment.NewLine +
       "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                string s = "case \"{0}\":" + Environment.NewLine +
                           " if (PropertyFlagExist(name, flag))" + Environment.NewLine +
                           " {{" + Environment.NewLine +
                           " byte oldValue = {1};" + Environment.NewLine +
                           "  {1} = (byte)((PropertyFlags){1} ^ flag);" + Environment.NewLine +
                           "  PropertyFlagChanged(name, (PropertyFlags)oldValue, (PropertyFlags){1}, flag, false);" + Environment.NewLine +
                           " }}" + Environment.NewLine +
                           "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name, GetFlagFieldName(pt.Name));



                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                // For an alias, both the check and the PropertyFlagChanged notification use Name.
                s = "case \"{0}\":" + Environment.NewLine +
                           " if (PropertyFlagExist(\"{2}\", flag))" + Environment.NewLine +
                           " {{" + Environment.NewLine +
                           " byte oldValue = {1};" + Environment.NewLine +
                           "  {1} = (byte)((PropertyFlags){1} ^ flag);" + Environment.NewLine +
                           "  PropertyFlagChanged(\"{2}\", (PropertyFlags)oldValue, (PropertyFlags){1}, flag, false);" + Environment.NewLine +
                           " }}" + Environment.NewLine +
                           "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name1, GetFlagFieldName(pt.Name), pt.Name);


            }
            sm = sm + "}" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));
            #endregion

            #region GetDBValue
            // GetDBValue covers saveable properties only. It hands RowPropertyHelper the property
            // type, the canonical name and the _Static field; an alias case passes Name rather
            // than the alias.
            sm = " protected override object GetDBValue(string name)" + Environment.NewLine +
            "{" + Environment.NewLine +
            "   switch (name)" + Environment.NewLine +
            "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Saveble)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return RowPropertyHelper.GetDBValue(PropertyType.{1}, name, {2});" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name, pt.Type.ToString(), GetStaticFieldName(pt.Name));
                }

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                if (pt.Saveble)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return RowPropertyHelper.GetDBValue(PropertyType.{1}, \"{3}\", {2});" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name1, pt.Type.ToString(), GetStaticFieldName(pt.Name), pt.Name);
                }
            }
            sm = sm + "}" + Environment.NewLine +
                      "return null;" + Environment.NewLine +
                      "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion
            #region GetFieldValue
            // GetFieldValue returns the raw backing field, bypassing the _Internal getter. A
            // single link field may therefore hold a Guid that the internal getter would otherwise
            // resolve.
            sm = " protected override object GetFieldValue(string name)" + Environment.NewLine +
            "{" + Environment.NewLine +
            "   switch (name)" + Environment.NewLine +
            "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                string s = "case \"{0}\":" + Environment.NewLine +
                           " return {1};" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name, GetFieldName(pt.Name));

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                s = "case \"{0}\":" + Environment.NewLine +
                           " return {1};" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name1, GetFieldName(pt.Name));
            }
            sm = sm + "}" + Environment.NewLine +
                       "return null;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));
            #endregion
            #region SetFieldValue
            // SetFieldValue ignores DBNull, so a database null leaves the field's default in
            // place. Assignment writes the field directly, with no change notification.
            sm = "protected override void SetFieldValue(string name, object value)" + Environment.NewLine +
       "{" + Environment.NewLine +
       "if (value is DBNull) return;" + Environment.NewLine +
       "   switch (name)" + Environment.NewLine +
       "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                string s = "case \"{0}\":" + Environment.NewLine;
                // A multi-value is taken as is when it already has the right MultiValue type.
                // Otherwise a new one is created and filled through SetValue, and it is then bound
                // to this row through Owner and PropertyName. Scalars are cast with GetCastStr's
                // type name, for example (double)value.
                if (pt.MultiValue)
                {
                    s = s + "if (value is {2})" + Environment.NewLine;
                    s = s + " {1} = ({2})value;" + Environment.NewLine;
                    s = s + "else" + Environment.NewLine;
                    s = s + "{{" + Environment.NewLine;
                    s = s + " {1} = new {2}();" + Environment.NewLine;
                    s = s + " {1}.SetValue(value);" + Environment.NewLine;
                    s = s + "}}" + Environment.NewLine;
                }
                else
                {

                    s = s + "{1} = ({2})value;" + Environment.NewLine;
                }
                if (pt.MultiValue)
                {
                    s = s + "{1}.Owner = this;" + Environment.NewLine;
                    s = s + "{1}.PropertyName = \"{0}\";" + Environment.NewLine;
                }
                s = s + "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name, GetFieldName(pt.Name), GetCastStr(pt));




                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                s = "case \"{0}\":" + Environment.NewLine;
                if (pt.MultiValue)
                {
                    s = s + "if (value is {2})" + Environment.NewLine;
                    s = s + " {1} = ({2})value;" + Environment.NewLine;
                    s = s + "else" + Environment.NewLine;
                    s = s + "{{" + Environment.NewLine;
                    s = s + " {1} = new {2}();" + Environment.NewLine;
                    s = s + " {1}.SetValue(value);" + Environment.NewLine;
                    s = s + "}}" + Environment.NewLine;
                }
                else
                {

                    s = s + "{1} = ({2})value;" + Environment.NewLine;
                }
                if (pt.MultiValue)
                {
                    s = s + "{1}.Owner = this;" + Environment.NewLine;
                    s = s + "{1}.PropertyName = \"{0}\";" + Environment.NewLine;
                }
                s = s + "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name1, GetFieldName(pt.Name), GetCastStr(pt));

            }
            sm = sm + "}" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));
            #endregion

            #region SetDBValue
            // SetDBValue, for saveable properties, passes the value to
            // RowPropertyHelper.SetDBValue under the canonical name; the emitted case itself only
            // calls the helper.
            sm = "protected override void SetDBValue(string name, object value)" + Environment.NewLine +
                   "{" + Environment.NewLine +
                   "   switch (name)" + Environment.NewLine +
                   "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Saveble)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               "RowPropertyHelper.SetDBValue(PropertyType.{1}, name, value);" + Environment.NewLine +
                               "return;" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name, pt.Type.ToString());
                }

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;

                if (pt.Saveble)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               "RowPropertyHelper.SetDBValue(PropertyType.{1}, \"{2}\", value);" + Environment.NewLine +
                               "return;" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name1, pt.Type.ToString(), pt.Name);
                }
            }
            sm = sm + "}" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion

            #region GetRecalcId
            // GetRecalcId reads the byte recalc field of calculated or auto-calculated properties
            // and returns -1 for any other name.
            sm = "  protected override int GetRecalcId(string name)" + Environment.NewLine +
        "{" + Environment.NewLine +
        "   switch (name)" + Environment.NewLine +
        "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Calculated || pt.AutoCalculate)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return (int){1};" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name, GetRecalcFieldName(pt.Name));
                }
                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;

                if (pt.Calculated || pt.AutoCalculate)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return (int){1};" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name1, GetRecalcFieldName(pt.Name));
                }
            }
            sm = sm + "default:" + Environment.NewLine +
                      " return -1;" + Environment.NewLine;
            sm = sm + "}" + Environment.NewLine +
                       "return -1;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion
            #region SetRecalcId
            // SetRecalcId stores recalcId as a byte, so only the low 8 bits survive. For example,
            // 300 is stored and read back as 44.
            sm = "protected override void SetRecalcId(string name, int recalcId)" + Environment.NewLine +
       "{" + Environment.NewLine +
       "   switch (name)" + Environment.NewLine +
       "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Calculated || pt.AutoCalculate)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               "{1} = (byte)recalcId;" + Environment.NewLine +
                               "return;" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name, GetRecalcFieldName(pt.Name));
                }

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                if (pt.Calculated || pt.AutoCalculate)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               "{1} = (byte)recalcId;" + Environment.NewLine +
                               "return;" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name1, GetRecalcFieldName(pt.Name));
                }
            }
            sm = sm + "default:" + Environment.NewLine +
                      " return;" + Environment.NewLine;
            sm = sm + "}" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));
            #endregion

            #region GetLinkObject
            // GetLinkObject emits a case only for multi-value delegated properties, returning the
            // MultiValue field as ObjectBase.
            sm = "  protected override ObjectBase GetLinkObject(string name)" + Environment.NewLine +
        "{" + Environment.NewLine +
        "   switch (name)" + Environment.NewLine +
        "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                {
                    string s = "";
                    // For single-value links s stays empty, and formatting an empty template
                    // appends nothing, so those names fall through to null.
                    if (pt.MultiValue)
                    {
                        s = "case \"{0}\":" + Environment.NewLine +
                                   " return (ObjectBase){1} as ObjectBase;" + Environment.NewLine;
                    }
                    sm = sm + string.Format(s, pt.Name, GetFieldName(pt.Name));
                }

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                {
                    string s = "";
                    if (pt.MultiValue)
                    {
                        s = "case \"{0}\":" + Environment.NewLine +
                                   " return (ObjectBase){1} as ObjectBase;" + Environment.NewLine;
                    }
                    sm = sm + string.Format(s, pt.Name1, GetFieldName(pt.Name));
                }
            }
            sm = sm + "}" + Environment.NewLine +
                       "return null;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion

            #region GetLinkValue
            // GetLinkValue asks RowPropertyHelper for the stored Guid of delegated link or list
            // properties; an alias passes Name. Other names give Guid.Empty.
            sm = "  public override Guid GetLinkValue(string name)" + Environment.NewLine +
        "{" + Environment.NewLine +
        "   switch (name)" + Environment.NewLine +
        "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return RowPropertyHelper.GetLinkValue(PropertyType.{1}, name);" + Environment.NewLine;

                    sm = sm + string.Format(s, pt.Name, pt.Type.ToString());
                }

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return RowPropertyHelper.GetLinkValue(PropertyType.{1}, \"{2}\");" + Environment.NewLine;

                    sm = sm + string.Format(s, pt.Name1, pt.Type.ToString(), pt.Name);
                }
            }
            sm = sm + "}" + Environment.NewLine +
                       "return  Guid.Empty;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));
            #endregion

            #region SetPropertyFlags

            // SetPropertyFlags overwrites the whole flags byte with no notification, unlike
            // SetPropertyFlag. Values above 255 lose their high bits in the byte cast.
            sm = "protected override void SetPropertyFlags(string name, PropertyFlags flag)" + Environment.NewLine +
       "{" + Environment.NewLine +
       "   switch (name)" + Environment.NewLine +
       "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                string s = "case \"{0}\":" + Environment.NewLine +
                           "{1} = (byte)flag;" + Environment.NewLine +
                           "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name, GetFlagFieldName(pt.Name));




                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                s = "case \"{0}\":" + Environment.NewLine +
                           "{1} = (byte)flag;" + Environment.NewLine +
                           "return;" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name1, GetFlagFieldName(pt.Name));


            }
            sm = sm + "}" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion
            #region GetPropertyFlags
            // GetPropertyFlags returns the stored byte as PropertyFlags, or Normal for unknown
            // names.
            sm = "protected override PropertyFlags GetPropertyFlags(string name)" + Environment.NewLine +
            "{" + Environment.NewLine +
            "   switch (name)" + Environment.NewLine +
            "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                string s = "case \"{0}\":" + Environment.NewLine +
                           " return (PropertyFlags){1};" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name, GetFlagFieldName(pt.Name));

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                s = "case \"{0}\":" + Environment.NewLine +
                           " return (PropertyFlags){1};" + Environment.NewLine;
                sm = sm + string.Format(s, pt.Name1, GetFlagFieldName(pt.Name));
            }
            sm = sm + "}" + Environment.NewLine +
                       "return PropertyFlags.Normal;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion
            #region SetPropertyCaption
            // SetPropertyCaption only handles properties that are saveable and save link captions.
            // The property must match the one CreateFields emits under the same condition, and
            // other names are ignored.
            sm = "protected override void SetPropertyCaption(string name, string value)" + Environment.NewLine +
          "{" + Environment.NewLine;
            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Saveble && pt.SaveLinkCaptions)
                {
                    string s = "if (name == \"" + pt.Name + "\")" + Environment.NewLine +
          "{" + Environment.NewLine +
          GetCaptionFieldName(pt.Name) + " = value;" + Environment.NewLine +
          "return;" + Environment.NewLine +
          "}" + Environment.NewLine;
                    string sm1 = s;
                    sm = sm + sm1;
                }

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                if (pt.Saveble && pt.SaveLinkCaptions)
                {
                    string s = "if (name == \"" + pt.Name1 + "\")" + Environment.NewLine +
          "{" + Environment.NewLine +
          GetCaptionFieldName(pt.Name) + " = value;" + Environment.NewLine +
          "return;" + Environment.NewLine +
          "}" + Environment.NewLine;
                    string sm1 = s;
                    sm = sm + sm1;
                }
            }
            sm = sm + "}";
            td.Members.Add(new CodeSnippetTypeMember(sm));

            #endregion

            #region GetPropertyCaption
            // GetPropertyCaption mirrors SetPropertyCaption, returning the stored caption or null.
            sm = "protected override string GetPropertyCaption(string name)" + Environment.NewLine +
            "{" + Environment.NewLine +
            "   switch (name)" + Environment.NewLine +
            "{" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;
                if (pt.Saveble && pt.SaveLinkCaptions)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return {1};" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name, GetCaptionFieldName(pt.Name));
                }

                if (string.IsNullOrWhiteSpace(pt.Name1))
                    continue;
                if (pt.Saveble && pt.SaveLinkCaptions)
                {
                    string s = "case \"{0}\":" + Environment.NewLine +
                               " return {1};" + Environment.NewLine;
                    sm = sm + string.Format(s, pt.Name1, GetCaptionFieldName(pt.Name));
                }
            }
            sm = sm + "}" + Environment.NewLine +
                       "return null;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(sm));
            #endregion
        }

        /// <summary>
        /// Emits GetProperties, GetLinkProperties and GetTypeName. GetProperties maps each saveable
        /// property to its _Internal value, skipping auto-calculated ones and single-value
        /// delegated links. Those links are reported instead by GetLinkProperties as Guids from
        /// GetLinkValue, so link ids and plain values go into separate dictionaries.
        /// </summary>
        static void CreateGetProperties(int partId, string name, PropertyTemplateList properties, CodeTypeDeclaration td)
        {
            string s = "   protected override Dictionary<string, object> GetProperties()" + Environment.NewLine +
                 "{" + Environment.NewLine +
                     "Dictionary<string, object> re = new Dictionary<string, object>();" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                // Multi-value delegated properties are not excluded here and appear in
                // GetProperties as their MultiValue objects.
                if ((pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList) && !pt.MultiValue)
                    continue;
                if (pt.AutoCalculate)
                    continue;

                if (pt.Saveble)
                {
                    string st = "re[\"{0}\"] = {1};" + Environment.NewLine;
                    s = s + string.Format(st, GetPropertyName(pt.Name), GetInternalPropertyName(pt.Name));
                }
            }
            s = s + "return re;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(s));

            s = " protected override Dictionary<string, Guid> GetLinkProperties()" + Environment.NewLine +
                 "{" + Environment.NewLine +
                     "Dictionary<string, Guid> re = new Dictionary<string, Guid>();" + Environment.NewLine;

            foreach (PropertyTemplate pt in properties)
            {
                if (string.IsNullOrWhiteSpace(pt.Name))
                    continue;

                // GetLinkProperties takes every single-value delegated link, whether saveable or
                // not.
                if ((pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList) && !pt.MultiValue)
                {
                    string st = "re[\"{0}\"] = GetLinkValue(\"{0}\");" + Environment.NewLine;
                    s = s + string.Format(st, pt.Name);
                }
            }
            s = s + "return re;" + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(s));

            // GetTypeName returns name_partId, for example Goods_5, the same key under which the
            // generated GetDataTypes registers the class.
            s = " public override string GetTypeName()" + Environment.NewLine +
                 "{" + Environment.NewLine;
            s = s + string.Format("return \"{0}_{1}\";", name, partId.ToString()) + Environment.NewLine +
                       "}" + Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(s));
        }


        /// <summary>
        /// Emits the members that tie a generated link class to its template: fixed parent and
        /// child chapter ids and a fixed part id. Non-virtual links also get locally stored row,
        /// document and creation values, plus a property template list and a helper that are
        /// created lazily. Virtual links only get a RowId derived from the child row.
        /// </summary>
        static void CreateLinkFields(LinkTemplate lt, CodeTypeDeclaration td)
        {
            CodeMemberField fld = new CodeMemberField();
            fld.Type = new CodeTypeReference(typeof(Guid));
            // Chapter ids are baked in as Guid strings at generation time, so a changed ProductId
            // takes effect only after regeneration.
            fld.InitExpression = new CodeObjectCreateExpression("System.Guid", new CodePrimitiveExpression(lt.ParentChapter.ProductId.ToString()));
            fld.Name = "parentChapterIdStatic";
            fld.Attributes = MemberAttributes.Assembly | MemberAttributes.Static | MemberAttributes.Override;
            td.Members.Add(fld);
            fld = new CodeMemberField();
            fld.Type = new CodeTypeReference(typeof(Guid));

            fld.InitExpression = new CodeObjectCreateExpression("System.Guid", new CodePrimitiveExpression(lt.ChildChapter.ProductId.ToString()));
            fld.Name = "childChapterIdStatic";
            fld.Attributes = MemberAttributes.Assembly | MemberAttributes.Static | MemberAttributes.Override;
            td.Members.Add(fld);

            string str = "";

            // The setters of ChildChapterId and ParentChapterId are empty, so assignments from
            // base code are accepted and ignored.
            str = str + "public override Guid ChildChapterId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                return childChapterIdStatic;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                " + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine +
                    Environment.NewLine;
            str = str + "public override Guid ParentChapterId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                return parentChapterIdStatic;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                " + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine +
                    Environment.NewLine;
            // partId is taken from the child chapter, not the parent.
            str = str + "        protected override int partId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get { return " + lt.ChildChapter.PartId.ToString() + "; }" + Environment.NewLine +
                    "            set { }" + Environment.NewLine +
                    "        }" + Environment.NewLine +
                    Environment.NewLine;
            if (lt.LinkTemplateType != LinkTemplateType.Virtual)
            {
                // ChildRowId prefers an explicitly set Guid. With none stored, it derives the id
                // from childRow: ObjectId for Delegate links, ProductId for Copy links. Setting
                // Guid.Empty clears the stored value so the derived id is used again.
                str = str + "        protected object childRowId = null;" + Environment.NewLine +
                    "        public override Guid ChildRowId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (childRowId is Guid)" + Environment.NewLine +
                    "                    return (Guid)childRowId;" + Environment.NewLine +
                    "                if (childRow != null)" + Environment.NewLine;
                if (lt.LinkTemplateType == LinkTemplateType.Delegate)
                {
                    str = str + "                    return childRow.ObjectId;" + Environment.NewLine;
                }
                if (lt.LinkTemplateType == LinkTemplateType.Copy)
                {
                    str = str + "                    return childRow.ProductId;" + Environment.NewLine;
                }
                str = str + "                return Guid.Empty;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (value != Guid.Empty)" + Environment.NewLine +
                    "                    childRowId = value;" + Environment.NewLine +
                    "                else" + Environment.NewLine +
                    "                    childRowId = null;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine;
                // RowId follows the same pattern, using 0 as the clear value and falling back to
                // row.Id.
                str = str + "        object rowId = null;" + Environment.NewLine +
                    "        public override int RowId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (rowId != null)" + Environment.NewLine +
                    "                    return (int)rowId;" + Environment.NewLine +
                    "                if (row != null)" + Environment.NewLine +
                    "                    return row.Id;" + Environment.NewLine +
                    "                return 0;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (value != 0)" + Environment.NewLine +
                    "                    rowId = value;" + Environment.NewLine +
                    "                else" + Environment.NewLine +
                    "                    rowId = null;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine;
                // DocumentID and DocumentType store Guid.Empty as null and read it back as
                // Guid.Empty.
                str = str + "        object docId = null;" + Environment.NewLine +
                    "        public override Guid DocumentID" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (docId is Guid)" + Environment.NewLine +
                    "                    return (Guid)docId;" + Environment.NewLine +

                    "                return Guid.Empty;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (value != Guid.Empty)" + Environment.NewLine +
                    "                    docId = value;" + Environment.NewLine +
                    "                else" + Environment.NewLine +
                    "                    docId = null;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine;
                str = str + "        object docType = null;" + Environment.NewLine +
                    "        public override Guid DocumentType" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (docType is Guid)" + Environment.NewLine +
                    "                    return (Guid)docType;" + Environment.NewLine +

                    "                return Guid.Empty;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (value != Guid.Empty)" + Environment.NewLine +
                    "                    docType = value;" + Environment.NewLine +
                    "                else" + Environment.NewLine +
                    "                    docType = null;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine;
                // CreationTime is a plain field starting at DateTime.MinValue.
                str = str + "        DateTime creationTime = DateTime.MinValue;" + Environment.NewLine +
                "        public override DateTime CreationTime" + Environment.NewLine +
                "        {" + Environment.NewLine +
                "            get" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                return creationTime;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "            set { creationTime = value; }" + Environment.NewLine +
                "        }" + Environment.NewLine;

                // PropertiesTemplates is taken from LinkTemplate.Properties on first access and
                // kept. While LinkTemplate is null it stays null and is retried on the next
                // access.
                str = str + "        PropertyTemplateList propertiesTemplates;" + Environment.NewLine +
            Environment.NewLine +
            "        /// <summary>" + Environment.NewLine +
            "        /// Список шаблонов свойств" + Environment.NewLine +
            "        /// </summary>" + Environment.NewLine +
            "        [Browsable(false)]" + Environment.NewLine +
            "        public override PropertyTemplateList PropertiesTemplates" + Environment.NewLine +
            "        {" + Environment.NewLine +
            "            get" + Environment.NewLine +
            "            {" + Environment.NewLine +
            "                if (propertiesTemplates == null)" + Environment.NewLine +
            "                {" + Environment.NewLine +
            "                    if (LinkTemplate != null)" + Environment.NewLine +
            "                    {" + Environment.NewLine +
            "                        propertiesTemplates = LinkTemplate.Properties;" + Environment.NewLine +
            "                    }" + Environment.NewLine +
            "                }" + Environment.NewLine +
            "                return propertiesTemplates;" + Environment.NewLine +
            "            }" + Environment.NewLine +
            "        }" + Environment.NewLine;
                // Links whose template type is Virtual use the child row's helper. Others create
                // one helper for this link on first use and reuse it.
                str = str + "        RowPropertyHelper rowPropertyHelper = null;" + Environment.NewLine +
            Environment.NewLine +
            "        protected override RowPropertyHelper RowPropertyHelper" + Environment.NewLine +
            "        {" + Environment.NewLine +
            "            get" + Environment.NewLine +
            "            {" + Environment.NewLine +
            "                if (LinkTemplate.LinkTemplateType == LinkTemplateType.Virtual)" + Environment.NewLine +
            "                    return (ChildRow as Row).RowPropertyHelper;" + Environment.NewLine +
            "                else" + Environment.NewLine +
            "                {" + Environment.NewLine +
            "                    if (rowPropertyHelper == null)" + Environment.NewLine +
            "                        rowPropertyHelper = new RowPropertyHelper(this);" + Environment.NewLine +
            "                }" + Environment.NewLine +
            "                return rowPropertyHelper; " + Environment.NewLine +
            "            }" + Environment.NewLine +
            "        }" + Environment.NewLine;
            }
            else
            {
                // Virtual links keep no row id of their own: the child row's ParentLinkId is used
                // first, then row.Id, then 0, and assignments are ignored.
                str = str + "        public override int RowId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (ChildRow != null)" + Environment.NewLine +
                    "                    return (int)ChildRow.ParentLinkId;" + Environment.NewLine +
                    "                if (row != null)" + Environment.NewLine +
                    "                    return row.Id;" + Environment.NewLine +
                    "                return 0;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine;
            }
            td.Members.Add(new CodeSnippetTypeMember(str));
        }


        /// <summary>
        /// Emits chapter-specific members of an object data class, each only when the element's
        /// configuration calls for it, and ends with a constant partId. Every block is appended to
        /// one string and added as a single snippet member.
        /// </summary>
        static void CreateObjectFields(ChapterElement ch, CodeTypeDeclaration td)
        {

            CodeMemberField fld = new CodeMemberField();
            fld.Type = new CodeTypeReference(typeof(Guid));
            // The element's ProductId is baked in; ChapterId returns it when the element has no
            // subchapters.
            fld.InitExpression = new CodeObjectCreateExpression("System.Guid", new CodePrimitiveExpression(ch.ProductId.ToString()));
            fld.Name = "chapterIdStatic";
            fld.Attributes = MemberAttributes.Assembly | MemberAttributes.Static | MemberAttributes.Override;
            td.Members.Add(fld);

            string str = "";
            // ownLinks storage exists only for elements that own link templates or are flagged
            // virtual.
            if (ch.ConsistedChapters.Count > 0 || ch.FlagExist(ObjectFlags.Virtual))
            {
                str = str + "  LinkList _ownLinks = null;" + Environment.NewLine +
                "        protected override LinkList ownLinks" + Environment.NewLine +
                "        {" + Environment.NewLine +
                "            get" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                return _ownLinks;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "            set" + Environment.NewLine +
                "            {                " + Environment.NewLine +
                "               _ownLinks = value;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "        }" + Environment.NewLine;
            }
            // childRows storage exists only when the optimization options list chapters to load,
            // or for virtual elements.
            if (ch.OptimizationOptions.LoadedChaptersList.Length != 0 || ch.FlagExist(ObjectFlags.Virtual))
            {
                str = str + "  ObjectBaseList _childRows = null;" + Environment.NewLine +
                "        protected override ObjectBaseList childRows" + Environment.NewLine +
                "        {" + Environment.NewLine +
                "            get { return _childRows; }" + Environment.NewLine +
                "            set { _childRows = value; }" + Environment.NewLine +
                "        }" + Environment.NewLine;
            }
            // ParentLinkId always forwards to the base setter, then marks the row changed only
            // when the value differs. For example, setting 4 over 4 leaves IsChanged alone.
            if (ch.ParentLinksChapters.Count > 0)
            {
                str = str + "  int linkId = 0;" + Environment.NewLine +
              "        public override int ParentLinkId" + Environment.NewLine +
              "        {" + Environment.NewLine +
              "            get { return linkId; }" + Environment.NewLine +
              "            set" + Environment.NewLine +
              "            {" + Environment.NewLine +
              "                base.ParentLinkId = value;" + Environment.NewLine +
              "                if (linkId != value)" + Environment.NewLine +
              "                {" + Environment.NewLine +
              "                   linkId = value;" + Environment.NewLine +
              "                   IsChanged = true;" + Environment.NewLine +
              "                }" + Environment.NewLine +
              "            }" + Environment.NewLine +
              "        }" + Environment.NewLine;
            }
            // Documents cascade their identity. Setting ProductId also sets VersionId for a
            // base-version normal object, and setting VersionId sets ObjectId for a normal object,
            // so assigning G on such a document makes all three G.
            if (ch.ChapterType == ChapterType.Document)
            {
                str = str + "        Guid productId = Guid.Empty;" + Environment.NewLine +
                   "        public override Guid ProductId" + Environment.NewLine +
                   "        {" + Environment.NewLine +
                   "            get { return productId; }" + Environment.NewLine +
                   "            set" + Environment.NewLine +
                   "            {" + Environment.NewLine +
                   "                productId = value;" + Environment.NewLine +
                   "                if (Version == VersionType.BaseVersion && ObjectType == ObjectType.Normal)" + Environment.NewLine +
                   "                {" + Environment.NewLine +
                   "                    VersionId = productId;" + Environment.NewLine +
                   "                }" + Environment.NewLine +
                   "            }" + Environment.NewLine +
                   "        }" + Environment.NewLine;
                str = str + "        Guid versionId = Guid.Empty;" + Environment.NewLine +
                   "        public override Guid VersionId" + Environment.NewLine +
                   "        {" + Environment.NewLine +
                   "            get { return versionId; }" + Environment.NewLine +
                   "            set" + Environment.NewLine +
                   "            {" + Environment.NewLine +
                   "                versionId = value;" + Environment.NewLine +
                   "                if (ObjectType == ObjectType.Normal)" + Environment.NewLine +
                   "                {" + Environment.NewLine +
                   "                    ObjectId = versionId;" + Environment.NewLine +
                   "                }" + Environment.NewLine +
                   "            }" + Environment.NewLine +
                   "        }" + Environment.NewLine;

            }

            // ParentId is emitted unless the element's flags say it has no parent.
            if (!ch.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.DontHasParent))
            {
                str = str + "        public Guid parentId = Guid.Empty;" + Environment.NewLine +
                    "        public override Guid ParentId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                return parentId;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                parentId = value;" +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine +
                    Environment.NewLine;
            }
            // Setting a non-empty ReplacedId sets ObjectFlags.Replaced, and setting Guid.Empty
            // resets it, so the flag always follows the field.
            if (!ch.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.DontHasReplaced))
            {
                str = str + "        Guid replacedId = Guid.Empty;" + Environment.NewLine +
                "        public override Guid ReplacedId" + Environment.NewLine +
                "        {" + Environment.NewLine +
                "            get" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                return replacedId;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "            set" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                replacedId = value;" + Environment.NewLine +
                "                if (value != Guid.Empty)" + Environment.NewLine +
                "                    SetFlag(ObjectFlags.Replaced);" + Environment.NewLine +
                "                else" + Environment.NewLine +
                "                    ResetFlag(ObjectFlags.Replaced);" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "        }" + Environment.NewLine +
                Environment.NewLine;
            }
            // Elements with subchapters keep a settable ChapterId that prefers the attached
            // chapter's ProductId. Others report the fixed chapterIdStatic and ignore assignments.
            if (ch.GetSubChapters().Count > 0)
            {
                str = str + "        Guid chapterId = Guid.Empty;" + Environment.NewLine +
                    Environment.NewLine +
                    Environment.NewLine +
                    "        public override Guid ChapterId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                if (chapter != null) return chapter.ProductId;" + Environment.NewLine +
                    "                return chapterId;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                chapterId = value;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine;
            }
            else
            {
                str = str + "        /// <summary>" + Environment.NewLine +
                    "        /// Равен ProductId  у раздела" + Environment.NewLine +
                    "        /// </summary>" + Environment.NewLine +
                    "        [Browsable(false)]" + Environment.NewLine +
                    "        public override Guid ChapterId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                return chapterIdStatic;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine;
            }

            // Locked is backed by a field only when the element can lock.
            if (ch.OptimizationOptions.CanLock)
            {
                str = str + "        int locked = 0;" + Environment.NewLine +
                    Environment.NewLine +
                    "        public override int Locked" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                return locked;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "            set" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                locked = value;" + Environment.NewLine +
                    "            }" + Environment.NewLine +
                    "        }" + Environment.NewLine +
                    Environment.NewLine;
            }
            // Document linkage (DocumentID, DocumentType and the document object) exists only for
            // elements created by documents.
            if (ch.OptimizationOptions.CreateByDocuments)
            {
                str = str + "        Guid docId = Guid.Empty;" + Environment.NewLine +
                Environment.NewLine +
                "        public override Guid DocumentID" + Environment.NewLine +
                "        {" + Environment.NewLine +
                "            get" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                return docId;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "            set" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                docId = value;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "        }" + Environment.NewLine +
                Environment.NewLine +
                "        Guid docType = Guid.Empty;" + Environment.NewLine +
                "        public override Guid DocumentType" + Environment.NewLine +
                "        {" + Environment.NewLine +
                "            get" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                return docType;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "            set" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                docType = value;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "        }" + Environment.NewLine +
                Environment.NewLine +
                "        ObjectBase _document;" + Environment.NewLine +
                Environment.NewLine +
                "        protected override ObjectBase document" + Environment.NewLine +
                "        {" + Environment.NewLine +
                "            get" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                return _document;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "            set" + Environment.NewLine +
                "            {" + Environment.NewLine +
                "                _document = value;" + Environment.NewLine +
                "            }" + Environment.NewLine +
                "        }" + Environment.NewLine;
            }

            // partId is the element's PartId baked in as an int literal; the setter discards
            // assignments.
            str = str + "        protected override int partId" + Environment.NewLine +
                    "        {" + Environment.NewLine +
                    "            get { return " + ch.PartId.ToString() + "; }" + Environment.NewLine +
                    "            set { }" + Environment.NewLine +
                    "        }" + Environment.NewLine +
                    Environment.NewLine;
            td.Members.Add(new CodeSnippetTypeMember(str));
        }
        /// <summary>
        /// Emits LoadDefaultValues, binary Write/Read and XML WriteAttributes/ReadAttributes. Read
        /// must consume exactly what Write produced, in the same order: header fields, base data,
        /// then each saveable property as value, flags byte and optional caption. Both draw the
        /// optional header fields from the same ObjectLoadFields and LinkLoadFields, so a change to
        /// either method must be mirrored in the other.
        /// </summary>
        static void CreateReadWrite(string name, ChapterElement ch, LinkTemplate lt, PropertyTemplateList properties, CodeTypeDeclaration td)
        {
            CodeMemberMethod mm = new CodeMemberMethod();
            mm.Attributes = MemberAttributes.Override | MemberAttributes.Public;
            mm.Name = "LoadDefaultValues";
            mm.ReturnType = new CodeTypeReference(typeof(void));
            // Templates with an empty DefaultValue emit nothing.
            foreach (PropertyTemplate t in properties)
            {
                if (t != null)
                    if (t.DefaultValue != "")
                    {
                        // A default starting with $ is handled at run time by
                        // SetDefaultCounterValue with the property's template.
                        if (t.DefaultValue.StartsWith("$"))
                        {
                            mm.Statements.Add(new CodeSnippetStatement(string.Format("SetDefaultCounterValue(PropertiesTemplates[\"{0}\"]);", GetPropertyName(t.Name))));
                        }
                        else
                        {

                            // Other non-link defaults are parsed now by the template and emitted
                            // as literals assigned to this.<Name>_Internal, so loading defaults
                            // goes through the normal setter and its change notification.
                            if (t.Type != PropertyType.DelegatedLink && t.Type != PropertyType.DelegatedList)
                            {
                                object val = t.GetValue(t.DefaultValue, false);
                                CodeFieldReferenceExpression tfield = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), GetInternalPropertyName(t.Name));
                                mm.Statements.Add(new CodeAssignStatement(tfield, new CodePrimitiveExpression(val)));
                            }
                            else
                            {
                                // Link defaults cannot be literals, so the generated code parses
                                // the template's DefaultValue at run time through GetValue.
                                mm.Statements.Add(new CodeSnippetStatement(string.Format("{0} = PropertiesTemplates[\"{1}\"].GetValue(PropertiesTemplates[\"{1}\"].DefaultValue);", GetInternalPropertyName(t.Name), GetPropertyName(t.Name))));
                            }
                        }
                    }
            }
            td.Members.Add(mm);
            // The connector helper for the current DataSchema connector decides which optional
            // header fields this element or link stores; the same flags drive both Write and Read.
            ILocalConnectorBuilder builder = ServiceProvider.GetService<ILocalConnectorBuilder>();
            ILocalConnectorHelper helper = builder.GetHelper(DataSchema.Instance.Connector);
            ObjectLoadFields objFields = helper.GetObjectLoadFields(ch);
            LinkLoadFields lnkFields = helper.GetLinkLoadFields(lt);
            string s = " public override void Write(SerializationWriter writer)" + Environment.NewLine +
            "{            " + Environment.NewLine;

            if (ch != null)
            {
                // Documents start with ProductId and VersionId, ahead of the common header.
                if (ch.ChapterType == ChapterType.Document)
                {
                    s = s + "            writer.Write(ProductId);" + Environment.NewLine;
                    s = s + "            writer.Write(VersionId);" + Environment.NewLine;
                }
                // Each optional field appears only when its flag is on; the Deleted1 flag controls
                // Locked.
                s = s + "            writer.Write((int)Version);" + Environment.NewLine +
                        (objFields.ParentId ? "            writer.Write(ParentId);" + Environment.NewLine : "") +
                        (objFields.ParentObjId ? "            writer.Write(ParentObjId);" + Environment.NewLine : "") +
                        "            writer.Write(CreationTime);" + Environment.NewLine +
                        "            writer.Write(ChangedTime);" + Environment.NewLine +
                        (objFields.ChapterId ? "            writer.Write(ChapterId);" + Environment.NewLine : "") +
                        (objFields.Deleted1 ? "            writer.Write(Locked);" + Environment.NewLine : "") +
                        (objFields.ReplacedId ? "            writer.Write(ReplacedId);" + Environment.NewLine : "") +
                        (objFields.MainProductId ? "            writer.Write(MainProductId);" + Environment.NewLine : "") +
                        (objFields.ParentLinkId ? "            writer.Write(ParentLinkId);" + Environment.NewLine : "") +
                        (objFields.DocumentID ? "            writer.Write(DocumentID);" + Environment.NewLine : "") +
                        (objFields.DocumentType ? "            writer.Write(DocumentType);" + Environment.NewLine : "") +
                        "            writer.Write((int)ObjectFlags);" + Environment.NewLine +
                        (objFields.Permission ? "            writer.WriteRemotableObject(Permissions);" + Environment.NewLine : "");
            }
            if (lt != null)
            {
                // Links write SubstituteId and ReplacedId only when the link load fields ask for
                // them.
                s = s + (lnkFields.SubstituteId ? "            writer.Write(SubstituteId);" + Environment.NewLine : "");
                s = s + (lnkFields.ReplacedId ? "            writer.Write(ReplacedId);" + Environment.NewLine : "");
            }
            // base.Write runs after the type-specific header and before property values; Read
            // calls base.Read at the same point.
            s = s + "   base.Write(writer);" + Environment.NewLine;
            // Only saveable properties are serialized. Multi-values go out as remotable objects,
            // single links as their Guid, Object through WriteObject and others with the typed
            // Write. The flags byte always follows, and the caption follows when SaveLinkCaptions
            // is set.
            foreach (PropertyTemplate t in properties)
            {
                if (t.Saveble)
                {
                    if (t.MultiValue)
                    {
                        string s1 = "writer.WriteRemotableObject({0});" + Environment.NewLine;
                        s = s + string.Format(s1, GetFieldName(t.Name));
                        s = s + string.Format(" writer.Write((byte)({0}));", GetFlagFieldName(t.Name)) + Environment.NewLine;
                    }
                    else
                    {

                        if (t.Type == PropertyType.DelegatedLink || t.Type == PropertyType.DelegatedList)
                        {
                            s = s + string.Format(" writer.Write((this as IElementWithProperties).GetLinkValue(\"{0}\"));", t.Name) + Environment.NewLine;
                        }
                        else if (t.Type == PropertyType.Object)
                            s = s + string.Format(" writer.WriteObject({0});", GetFieldName(t.Name)) + Environment.NewLine;
                        else s = s + string.Format(" writer.Write({0});", GetFieldName(t.Name)) + Environment.NewLine;
                        s = s + string.Format(" writer.Write((byte)({0}));", GetFlagFieldName(t.Name)) + Environment.NewLine;
                        if (t.SaveLinkCaptions)
                            s = s + string.Format(" writer.Write({0});", GetCaptionFieldName(t.Name)) + Environment.NewLine;
                    }
                }
            }
            s = s + "}";
            td.Members.Add(new CodeSnippetTypeMember(s));



            s = "public override void Read(SerializationReader reader)" + Environment.NewLine +
        "{            " + Environment.NewLine;
            if (ch != null)
            {

                if (ch.ChapterType == ChapterType.Document)
                {
                    s = s + "            ProductId = reader.ReadGuid();" + Environment.NewLine;
                    s = s + "            VersionId = reader.ReadGuid();" + Environment.NewLine;
                }
                s = s + "            Version = (VersionType)reader.ReadInt32();" + Environment.NewLine +
                    (objFields.ParentId ? "           ParentId = reader.ReadGuid();" + Environment.NewLine : "") +
                    (objFields.ParentObjId ? "           ParentObjId = reader.ReadInt32();" + Environment.NewLine : "") +
                    "            CreationTime = reader.ReadDateTime();" + Environment.NewLine +
                    "            ChangedTime = reader.ReadDateTime();" + Environment.NewLine +
                    (objFields.ChapterId ? "           ChapterId = reader.ReadGuid();" + Environment.NewLine : "") +
                    (objFields.Deleted1 ? "           Locked = reader.ReadInt32();" + Environment.NewLine : "") +
                    (objFields.ReplacedId ? "           ReplacedId = reader.ReadGuid();" + Environment.NewLine : "") +
                    (objFields.MainProductId ? "           MainProductId = reader.ReadGuid();" + Environment.NewLine : "") +
                    (objFields.ParentLinkId ? "           ParentLinkId = reader.ReadInt32();" + Environment.NewLine : "") +
                    (objFields.DocumentID ? "           DocumentID = reader.ReadGuid();" + Environment.NewLine : "") +
                    (objFields.DocumentType ? "           DocumentType = reader.ReadGuid();" + Environment.NewLine : "") +
                    "            ObjectFlags = (ObjectFlags)reader.ReadInt32();" + Environment.NewLine;
                // Permissions are read into a new list and attached, with Parent set, only when it
                // is not empty, so an empty written list leaves Permissions untouched.
                if (objFields.Permission)
                {
                    s = s + "            ObjectPermissionsList permissions = new ObjectPermissionsList();" + Environment.NewLine +
                    "            reader.ReadObject(permissions);" + Environment.NewLine +
                    "            if (permissions.Count > 0)" + Environment.NewLine +
                    "            {" + Environment.NewLine +
                    "                 permissions.Parent = this;" + Environment.NewLine +
                    "                 Permissions = permissions;" + Environment.NewLine +
                    "            }" + Environment.NewLine;
                }
            }
            if (lt != null)
            {
                s = s + (lnkFields.SubstituteId ? "             SubstituteId = reader.ReadGuid();" + Environment.NewLine : "");
                s = s + (lnkFields.ReplacedId ? "            ReplacedId = reader.ReadGuid();" + Environment.NewLine : "");
            }
            s = s + " base.Read(reader);" + Environment.NewLine;
            foreach (PropertyTemplate t in properties)
            {
                if (t.Saveble)
                {
                    if (t.MultiValue)
                    {
                        // The existing MultiValue field is passed to reader.ReadObject, then bound
                        // to this row when it is not null.
                        string s1 = "reader.ReadObject({1});" + Environment.NewLine + "if ({1} != null) {1}.Owner = this;" + Environment.NewLine + "if ({1} != null) {1}.PropertyName = \"{0}\";" + Environment.NewLine;
                        s = s + string.Format(s1, t.Name, GetFieldName(t.Name));
                        s = s + string.Format("{0} = reader.ReadByte();", GetFlagFieldName(t.Name)) + Environment.NewLine;
                    }
                    else
                    {

                        // The reader call follows GetPropertyReadWriteType so it matches what
                        // Write used for the field. For example, Binary reads a byte, Boolean a
                        // bool and Reference a TimeSpan.
                        Type propType = GetPropertyReadWriteType(t);
                        string propTypeStr = "";
                        if (propType == typeof(int))
                            propTypeStr = "ReadInt32()";
                        if (propType == typeof(long))
                            propTypeStr = "ReadInt64()";
                        if (propType == typeof(bool))
                            propTypeStr = "ReadBoolean()";
                        if (propType == typeof(byte))
                            propTypeStr = "ReadByte()";
                        if (propType == typeof(double))
                            propTypeStr = "ReadDouble()";
                        if (propType == typeof(string))
                            propTypeStr = "ReadString()";
                        if (propType == typeof(DateTime))
                            propTypeStr = "ReadDateTime()";
                        if (propType == typeof(Guid))
                            propTypeStr = "ReadGuid()";
                        if (propType == typeof(TimeSpan))
                            propTypeStr = "ReadTimeSpan()";
                        if (propType == typeof(object))
                            propTypeStr = "ReadObject()";
                        // Single links were written as Guids and are restored through SetLinkValue
                        // rather than into the field.
                        if (t.Type == PropertyType.DelegatedLink || t.Type == PropertyType.DelegatedList)
                        {
                            s = s + string.Format("(this as IElementWithProperties).SetLinkValue(\"{0}\", reader.ReadGuid());", GetPropertyName(t.Name)) + Environment.NewLine;
                        }
                        else
                        {
                            s = s + string.Format("{0} = reader.{1};", GetFieldName(t.Name), propTypeStr) + Environment.NewLine;
                        }
                        s = s + string.Format("{0} = reader.ReadByte();", GetFlagFieldName(t.Name)) + Environment.NewLine;
                        if (t.SaveLinkCaptions)
                            s = s + string.Format("{0} = reader.ReadString();", GetCaptionFieldName(t.Name)) + Environment.NewLine;
                    }
                }
            }
            s = s + "}";
            td.Members.Add(new CodeSnippetTypeMember(s));
            //Attributes
            s = " public override void WriteAttributes(System.Xml.XmlWriter writer)" + Environment.NewLine +
           "{            " + Environment.NewLine +
           "   base.WriteAttributes(writer);" + Environment.NewLine;
            // WriteAttributes writes each saveable property as an attribute named after it, plus a
            // <Name>_Flag attribute with the flags byte. Values come from the public property, not
            // the field; multi-values use GetFieldStringValue and single links their Guid.
            foreach (PropertyTemplate t in properties)
            {
                if (t.Saveble)
                {
                    if (t.MultiValue)
                    {
                        s = s + string.Format(" writer.WriteAttributeString(\"{0}\", {1}.GetFieldStringValue());", t.Name, GetPropertyName(t.Name)) + Environment.NewLine;
                    }
                    else
                    {

                        Type propType = GetPropertyReadWriteType(t);
                        string propTypeStr = "";
                        // Numbers and bool are formatted with the invariant culture. DateTime,
                        // Guid, TimeSpan and object use plain ToString(), and strings are written
                        // as they are.
                        if (propType == typeof(int))
                            propTypeStr = ".ToString(CultureInfo.InvariantCulture.NumberFormat)";
                        if (propType == typeof(long))
                            propTypeStr = ".ToString(CultureInfo.InvariantCulture.NumberFormat)";
                        if (propType == typeof(bool))
                            propTypeStr = ".ToString(CultureInfo.InvariantCulture)";
                        if (propType == typeof(byte))
                            propTypeStr = ".ToString(CultureInfo.InvariantCulture.NumberFormat)";
                        if (propType == typeof(double))
                            propTypeStr = ".ToString(CultureInfo.InvariantCulture.NumberFormat)";
                        if (propType == typeof(string))
                            propTypeStr = "";
                        if (propType == typeof(DateTime))
                            propTypeStr = ".ToString()";
                        if (propType == typeof(Guid))
                            propTypeStr = ".ToString()";
                        if (propType == typeof(TimeSpan) || propType == typeof(object))
                            propTypeStr = ".ToString()";
                        if (t.Type == PropertyType.DelegatedLink || t.Type == PropertyType.DelegatedList)
                        {
                            s = s + string.Format(" writer.WriteAttributeString(\"{0}\", (this as IElementWithProperties).GetLinkValue(\"{0}\").ToString());", t.Name, GetDBFieldName(t.Name), propTypeStr) + Environment.NewLine;
                        }
                        else
                        {
                            s = s + string.Format(" writer.WriteAttributeString(\"{0}\", {1}{2});", t.Name, GetPropertyName(t.Name), propTypeStr) + Environment.NewLine;
                        }
                    }
                    s = s + string.Format(" writer.WriteAttributeString(\"{0}_Flag\", ((byte){1}).ToString());", t.Name, GetFlagFieldName(t.Name)) + Environment.NewLine;
                }
            }
            s = s + "}";
            td.Members.Add(new CodeSnippetTypeMember(s));

            // ReadAttributes leaves a field unchanged when its attribute is missing or empty.
            // Numbers parse with the invariant culture, as they were written. DateTime.Parse, like
            // the ToString() used on write, follows the current culture.
            s = "public override void ReadAttributes(System.Xml.XmlReader reader)" + Environment.NewLine +
       "{            " + Environment.NewLine +
       "base.ReadAttributes(reader);" + Environment.NewLine +
       " string s = null;" + Environment.NewLine;
            foreach (PropertyTemplate t in properties)
            {
                if (t.Saveble)
                {
                    string s1;
                    if (t.MultiValue)
                    {
                        // For multi-values only presence matters: the raw attribute string is
                        // assigned to the MultiValue field, which is then bound to this row.
                        s1 = "s = reader.GetAttribute(\"{0}\");" + Environment.NewLine +
       "if (s != null)" + Environment.NewLine +
       "{{" + Environment.NewLine +
       " {1} = s;" + Environment.NewLine +
        "if ({1} != null) {1}.Owner = this;" + Environment.NewLine + "if ({1} != null) {1}.PropertyName = \"{0}\";" + Environment.NewLine +
       "}}" + Environment.NewLine;
                        s = s + string.Format(s1, t.Name, GetFieldName(t.Name));
                    }
                    else
                    {

                        Type propType = GetPropertyReadWriteType(t);
                        string propTypeStr = "";
                        if (propType == typeof(int))
                            propTypeStr = "int.Parse(s, CultureInfo.InvariantCulture.NumberFormat)";
                        if (propType == typeof(long))
                            propTypeStr = "long.Parse(s, CultureInfo.InvariantCulture.NumberFormat)";
                        if (propType == typeof(bool))
                            propTypeStr = "bool.Parse(s)";
                        if (propType == typeof(byte))
                            propTypeStr = "byte.Parse(s, CultureInfo.InvariantCulture.NumberFormat)";
                        if (propType == typeof(double))
                            propTypeStr = "double.Parse(s, CultureInfo.InvariantCulture.NumberFormat)";
                        // String and Object properties both receive the attribute text itself.
                        if (propType == typeof(string) || propType == typeof(object))
                            propTypeStr = "s";
                        if (propType == typeof(DateTime))
                            propTypeStr = "DateTime.Parse(s)";
                        if (propType == typeof(Guid))
                            propTypeStr = "new Guid(s)";
                        if (propType == typeof(TimeSpan))
                            propTypeStr = "TimeSpan.Parse(s)";
                        // Link ids are turned back into Guids and set through SetLinkValue.
                        if (t.Type == PropertyType.DelegatedLink || t.Type == PropertyType.DelegatedList)
                        {
                            s1 = "s = reader.GetAttribute(\"{0}\");" + Environment.NewLine +
       "if (!string.IsNullOrEmpty(s))" + Environment.NewLine +
       "{{" + Environment.NewLine +
       "(this as IElementWithProperties).SetLinkValue(\"{0}\", new Guid(s));" + Environment.NewLine +
       "}}" + Environment.NewLine;
                            s = s + string.Format(s1, t.Name);
                        }
                        else
                        {
                            s1 = "s = reader.GetAttribute(\"{0}\");" + Environment.NewLine +
       "if (!string.IsNullOrEmpty(s))" + Environment.NewLine +
       "{{" + Environment.NewLine +
       " {1} = {2};" + Environment.NewLine +
       "}}" + Environment.NewLine;
                            s = s + string.Format(s1, t.Name, GetFieldName(t.Name), propTypeStr);
                        }
                    }
                    // The _Flag attribute is parsed with byte.Parse whenever it is present.
                    s1 = "s = reader.GetAttribute(\"{0}_Flag\");" + Environment.NewLine +
                    "if (s != null)" + Environment.NewLine +
                    "{{" + Environment.NewLine +
                    " {1} = (byte)byte.Parse(s);" + Environment.NewLine +
                    "}}" + Environment.NewLine;
                    s = s + string.Format(s1, t.Name, GetFlagFieldName(t.Name));
                }
            }
            s = s + "}";
            td.Members.Add(new CodeSnippetTypeMember(s));
        }
        /// <summary>
        /// Maps a template type to a storage type: Boolean and Binary to byte, delegated links to
        /// Guid, Reference to double. Object and any unlisted type give null.
        /// </summary>
        static Type GetPropertyDBType(PropertyTemplate pt)
        {
            Type propType = null;
            switch (pt.Type)
            {
                case PropertyType.String:
                    propType = typeof(string);
                    break;
                case PropertyType.Integer:
                    propType = typeof(int);
                    break;
                case PropertyType.Long:
                    propType = typeof(long);
                    break;
                case PropertyType.Binary:
                    propType = typeof(byte);
                    break;
                case PropertyType.Boolean:
                    propType = typeof(byte);
                    break;
                case PropertyType.Real:
                    propType = typeof(double);
                    break;
                case PropertyType.Date:
                case PropertyType.DateTime:
                case PropertyType.Time:
                    propType = typeof(DateTime);
                    break;
                case PropertyType.DelegatedLink:
                case PropertyType.DelegatedList:
                    propType = typeof(Guid);
                    break;
                case PropertyType.Reference:
                    propType = typeof(double);
                    break;

            }
            return propType;
        }

        /// <summary>
        /// This type decides the binary reader call and the XML formatting in CreateReadWrite, and
        /// follows the field types from CreateFields, such as Binary as byte and Boolean as bool.
        /// Links map to Row, but their serialization goes through the separate Guid branches.
        /// </summary>
        static Type GetPropertyReadWriteType(PropertyTemplate pt)
        {
            Type propType = null;
            switch (pt.Type)
            {
                case PropertyType.String:
                    propType = typeof(string);
                    break;
                case PropertyType.Integer:
                    propType = typeof(int);
                    break;
                case PropertyType.Long:
                    propType = typeof(long);
                    break;
                case PropertyType.Binary:
                    propType = typeof(byte);
                    break;
                case PropertyType.Boolean:
                    propType = typeof(bool);
                    break;
                case PropertyType.Real:
                    propType = typeof(double);
                    break;
                case PropertyType.Date:
                case PropertyType.DateTime:
                case PropertyType.Time:
                    propType = typeof(DateTime);
                    break;
                case PropertyType.DelegatedLink:
                case PropertyType.DelegatedList:
                    propType = typeof(Row);
                    break;
                case PropertyType.Reference:
                    propType = typeof(TimeSpan);
                    break;
                case PropertyType.Object:
                    propType = typeof(object);
                    break;

            }
            return propType;
        }

        /// <summary>
        /// Returns the C# type name used to cast a value into a backing field in the generated
        /// SetFieldValue and _Internal setter. Multi-value properties get their MultiValue class
        /// name, Binary multi-values share MultiValueInteger, Object ignores MultiValue, and
        /// unlisted types give an empty string.
        /// </summary>
        static string GetCastStr(PropertyTemplate pt)
        {
            string castType = "";
            switch (pt.Type)
            {
                case PropertyType.String:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueString";
                    }
                    else
                        castType = "string";
                    break;
                case PropertyType.Integer:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueInteger";
                    }
                    else
                        castType = "int";
                    break;
                case PropertyType.Long:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueLong";
                    }
                    else
                        castType = "long";
                    break;
                case PropertyType.Binary:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueInteger";
                    }
                    else
                        castType = "byte";
                    break;
                case PropertyType.Boolean:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueBoolean";
                    }
                    else
                        castType = "bool";
                    break;
                case PropertyType.Real:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueDouble";
                    }
                    else
                        castType = "double";
                    break;
                case PropertyType.Date:
                case PropertyType.DateTime:
                case PropertyType.Time:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueDate";
                    }
                    else
                        castType = "DateTime";
                    break;
                case PropertyType.DelegatedLink:
                case PropertyType.DelegatedList:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueObjectBase";
                    }
                    else
                        castType = "object";
                    break;
                case PropertyType.Reference:
                    if (pt.MultiValue)
                    {
                        castType = "MultiValueTimeSpan";
                    }
                    else
                        castType = "TimeSpan";
                    break;
                case PropertyType.Object:
                    castType = "object";
                    break;
            }
            return castType;
        }

        /// <summary>
        /// For each named property, emits the backing field with its default, a _Static twin,
        /// optional caption storage, a flags byte and, for calculated properties, a recalc byte. It
        /// also emits the object-typed _Internal property that holds all get/set logic, then the
        /// typed public property and an optional Name1 alias, both of which only cast through
        /// _Internal.
        /// </summary>
        static void CreateFields(string name, PropertyTemplateList properties, CodeTypeDeclaration td)
        {

            foreach (PropertyTemplate pt in properties)
            {
                Type propType = null;
                Type Ntype = null;
                string s = "";
                if (pt.Name == null || pt.Name == string.Empty)
                    continue;
                // The default is parsed from the template at generation time and baked in. When it
                // parses to null, each type falls back to its own value, such as 0, false, the
                // empty string, IxsafenDateTime.MinValue or TimeSpan.Zero; delegated links and
                // Object keep null.
                object def = pt.GetValue(pt.DefaultValue, false);
                // propType is the public property type, Ntype the field type and s the C# name
                // used to cast on read. They differ for Binary (public int, byte field) and for
                // single links (public Row, object field, so the field can hold a Guid or a Row).
                switch (pt.Type)
                {
                    case PropertyType.String:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueString);
                        else
                            propType = typeof(string);
                        Ntype = propType;
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueString";
                        else
                            s = "string";
                        if (def == null) def = "";
                        break;
                    case PropertyType.Integer:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueInteger);
                        else
                            propType = typeof(int);
                        Ntype = propType;
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueInteger";
                        else
                            s = "int";
                        if (def == null) def = 0;
                        break;
                    case PropertyType.Long:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueLong);
                        else
                            propType = typeof(long);
                        Ntype = propType;
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueLong";
                        else
                            s = "long";
                        if (def == null) def = (long)0;
                        break;
                    case PropertyType.Binary:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueInteger);
                        else
                            propType = typeof(int);
                        Ntype = typeof(byte);
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueInteger";
                        else
                            s = "byte";
                        if (def == null) def = (byte)0;
                        break;
                    case PropertyType.Boolean:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueBoolean);
                        else
                            propType = typeof(bool);
                        Ntype = propType;
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueBoolean";
                        else
                            s = "bool";
                        if (def == null) def = false;
                        break;
                    case PropertyType.Real:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueDouble);
                        else
                            propType = typeof(double);
                        Ntype = propType;
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueDouble";
                        else
                            s = "double";
                        if (def == null) def = (double)0;
                        break;
                    case PropertyType.Date:
                    case PropertyType.DateTime:
                    case PropertyType.Time:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueDate);
                        else
                            propType = typeof(DateTime);
                        Ntype = propType;
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueDate";
                        else
                            s = "DateTime";
                        if (def == null) def = IxsafenDateTime.MinValue;
                        break;
                    case PropertyType.DelegatedLink:
                    case PropertyType.DelegatedList:
                        if (pt.MultiValue)
                            Ntype = typeof(MultiValueObjectBase);
                        else
                            Ntype = typeof(object);
                        if (pt.MultiValue)
                            propType = typeof(MultiValueObjectBase);
                        else
                            propType = typeof(Row);
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueObjectBase";
                        else
                            s = "Calculation.Database.Row";
                        break;
                    case PropertyType.Reference:
                        if (pt.MultiValue)
                            propType = typeof(MultiValueTimeSpan);
                        else
                            propType = typeof(TimeSpan);
                        Ntype = propType;
                        if (pt.MultiValue)
                            s = "Calculation.Database.MultiValueTimeSpan";
                        else
                            s = "TimeSpan";
                        if (def == null) def = TimeSpan.Zero;
                        break;
                    case PropertyType.Object:
                        propType = typeof(object);
                        Ntype = propType;
                        s = "object";
                        break;
                }
                CodeMemberField tfield = new CodeMemberField();
                tfield.Type = new CodeTypeReference(Ntype);
                CodeExpression exp = new CodePrimitiveExpression(def);
                // CodePrimitiveExpression cannot express DateTime or TimeSpan, so these defaults
                // are emitted as constructor calls from ticks, for example new
                // System.DateTime(ticks).
                if (def is DateTime)
                {
                    exp = new CodeObjectCreateExpression("System.DateTime", new CodePrimitiveExpression(((DateTime)def).Ticks));
                }
                if (def is TimeSpan)
                {
                    exp = new CodeObjectCreateExpression("System.TimeSpan", new CodePrimitiveExpression(((TimeSpan)def).Ticks));
                }
                tfield.InitExpression = exp;
                tfield.Name = GetFieldName(pt.Name);
                tfield.Attributes = MemberAttributes.Assembly;
                td.Members.Add(tfield);

                // A twin field named by GetStaticFieldName with the same default and field type;
                // the generated GetDBValue passes it to RowPropertyHelper.GetDBValue.
                tfield = new CodeMemberField();
                tfield.Type = new CodeTypeReference(Ntype);
                tfield.Attributes = MemberAttributes.Static;
                exp = new CodePrimitiveExpression(def);
                if (def is DateTime)
                {
                    exp = new CodeObjectCreateExpression("System.DateTime", new CodePrimitiveExpression(((DateTime)def).Ticks));
                }
                if (def is TimeSpan)
                {
                    exp = new CodeObjectCreateExpression("System.TimeSpan", new CodePrimitiveExpression(((TimeSpan)def).Ticks));
                }
                tfield.InitExpression = exp;
                tfield.Name = GetStaticFieldName(pt.Name);
                tfield.Attributes = MemberAttributes.Assembly;
                td.Members.Add(tfield);

                // Caption storage exists only for saveable properties that save link captions, the
                // same condition the caption switches and serializers use.
                if (pt.Saveble && pt.SaveLinkCaptions)
                {
                    tfield = new CodeMemberField();
                    tfield.Type = new CodeTypeReference(typeof(string));
                    tfield.Name = "_" + GetCaptionFieldName(pt.Name);
                    tfield.InitExpression = new CodeSnippetExpression("null");
                    tfield.Attributes = MemberAttributes.Assembly;
                    td.Members.Add(tfield);

                    CodeMemberProperty prop = new CodeMemberProperty();
                    prop.Attributes = (MemberAttributes.Assembly | MemberAttributes.Final);
                    prop.Type = new CodeTypeReference(typeof(string));
                    prop.Name = GetCaptionFieldName(pt.Name);
                    prop.HasGet = true;
                    prop.HasSet = true;
                    string st = "return " + tfield.Name + ";";
                    string st1 = string.Format("{0} = value;", tfield.Name, tfield.Name);

                    prop.GetStatements.Add(new CodeSnippetStatement(st));
                    prop.SetStatements.Add(new CodeSnippetStatement(st1));

                    td.Members.Add(prop);
                }

                // The flags byte starts at 0; the flag switches read and write it, and
                // serialization writes it after each saveable value.
                tfield = new CodeMemberField();
                tfield.Type = new CodeTypeReference(typeof(byte));
                tfield.Name = GetFlagFieldName(pt.Name);
                tfield.InitExpression = new CodeSnippetExpression("0");
                tfield.Attributes = MemberAttributes.Assembly;
                td.Members.Add(tfield);
                // The recalc byte is emitted only under the same condition that GetRecalcId and
                // SetRecalcId use to refer to it.
                if (pt.Calculated || pt.AutoCalculate)
                {
                    tfield = new CodeMemberField();
                    tfield.Type = new CodeTypeReference(typeof(byte));
                    tfield.Name = GetRecalcFieldName(pt.Name);
                    tfield.InitExpression = new CodeSnippetExpression("0");
                    tfield.Attributes = MemberAttributes.Assembly;
                    td.Members.Add(tfield);
                }
                CodeMemberProperty ps;
                //создание спец свойства
                ps = new System.CodeDom.CodeMemberProperty();
                // _Internal is internal and object-typed. A property named Caption gets new so it
                // hides the inherited member of that name instead of clashing with it.
                ps.Attributes = MemberAttributes.Assembly | MemberAttributes.Final;
                if (pt.Name == "Caption")
                {
                    ps.Attributes = ps.Attributes | MemberAttributes.New;
                }
                ps.Type = new CodeTypeReference(typeof(object));
                ps.Name = GetInternalPropertyName(pt.Name);
                ps.HasGet = true;
                ps.HasSet = true;
                ps.CustomAttributes.Add(new CodeAttributeDeclaration("System.ComponentModel.DisplayNameAttribute", new CodeAttributeArgument(new CodePrimitiveExpression(pt.Caption))));
                ps.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", pt.Caption), true));
                string getStr = null;
                string setStr = null;
                // Auto-calculated properties always read through RowPropertyHelper.GetValue.
                // Format slots: 0 field, 1 name, 2 caption property, 5 type, 6 calculated, 7
                // auto-calculate, 8 digits. For example, a Real Price with two digits, calculated
                // and auto-calculated, gives return RowPropertyHelper.GetValue("Price",
                // PropertyType.Real, 2, _Price, true, true);.
                if (pt.AutoCalculate)
                {
                    if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                        getStr = "return RowPropertyHelper.GetValue(\"{1}\", PropertyType.{5}, {8}, {0}, {6}, {7}) as Row;";
                    else
                        getStr = "return RowPropertyHelper.GetValue(\"{1}\", PropertyType.{5}, {8}, {0}, {6}, {7});";
                }
                else
                {
                    if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                    {

                        if (!pt.MultiValue)
                        {
                            // A single link is re-resolved when the field holds a Guid and the
                            // stored link id is not empty, or when this row is cached but the held
                            // Row is not. The result replaces the field.
                            getStr = " if (({0} is Guid  && (this as IElementWithProperties).GetLinkValue(\"{1}\") != Guid.Empty) || (this.Cached && {0} is Row && !({0} as Row).Cached))";
                            getStr = getStr + Environment.NewLine + "{{" + Environment.NewLine + "{0} = RowPropertyHelper.GetValue(\"{1}\", PropertyType.{5}, {8}, {0}, {6}, {7});" + Environment.NewLine;
                            // When captions are saved, a freshly resolved ObjectBase also
                            // refreshes the stored caption text.
                            if (pt.SaveLinkCaptions)
                            {
                                getStr = getStr + "if ({0} is ObjectBase) {2} = Convert.ToString({0});" + Environment.NewLine;
                            }
                            // The emitted code closes the re-resolution block, and anything that
                            // is not an ObjectBase, including an unresolved Guid, reads as null.
                            if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                                getStr = getStr + "}}" + Environment.NewLine +
                                " if (!({0} is ObjectBase)) return null;" + Environment.NewLine +
                                                                               "return {0};";
                        }
                        else
                        {
                            // Multi-value links and all plain properties return the field as it
                            // is.
                            getStr = "return {0};";
                        }
                    }
                    else
                    {
                        getStr = "return {0};";
                    }
                }
                // Unused slots, such as 3 and 4 here, are harmless: string.Format ignores extra
                // arguments.
                getStr = String.Format(getStr, new object[] { GetFieldName(pt.Name), pt.Name, GetCaptionFieldName(pt.Name), GetDBFieldName(pt.Name), GetCastStr(pt), pt.Type.ToString(), pt.Calculated.ToString().ToLower(), pt.AutoCalculate.ToString().ToLower(), pt.DigitsCount.ToString() });
                setStr = null;
                // The old field value is captured before assignment so it can be compared with the
                // new value and passed to PropertyIsChanged.
                setStr = "object oldVal = {0};" + Environment.NewLine;
                if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                    if (!pt.MultiValue)
                        setStr = setStr + "{0} = this.RowPropertyHelper.SetValue(PropertyType.{4}, {6}, {5}, value, {0}, \"{1}\") as Row;" + Environment.NewLine;
                    else
                    {
                        // A null assigned to a multi-value link becomes an empty
                        // MultiValueObjectBase, so the field is not left null.
                        setStr = setStr + "if (value == null)" + Environment.NewLine;
                        setStr = setStr + " value = new MultiValueObjectBase();" + Environment.NewLine;
                        setStr = setStr + "{0} = this.RowPropertyHelper.SetMultiValue(PropertyType.{4}, {6}, {5}, value, {0}, \"{1}\") as {3};" + Environment.NewLine;
                    }
                else
                {
                    // Other properties are cast back to their field type, for example (double) or
                    // (MultiValueDouble), after RowPropertyHelper has processed the value.
                    if (!pt.MultiValue)
                        setStr = setStr + "{0} = ({3})this.RowPropertyHelper.SetValue(PropertyType.{4}, {6}, {5}, value, {0}, \"{1}\");" + Environment.NewLine;
                    else setStr = setStr + "{0} = ({3})this.RowPropertyHelper.SetMultiValue(PropertyType.{4}, {6}, {5}, value, {0}, \"{1}\");" + Environment.NewLine;
                }
                // A new multi-value instance must be rebound to this row every time, or it would
                // not report changes as this property.
                if (pt.MultiValue)
                {
                    setStr = setStr + "{0}.Owner = this;" + Environment.NewLine;
                    setStr = setStr + "{0}.PropertyName = \"{1}\";" + Environment.NewLine;
                }
                if (pt.Saveble)
                {
                    if (pt.SaveLinkCaptions)
                    {
                        // With saved captions, a multi-value stores its ToString(), and a single
                        // link stores the Caption of its ObjectBase, or null.
                        if (pt.MultiValue)
                            setStr = setStr + " {2} = {0}.ToString();" + Environment.NewLine;
                        else
                            setStr = setStr + "if (!({0} is ObjectBase)) {2} = null; else  {2} = ({0} as ObjectBase).Caption;" + Environment.NewLine;
                    }
                    if (pt.MultiValue)
                    {
                        // PropertyIsChanged fires only when ValuesEquals or MultiValuesEquals
                        // reports a difference; its last argument is true for saveable properties
                        // and false otherwise.
                        setStr = setStr + "if (!RowPropertyHelper.MultiValuesEquals(PropertyType.{4}, oldVal, {0})) PropertyIsChanged(\"{1}\", oldVal, {0}, true);" + Environment.NewLine;
                    }
                    else
                        setStr = setStr + "if (!RowPropertyHelper.ValuesEquals(PropertyType.{4}, oldVal, {0})) PropertyIsChanged(\"{1}\", oldVal, {0}, true);" + Environment.NewLine;
                }
                else
                {
                    if (pt.MultiValue)
                    {
                        setStr = setStr + "if (!RowPropertyHelper.MultiValuesEquals(PropertyType.{4}, oldVal, {0})) PropertyIsChanged(\"{1}\", oldVal, {0}, false);" + Environment.NewLine;
                    }
                    else
                        setStr = setStr + "if (!RowPropertyHelper.ValuesEquals(PropertyType.{4}, oldVal, {0})) PropertyIsChanged(\"{1}\", oldVal, {0}, false);" + Environment.NewLine;
                }
                // Setter slots: 0 field, 1 name, 2 caption property, 3 cast type, 4 property type,
                // 5 digits, 6 multi-value flag. For example, a Real Price with two digits gives
                // _Price = (double)this.RowPropertyHelper.SetValue(PropertyType.Real, false, 2,
                // value, _Price, "Price");.
                setStr = string.Format(setStr, new object[] { GetFieldName(pt.Name), pt.Name, GetCaptionFieldName(pt.Name), GetCastStr(pt), pt.Type.ToString(), pt.DigitsCount.ToString(), pt.MultiValue.ToString().ToLowerInvariant() });

                ps.GetStatements.Add(new CodeSnippetStatement(getStr));
                ps.SetStatements.Add(new CodeSnippetStatement(setStr));
                td.Members.Add(ps);


                // The public typed property reads by casting _Internal with s, for example return
                // (double)Price_Internal;, and writes by assigning to _Internal.
                ps = new System.CodeDom.CodeMemberProperty();
                ps.Attributes = MemberAttributes.Final | MemberAttributes.Public;
                if (pt.Name == "Caption")
                {
                    ps.Attributes = ps.Attributes | MemberAttributes.New;
                }
                ps.Type = new CodeTypeReference(propType);
                ps.Name = GetPropertyName(pt.Name);
                ps.HasGet = true;
                ps.HasSet = true;
                ps.CustomAttributes.Add(new CodeAttributeDeclaration("System.ComponentModel.DisplayNameAttribute", new CodeAttributeArgument(new CodePrimitiveExpression(pt.Caption))));
                ps.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", pt.Caption + ". " + pt.Description), true));
                getStr = string.Format("return ({0}){1};", s, GetInternalPropertyName(pt.Name));
                // Binary casts the value to byte first, so the boxed value passed down matches the
                // byte field. For example, 300 becomes 44 under the default unchecked conversion.
                if (pt.Type == PropertyType.Binary)
                    setStr = string.Format("{0} = (byte)value;", GetInternalPropertyName(pt.Name));
                else
                    setStr = string.Format("{0} = value;", GetInternalPropertyName(pt.Name));

                ps.GetStatements.Add(new CodeSnippetStatement(getStr));
                ps.SetStatements.Add(new CodeSnippetStatement(setStr));
                td.Members.Add(ps);

                // The Name1 alias is a second public property with the same type and caption that
                // reads and writes Name's _Internal, so both names share one value.
                if (!string.IsNullOrEmpty(pt.Name1))
                {   //создание спец свойства
                    ps = new System.CodeDom.CodeMemberProperty();
                    ps.Attributes = MemberAttributes.Final | MemberAttributes.Public;
                    if (pt.Name1 == "Caption")
                    {
                        ps.Attributes = ps.Attributes | MemberAttributes.New;
                    }
                    ps.Type = new CodeTypeReference(propType);
                    ps.Name = GetPropertyName(pt.Name1);
                    ps.HasGet = true;
                    ps.HasSet = true;
                    ps.CustomAttributes.Add(new CodeAttributeDeclaration("System.ComponentModel.DisplayNameAttribute", new CodeAttributeArgument(new CodePrimitiveExpression(pt.Caption))));
                    ps.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", pt.Caption + ". " + pt.Description), true));
                    getStr = string.Format("return ({0}){1};", s, GetInternalPropertyName(pt.Name));
                    if (pt.Type == PropertyType.Binary)
                        setStr = string.Format("{0} = (byte)value;", GetInternalPropertyName(pt.Name));
                    else
                        setStr = string.Format("{0} = value;", GetInternalPropertyName(pt.Name));
                    ps.GetStatements.Add(new CodeSnippetStatement(getStr));
                    ps.SetStatements.Add(new CodeSnippetStatement(setStr));
                    td.Members.Add(ps);
                }


            }
        }
        /// <summary>
        /// Emits one serializable data class deriving from baseType and fills it in a fixed
        /// sequence. The public constructor and the private (SerializationInfo, StreamingContext)
        /// constructor both call InitConstructor, and the latter then calls SetObjectData. Chapter
        /// elements get CreateObjectFields members, and link templates get CreateLinkFields
        /// members.
        /// </summary>
        static CodeTypeDeclaration GetCodeType1(int partId, string name, ChapterElement ch, LinkTemplate lt, PropertyTemplateList properties, string comment, Type baseType)
        {
            CodeTypeDeclaration td = new CodeTypeDeclaration(name);
            td.Comments.Add(new CodeCommentStatement(string.Format("<summary>{0}</summary>", comment), true));
            td.BaseTypes.Add(baseType);
            td.TypeAttributes = System.Reflection.TypeAttributes.Public;
            // [Serializable] is paired with the (SerializationInfo, StreamingContext) constructor
            // below.
            td.CustomAttributes.Add(new CodeAttributeDeclaration("System.SerializableAttribute"));
            CodeConstructor con = new CodeConstructor();
            con.Attributes = MemberAttributes.Public;
            CodeSnippetStatement s = new CodeSnippetStatement("InitConstructor();");

            con.Statements.Add(s);
            td.Members.Add(con);

            con = new CodeConstructor();
            con.Parameters.Add(new CodeParameterDeclarationExpression(typeof(System.Runtime.Serialization.SerializationInfo), "info"));
            con.Parameters.Add(new CodeParameterDeclarationExpression(typeof(System.Runtime.Serialization.StreamingContext), "context"));
            CodeSnippetStatement s1 = new CodeSnippetStatement("InitConstructor();");
            con.Statements.Add(s1);
            s1 = new CodeSnippetStatement("SetObjectData(info, context);");
            con.Statements.Add(s1);

            con.Attributes = MemberAttributes.Private;
            td.Members.Add(con);

            CodeMemberMethod method = new CodeMemberMethod();
            method.Attributes = MemberAttributes.Public;
            method.Name = "InitConstructor";
            method.ReturnType = new CodeTypeReference(typeof(void));
            // InitConstructor runs in the constructor body, after field initializers, so
            // multi-value fields already hold their defaults. It creates an empty
            // MultiValueObjectBase for multi-value links that are still null and binds every
            // multi-value field to this row through Owner and PropertyName.
            foreach (PropertyTemplate pt in properties)
                if (pt.MultiValue)
                {
                    string stt = "";
                    if (pt.Type == PropertyType.DelegatedLink || pt.Type == PropertyType.DelegatedList)
                    {
                        stt = stt + "if ({0} == null)" + Environment.NewLine;
                        stt = stt + "{0} = new MultiValueObjectBase();" + Environment.NewLine;
                    }
                    stt = stt + "if ({0} != null) {0}.Owner = this;" + Environment.NewLine;
                    stt = stt + "if ({0} != null) {0}.PropertyName = \"{1}\";" + Environment.NewLine;
                    stt = string.Format(stt, GetFieldName(pt.Name), pt.Name);
                    CodeSnippetStatement st = new CodeSnippetStatement(stt);
                    method.Statements.Add(st);
                }
            td.Members.Add(method);

            // CreateFields must supply the fields and _Internal properties that the snippets from
            // CreateReadWrite, CreatePropertyFlags and CreateGetProperties refer to by name.
            // Snippets are not checked by CodeDOM, so a mismatch surfaces only when compiling.
            CreateFields(name, properties, td);
            CreateReadWrite(name, ch, lt, properties, td);
            CreatePropertyFlags(name, properties, td);
            CreateGetProperties(partId, name, properties, td);
            // A class gets object members when built from an element, link members when built from
            // a link template; GetCompile passes exactly one of the two.
            if (ch != null)
            {
                CreateObjectFields(ch, td);
            }
            if (lt != null)
            {
                CreateLinkFields(lt, td);
            }
            return td;
        }
        string flagType = "byte";
    }
}
