/*
 * Runs the server's main window and tray icon. The constructor shows or hides the window according
 * to SetupMode, and OnShown calls Init once to create the VelraTroObject, log the connection
 * settings, set the window and tray titles and start the client. The options page edits the port
 * and the administrator and database credentials in Settings.Default, and runs database
 * maintenance through VelraTro, DBUpdaterService and BackUpService behind a wait form. Closing
 * goes through OnClosing, which asks for confirmation while connectors exist unless askClose was
 * cleared; OnClosed then removes the tray icon before closing the VelraTroObject. A static plugin
 * list is filled by LoadPlugins from assemblies in the plugins folder.
 */
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;
using CalculationServer.Properties;
using CalculationServer.Service;
using CalculationServer.Services;
using Service;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
namespace CalculationServer
{
	public class CalculationServerForm : BaseForm
	{
		/// <summary>
		/// Created in Init and closed in OnClosed, so it stays null until the form has been shown.
		/// </summary>
		private VelraTroObject VelraTroObject;
		private NotifyIcon notifyIcon1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem mClose;
		private ToolStripMenuItem mShow;
		private ToolStripMenuItem bHide;
		private IxsafenNavigator alnezaNavigator1;
		private IxsafenTabPage pageLog;
		private IxsafenMemoEdit tLog;
		private IxsafenTabPage pOptions;
		private IxsafenButton bCancel;
		private IxsafenButton bApply;
		private IxsafenTextBox tPort;
		private IxsafenTextBox tPassword;
		private IxsafenLabel alnezaLabel2;
		private IxsafenLabel alnezaLabel1;
		private IxsafenTabPage pConnections;
		private ViewConnections viewConnections1;
		private IxsafenButton bUpdateConfig;
		private IxsafenButton bClear;
		private IxsafenButton bCreateBackUp;
		private IxsafenButton bTest;
		private IxsafenButton bClearBD;
		private IxsafenButton bSetVirtual;
		private IxsafenButton bShrink;
		private IxsafenCheckBox bDebugMode;
		private IxsafenTextBox tDBPassword;
		private IxsafenTextBox tDBName;
		private IxsafenLabel alnezaLabel4;
		private IxsafenLabel alnezaLabel3;
		private IxsafenButton pbRestoreDB;
		/// <summary>
		/// Set on the first Init call so later OnShown calls do nothing.
		/// </summary>
		private bool initialized = false;
		private bool firstShow = true;
		/// <summary>
		/// Cleared by CloseServer so that OnClosing closes without the confirmation dialog; also
		/// exposed through AskClose.
		/// </summary>
		private bool askClose = true;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Static, so one plugin list is shared by every form instance and can be filled by
		/// LoadPlugins before any form exists.
		/// </summary>
		private static ServerPluginsList plugins = new ServerPluginsList();

		public CalculationServerForm()
		{
			this.InitializeComponent();
			this.Text = "Сервер Alneza";
			this.notifyIcon1.Visible = true;
			// SetupMode is static and must be set before the form is constructed; in setup mode
			// the window stays hidden and out of the taskbar, reachable only through the tray
			// icon.
			if (!CalculationServerForm.SetupMode)
			{
				base.ShowInTaskbar = true;
				base.Show();
			}
			else
			{
				base.ShowInTaskbar = false;
				base.Hide();
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.Init();
		}

		/// <summary>
		/// Does the heavy start-up work after the window is shown rather than in the constructor,
		/// so the form is already on screen while loading runs.
		/// </summary>
		internal void Init()
		{
			if (this.initialized)
			{
				return;
			}
			this.initialized = true;
			this.VelraTroObject = new VelraTroObject();
			this.VelraTroObject.Form = this;
			this.VelraTroObject.Init();
			this.UpdateControls();
			this.notifyIcon1.ShowBalloonTip(1000, "", "Загрузка завершена", ToolTipIcon.Info);
			string text = "Alneza";
			// For example, InstanceName "Test" gives the prefix "Alneza.Test", which is followed
			// by server, database, recycle database and port.
			if (ApplicationOptions.InstanceName != string.Empty)
			{
				text = text + "." + ApplicationOptions.InstanceName;
			}
			string text2 = string.Concat(new object[]
			{
				text,
				" ",
				Settings.Default.Server,
				" ",
				Settings.Default.DatabaseName,
				"  ",
				Settings.Default.RecycleDatabaseName,
				"  ",
				Settings.Default.Port
			});
			LogManager.Add(text2, false);
			string text3 = string.Concat(new string[]
			{
				Settings.Default.Server,
				" ",
				Settings.Default.DatabaseName,
				"  ",
				Settings.Default.RecycleDatabaseName
			});
			// A tray text of, say, 61 characters is cut to its first 58 characters; text of 60
			// characters or fewer is used unchanged.
			if (text3.Length > 60)
			{
				text3 = text3.Substring(0, 58);
			}
			this.notifyIcon1.Text = text3;
			this.Text = text2;
			// Runs last, after the VelraTroObject is initialised and the titles are set.
			Program.VelraTroApplicationContext.StartClient();
		}

		/// <summary>
		/// Can be called from any thread: off the UI thread it re-invokes itself through Invoke,
		/// then closes without asking.
		/// </summary>
		public void CloseServer()
		{
			if (base.InvokeRequired)
			{
				base.Invoke(new MethodInvoker(this.CloseServer));
				return;
			}
			this.askClose = false;
			base.Close();
		}

		public static ServerPluginsList Plugins
		{
			get
			{
				return CalculationServerForm.plugins;
			}
			set
			{
				CalculationServerForm.plugins = value;
			}
		}

		/// <summary>
		/// Scans PluginsPath for files ending in ".Server.dll" and creates every exported type that
		/// implements an interface named IServerPlugin, using its parameterless constructor. Each
		/// instance is initialised before it is added to the list. An exception anywhere in a file
		/// is swallowed and the rest of that file is skipped, but plugins already added from it
		/// stay in the list.
		/// </summary>
		internal static void LoadPlugins()
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(ApplicationOptions.PluginsPath);
			foreach (FileInfo fileInfo in directoryInfo.GetFiles("*.Server.dll"))
			{
				try
				{
					Assembly assembly = Assembly.LoadFrom(fileInfo.FullName);
					Type[] exportedTypes = assembly.GetExportedTypes();
					foreach (Type type in exportedTypes)
					{
						if (type.GetInterface("IServerPlugin") != null)
						{
							IServerPlugin serverPlugin = (IServerPlugin)Activator.CreateInstance(type);
							serverPlugin.InitPlugin();
							CalculationServerForm.Plugins.Add(serverPlugin);
						}
					}
				}
				catch
				{
				}
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			if (this.firstShow)
			{
				this.firstShow = false;
			}
			base.OnActivated(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		public bool AskClose
		{
			get
			{
				return this.askClose;
			}
			set
			{
				this.askClose = value;
			}
		}

		public static bool SetupMode
		{
			get;
			set;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (this.askClose)
			{
				// Cancels the close when CheckClose returns false.
				e.Cancel = !this.CheckClose();
			}
			base.OnClosing(e);
		}

		private bool CheckClose()
		{
			// The dialog appears only while at least one connector exists; only an answer of No
			// keeps the server open, so any other result lets it close.
			if (ServerConnector.Instance != null && ServerConnector.Instance.Connectors != null && ServerConnector.Instance.Connectors.Count > 0)
			{
				CheckCloseForm checkCloseForm = new CheckCloseForm();
				if (checkCloseForm.ShowDialog() == DialogResult.No)
				{
					return false;
				}
			}
			return true;
		}

		protected override void OnClosed(EventArgs e)
		{
			// The tray icon is emptied, hidden and disposed, and pending messages are pumped,
			// before the VelraTroObject is closed.
			this.notifyIcon1.Icon = null;
			this.notifyIcon1.Visible = false;
			this.notifyIcon1.Dispose();
			Application.DoEvents();
			this.VelraTroObject.Close();
			base.OnClosed(e);
		}

		private void mClose_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void mShow_Click(object sender, EventArgs e)
		{
			base.Show();
			base.ShowInTaskbar = true;
		}

		private void bHide_Click(object sender, EventArgs e)
		{
			base.ShowInTaskbar = false;
			base.Hide();
		}

		private void notifyIcon1_DoubleClick(object sender, EventArgs e)
		{
		}

		private void UpdateControls()
		{
			this.UpdateConnectionControls();
		}

		/// <summary>
		/// Only the port and the database user name are filled in; both password boxes stay empty,
		/// because bApply treats an empty box as no change.
		/// </summary>
		private void UpdateConnectionControls()
		{
			Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			this.tPort.Text = Settings.Default.Port.ToString();
			this.tDBName.Text = Settings.Default.DatabaseUserName;
		}

		private void bApply_Click(object sender, EventArgs e)
		{
			// A non-empty administrator password is stored as an MD5Crypt hash and a non-empty
			// database password as a SecureIt encrypted string; empty boxes leave the stored
			// values as they are.
			if (this.tPassword.Text != "")
			{
				Settings.Default["UserPassword"] = Password.MD5Crypt(this.tPassword.Text);
			}
			if (this.tDBPassword.Text != "")
			{
				Settings.Default["DataBasePassword"] = SecureIt.EncryptString(this.tDBPassword.Text);
			}
			// The current user's password is compared with the stored hash, so the user record is
			// saved only when the hash has changed.
			if (DataSchema.Instance.Connector.CurrentUser.Password != Settings.Default.UserPassword)
			{
				DataSchema.Instance.Connector.CurrentUser.Password = Settings.Default.UserPassword;
				DataSchema.Instance.Connector.SaveUser(DataSchema.Instance.Connector.CurrentUser);
			}
			Settings.Default["DatabaseUserName"] = this.tDBName.Text;
			int port;
			// A port that does not parse as an integer, such as "80a", is ignored and the previous
			// port is kept.
			if (int.TryParse(this.tPort.Text, out port))
			{
				Settings.Default["Port"] = port;
			}
			Settings.Default.Save();
			this.tDBPassword.Text = "";
			this.tPassword.Text = "";
			this.UpdateConnectionControls();
		}

		private void bCancel_Click(object sender, EventArgs e)
		{
			this.UpdateConnectionControls();
		}

		/// <summary>
		/// A left click toggles visibility: a visible window is hidden, a hidden one is shown and
		/// put back in the taskbar.
		/// </summary>
		private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (base.Visible)
				{
					this.bHide_Click(null, EventArgs.Empty);
					return;
				}
				this.mShow_Click(null, EventArgs.Empty);
			}
		}

		private void bUpdateConfig_Click(object sender, EventArgs e)
		{
			// The wait form is hidden in the finally block, but exceptions from the update are not
			// caught here.
			Wait.ShowWaitForm();
			try
			{
				VelraTro.UpdateDatabase();
				VelraTro.PatchDatabaseAfterUpdateData(new Version(4, 0));
			}
			finally
			{
				Wait.HideWaitForm();
			}
		}

		/// <summary>
		/// Despite its name, the handler imports a portfolio file chosen by its ObjectsIEManager
		/// extension through ObjectsIEManagerServer.
		/// </summary>
		private void bClear_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Файлы портфеля (*" + ObjectsIEManager.Extension + ")|*" + ObjectsIEManager.Extension;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				ObjectsIEManagerServer objectsIEManagerServer = new ObjectsIEManagerServer();
				objectsIEManagerServer.Import(openFileDialog.FileName, false, null);
			}
		}

		public static void DelegateFunction(string text, bool error, bool status, bool log)
		{
		}

		private void bCreateBackUp_Click(object sender, EventArgs e)
		{
			Wait.ShowWaitForm();
			try
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					// BackUp returns the path of the created copy, or null when it failed.
					string text = BackUpService.Instance.BackUp(folderBrowserDialog.SelectedPath, true);
					if (text != null)
					{
						IxsafenMessage.ShowInformation("Создана резервная копия " + text);
					}
					else
					{
						IxsafenMessage.ShowError("Резервную копию создать не удалось");
					}
				}
			}
			finally
			{
				Wait.HideWaitForm();
			}
		}

		/// <summary>
		/// Runs four steps in order: SetAllOneTable, a database update, UpdateConfiguration, and a
		/// second update. The button is created hidden.
		/// </summary>
		private void bTest_Click(object sender, EventArgs e)
		{
			try
			{
				Wait.ShowWaitForm();
				DBUpdaterService dBUpdaterService = new DBUpdaterService();
				// The `as` cast leaves Connector null when the current connector is not a
				// LocalConnector.
				dBUpdaterService.Connector = (DataSchema.Instance.Connector as LocalConnector);
				dBUpdaterService.SetAllOneTable(null);
				VelraTro.UpdateDatabase();
				dBUpdaterService.UpdateConfiguration(null);
				VelraTro.UpdateDatabase();
			}
			catch (Exception ex)
			{
				ex.Show("");
			}
			finally
			{
				Wait.HideWaitForm();
			}
		}

		private void bClearBD_Click(object sender, EventArgs e)
		{
			Wait.ShowWaitForm();
			try
			{
				DBUpdaterService dBUpdaterService = new DBUpdaterService();
				dBUpdaterService.Connector = (DataSchema.Instance.Connector as LocalConnector);
				dBUpdaterService.ClearDatabase();
			}
			catch (Exception ex)
			{
				ex.Show("");
			}
			finally
			{
				Wait.HideWaitForm();
			}
		}

		/// <summary>
		/// Marks four link sets under ProizvodstvoPart through SetLinksAbstract, then updates the
		/// database; the button is created hidden.
		/// </summary>
		private void bSetVirtual_Click(object sender, EventArgs e)
		{
			try
			{
				Wait.ShowWaitForm();
				DBUpdaterService dBUpdaterService = new DBUpdaterService();
				dBUpdaterService.Connector = (DataSchema.Instance.Connector as LocalConnector);
				dBUpdaterService.SetLinksAbstract(SystemConsts.ProizvodstvoPart, "Izdelie", "IzdPartia");
				dBUpdaterService.SetLinksAbstract(SystemConsts.ProizvodstvoPart, "Oper", "RabMestoNorma");
				dBUpdaterService.SetLinksAbstract(SystemConsts.ProizvodstvoPart, "Izdelie", "IzdPartia");
				dBUpdaterService.SetLinksAbstract(SystemConsts.ProizvodstvoPart, "Izdelie", "Oper");
				VelraTro.UpdateDatabase();
			}
			catch (Exception ex)
			{
				ex.Show("");
			}
			finally
			{
				Wait.HideWaitForm();
			}
		}

		private void bShrink_Click(object sender, EventArgs e)
		{
			try
			{
				Wait.ShowWaitForm();
				DBUpdaterService dBUpdaterService = new DBUpdaterService();
				dBUpdaterService.Connector = (DataSchema.Instance.Connector as LocalConnector);
				dBUpdaterService.ShrinkDatabase();
			}
			catch (Exception ex)
			{
				ex.Show("");
			}
			finally
			{
				Wait.HideWaitForm();
			}
		}

		/// <summary>
		/// Each change of the box flips the global flag rather than reading the box's state.
		/// </summary>
		private void bDebugMode_CheckedChanged(object sender, EventArgs e)
		{
			ApplicationOptions.DebugMode = !ApplicationOptions.DebugMode;
		}

		private void pbRestoreDB_Click(object sender, EventArgs e)
		{
			RestoreDatabaseForm restoreDatabaseForm = new RestoreDatabaseForm();
			if (restoreDatabaseForm.ShowDialog() == DialogResult.OK)
			{
				Wait.ShowWaitForm();
				try
				{
					// The wait form is hidden on both paths before any message box is shown.
					BackUpService.Instance.Restore(restoreDatabaseForm.DBFile, restoreDatabaseForm.RecycleFile);
					// the parts and their row classes are read again from the restored database
					DataSchema.Instance.UpdateParts();
					VelraTro.UpdateDatabase();
					Wait.HideWaitForm();
					IxsafenMessage.ShowInformation("База данных восстановлена");
				}
				catch (Exception ex)
				{
					Wait.HideWaitForm();
					ex.Show("");
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Pages are added in the order Connections, Log, Options; SelectedIndex 2 opens the form
		/// on Options. The Clear database, Set virtual links and Separate tables buttons are
		/// created hidden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculationServerForm));
			this.notifyIcon1 = new NotifyIcon();
			this.contextMenuStrip1 = new ContextMenuStrip();
			this.mShow = new ToolStripMenuItem();
			this.bHide = new ToolStripMenuItem();
			this.mClose = new ToolStripMenuItem();
			this.alnezaNavigator1 = new IxsafenNavigator();
			this.pOptions = new IxsafenTabPage();
			this.pbRestoreDB = new IxsafenButton();
			this.bDebugMode = new IxsafenCheckBox();
			this.bClear = new IxsafenButton();
			this.bShrink = new IxsafenButton();
			this.bClearBD = new IxsafenButton();
			this.bSetVirtual = new IxsafenButton();
			this.bTest = new IxsafenButton();
			this.bCreateBackUp = new IxsafenButton();
			this.bUpdateConfig = new IxsafenButton();
			this.bCancel = new IxsafenButton();
			this.bApply = new IxsafenButton();
			this.tDBPassword = new IxsafenTextBox();
			this.tDBName = new IxsafenTextBox();
			this.tPort = new IxsafenTextBox();
			this.tPassword = new IxsafenTextBox();
			this.alnezaLabel4 = new IxsafenLabel();
			this.alnezaLabel3 = new IxsafenLabel();
			this.alnezaLabel2 = new IxsafenLabel();
			this.alnezaLabel1 = new IxsafenLabel();
			this.pConnections = new IxsafenTabPage();
			this.viewConnections1 = new ViewConnections();
			this.pageLog = new IxsafenTabPage();
			this.tLog = new IxsafenMemoEdit();
			this.panel1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.alnezaNavigator1)).BeginInit();
			this.alnezaNavigator1.SuspendLayout();
			this.pOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bDebugMode.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tDBPassword.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tDBName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tPort.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tPassword.Properties)).BeginInit();
			this.pConnections.SuspendLayout();
			this.pageLog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tLog.Properties)).BeginInit();
			base.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.alnezaNavigator1);
			this.panel1.Size = new Size(600, 387);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
			this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
			this.notifyIcon1.Icon = (Icon)resources.GetObject("notifyIcon1.Icon");
			this.notifyIcon1.Text = "Сервер Alneza";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new EventHandler(this.notifyIcon1_DoubleClick);
			this.notifyIcon1.MouseClick += new MouseEventHandler(this.notifyIcon1_MouseClick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Font = new Font("Segoe UI", 8.25f);
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[]
			{
				this.mShow,
				this.bHide,
				this.mClose
			});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new Size(139, 70);
			// 
			// mShow
			// 
			this.mShow.Name = "mShow";
			this.mShow.Size = new Size(138, 22);
			this.mShow.Text = "Отобразить";
			this.mShow.Click += new EventHandler(this.mShow_Click);
			// 
			// bHide
			// 
			this.bHide.Name = "bHide";
			this.bHide.Size = new Size(138, 22);
			this.bHide.Text = "Скрыть";
			this.bHide.Click += new EventHandler(this.bHide_Click);
			// 
			// mClose
			// 
			this.mClose.Name = "mClose";
			this.mClose.Size = new Size(138, 22);
			this.mClose.Text = "Закрыть";
			this.mClose.Click += new EventHandler(this.mClose_Click);
			// 
			// alnezaNavigator1
			// 
			this.alnezaNavigator1.Dock = DockStyle.Fill;
			this.alnezaNavigator1.Location = new Point(0, 0);
			this.alnezaNavigator1.Name = "alnezaNavigator1";
			this.alnezaNavigator1.SelectedIndex = 2;
			this.alnezaNavigator1.SelectedPage = this.pOptions;
			this.alnezaNavigator1.SelectedTabPage = this.pOptions;
			this.alnezaNavigator1.Size = new Size(600, 387);
			this.alnezaNavigator1.TabIndex = 0;
			this.alnezaNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[]
			{
				this.pConnections,
				this.pageLog,
				this.pOptions
			});
			// 
			// pOptions
			// 
			this.pOptions.Controls.Add(this.pbRestoreDB);
			this.pOptions.Controls.Add(this.bDebugMode);
			this.pOptions.Controls.Add(this.bClear);
			this.pOptions.Controls.Add(this.bShrink);
			this.pOptions.Controls.Add(this.bClearBD);
			this.pOptions.Controls.Add(this.bSetVirtual);
			this.pOptions.Controls.Add(this.bTest);
			this.pOptions.Controls.Add(this.bCreateBackUp);
			this.pOptions.Controls.Add(this.bUpdateConfig);
			this.pOptions.Controls.Add(this.bCancel);
			this.pOptions.Controls.Add(this.bApply);
			this.pOptions.Controls.Add(this.tDBPassword);
			this.pOptions.Controls.Add(this.tDBName);
			this.pOptions.Controls.Add(this.tPort);
			this.pOptions.Controls.Add(this.tPassword);
			this.pOptions.Controls.Add(this.alnezaLabel4);
			this.pOptions.Controls.Add(this.alnezaLabel3);
			this.pOptions.Controls.Add(this.alnezaLabel2);
			this.pOptions.Controls.Add(this.alnezaLabel1);
			this.pOptions.MinimumSize = new Size(50, 50);
			this.pOptions.Name = "pOptions";
			this.pOptions.Size = new Size(594, 359);
			this.pOptions.Text = "Настройки";
			this.pOptions.ToolTipTitle = "";
			this.pOptions.UniqueName = "DE2F23B647054F81DE2F23B647054F81";
			// 
			// pbRestoreDB
			// 
			this.pbRestoreDB.Location = new Point(399, 132);
			this.pbRestoreDB.Name = "pbRestoreDB";
			this.pbRestoreDB.Size = new Size(178, 35);
			this.pbRestoreDB.TabIndex = 9;
			this.pbRestoreDB.Text = "Восстановить базу данных";
			this.pbRestoreDB.Click += new EventHandler(this.pbRestoreDB_Click);
			// 
			// bDebugMode
			// 
			this.bDebugMode.Location = new Point(11, 148);
			this.bDebugMode.Name = "bDebugMode";
			this.bDebugMode.Properties.Caption = "Режим отладки";
			this.bDebugMode.Size = new Size(203, 19);
			this.bDebugMode.TabIndex = 8;
			this.bDebugMode.CheckedChanged += new EventHandler(this.bDebugMode_CheckedChanged);
			// 
			// bClear
			// 
			this.bClear.Location = new Point(399, 56);
			this.bClear.Name = "bClear";
			this.bClear.Size = new Size(178, 25);
			this.bClear.TabIndex = 7;
			this.bClear.Text = "Импортировать данные";
			this.bClear.Click += new EventHandler(this.bClear_Click);
			// 
			// bShrink
			// 
			this.bShrink.Location = new Point(399, 304);
			this.bShrink.Name = "bShrink";
			this.bShrink.Size = new Size(178, 35);
			this.bShrink.TabIndex = 7;
			this.bShrink.Text = "Сжать базу данных";
			this.bShrink.Click += new EventHandler(this.bShrink_Click);
			// 
			// bClearBD
			// 
			this.bClearBD.Location = new Point(399, 261);
			this.bClearBD.Name = "bClearBD";
			this.bClearBD.Size = new Size(178, 35);
			this.bClearBD.TabIndex = 7;
			this.bClearBD.Text = "Очистить базу данных";
			this.bClearBD.Visible = false;
			this.bClearBD.Click += new EventHandler(this.bClearBD_Click);
			// 
			// bSetVirtual
			// 
			this.bSetVirtual.Location = new Point(399, 218);
			this.bSetVirtual.Name = "bSetVirtual";
			this.bSetVirtual.Size = new Size(178, 35);
			this.bSetVirtual.TabIndex = 7;
			this.bSetVirtual.Text = "Установить виртуальные связи";
			this.bSetVirtual.Visible = false;
			this.bSetVirtual.Click += new EventHandler(this.bSetVirtual_Click);
			// 
			// bTest
			// 
			this.bTest.Location = new Point(399, 175);
			this.bTest.Name = "bTest";
			this.bTest.Size = new Size(178, 35);
			this.bTest.TabIndex = 7;
			this.bTest.Text = "Отдельные таблицы";
			this.bTest.Visible = false;
			this.bTest.Click += new EventHandler(this.bTest_Click);
			// 
			// bCreateBackUp
			// 
			this.bCreateBackUp.Location = new Point(399, 89);
			this.bCreateBackUp.Name = "bCreateBackUp";
			this.bCreateBackUp.Size = new Size(178, 35);
			this.bCreateBackUp.TabIndex = 7;
			this.bCreateBackUp.Text = "Создать  резервную \r\nкопию базы";
			this.bCreateBackUp.Click += new EventHandler(this.bCreateBackUp_Click);
			// 
			// bUpdateConfig
			// 
			this.bUpdateConfig.Location = new Point(399, 23);
			this.bUpdateConfig.Name = "bUpdateConfig";
			this.bUpdateConfig.Size = new Size(178, 25);
			this.bUpdateConfig.TabIndex = 7;
			this.bUpdateConfig.Text = "Обновить конфигурацию";
			this.bUpdateConfig.Click += new EventHandler(this.bUpdateConfig_Click);
			// 
			// bCancel
			// 
			this.bCancel.Location = new Point(124, 314);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new Size(90, 25);
			this.bCancel.TabIndex = 7;
			this.bCancel.Text = "Отменить";
			this.bCancel.Click += new EventHandler(this.bCancel_Click);
			// 
			// bApply
			// 
			this.bApply.Location = new Point(11, 314);
			this.bApply.Name = "bApply";
			this.bApply.Size = new Size(90, 25);
			this.bApply.TabIndex = 6;
			this.bApply.Text = "Применить";
			this.bApply.Click += new EventHandler(this.bApply_Click);
			// 
			// tDBPassword
			// 
			this.tDBPassword.Location = new Point(162, 99);
			this.tDBPassword.Name = "tDBPassword";
			this.tDBPassword.Size = new Size(100, 20);
			this.tDBPassword.TabIndex = 4;
			// 
			// tDBName
			// 
			this.tDBName.Location = new Point(162, 70);
			this.tDBName.Name = "tDBName";
			this.tDBName.Size = new Size(100, 20);
			this.tDBName.TabIndex = 4;
			// 
			// tPort
			// 
			this.tPort.Location = new Point(162, 41);
			this.tPort.Name = "tPort";
			this.tPort.Size = new Size(100, 20);
			this.tPort.TabIndex = 4;
			// 
			// tPassword
			// 
			this.tPassword.Location = new Point(162, 12);
			this.tPassword.Name = "tPassword";
			this.tPassword.Size = new Size(100, 20);
			this.tPassword.TabIndex = 3;
			// 
			// alnezaLabel4
			// 
			this.alnezaLabel4.Location = new Point(6, 102);
			this.alnezaLabel4.Name = "alnezaLabel4";
			this.alnezaLabel4.Size = new Size(128, 13);
			this.alnezaLabel4.TabIndex = 1;
			this.alnezaLabel4.Text = "Пароль пользователя БД";
			// 
			// alnezaLabel3
			// 
			this.alnezaLabel3.Location = new Point(6, 73);
			this.alnezaLabel3.Name = "alnezaLabel3";
			this.alnezaLabel3.Size = new Size(89, 13);
			this.alnezaLabel3.TabIndex = 1;
			this.alnezaLabel3.Text = "Пользователь БД";
			// 
			// alnezaLabel2
			// 
			this.alnezaLabel2.Location = new Point(6, 44);
			this.alnezaLabel2.Name = "alnezaLabel2";
			this.alnezaLabel2.Size = new Size(25, 13);
			this.alnezaLabel2.TabIndex = 1;
			this.alnezaLabel2.Text = "Порт";
			// 
			// alnezaLabel1
			// 
			this.alnezaLabel1.Location = new Point(6, 12);
			this.alnezaLabel1.Name = "alnezaLabel1";
			this.alnezaLabel1.Size = new Size(124, 13);
			this.alnezaLabel1.TabIndex = 0;
			this.alnezaLabel1.Text = "Пароль администратора";
			// 
			// pConnections
			// 
			this.pConnections.Controls.Add(this.viewConnections1);
			this.pConnections.MinimumSize = new Size(50, 50);
			this.pConnections.Name = "pConnections";
			this.pConnections.Size = new Size(716, 450);
			this.pConnections.Text = "Подключения";
			this.pConnections.ToolTipTitle = "";
			this.pConnections.UniqueName = "2B373B74EED842082B373B74EED84208";
			// 
			// viewConnections1
			// 
			this.viewConnections1.Dock = DockStyle.Fill;
			this.viewConnections1.Location = new Point(0, 0);
			this.viewConnections1.Name = "viewConnections1";
			this.viewConnections1.Size = new Size(716, 450);
			this.viewConnections1.TabIndex = 0;
			// 
			// pageLog
			// 
			this.pageLog.Controls.Add(this.tLog);
			this.pageLog.MinimumSize = new Size(50, 50);
			this.pageLog.Name = "pageLog";
			this.pageLog.Size = new Size(716, 450);
			this.pageLog.Text = "Лог работы";
			this.pageLog.ToolTipTitle = "";
			this.pageLog.UniqueName = "030EA920CCF5417B030EA920CCF5417B";
			// 
			// tLog
			// 
			this.tLog.Dock = DockStyle.Fill;
			this.tLog.Location = new Point(0, 0);
			this.tLog.Name = "tLog";
			this.tLog.Size = new Size(716, 450);
			this.tLog.TabIndex = 0;
			// 
			// CalculationServerForm
			// 
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(600, 434);
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.Name = "CalculationServerForm";
			base.ShowInTaskbar = false;
			this.Text = "Сервер калькуляции";
			base.Controls.SetChildIndex(this.panel1, 0);
			this.panel1.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.alnezaNavigator1)).EndInit();
			this.alnezaNavigator1.ResumeLayout(false);
			this.pOptions.ResumeLayout(false);
			this.pOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bDebugMode.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tDBPassword.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tDBName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tPort.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tPassword.Properties)).EndInit();
			this.pConnections.ResumeLayout(false);
			this.pageLog.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tLog.Properties)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
