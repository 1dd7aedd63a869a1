using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Calculation.Controls;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Editors;
using Calculation.Forms;
using Calculation.Interfaces;
using Calculation.Service;
using DevExpress.XtraBars.Docking;
using Service;

namespace Calculation
{
	/// <summary>
	/// Главное окно клиента: меню и панели инструментов, окна и документы в доке, строка
	/// состояния. Подключается к серверу, загружает схему данных и плагины.
	/// </summary>
	public class MainForm : BaseForm, global::Interfaces.IDockHost, Calculation.Database.Interfaces.IDockHost1
	{
		private static PluginsList plugins = new PluginsList();
		private static readonly string[] editCommands = { "Save", "Undo", "Redo", "Cut", "Copy", "Paste", "Delete", "Find", "Preview" };
		private PartsForm partsForm;
		private bool projectOpened = false;

		public MainForm()
		{
			InitializeComponent();

			ServiceManager.Instance = new ClientServiceManager();
			ServiceManager.Instance.MainForm = this;

			CreateCommands();
			dockManager.ClosedPanel += new DockPanelEventHandler(dockManager_ClosedPanel);
			// The edit commands act on the active window (the panel entered, else the active document), so their state follows it.
			dockManager.ActivePanelChanged += delegate { UpdateStatus(); };
			documentManager.DocumentActivate += delegate { UpdateStatus(); };
		}

		/// <summary>
		/// Загруженные клиентские плагины
		/// </summary>
		public static PluginsList Plugins
		{
			get { return plugins; }
		}

		public PartsForm PartsForm
		{
			get { return partsForm; }
		}

		private void CreateCommands()
		{
			Command file = AddCommand("File", "Файл", null, true, null, false, null, false, null, this);
			AddCommand("App_Import", "Импорт", null, true, file.GetMenuButton(), false, null, false, null, this);
			AddCommand("Briefcase", "Портфель", LoadImage("briefcase.png"), true, file.GetMenuButton(), false, null, false, null, this);
			AddCommand("Preview", "Предварительный просмотр", LoadImage("preview.png"), true, file.GetMenuButton(), false, null, false, null, this);
			AddCommand("Exit", "Выход", null, true, true, file.GetMenuButton(), false, null, false, null, this);

			Command edit = AddCommand("Edit", "Правка", null, true, null, false, null, false, null, this);
			AddCommand("Save", "Сохранить", LoadImage("save.png"), true, edit.GetMenuButton(), false, null, false, null, this);
			AddCommand("Undo", "Отменить", LoadImage("undo.png"), true, true, edit.GetMenuButton(), false, null, false, null, this);
			AddCommand("Redo", "Повторить", LoadImage("redo.png"), true, edit.GetMenuButton(), false, null, false, null, this);
			AddCommand("Cut", "Вырезать", LoadImage("cut.png"), true, true, edit.GetMenuButton(), false, null, false, null, this);
			AddCommand("Copy", "Копировать", LoadImage("copy.png"), true, edit.GetMenuButton(), false, null, false, null, this);
			AddCommand("Paste", "Вставить", LoadImage("paste.png"), true, edit.GetMenuButton(), false, null, false, null, this);
			AddCommand("Delete", "Удалить", LoadImage("delete.png"), true, edit.GetMenuButton(), false, null, false, null, this);
			// the find of the active document (the report viewer and the template editor handle it)
			AddCommand("Find", "Найти", LoadImage("find.png"), true, edit.GetMenuButton(), false, null, false, null, this);

			AddCommand("Applications", "Приложения", null, true, null, false, null, false, null, this);
			AddCommand("Integrators", "Интеграция", null, true, null, false, null, false, null, this);

			Command plugins = AddCommand("Plugins", "Плагины", null, true, null, false, null, false, null, this);
			AddCommand("PluginsConfig", "Настройка плагинов", null, true, plugins.GetMenuButton(), false, null, false, null, this);

			Command service = AddCommand("Service", "Сервис", null, true, null, false, null, false, null, this);
			AddCommand("Options", "Настройки", LoadImage("options.png"), true, service.GetMenuButton(), false, null, false, null, this);
			AddCommand("Options_ShowDeleted", "Корзина", null, true, service.GetMenuButton(), false, null, false, null, this);

			Command admin = AddCommand("MainContent_Admin", "Администрирование", null, true, null, false, null, false, null, this);
			AddCommand("Users", "Пользователи", null, true, admin.GetMenuButton(), false, null, false, null, this);
			AddCommand("QueryLog", "Запросы", null, true, admin.GetMenuButton(), false, null, false, null, this);
			AddCommand("TaskManager", "Фоновые процессы", null, true, admin.GetMenuButton(), false, null, false, null, this);
			AddCommand("SavePDB", "Сохранить PDB", null, true, admin.GetMenuButton(), false, null, false, null, this);
			AddCommand("MainContent_Programmer", "Разработка", null, true, null, false, null, false, null, this);
			AddCommand("Help", "Справка", null, true, null, false, null, false, null, this);

			AddToolStrip("QuickOptions", "Быстрый доступ", new Point(0, 1));
			AddToolStrip("Elements", "Элементы", new Point(1, 1));
			AddToolStrip("Configurator", "Конфигуратор", new Point(2, 1));
			AddToolStrip("CustomElements", "Панель быстрого запуска", new Point(0, 2));
		}

		/// <summary>
		/// Подготовка клиента до подключения: библиотека контролов, просмотрщики документов,
		/// вызовы второго запуска и плагины.
		/// </summary>
		public new void Load()
		{
			DataTypesRegister.RegisterTypes();
			global::Controls.ControlsRegister.Init();
			// Background work (the content explorer's rows) runs through the task window's service.
			ServiceProvider.AddService(typeof(ITaskForm), TaskForm.Instance);
			// Windows that API.AddDocument opens (the task manager) are documents of this window.
			ServiceProvider.AddService(typeof(global::Interfaces.IDockHost), this);
			// Objects that API.Open and API.OpenCard open.
			ServiceProvider.AddService(typeof(Calculation.Database.Interfaces.IDockHost1), this);
			// The watchdog's restart service (ServerRestarter on the server's port + 102), asked by Part.SaveConfig.
			ServiceProvider.AddService(typeof(IRestartService), new Zyan.Communication.ZyanConnection($"tcpex://{ApplicationOptions.Address}:{ApplicationOptions.Port + 102}/RemoteRestarterService",
				new Zyan.Communication.Protocols.Tcp.TcpDuplexClientProtocolSetup()).CreateProxy<IRestartService>());
			// Object selection and creation dialogs (API.SelectObject, API.CreateObject).
			var selectObjects = new Calculation.Controls.CommonControls.SelectObjectService();
			ServiceProvider.AddService(typeof(Calculation.Database.Interfaces.ISelectObjectService), selectObjects);
			ServiceProvider.AddService(typeof(Calculation.Database.Interfaces.ICreateObjectService), selectObjects);
			// Change notices of saved objects reach the open windows on this window's thread.
			Calculation.Database.Service.DBMessagesService.Form = this;
			// Text and exceptions of API.PrintOutput in the output window, the events (API.PrintOutput of an ImportEvent,
			// API.ClearEvents) in the events window the scheduler reads, both below the documents.
			if (ApplicationOptions.ShowUI)
			{
				OutputForm output = new OutputForm(this);
				ServiceProvider.AddService(typeof(global::Interfaces.IOutput), output);
				AddDockControl(output, DockState.DockBottom);
				ServiceProvider.AddService(typeof(IEventsService), EventsForm.Instance);
				EventsForm.Instance.TopLevel = false;
				EventsForm.Instance.FormBorderStyle = FormBorderStyle.None;
				EventsForm.Instance.Visible = true;
				AddDockControl(new Calculation.Controls.CommonControls.AppWindow(this) { Child = EventsForm.Instance, ShowCloseButton = false, Height = 100 }, DockState.DockBottom);
			}
			DocEditor.Instance.AddEditor(new ImageViewer());
			DocEditor.Instance.AddEditor(new ViewerVideo());
			Calculation.Forms.Import.DObjectEditor.Init();
			// Only the first client takes the calls of later starts.
			if (Program.FirstInstance)
				ClientRemote.Register(Options.Instance.ConnectOptions.PortClient);

			DataSchema.Instance = new DataSchema();
			DataSchema.Instance.ActivePartChanged += new EventHandler(DataSchema_ActivePartChanged);
			LoadPlugins();
		}

		/// <summary>
		/// Загрузка плагинов Plugins\*.Client.dll
		/// </summary>
		private static void LoadPlugins()
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(ApplicationOptions.PluginsPath);
			if (!directoryInfo.Exists)
				return;
			foreach (FileInfo fileInfo in directoryInfo.GetFiles("*.Client.dll"))
			{
				try
				{
					Assembly assembly = Assembly.LoadFrom(fileInfo.FullName);
					foreach (Type type in assembly.GetExportedTypes())
					{
						if (!type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type))
						{
							IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
							plugin.InitPlugin();
							Plugins.Add(plugin);
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.Add("Плагин " + fileInfo.Name + " не загружен", true);
					LogManager.Add(ex);
				}
			}
		}

		/// <summary>
		/// Подключение к серверу и загрузка схемы данных. Без имени пользователя оно
		/// запрашивается; false, когда пользователь отказался от входа.
		/// </summary>
		public bool OpenProject(string userCaption, string password, bool ismd5)
		{
			if (string.IsNullOrEmpty(userCaption) && ApplicationOptions.ShowUI)
			{
				LoginDialog dialog = new LoginDialog();
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return false;
				userCaption = dialog.UserCaption;
				password = dialog.Password;
				ismd5 = false;
			}

			// A refused connection leaves the schema with the connector it had.
			RemoteConnector connector = new RemoteConnector(null);
			connector.Connect(userCaption, password, ismd5);
			DataSchema.Instance.Connector = connector;
			DatabaseHelper.Connector = connector;
			projectOpened = true;
			// The user the plugins' options are kept for (BasePluginOptions).
			ApplicationOptions.CurrentUser = userCaption;

			Options.Instance.LoadDBOptions();
			DataSchema.Instance.Load();
			// The row classes of the parts (Part_<id>.dll) are built by the server and kept in the data folder.
			Directory.CreateDirectory(ApplicationOptions.DataPath);
			IGetAssembies assemblies = connector.GetService<IGetAssembies>();
			foreach (string name in assemblies.GetDataAssemblies())
				File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
			DataTypes.LoadTypes();

			if (ApplicationOptions.ShowUI)
			{
				partsForm = new PartsForm(this);
				AddDockControl(partsForm, DockState.DockLeft);
				partsForm.CustomizeParts();
			}
			UpdateCaption();
			return true;
		}

		public void AfterOpenProject()
		{
			foreach (IPlugin plugin in Plugins)
			{
				IPlugin1 plugin1 = plugin as IPlugin1;
				if (plugin1 != null)
					plugin1.AfterOpenProject();
			}
			UpdateCaption();
			UpdateStatus();
		}

		/// <summary>
		/// Заголовок окна и строка состояния: пользователь и открытый раздел
		/// </summary>
		public void UpdateCaption()
		{
			string user = User.CurrentUser != null ? User.CurrentUser.UserCaption : "";
			Part part = DataSchema.Instance != null ? DataSchema.Instance.ActivePart : null;
			string text = "Alneza";
			if (user != "")
				text += " - " + user;
			if (part != null)
				text += " - " + part.Caption;
			Text = text;

			SetStatus("User", "Пользователь: " + user, null, null);
			SetStatus("Part", part != null ? "Раздел: " + part.Caption : "", null, null);
		}

		public IxsafenToolWindow GetApplication(Type type)
		{
			return ServiceManager.Instance.GetApplication(type);
		}

		private void DataSchema_ActivePartChanged(object sender, EventArgs e)
		{
			// The server runs the session's scripts in the part the client has open.
			if (DataSchema.Instance.Connector != null && DataSchema.Instance.Connector.Connected)
				DataSchema.Instance.Connector.CurrentPart = DataSchema.Instance.ActivePart;
			if (DataSchema.Instance.ActivePart != null && ApplicationOptions.ShowUI)
				MainMenuCommandsHelper.Instance.CreateCommands(this);
			UpdateCaption();
		}

		/// <summary>
		/// Команды закрытого окна переходят к открытому окну того же типа (они общие), иначе
		/// убираются из меню и панелей
		/// </summary>
		private void dockManager_ClosedPanel(object sender, DockPanelEventArgs e)
		{
			IxsafenDockPanel panel = e.Panel as IxsafenDockPanel;
			if (panel == null || panel.IxsafenToolWindow == null)
				return;
			IxsafenToolWindow other = ServiceManager.Instance.AllWindows.Find(w => w != panel.IxsafenToolWindow && w.GetType() == panel.IxsafenToolWindow.GetType());
			foreach (Command command in commandHelper.Commands.ToArray())
				if (command.Manager == panel.IxsafenToolWindow)
				{
					if (other != null)
						command.Manager = other;
					else
						commandHelper.Commands.RemoveCommand(command);
				}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// In simple mode Program opens the project before the window is shown.
			if (projectOpened)
				return;
			Load();
			while (!projectOpened)
			{
				try
				{
					if (!OpenProject("", "", false))
					{
						Close();
						return;
					}
				}
				catch (Exception ex)
				{
					// The server's refusal is shown and the user is asked again.
					ex.Show("");
				}
			}
			AfterOpenProject();
		}

		protected override void OnClosed(EventArgs e)
		{
			AlnezaClient.Close();
			base.OnClosed(e);
		}

		public void AddDocument(object control)
		{
			// a control that is no tool window (a report's preview) is shown in an application window
			AddDockControl(control as IxsafenToolWindow ?? new Calculation.Controls.CommonControls.AppWindow(this) { Child = (Control)control }, DockState.Document);
		}

		// The object in the editor registered for its type, else in a card document (as the content's "Изменить").
		public object Open(DBObject obj)
		{
			EditorBase editor = EditorHelper.Instance.GetEditor(obj.GetType(), obj);
			if (editor != null)
			{
				editor.Edit(obj);
				return editor;
			}
			var card = new Calculation.Controls.Forms.CardViewForm(this) { CurrentObject = obj };
			AddDocument(card);
			return card;
		}

		public void OpenCard(DBObject obj)
		{
			using (var card = new Calculation.Controls.Dialogs.CardForm { CurrentObject = obj })
				card.ShowDialog(this);
		}

		public override bool Execute(ICommand sender)
		{
			// Commands of tool windows and plugins go to their own managers.
			if (sender.Manager != null && sender.Manager != this)
				return sender.Manager.Execute(sender);

			switch (sender.CommandName)
			{
				case "Exit":
					Close();
					return true;
				case "Briefcase":
					BriefcaseForm.Execute();
					return true;
				case "PluginsConfig":
					new PluginsConfig().ShowDialog(this);
					return true;
				case "Options":
					new OptionsDialog().ShowDialog(this);
					return true;
				case "Users":
					UsersConfig users = new UsersConfig();
					users.Users = DatabaseHelper.Connector.LoadUsers();
					users.ShowDialog(this);
					return true;
				case "QueryLog":
					// The server's latest queries.
					QueryLogForm log = new QueryLogForm(this);
					log.Fill(DatabaseHelper.Connector.GetService<IServerQueryService>().GetQueryLog());
					AddDockControl(log, DockState.Document);
					return true;
				case "TaskManager":
					TaskManagerForm.Execute();
					return true;
				case "SavePDB":
					new HelperClasses.SavePDBHelper().Save();
					return true;
				case "Options_ShowDeleted":
					// The deleted objects of the active part, in an explorer of their own.
					ContentForm recycler = new ContentForm(this);
					recycler.Part = DataSchema.Instance.ActivePart;
					recycler.RecycleMode = true;
					AddDockControl(recycler, DockState.Document);
					return true;
			}
			// Edit commands act on the active window.
			IxsafenToolWindow w = ServiceManager.Instance.ActiveWindow;
			return Array.IndexOf(editCommands, sender.CommandName) != -1 && w != null && w.Execute(sender);
		}

		public override bool Status(ICommand sender)
		{
			if (sender.Manager != null && sender.Manager != this)
				return sender.Manager.Status(sender);

			bool isSU = User.CurrentUser != null && User.CurrentUser.IsAdmin;
			switch (sender.CommandName)
			{
				case "MainContent_Admin":
				case "MainContent_Programmer":
					sender.Visible = isSU;
					sender.Enabled = isSU;
					return true;
				case "Briefcase":
					sender.Visible = true;
					sender.Enabled = DatabaseHelper.Connector != null;
					return true;
			}
			if (Array.IndexOf(editCommands, sender.CommandName) != -1)
			{
				IxsafenToolWindow w = ServiceManager.Instance.ActiveWindow;
				sender.Enabled = false;
				if (w != null)
					w.Status(sender);
				return true;
			}
			sender.Visible = true;
			sender.Enabled = true;
			return true;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1024, 700);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Alneza";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
	}
}
