/*
 * Compiles a form's stored C# script into a DLL inside a per-form temp folder and loads the
 * resulting type; it also holds two small chart data classes. CreateFormAssembly edits the form's
 * reference list, writes a manifest, the resources and the merged source file, compiles them, and
 * returns the output path. CreateFormType and GetAssembly call it and then load the type or read
 * the file's bytes. The folder name comes from the form name and its ChangedTime, so an unchanged
 * form reuses its existing DLL unless updateExist forces a rebuild into a fresh folder. ChartItem
 * collects ChartPoint values and copies them into one series of a WinForms chart.
 */
using System;
using Calculation.Editors;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Text;
using Calculation.Service;
using Calculation.Database.Interfaces;
using Service;

namespace Calculation.Database
{
    class FormBuilder: IFormBuilder
    {
        /// <summary>
        /// Returns the compiled form type, or null when no assembly path comes back, for example
        /// when the form name is blank.
        /// </summary>
        public Type CreateFormType(FormBase form, out string errors, bool updateExist)
        {
            try
            {
                string path = CreateFormAssembly(form, out errors, updateExist);
                Assembly assembly = null;
                // Debug mode, the server and forced rebuilds use LoadFile, which loads this exact
                // file even when an assembly with the same identity is already loaded; otherwise
                // LoadFrom is used, which can hand back an assembly already loaded under that
                // identity.
                if (path != null)
                    if (ApplicationOptions.DebugMode || DataSchema.Instance.Server || updateExist)
                        assembly = Assembly.LoadFile(path);//всегда перекомпилируем инсайд
                    else
                    {
                        assembly = Assembly.LoadFrom(path);                        
                    }
                if (assembly != null)
                {
                    // A script that exports exactly one public type yields that type; with
                    // several, the full name is rebuilt by the same helpers that renamed the
                    // script's placeholders, so form "Sales.Report" is looked up as
                    // "NamespaceSales_Report.ClassSales_Report", and GetType returns null if no
                    // such type exists.
                    Type[] types = assembly.GetExportedTypes();
                    if (types != null && types.Length == 1)
                        return types[0];
                    else
                    {
                        string className = GetClassName(form);
                        string space = GetNamespaceName(form);                        
                        return assembly.GetType(space + "." + className);
                    }
                }
            }
            catch (Exception Ex)
            {

                // A first failure, whether in compiling or loading, is logged and the whole build
                // is repeated with updateExist true, which compiles into a new folder and loads
                // through LoadFile; an exception on that second pass reaches the caller.
                if (!updateExist)
                {
                    LogManager.Add("Ошибка загрузки сборки " + form.Name + ", вторая попытка", true);                    
                    LogManager.Add(Ex);
                    return CreateFormType(form, out errors, true);
                }
                else
                    throw;
            }
            // Reached only when CreateFormAssembly returned no path.
            return null;
        }



        /// <summary>
        /// Builds the class name by replacing invalid path and file-name characters and dots with
        /// underscores and adding the "Class" prefix, so "Sales.Report" becomes "ClassSales_Report"
        /// and a null name gives just "Class".
        /// </summary>
        private string GetClassName(FormBase form)
        {
            string name = form.Name;

            if (name != null) {
                foreach (char invalidPathChar in Path.GetInvalidPathChars()) {
                    name = name.Replace(invalidPathChar, '_');
                }

                foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars()) {
                    name = name.Replace(invalidFileNameChar, '_');
                }

                // Replacing dots keeps the name a single identifier instead of a dotted path.
                name = name.Replace('.', '_');
            }

            return "Class" + name;
        }

        /// <summary>
        /// Uses the same replacements as GetClassName with the "Namespace" prefix; the two must
        /// share one stem because the resource file name and the type lookup both join them.
        /// </summary>
        private string GetNamespaceName(FormBase form)
        {
            string name = form.Name;

            if (name != null)
            {
                foreach (char invalidPathChar in Path.GetInvalidPathChars())
                {
                    name = name.Replace(invalidPathChar, '_');
                }

                foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(invalidFileNameChar, '_');
                }

                name = name.Replace('.', '_');
            }

            return "Namespace" + name;
        }
         
        /// <summary>
        /// Returns the full path of the DLL, or null for a blank name or a failed second compile;
        /// errors holds the compiler messages of the last attempt and is empty on success.
        /// </summary>
        public string CreateFormAssembly(FormBase form, out string errors, bool updateExist)
        {
            try
            {
                errors = "";
                // A blank name returns before any reference or folder is touched.
                if (String.IsNullOrWhiteSpace(form.Name))
                    return null;
                
                // CompilerVersion selects the v4.0 C# compiler of the framework.
                Dictionary<string, string> providerOptions = new Dictionary<string, string>
                    {
                        {"CompilerVersion", "v4.0"}
                    };
                Microsoft.CSharp.CSharpCodeProvider providerC = new Microsoft.CSharp.CSharpCodeProvider(providerOptions);
                ICodeCompiler icc = providerC.CreateCompiler();
                CompilerParameters cp = new CompilerParameters();

                // The form's own reference list is edited in place, so these removals and the
                // additions below stay on the form object across calls.
                if (form.FormOptions.References.Contains("%ProgramPath%IxsafenNavigator.dll"))
                    form.FormOptions.References.Remove("%ProgramPath%IxsafenNavigator.dll");
                if (form.FormOptions.References.Contains("%ProgramPath%IxsafenToolkit.dll"))
                    form.FormOptions.References.Remove("%ProgramPath%IxsafenToolkit.dll");

                // Removals run before additions, so a system reference that also appears in the
                // removed list ends up present.
                List<string> removed = FormOptions.GetRemovedReferences();
                foreach (string str in removed) {
                    if (form.FormOptions.References.Contains(str))
                        form.FormOptions.References.Remove(str);
                }

                // IsBaseScript selects which system reference set applies; Contains keeps each
                // reference from being added twice.
                List<string> toAdd = FormOptions.GetSystemReferences(form.IsBaseScript);

                foreach (string str in toAdd) {
                    if (!form.FormOptions.References.Contains(str))
                        form.FormOptions.References.Add(str);
                }

                // The DLL has to exist on disk because callers load it by path or read its bytes.
                cp.GenerateInMemory = false;
                //сборки формы генерируются в папку с именем, где
                //есть имя формы и отпегаток 
                
                string stamp = "_" + form.ChangedTime.ToString("dd_MM_yyyy_HH_mm_ss");


                // Only file-name characters are replaced here, so dots remain in the folder and
                // DLL names while the class and namespace names turn them into underscores;
                // because the stamp has one-second resolution, two changes within the same second
                // share a folder and its cached DLL.
                string safeName = form.Name;
                foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                    safeName = safeName.Replace(invalidFileNameChar, '_');
                string folderName = safeName + stamp;
                if (!Directory.Exists(ApplicationOptions.TempPath + folderName))
                    Directory.CreateDirectory(ApplicationOptions.TempPath + folderName);
                // A forced rebuild deletes the stamped folder, ignoring any error since the build
                // moves to another folder anyway, and then adds a ticks suffix so the new DLL
                // never overwrites a file that may already be loaded.
                if (updateExist)
                {             
                    try
                    {
                        if (Directory.Exists(ApplicationOptions.TempPath + folderName))
                            Directory.Delete(ApplicationOptions.TempPath + folderName, true);
                    }
                    catch
                    {                      
                    }
                    folderName = folderName + "_TFolder_" + DateTime.Now.Ticks.ToString();
                    LogManager.Add("FolderName = " + folderName, true);
                }
                // TempPath is joined without a separator, so it must already end with one.
                cp.OutputAssembly = ApplicationOptions.TempPath + folderName + "\\" + safeName + ".dll";
                
                string className = GetClassName(form);
                string space = GetNamespaceName(form);

                bool compile = true;
                // Compiles only when this DLL is missing or a rebuild is forced; otherwise the DLL
                // from an earlier build with the same ChangedTime is reused without looking at its
                // contents.
                if (!File.Exists(cp.OutputAssembly) || updateExist)
                {

                    // Emptying and recreating the folder keeps leftover source, resource or
                    // partial output files from an earlier attempt out of this build.
                    if (Directory.Exists(ApplicationOptions.TempPath + folderName))
                        Directory.Delete(ApplicationOptions.TempPath + folderName, true); //убираем за собой

                    if (!Directory.Exists(ApplicationOptions.TempPath + folderName))
                        Directory.CreateDirectory(ApplicationOptions.TempPath + folderName);
                    
                    //Назначаемый системой Administrator приводит к ошибке "Предпочтение доступа пользователем не может быть распространено
                    //на папку"
                    //манифест, чтобы не перехватывать управление
                    string manifest = ApplicationOptions.TempPath + folderName + "\\app.manifest";
                    // The option names a file path, so the manifest text must be written to that
                    // path below before the compile call.
                    cp.CompilerOptions += String.Format(" /win32manifest:\"{0}\"", manifest);
                    // The manifest text comes from a resource embedded in the assembly that
                    // defines Row; if it is absent the stream is null, StreamReader throws, and
                    // the outer catch handles it.
                    Stream resource = typeof(Row).Assembly.GetManifestResourceStream("Calculation.Database.Resources.manifest.txt");

                    using (StreamReader sr = new StreamReader(resource)) {
                        string man = sr.ReadToEnd();
                        if (!Directory.Exists(ApplicationOptions.TempPath + folderName))
                            Directory.CreateDirectory(ApplicationOptions.TempPath + folderName);
                        File.WriteAllText(manifest, man);
                    }

                    List<string> filesToDelete = new List<string>();                       

                    // Each reference is expanded by EncodePath; one under ProgramPath that is
                    // missing there is swapped for a same-named file in DataPath when that file
                    // exists, and is otherwise passed on unchanged.
                    foreach (string ass in form.FormOptions.References) {
                        string ass2 = ApplicationOptions.EncodePath(ass);
                        if (ass2.StartsWith(ApplicationOptions.ProgramPath))
                        {
                            if (!File.Exists(ass2))
                            {
                                string fileName = Path.GetFileName(ass2);
                                if (File.Exists(ApplicationOptions.DataPath + fileName))
                                {
                                    ass2 = ApplicationOptions.DataPath + fileName;
                                }
                            }
                        }
                        cp.ReferencedAssemblies.Add(ass2);
                    }

                    // Naming the file "<namespace>.<class>.resources" embeds it under the type's
                    // full name, which is the name a ResourceManager created for that type looks
                    // up.
                    if (form.Resources != null && form.Resources.Length > 0) {
                        string resPath = ApplicationOptions.TempPath + folderName + "\\" + space + "." + className +
                                         ".resources";
                        FileStream fs = new FileStream(resPath, FileMode.Create);
                        fs.Write(form.Resources, 0, form.Resources.Length);
                        fs.Close();
                        cp.EmbeddedResources.Add(resPath);
                    }


                    // Both scripts are stored as UTF-16 bytes; the designer code is inserted two
                    // characters before the end of the full script, so a body ending in "}"
                    // followed by one newline character receives it just before that brace, while
                    // a body of length 0 or 1 is compiled without the designer code.
                    string code = UnicodeEncoding.Unicode.GetString(form.DesignScriptBody);
                    string codeForCompile = code;
                    if (form.ScriptBody != null) {
                        string codeFull = UnicodeEncoding.Unicode.GetString(form.ScriptBody);
                        if (codeFull.Length > 1)
                            codeForCompile = codeFull.Insert(codeFull.Length - 2, code); //Вставляем код перед последней}
                        else
                            codeForCompile = codeFull;
                    }

                    
                    bool saveToFile = true;

                    // The longer placeholder "formUserControl1Namespace" has to be replaced before
                    // "formUserControl1", or it would turn into the class name followed by
                    // "Namespace"; each Replace is ordinal and case-sensitive.
                    codeForCompile =
                                    codeForCompile.Replace("formUserControl1Namespace",
                                                   space);
                    codeForCompile =
                                    codeForCompile.Replace("scriptNamespace",
                                                   space);
                    codeForCompile =
                                    codeForCompile.Replace("formUserControl1",
                                                       className);
                    codeForCompile = codeForCompile.Replace("formDialog1", className);
                    codeForCompile = codeForCompile.Replace("Script1", className);
                    // Debug information, together with the source file written next to the DLL,
                    // lets a debugger step through the generated script.
                    cp.IncludeDebugInformation = saveToFile;
              
                    CompilerResults cr = null;
                    if (saveToFile)
                    {
                    string scriptPath = ApplicationOptions.TempPath + folderName + "\\" + safeName + ".cs";
                    FileStream scriptStream = new FileStream(scriptPath, FileMode.Create);
                    StreamWriter sw = new StreamWriter(scriptStream);
                    sw.Write(codeForCompile);
                    sw.Close();
                    cr = icc.CompileAssemblyFromFile(cp, scriptPath);
                    }
                    else
                        cr = icc.CompileAssemblyFromSource(cp, codeForCompile);
                    foreach (string file in filesToDelete)
                    {
                        File.Delete(file);
                    }
                    // The message opens with the total entry count, which also counts warnings,
                    // and then lists one "Line: n - text" entry for each non-warning error.
                    if (cr.Errors.HasErrors)
                    {
                        string cError = "";
                        cError = cr.Errors.Count.ToString() + " Errors:";
                        for (int x = 0; x < cr.Errors.Count; x++)
                            if (!cr.Errors[x].IsWarning)
                            {
                                cError = cError + "\r\nLine: " + cr.Errors[x].Line.ToString() +
                                         " - " + cr.Errors[x].ErrorText;
                            }
                        errors = cError;
                                                
                        API.PrintOutput(String.Format("-----Не удалось откомпилировать форму {0}------", folderName));                        
                        API.PrintOutput(errors);
                        LogManager.Add(String.Format("-----Не удалось откомпилировать форму {0}------", folderName),  true);
                        LogManager.Add(errors, true);
                        LogManager.Add(ApplicationOptions.TempPath + folderName,  true);
                        
                        
                        // The first failed compile is retried once as a forced rebuild in a new
                        // folder; if that one fails too, null is returned and errors holds the
                        // second attempt's messages.
                        if (!updateExist)
                        {
                            LogManager.Add(String.Format("-----Не удалось откомпилировать форму {0}, вторая попытка", folderName), true);                                                        
                            return CreateFormAssembly(form, out errors, true);
                        }
                        else
                            return null;

                    }
                    else
                    {                        
                        // When the compiler reports no errors but no file appears, the code breaks
                        // into an attached debugger, logs the path and throws into the outer
                        // catch.
                        if (!File.Exists(cp.OutputAssembly))
                        {
                            if (System.Diagnostics.Debugger.IsAttached)
                            {
                                System.Diagnostics.Debugger.Break();
                            }
                            LogManager.Add("Не удалось скомпилировать файл" + cp.OutputAssembly, true);
                            throw new Exception("Не удалось скомпилировать файл");
                        }
                    }
                }

                if (compile)
                {
                    return cp.OutputAssembly;
                }
                return null;
            }
            catch (Exception Ex)
            {
                // Any exception in the build is logged and, on a first pass, triggers a forced
                // rebuild; on the forced pass it is rethrown.
                LogManager.Add(String.Format("-----Не удалось загрузить форму"), true);
                LogManager.Add(Ex.Message, true);
                if (!updateExist)
                {
                    LogManager.Add(String.Format("-----Не удалось откомпилировать форму {0}, вторая попытка", form.Name), true);
                    return CreateFormAssembly(form, out errors, true);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// True when FormEditor has an editor open for this form name.
        /// </summary>
        public bool EditorOpened(string formName)
        {
            return FormEditor.FindEditor(formName) != null;
        }

        /// <summary>
        /// Builds or reuses the DLL exactly as CreateFormAssembly does and returns its bytes, or
        /// null when no path comes back or the file no longer exists.
        /// </summary>
        public byte[] GetAssembly(FormBase form, out string errors, bool updateExist)
        {
            string path = CreateFormAssembly(form, out errors, updateExist);
            if (path != null)
            {                
                if (File.Exists(path))
                    return File.ReadAllBytes(path);
                else
                    return null;
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Holds chart series data, a name and a list of points, which is bound to a chart series by
    /// position through Index.
    /// </summary>
    public class ChartItem
    {
        string name = "";
        List<ChartPoint> points = new List<ChartPoint>();
        /// <summary>
        /// The value -1 means the item is bound to no series, and SetToChart then does nothing.
        /// </summary>
        int index = -1;
        
        public ChartItem(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<ChartPoint> Points
        {
            get { return points; }
            set { points = value; }
        }

        /// <summary>
        /// Each call appends one point, and the y values array is stored as passed.
        /// </summary>
        public void AddXY(object xValue, params object[] yValue)
        {
            Points.Add(new ChartPoint()
            {
                Xvalue = xValue,
                YValues = yValue
            });
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Replaces every point of the series at Index with this item's points; an Index outside
        /// the collection makes the Series indexer throw.
        /// </summary>
        public void SetToChart(System.Windows.Forms.DataVisualization.Charting.Chart chart)
        {            
            if (Index == -1)
                return;
            System.Windows.Forms.DataVisualization.Charting.Series s = chart.Series[Index];
            if (s != null)
            {
                // An empty Name leaves the series' current name unchanged.
                if (Name != String.Empty)
                    s.Name = Name;
                s.Points.Clear();
                foreach (ChartPoint p in points)
                {                    
                    // Passing the array spreads it as the point's y values, so a point can carry
                    // as many y values as its series type needs.
                    s.Points.AddXY(p.Xvalue, p.YValues);
                }
            }
        }
        
    }

    /// <summary>
    /// Holds one x value and its y values, filled by ChartItem.AddXY and read by SetToChart.
    /// </summary>
    public class ChartPoint
    {
        object xvalue;
        object[] yValues;

        public object Xvalue
        {
            get
            {
                return xvalue;
            }
            set
            {
                xvalue = value;
            }
        }

        public object[] YValues
        {
            get
            {
                return yValues;
            }
            set
            {
                yValues = value;
            }
        }        
    }
   
}
