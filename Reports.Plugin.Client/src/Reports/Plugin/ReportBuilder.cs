/*
 * Turns a report template's C# script into a type that can be instantiated. It compiles the script
 * into a DLL under the temp path, in a folder named after the template's name and last change
 * time. If that DLL already exists, compilation is skipped and the existing file is reused. The
 * method then loads the assembly and returns its first type whose base type implements an
 * interface named IReport. On compile errors it returns null, puts the error text in lcErrorMsg
 * and writes it to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using Reports.Plugin.Server;
using Microsoft.CSharp;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Service;
using Calculation.Database;
using Calculation.Service;
using Calculation.Controls;

namespace Reports.Plugin
{
    class ReportBuilder : IReportBuilder
    {
        public Type CreateReportType(ReportTemplate template, out string lcErrorMsg)
        {
            lcErrorMsg = string.Empty;
            // Selects the v4.0 C# compiler for the script.
            Dictionary<string, string> providerOptions = new Dictionary<string, string> { { "CompilerVersion", "v4.0" } };
            ICodeCompiler compiler = new CSharpCodeProvider(providerOptions).CreateCompiler();
            CompilerParameters parameters = new CompilerParameters();
            ReportTemplateOptions options = template.ReportOptions;
            // These edits change the template's own reference list, so the added entries stay on
            // the template after the call.
            if (!options.References.Contains(@"%ProgramPath%Interfaces.dll"))
                options.References.Add(@"%ProgramPath%Interfaces.dll");
            if (!options.References.Contains(@"%ProgramPath%Service.dll"))
                options.References.Add(@"%ProgramPath%Service.dll");
            if (!options.References.Contains(@"System.Xml.dll"))
                options.References.Add(@"System.Xml.dll");
            if (!options.References.Contains(@"System.Core.dll"))
                options.References.Add(@"System.Core.dll");
            if (!options.References.Contains(@"Microsoft.CSharp.dll"))
                options.References.Add(@"Microsoft.CSharp.dll");
            // Removed references are stripped before system references are added, so a name on
            // both lists still ends up referenced.
            List<string> removedRefs = ReportTemplateOptions.GetRemovedReferences();
            foreach (string removedRef in removedRefs)
            {
                if (options.References.Contains(removedRef))
                    options.References.Remove(removedRef);
            }
            List<string> systemRefs = ReportTemplateOptions.GetSystemReferences();
            foreach (string systemRef in systemRefs)
            {
                if (!options.References.Contains(systemRef))
                    options.References.Add(systemRef);
            }
            // The suffix holds the change time as day, month, year, hour, minute and second joined
            // by underscores. Editing a template therefore yields a new file name.
            string addedSufix = "_" + template.ChangedTime.ToString("dd_MM_yyyy_HH_mm_ss");
            string safeName = template.Name;
            // Each character that Windows forbids in file names becomes an underscore, so "a/b"
            // becomes "a_b".
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                safeName = safeName.Replace(invalidFileNameChar, '_');
            string tmpReportPath = safeName + addedSufix;
            // The folder and the DLL share one name. TempPath is joined directly, so it must
            // already end with a separator.
            parameters.OutputAssembly = ApplicationOptions.TempPath + tmpReportPath + "\\" + safeName + addedSufix + ".dll";

            // Проверка, существует ли уже сборка с таким именем в TempPath + tmpReportsPath + "\\" (есть ли смысл ее компилировать)
            // Имя каждого отчета содержит дату последнего обновления.
            if (!Directory.Exists(ApplicationOptions.TempPath + tmpReportPath))
                Directory.CreateDirectory(ApplicationOptions.TempPath + tmpReportPath);
            // A compiled DLL for the same name and change time is reused without recompiling.
            if (!File.Exists(parameters.OutputAssembly))
            {
                //Запись у компиляцию используемых в отчете библиотек
                List<string> delRef = new List<string>();
                foreach (var item in options.References)
                {
                    string encodedPath = ApplicationOptions.EncodePath(item);
                    if (encodedPath.StartsWith(ApplicationOptions.ProgramPath))
                    {
                        // A reference under the program path that is missing there is copied from
                        // DataPath into the report folder. The path is redirected to that folder
                        // even if DataPath has no copy.
                        if (!File.Exists(encodedPath))
                        {
                            var refname = Path.GetFileName(encodedPath);
                            if (File.Exists(ApplicationOptions.DataPath + refname))
                            {
                                string newRef = ApplicationOptions.TempPath + tmpReportPath + "\\" + refname;
                                delRef.Add(newRef);
                                File.Copy(ApplicationOptions.DataPath + refname, newRef, true);
                            }
                            encodedPath = ApplicationOptions.TempPath + tmpReportPath + "\\" + refname;
                        }
                    }
                    // Skips duplicates that arise when different entries resolve to the same path.
                    if (parameters.ReferencedAssemblies.IndexOf(encodedPath) == -1)
                        parameters.ReferencedAssemblies.Add(encodedPath);
                }

                string filePat = ApplicationOptions.TempPath + tmpReportPath + "\\" + "app.manifest";
                // The manifest is stored as a resource in the Calculation.Database assembly and
                // written to disk because /win32manifest needs a file path.
                using (Stream s = typeof(Calculation.Database.Row).Assembly.GetManifestResourceStream("Calculation.Database.Resources.manifest.txt"))
                    using (StreamReader r1 = new StreamReader(s))
                    {
                        var fileC = r1.ReadToEnd();
                        File.WriteAllText(filePat, fileC);
                    }

                // Appends with a leading space so any existing compiler options are kept.
                parameters.CompilerOptions += string.Format(" /win32manifest:\"{0}\"", filePat);

                parameters.GenerateInMemory = false;
                lcErrorMsg = string.Empty;

                bool debug = true;

                parameters.IncludeDebugInformation = debug;
                string script = options.Script;

                CompilerResults results = null;


                if (debug)
                {
                    // Writing the script to a .cs file gives the debug information a real source
                    // file to point at.
                    string pathToScript = ApplicationOptions.TempPath + tmpReportPath + "\\" + safeName + addedSufix + ".cs";
                    FileStream aFile = new FileStream(pathToScript, FileMode.Create);
                    StreamWriter aFileStreamWrite = new StreamWriter(aFile);
                    aFileStreamWrite.Write(script);
                    aFileStreamWrite.Close();

                    results = compiler.CompileAssemblyFromFile(parameters, pathToScript);

                }
                else
                    results = compiler.CompileAssemblyFromSource(parameters, script);

                // Temporary reference copies are deleted right after compiling, whether it
                // succeeded or not.
                foreach (string refToDel in delRef)
                {
                    File.Delete(refToDel);
                }

                if (results.Errors.HasErrors)
                {
                    // For two errors the message reads "2 Errors:", then one "Line: n - text" line
                    // per error.
                    lcErrorMsg = results.Errors.Count.ToString() + " Errors:";
                    for (int i = 0; i < results.Errors.Count; i++)
                        lcErrorMsg = lcErrorMsg + "\r\nLine: " + results.Errors[i].Line.ToString() + " - " + results.Errors[i].ErrorText;

                    LogManager.Add(string.Format("-----Не удалось откомпилировать отчет {0}------", tmpReportPath), true);
                    LogManager.Add(lcErrorMsg, true);
                    LogManager.Add(ApplicationOptions.TempPath + tmpReportPath, true);
                    return null;
                }
            }
            Assembly assembly = null;
            // LoadFile loads exactly this file, while LoadFrom uses the load-from context, which
            // also resolves dependencies next to the file.
            if (ApplicationOptions.DebugMode)
                assembly = Assembly.LoadFile(parameters.OutputAssembly);
            else
                assembly = Assembly.LoadFrom(parameters.OutputAssembly);
            if (assembly != null)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    // Only the base type's interfaces are checked, so a type that implements
                    // IReport itself but derives directly from object is not returned. The name
                    // match ignores namespaces.
                    Type reportInterface = type.BaseType == null ? null : type.BaseType.GetInterface("IReport");
                    if (reportInterface != null)
                        return type;
                }
            }
            // Reached when no type qualifies, with lcErrorMsg left empty.
            return null;
        }
    }
}
