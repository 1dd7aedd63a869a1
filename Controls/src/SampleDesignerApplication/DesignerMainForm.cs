using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Service;

namespace SampleDesignerApplication
{
    /// <summary>
    /// Editor window of a data form: the form on a design surface with a toolbox of the Form*
    /// controls and a property grid of the selection (the design page, DesignScriptBody), and the
    /// form's C# script (ScriptBody) on its script page; both are written back when saved.
    /// </summary>
    public class DesignerMainForm : IxsafenToolWindow
    {
        private DataForm dataForm;
        private bool changed;
        private TextBox scriptBox;
        private TabControl pages = new TabControl();
        private TabPage designPage = new TabPage("Дизайн");
        private TabPage scriptPage = new TabPage("Скрипт");
        private ListBox toolbox = new ListBox();
        private PropertyGrid propertyGrid = new PropertyGrid();
        private DesignSurface surface;
        private string className;
        private List<string> eventLines = new List<string>();

        public DesignerMainForm(BaseForm form)
            : base(form)
        {
            pages.Dock = DockStyle.Fill;
            pages.TabPages.Add(designPage);
            pages.TabPages.Add(scriptPage);
            Controls.Add(pages);
            toolbox.Dock = DockStyle.Left;
            toolbox.DisplayMember = "Name";
            foreach (Type t in FormUserControl.LoadableTypes(typeof(FormUserControl).Assembly).Concat(ToolboxPane.AdditionalTypes))
                if (t.IsPublic && !t.IsAbstract && t.Name.StartsWith("Form") && (t.Namespace == typeof(FormUserControl).Namespace || ToolboxPane.AdditionalTypes.Contains(t))
                    && typeof(Control).IsAssignableFrom(t) && !typeof(Form).IsAssignableFrom(t) && t != typeof(FormUserControl) && TypeDescriptor.GetAttributes(t)[typeof(ToolboxItemAttribute)] != ToolboxItemAttribute.None)
                    toolbox.Items.Add(t);
            toolbox.DoubleClick += delegate { if (toolbox.SelectedItem != null) AddControl((Type)toolbox.SelectedItem); };
            propertyGrid.Dock = DockStyle.Right;
            propertyGrid.PropertyValueChanged += delegate { changed = true; };
            designPage.Controls.Add(toolbox);
            designPage.Controls.Add(propertyGrid);
            scriptBox = new TextBox();
            scriptBox.Multiline = true;
            scriptBox.AcceptsTab = true;
            scriptBox.WordWrap = false;
            scriptBox.ScrollBars = ScrollBars.Both;
            scriptBox.Font = new Font(FontFamily.GenericMonospace, 9f);
            scriptBox.Dock = DockStyle.Fill;
            scriptBox.TextChanged += new EventHandler(scriptBox_TextChanged);
            scriptPage.Controls.Add(scriptBox);
        }

        public IDesignerHost Host
        {
            get { return surface == null ? null : (IDesignerHost)surface.GetService(typeof(IDesignerHost)); }
        }

        /// <summary>
        /// Puts a new control of the toolbox's type on the form and selects it.
        /// </summary>
        public Control AddControl(Type type)
        {
            int n = 1;
            while (Host.Container.Components[char.ToLower(type.Name[0]) + type.Name.Substring(1) + n] != null) n++;
            Control control = (Control)Host.CreateComponent(type, char.ToLower(type.Name[0]) + type.Name.Substring(1) + n);
            control.Parent = (Control)Host.RootComponent;
            ((ISelectionService)surface.GetService(typeof(ISelectionService))).SetSelectedComponents(new object[] { control });
            changed = true;
            return control;
        }

        /// <summary>
        /// The compiled form is put on a new surface: a root of its base class, and a component of
        /// each of its controls with the values the designer's code gave them. The event hookups of
        /// the stored code are kept as they are.
        /// </summary>
        private void LoadDesign()
        {
            string code = dataForm.DesignScriptBody != null && dataForm.DesignScriptBody.Length != 0 ? Encoding.Unicode.GetString(dataForm.DesignScriptBody) : string.Empty;
            Match m = Regex.Match(code, @"class\s+(\w+)");
            bool dialog = dataForm.ChapterId == GuidHelper.DialogsForms || (dataForm.Chapter != null && dataForm.Chapter.IsChildOf(GuidHelper.DialogsForms));
            className = m.Success ? m.Groups[1].Value : dialog ? "formDialog1" : "formUserControl1";
            eventLines = code.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Contains("+=")).ToList();
            string errors;
            Type formType = code == string.Empty ? null : dataForm.CreateFormType(out errors, true);
            Type root = formType;
            while (root != null && root.Assembly != typeof(FormUserControl).Assembly) root = root.BaseType;
            if (root == null) root = dialog ? typeof(FormDialog) : typeof(FormUserControl);

            surface = new DesignSurface();
            surface.BeginLoad(root);
            Control view = (Control)surface.View;
            view.Dock = DockStyle.Fill;
            designPage.Controls.Add(view);
            view.BringToFront();
            ((ISelectionService)surface.GetService(typeof(ISelectionService))).SelectionChanged += delegate
            {
                propertyGrid.SelectedObject = ((ISelectionService)surface.GetService(typeof(ISelectionService))).PrimarySelection;
            };
            if (formType == null) return;
            using (Control form = (Control)Activator.CreateInstance(formType))
            {
                CopyProperties(form, Host.RootComponent);
                foreach (Control c in form.Controls.Cast<Control>().Where(c => !string.IsNullOrEmpty(c.Name)).ToArray())
                {
                    IComponent component = Host.CreateComponent(c.GetType(), c.Name);
                    CopyProperties(c, component);
                    ((Control)component).Parent = (Control)Host.RootComponent;
                }
            }
        }

        private static void CopyProperties(object from, object to)
        {
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(from))
                if (!p.IsReadOnly && p.Name != "Name" && p.SerializationVisibility == DesignerSerializationVisibility.Visible && p.ShouldSerializeValue(from))
                    try { p.SetValue(to, p.GetValue(from)); }
                    catch (Exception) { }
        }

        /// <summary>
        /// The designer's code of the surface: a field and the serializer's statements for each
        /// control, in InitializeComponent with the kept event hookups. Without a script the class
        /// stands alone in its namespace and calls InitializeComponent itself.
        /// </summary>
        public string DesignText()
        {
            IDesignerHost host = Host;
            CodeTypeDeclaration type = new CodeTypeDeclaration(className) { IsPartial = true };
            CodeMemberMethod init = new CodeMemberMethod { Name = "InitializeComponent" };
            DesignerSerializationManager manager = new DesignerSerializationManager(surface);
            using (manager.CreateSession())
            {
                foreach (IComponent component in host.Container.Components)
                {
                    if (component == host.RootComponent) continue;
                    type.Members.Add(new CodeMemberField(component.GetType(), component.Site.Name));
                    init.Statements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), component.Site.Name), new CodeObjectCreateExpression(component.GetType())));
                    foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(component))
                    {
                        CodeExpression value = ValueExpression(p, component);
                        if (value != null)
                            init.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), component.Site.Name), p.Name), value));
                    }
                    CodeDomSerializer serializer = (CodeDomSerializer)manager.GetSerializer(component.GetType(), typeof(CodeDomSerializer));
                    CodeStatementCollection statements = serializer.Serialize(manager, component) as CodeStatementCollection;
                    if (statements != null)
                        foreach (CodeStatement statement in statements)
                            if (!(statement is CodeAssignStatement && ((CodeAssignStatement)statement).Right is CodeObjectCreateExpression
                                && ((CodeAssignStatement)statement).Left is CodeFieldReferenceExpression))
                                init.Statements.Add(statement);
                }
                foreach (string line in eventLines)
                    init.Statements.Add(new CodeSnippetStatement(line));
                foreach (Control control in ((Control)host.RootComponent).Controls)
                    if (control.Site != null)
                        init.Statements.Add(new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "Controls"), "Add",
                            new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), control.Site.Name)));
            }
            type.Members.Add(init);
            bool script = ScriptText.Trim() != string.Empty;
            if (!script)
            {
                type.BaseTypes.Add(host.RootComponent.GetType());
                CodeConstructor ctor = new CodeConstructor { Attributes = MemberAttributes.Public };
                ctor.Statements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "InitializeComponent"));
                type.Members.Add(ctor);
            }
            StringWriter writer = new StringWriter();
            CodeGeneratorOptions options = new CodeGeneratorOptions { BracingStyle = "C" };
            if (script)
                new Microsoft.CSharp.CSharpCodeProvider().GenerateCodeFromType(type, writer, options);
            else
            {
                CodeNamespace space = new CodeNamespace(className == "formDialog1" ? "formUserControl1Namespace" : className + "Namespace");
                space.Types.Add(type);
                new Microsoft.CSharp.CSharpCodeProvider().GenerateCodeFromNamespace(space, writer, options);
            }
            return writer.ToString();
        }

        // The value of a property the designer's code sets: strings, numbers, enums, points and sizes.
        // Mono's ControlCodeDomSerializer.Serialize writes no property assignments (only
        // SuspendLayout/ResumeLayout), so they are written here.
        private static CodeExpression ValueExpression(PropertyDescriptor p, object component)
        {
            if (p.IsReadOnly || p.SerializationVisibility != DesignerSerializationVisibility.Visible || !p.ShouldSerializeValue(component)) return null;
            object value = p.GetValue(component);
            if (value == null) return null;
            Type t = value.GetType();
            if (t == typeof(string) || t.IsPrimitive) return new CodePrimitiveExpression(value);
            if (t.IsEnum)
                return Enum.IsDefined(t, value) ? (CodeExpression)new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(t), value.ToString())
                    : new CodeCastExpression(t, new CodePrimitiveExpression(Convert.ToInt32(value)));
            if (value is Point) return new CodeObjectCreateExpression(t, new CodePrimitiveExpression(((Point)value).X), new CodePrimitiveExpression(((Point)value).Y));
            if (value is Size) return new CodeObjectCreateExpression(t, new CodePrimitiveExpression(((Size)value).Width), new CodePrimitiveExpression(((Size)value).Height));
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && surface != null)
            {
                surface.Dispose();
                surface = null;
            }
            base.Dispose(disposing);
        }

        void scriptBox_TextChanged(object sender, EventArgs e)
        {
            changed = true;
        }

        public DataForm DataForm
        {
            get { return dataForm; }
        }

        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        public string ScriptText
        {
            get { return scriptBox.Text; }
            set { scriptBox.Text = value; }
        }

        /// <summary>
        /// Loads the form on the design page and its script on the script page; designPage shows
        /// the design page first.
        /// </summary>
        public void LoadFormDesigner(DataForm form, bool edit, bool designPage)
        {
            dataForm = form;
            Text = form.Name;
            ScriptText = form.ScriptBody != null && form.ScriptBody.Length != 0 ? Encoding.Unicode.GetString(form.ScriptBody) : string.Empty;
            scriptBox.ReadOnly = !edit;
            LoadDesign();
            pages.SelectedTab = designPage ? this.designPage : scriptPage;
            changed = false;
        }

        /// <summary>
        /// Writes the script and the designer's code back to the form, checking it out and in again when it was not
        /// checked out already.
        /// </summary>
        public void SaveForm()
        {
            bool ochin = dataForm.CanCheckOut() && dataForm.CheckOut();
            dataForm.ScriptBody = ScriptText.Trim() != string.Empty ? Encoding.Unicode.GetBytes(ScriptText) : null;
            if (Host != null && Host.RootComponent != null && Host.Container.Components.Count > 1)
                dataForm.DesignScriptBody = Encoding.Unicode.GetBytes(DesignText());
            dataForm.Save(false);
            if (ochin) dataForm.CheckIn(true);
            changed = false;
        }

        // The main window's "Правка -> Сохранить" saves the form, as in the product's other document windows.
        public override bool Execute(Calculation.Interfaces.ICommand sender)
        {
            if (sender.CommandName != "Save" || dataForm == null || scriptBox.ReadOnly) return base.Execute(sender);
            SaveForm();
            return true;
        }

        public override bool Status(Calculation.Interfaces.ICommand sender)
        {
            if (sender.CommandName != "Save") return base.Status(sender);
            sender.Enabled = dataForm != null && !scriptBox.ReadOnly;
            return true;
        }

        public void ActiateScriptPage()
        {
            Activate();
            pages.SelectedTab = scriptPage;
            scriptBox.Focus();
        }

        /// <summary>
        /// Puts the caret on the line that declares the method.
        /// </summary>
        public void ShowScript(string methodName)
        {
            ActiateScriptPage();
            int index = scriptBox.Text.IndexOf(" " + methodName + "(", StringComparison.Ordinal);
            if (index < 0) return;
            int lineStart = scriptBox.Text.LastIndexOf('\n', index) + 1;
            scriptBox.Select(lineStart, 0);
            scriptBox.ScrollToCaret();
        }
    }
}
