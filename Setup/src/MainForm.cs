using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Calculation.Service;
using Calculation.Database;
using Setup.Elements;
using File = System.IO.File;
using Directory = System.IO.Directory;
using Setup.Properties;
using System.Security.Principal;
using System.Net.NetworkInformation;

namespace Setup
{
    public partial class MainForm : Form
    {

        const string emptyPassword = "emptyPassword";

        bool updateAutoUpdateSettingsNow = false;

        public MainForm()
        {
            InitializeComponent();
            
            wizardControl1.WizardSteps.Remove(finishStep1);
            
            wizardControl1.NextButtonText = "Далее";
            wizardControl1.FinishButtonText = "Завершить";
            this.rbMSSQL.Checked = true;
            this.rbDomain.Checked = true;

            this.tbDBPassword.UseSystemPasswordChar = true;

            Stream stm = typeof(Program).Assembly.GetManifestResourceStream("Setup.Resources.Props.txt");            
            string allfile;
            using (StreamReader sr = new StreamReader(stm))
                allfile = sr.ReadToEnd();
            string[] props = allfile.Split(new char[] { ';' });
            foreach (string prop in props)
            {
                string[] propVal= prop.Split(new char[] { '=' });
                if (propVal != null && propVal.Length > 1)
                 {
                    string propName = propVal[0];
                    string propValue = propVal[1];

                    object val = Convert.ChangeType(propValue, SettingsFile.Default[propName].GetType());
                    SettingsFile.Default[propName] = val;
                }

            }

            string setupLog = SetupProcess.GetCurrentDirectory() + "\\InstallLog.xml";

            if (File.Exists(setupLog))//клиентский запускается из папки с серверной версией
            {

                SettingsFile.Default.ClientInstall = true;
                var processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                var assemblyName = this.GetType().Assembly.GetName().Name;
                if (!processName.Contains("Client") && !processName.Contains("Local"))
                {
                    MessageBox.Show("Вы запустили серверный инсталятор из папки для клиентского инсталятора. Используйте другое место для запуска " + processName);
                    this.wizardControl1.Visible = false;
                    return;
                }

            }
            f = SetupData.GetData();
            string defulatInstallLocation = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            defulatInstallLocation = defulatInstallLocation + "\\" + SettingsFile.Default.ProductName + "\\";
            if (SettingsFile.Default.ClientInstall)
            {
                startStep1.Title = "Вас приветствует мастер установки клиентской части Alneza";
                existLog = new SetupLog(setupLog);
                SettingsFile.Default.VelraTro = existLog.GetProperty("VelraTro");
                SettingsFile.Default.VelraTroPort = existLog.GetProperty("VelraTroPort");

                SettingsFile.Default.AutoUpdateDomain = existLog.GetProperty("domain");
                SettingsFile.Default.AutoUpdateUser = existLog.GetProperty("user");
                SettingsFile.Default.AutoUpdatePassword = existLog.GetProperty("password");
                SettingsFile.Default.AutoUpdatePath = Helper.CheckPath(existLog.GetProperty("installdirectory"));

                if (!Helper.HasPath(SettingsFile.Default.AutoUpdatePath))
                {
                    SettingsFile.Default.AutoUpdatePath = Helper.CheckPath(SetupProcess.GetCurrentDirectory() + "\\");
                }
                LogManager.AddLine("MainForm AutoUpdatePathChanged value=" + SettingsFile.Default.AutoUpdatePath);
                SettingsFile.Default.InstanceName = existLog.GetProperty("instancename");

				if (!string.IsNullOrEmpty(SettingsFile.Default.InstanceName))
				{
					defulatInstallLocation = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
					defulatInstallLocation = defulatInstallLocation + "\\" + SettingsFile.Default.InstanceName + "\\";
				}

			} else
            {
                SettingsFile.Default.VelraTro = System.Environment.MachineName;
                SettingsFile.Default.VelraTroPort = "33000";
            }
			LogManager.AddLine("settingsName " + SettingsFile.Default.InstanceName);

            var myKey = Registry.LocalMachine.OpenSubKey("Software");
            if (myKey != null)
            {
                var softwareKey = myKey;
                myKey = myKey.OpenSubKey(SettingsFile.Default.Manufacturer);
                softwareKey.Close();
                if (myKey != null)
                {
                    var manufacturerKey = myKey;
                    myKey = myKey.OpenSubKey(SettingsFile.Default.ProductName);
                    manufacturerKey.Close();
                    if (myKey != null)
                    {
                       
                        foreach (string valName in myKey.GetValueNames())
                        {
                            if (valName.StartsWith("installLocation"+SettingsFile.Default.ProductType))
                            {
                                string instName = "";
                                if (valName.Contains("."))
                                    instName = valName.Substring(valName.IndexOf(".")+1, valName.Length-valName.IndexOf(".")-1);
								LogManager.AddLine("valName " + valName);
								LogManager.AddLine("instName " + instName);
								string settingsName = SettingsFile.Default.InstanceName;
								if (instName == settingsName)
								{
									LogManager.AddLine("reg " + valName + "  " + instName + "  " + settingsName);

									var val = myKey.GetValue(valName);
									if (val != null)
									{
										defulatInstallLocation = Helper.CheckPath((string)val);
                                        SettingsFile.Default.Installed = true;
									}
								}
                                
                            }

                            if (!SettingsFile.Default.ClientInstall && !SettingsFile.Default.AutomaticUpdate && valName.StartsWith("clientinstallLocation" + SettingsFile.Default.ProductType))
                            {
                                string instName = "";
                                if (valName.Contains("."))
                                    instName = valName.Substring(valName.IndexOf(".") + 1, valName.Length - valName.IndexOf(".") - 1);
                                LogManager.AddLine("valName " + valName);
                                LogManager.AddLine("instName " + instName);
                                string settingsName = SettingsFile.Default.InstanceName;
                                if (instName == settingsName)
                                {
                                    LogManager.AddLine("reg " + valName + "  " + instName + "  " + settingsName);

                                    var val = myKey.GetValue(valName);
                                    if (val != null)
                                    {
                                        string installLocation = (string)val;
                                        if (!string.IsNullOrEmpty(installLocation) && !installLocation.EndsWith("\\")) installLocation += "\\";
                                        SettingsFile.Default.AutoUpdatePath = installLocation;
                                        
                                    }
                                }

                            }
                        }
                        myKey.Close();
                    }
                }
            }
            if (!SettingsFile.Default.AutomaticUpdate || SettingsFile.Default.INSTALLLOCATION==string.Empty || ((!Directory.Exists(SettingsFile.Default.INSTALLLOCATION)))&& !SettingsFile.Default.INSTALL_NEW)
            {
                SettingsFile.Default.INSTALLLOCATION = Helper.CheckPath(defulatInstallLocation);
                UpdateSetupLog();
                
            }


            UpdateControls();

            string configName = "";
            switch (SettingsFile.Default.ConfigName)
            {
                case "Pr": configName = "Производственный";
                    break;
				case "Ek": configName = "Экономический";
					break;
				case "Tr": configName = "Транспортный";
					break;
                
			}

			Text = string.Format("{0} {1} v{2}", Text, configName, this.GetType().Assembly.GetName().Version);


        }

        private void UpdateSetupLog()
        {
            SetupLog.Instance =new SetupLog(SettingsFile.Default.INSTALLLOCATION + "\\Setup\\InstallLog.xml");

            if (SettingsFile.Default.ClientInstall)
            {
                bool simplemode = true;
                if (Boolean.TryParse(SetupLog.Instance.GetProperty("simplemode"), out simplemode))
                {
                    SettingsFile.Default.SimpleMode = simplemode;
                }

                bool tabletmode = true;
                if (Boolean.TryParse(SetupLog.Instance.GetProperty("tabletmode"), out tabletmode))
                {
                    SettingsFile.Default.TabletMode = tabletmode;
                } else
                {
                    SettingsFile.Default.TabletMode = SettingsFile.Default.SimpleMode;
                }

                SettingsFile.Default.DefaultUser = SetupLog.Instance.GetProperty("defaultuser");
                SettingsFile.Default.DefaultPassword = SetupLog.Instance.GetProperty("defaultpassword");

                var defaultInstallLocation = SetupLog.Instance.GetProperty("installdirectory");

                if (!Helper.HasPath(defaultInstallLocation))
                {
                    defaultInstallLocation = Helper.CheckPath(existLog.GetProperty("installdirectory"));
                }
                if (Helper.HasPath(defaultInstallLocation))
                {
                    SettingsFile.Default.AutoUpdatePath = Helper.CheckPath(defaultInstallLocation);
                }
                LogManager.AddLine("UpdateSetupLog AutoUpdatePathChanged value=" + SettingsFile.Default.AutoUpdatePath);
            }
            UpdateAutoUpdateSettings();

            this.tbInstallerPath.Text = SettingsFile.Default.AutoUpdatePath;
            this.tbdefaultUser.Text = SettingsFile.Default.DefaultUser;
            this.tbDefaultPasword.Text = emptyPassword;
            this.tbDefaultRepeatPassword.Text = this.tbDefaultPasword.Text;
            this.cbSimpleMode.Checked = SettingsFile.Default.SimpleMode;
            this.cbtabletMode.Checked = SettingsFile.Default.TabletMode;
        }

        private void UpdateAutoUpdateSettings()
        {
            updateAutoUpdateSettingsNow = true;
            List<string> domains = new List<string>();
            List<string> users = new List<string>();
            List<string> passwords = new List<string>();
            string autoUpdateDomain="";
            string autoUpdateUser="";
            string autoUpdatePassword="";

            if (!SettingsFile.Default.ClientInstall)
            {
                SettingsFile.Default.AutoUpdateDomain = SetupLog.Instance.GetProperty("domain");
                SettingsFile.Default.AutoUpdateUser = SetupLog.Instance.GetProperty("user");
                SettingsFile.Default.AutoUpdatePassword = SetupLog.Instance.GetProperty("password");
                autoUpdateDomain = SettingsFile.Default.AutoUpdateDomain;
                autoUpdateUser = SettingsFile.Default.AutoUpdateUser;
                autoUpdatePassword = SettingsFile.Default.AutoUpdatePassword;

            } else
            {
                autoUpdateDomain = existLog.GetProperty("domain");
                autoUpdateUser = existLog.GetProperty("user");
                autoUpdatePassword = existLog.GetProperty("password");
                if (!SettingsFile.Default.INSTALL_NEW)
                {
                    SettingsFile.Default.AutoUpdateDomain = SetupLog.Instance.GetProperty("domain");
                    SettingsFile.Default.AutoUpdateUser = SetupLog.Instance.GetProperty("user");
                    SettingsFile.Default.AutoUpdatePassword = SetupLog.Instance.GetProperty("password");
                }
            }
            if (autoUpdateDomain != null)
            {
                domains = autoUpdateDomain.Split(new char[] { ';' }).ToList<string>();
            }
            if (autoUpdateUser != null)
            {
                users = autoUpdateUser.Split(new char[] { ';' }).ToList<string>();
            }
            if (autoUpdatePassword != null)
            {
                autoUpdatePassword = SecureIt.DecryptString(autoUpdatePassword);
                passwords = autoUpdatePassword.Split(new char[] { ';' }).ToList<string>();
            }

            autoUpdateSettings.Clear();

            for (int i = 0; i < users.Count; i++)
            {
                AutoUpdateSetting autoUpdateSetting = new AutoUpdateSetting();
                if (domains.Count > i)
                {
                    autoUpdateSetting.Domain = domains[i];
                }
                autoUpdateSetting.User = users[i];
                if (passwords.Count > i)
                {
                    autoUpdateSetting.Password = passwords[i];
                }

                autoUpdateSettings.Add(autoUpdateSetting);

            }
            dataGridView1.AutoGenerateColumns = false;
            if (!SettingsFile.Default.ClientInstall)
            {
                label7.Visible = label8.Visible = label9.Visible = label10.Visible = false;
                tbDomain.Visible = tbUser.Visible = tbPassword.Visible = tbRepeatPassword.Visible = false;
                int dgviewBottom = this.dataGridView1.Bottom;
                dataGridView1.Top = label7.Top;
                this.dataGridView1.Height = dgviewBottom - dataGridView1.Top;
                cbInstallServices.Visible = false;

            } else
            {

                this.tbUser.Text = SettingsFile.Default.AutoUpdateUser;
                this.tbDomain.Text = SettingsFile.Default.AutoUpdateDomain;
                this.tbPassword.Text = emptyPassword;
                this.tbRepeatPassword.Text = this.tbPassword.Text;
                cbInstallServices.Checked = SettingsFile.Default.InstallAutoUpdateService;
                cbInstallServices.Visible = true;
                ColumnPassword.Visible = false;
                dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                dataGridView1.AllowUserToAddRows = false;
                ColumnDomain.ReadOnly = true;
                ColumnUser.ReadOnly = true;

            }
              
           
            BindingSource b = new BindingSource();
            b.AllowNew = !SettingsFile.Default.ClientInstall;
            b.DataSource = autoUpdateSettings;
            dataGridView1.DataSource = b;
            dataGridView1.ClearSelection();
            updateAutoUpdateSettingsNow = false;
        }

       
        private bool IsAdmin()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);

        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (!SettingsFile.Default.ClientInstall && !SettingsFile.Default.AutomaticUpdate)
            {
                bool hasService = false;
                foreach (ServiceController sc in SetupProcess.GetServices())
                {
                    if (sc.ServiceName == "VelraTroService")
                    {
                        hasService = true;
                        break;
                    }
                }

                if (hasService)
                {
                    ServiceController velraTroService = new ServiceController();
                    velraTroService.ServiceName = "VelraTroService";
                    var wpstatus = velraTroService.Status.ToString();
                    if (wpstatus == "Stopped")
                    {
                        try
                        {
                            velraTroService.Start();
                            Thread.Sleep(10000);
                            velraTroService.Stop();
                            Thread.Sleep(1000);
                            velraTroService.Start();

                        }
                        catch
                        {
                            //нужно запустить серверную часть
                        }

                    }
                }
                else
                {
                    if (MessageBox.Show("Запустить сервер", "Вопрос", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Process.Start(SettingsFile.Default.INSTALLLOCATION + "VelraTro.exe");
                    }
                }
                hasService = false;
                foreach (ServiceController sc in SetupProcess.GetServices())
                {
                    if (sc.ServiceName == "AlnezaClientService")
                    {
                        hasService = true;
                        break;
                    }
                }
                if (hasService)
                {
                    ServiceController alnezaClientService = new ServiceController();
                    alnezaClientService.ServiceName = "AlnezaClientService";
                    var wpstatus = alnezaClientService.Status.ToString();
                    if (wpstatus == "Stopped")
                    {
                        alnezaClientService.Start();
                    }
                }

                hasService = false;
                foreach (ServiceController sc in SetupProcess.GetServices())
                {
                    if (sc.ServiceName == "AlnezaRestartService")
                    {
                        hasService = true;
                        break;
                    }
                }
                if (hasService)
                {
                    ServiceController alnezaRestartService = new ServiceController();
                    alnezaRestartService.ServiceName = "AlnezaRestartService";
                    var wpstatus = alnezaRestartService.Status.ToString();
                    if (wpstatus == "Stopped")
                    {
                        alnezaRestartService.Start();
                    }
                }

            }

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (SettingsFile.Default.AutomaticUpdate)
            {
                this.wizardControl1.CurrentStepIndex = this.wizardControl1.WizardSteps.IndexOf(this.stepInstall);
                BeginInstall();
            }
            LogManager.AddLine("wizardControl1 " + wizardControl1.WizardSteps.Count.ToString());
        }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (this.InvokeRequired)
            {
                Func<DialogResult> func = () => MessageBox.Show(this, text, caption, buttons, icon);
                return (DialogResult)this.Invoke(func);
            }
            return MessageBox.Show(this, text, caption, buttons, icon);
        }

        public DialogResult ShowFormDialog(Form form)
        {
            if (this.InvokeRequired)
            {
                Func<DialogResult> func = () => form.ShowDialog(this);
                return (DialogResult)this.Invoke(func);
            }
            return form.ShowDialog(this);
        }

        public static MainForm Instance;
        private SetupLog existLog;

        private void bSelectFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                SettingsFile.Default.INSTALLLOCATION = Helper.CheckPath(dialog.SelectedPath);
                this.tbPath.Text = SettingsFile.Default.INSTALLLOCATION;
                UpdateSetupLog();
            }
        }

        void UpdateControls()
        {
            tbPath.Text = SettingsFile.Default.INSTALLLOCATION;
            if (SettingsFile.Default.Installed)
            {
                rUpdate.Checked = true;
            }
            else
            {
                this.rNew.Checked = true;
            }

            if (this.treeViewComponents.Nodes.Count == 0)
            {
                this.treeViewComponents.Nodes.Clear();
                List<Feature> featuresToShow = new List<Feature>();
                foreach (Feature feature in f.Features)
                {
                    if (feature.Setup.Result && feature.AllowCheck)
                    {
                        featuresToShow.Add(feature);

                    }
                }
                while (featuresToShow.Count > 0)
                {
                    List<Feature> featuresShowed = new List<Feature>();
                    foreach (Feature feature in featuresToShow)
                    {
                        bool show = false;
                        TreeNodeCollection nodesCollection = this.treeViewComponents.Nodes;
                        if (feature.ParentFeature == null)
                        {
                            show = true;
                        }
                        else if (nodes.ContainsKey(feature.ParentFeature.Id))
                        {
                            nodesCollection = nodes[feature.ParentFeature.Id].Nodes;
                            show = true;
                        }
                        if (show)
                        {
                            bool? b = SetupLog.Instance.GetFeature(feature.Id);
                            featuresShowed.Add(feature);
                            TreeNode node = new TreeNode(feature.Title);
                            node.Tag = feature;
                            if (b != null)
                            {
                                node.Checked = (bool)b;
                            }
                            else
                            {
                                node.Checked = feature.DefaultInstall;
                            }
                            feature.Install = node.Checked;
                            nodesCollection.Add(node);
                            nodes[feature.Id] = node;
                            if (feature.ParentFeature != null)
                            {
                                nodes[feature.ParentFeature.Id].Expand();
                            }
                        }
                    }
                    foreach (Feature feature in featuresShowed)
                    {
                        featuresToShow.Remove(feature);
                    }
                }
            }
        }

      
        private void treeViewComponents_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            Feature feature = e.Node.Tag as Feature;
            if (!feature.AllowCheck)
            {
                e.Cancel = true;
            }
        }

        private void wizardControl1_NextButtonClick(object sender, CancelEventArgs e)
        {
            LogManager.AddLine("wizardControl2 " + this.wizardControl1.WizardSteps.Count.ToString());

            LogManager.AddLine("wizardControl1.CurrentStepIndex " + this.wizardControl1.CurrentStepIndex.ToString());
            if (!this.DesignMode)
            {
                if (wizardControl1.WizardSteps[wizardControl1.CurrentStepIndex] == this.installTypeStep)
                {
                    SettingsFile.Default.InstallAutoUpdateService = SettingsFile.Default.INSTALL_NEW || SettingsFile.Default.ForceUpdate;

                }

                if (wizardControl1.WizardSteps[wizardControl1.CurrentStepIndex] == this.stepBeforeInstall)
                {
                    BeginInstall();
                }

                if (wizardControl1.WizardSteps[wizardControl1.CurrentStepIndex] == this.stepSelectFolder)
                {
                    if (this.tbDefaultRepeatPassword.Text != this.tbDefaultPasword.Text)
                    {                        
                        MessageBox.Show("Пароль не совпадает");
                        e.Cancel = true;
                    }else if (tbDefaultPasword.Text != emptyPassword)
                        SettingsFile.Default.DefaultPassword = Password.MD5Crypt(tbDefaultPasword.Text);

                    UpdateAutoUpdateSettings();
                }

                if (wizardControl1.WizardSteps[wizardControl1.CurrentStepIndex] == this.stepAutoUpdate)
                {
                    
                    if (SettingsFile.Default.ClientInstall)
                    {
                        if (!Directory.Exists(SettingsFile.Default.AutoUpdatePath))
                        {
                            MessageBox.Show("Путь к установщику не найден");
                            e.Cancel = true;
                        }

                        if (this.tbRepeatPassword.Text != this.tbPassword.Text)
                        {
                            MessageBox.Show("Пароль не совпадает");
                            e.Cancel = true;
                        }
                        else if (tbPassword.Text != emptyPassword)
                            SettingsFile.Default.AutoUpdatePassword = SecureIt.EncryptString(this.tbPassword.Text);

                    } else
                    {
                        List<string> domains = this.autoUpdateSettings.Select(x => x.Domain).ToList<string>();
                        List<string> users = this.autoUpdateSettings.Select(x => x.User).ToList<string>();
                        List<string> passwords = this.autoUpdateSettings.Select(x => x.Password).ToList<string>();
                        string strDomains = string.Join(";", domains);
                        string strUsers = string.Join(";", users);
                        string strPassword = string.Join(";", passwords);
                        strPassword = SecureIt.EncryptString(strPassword);
                       

                        SettingsFile.Default.AutoUpdateDomain = strDomains;
                        SettingsFile.Default.AutoUpdateUser = strUsers;
                        SettingsFile.Default.AutoUpdatePassword = strPassword;
                    }

                }
            }

            LogManager.AddLine("e.Cancel " + e.Cancel.ToString());
        }

        private void BeginInstall()
        {
            wizardControl1.NextButtonText = "Установить";
            wizardControl1.NextButtonEnabled = false;
            wizardControl1.BackButtonVisible = false;

            backgroundWorker1.RunWorkerAsync();
        }

        private void wizardControl1_CurrentStepIndexChanged(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                wizardControl1.NextButtonText = "Далее";
                if (wizardControl1.WizardSteps[wizardControl1.CurrentStepIndex] == this.stepBeforeInstall)
                {
                    wizardControl1.NextButtonText = "Установить";
                }
                if (wizardControl1.WizardSteps[wizardControl1.CurrentStepIndex] == this.dbStep)
                {
                    UpdateDBControls();
                }

            }
        }

        private List<string> GetServers()
        {
            List<string> ret = new List<string>();
            SqlDataSourceEnumerator instance =
                SqlDataSourceEnumerator.Instance;
            System.Data.DataTable table = instance.GetDataSources();
            foreach (System.Data.DataRow DTRow in table.Rows)
            {
                ret.Add(string.Format("{0}\\{1}", DTRow[table.Columns["ServerName"]],
                   DTRow[table.Columns["InstanceName"]]));

            }
            return ret;
        }

        private static void DisplayData(System.Data.DataTable table)
        {
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        private void treeViewComponents_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.labelProperties.Text = "";
            if (this.treeViewComponents.SelectedNode != null)
            {

                Feature feature = this.treeViewComponents.SelectedNode.Tag as Feature;
                this.labelProperties.Text = feature.Description;
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            Fragment f = SetupData.GetData();
            foreach (Feature feature in f.Features)
            {
                Feature currF = this.f.GetElement(feature.Id) as Feature;
                feature.Install = currF.Install;
            }
            SetupProcess.ProcessSetup(f, backgroundWorker1);
        }

        private delegate void ShowMessageDelegate(SetupProcessTag tag);

        internal void ShowMessage(SetupProcessTag tag)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ShowMessageDelegate(this.ShowMessage), new object[] { tag });
            }
            else
            {
                if (tag.Type == SetupProcessTagType.ErrorMessage)
                    LogManager.AddLine("ОШИБКА " + tag.Caption);
                else
                    LogManager.AddLine(tag.Caption);
                if (tag.Type == SetupProcessTagType.StatusMessage || tag.Type == SetupProcessTagType.StatusMessage1)
                {
                    string message="";
                    if (tag.Type == SetupProcessTagType.StatusMessage)
                    {
                        message = tag.Caption;
                        labelReportProgress.Text = tag.Caption;
                        labelReportProgress1.Text = "";
                    }

                    if (tag.Type == SetupProcessTagType.StatusMessage1)
                    {
                        message = labelReportProgress.Text + Environment.NewLine + tag.Caption;
                        labelReportProgress1.Text = tag.Caption;
                    }

                       

                    if (SettingsFile.Default.AutomaticUpdate)
                    {

                        SetupProcess.ReportMessageToFile(message, false);
                    }
                }
                else
                {
                    ListViewItem lvi = new ListViewItem();
                    lvi.Text = tag.Caption;
                    lvi.ToolTipText = tag.Caption + Environment.NewLine + tag.ToolTip;
                    if (tag.Type == SetupProcessTagType.CompletedMessage)
                    {
                        lvi.ImageIndex = 0;
                    }
                    if (tag.Type == SetupProcessTagType.ErrorMessage)
                    { 
                        lvi.ImageIndex = 1;
                        hasErrors=true;
                        errorsText += tag.Caption + Environment.NewLine;
                    }
                    this.viewState.Items.Add(lvi);

                }
            }

        }


        private bool hasErrors=false;
        private bool HasErrors => hasErrors;

        private string errorsText="";

        private Fragment f;
        private Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progressBar.Value = e.ProgressPercentage;
            SetupProcessTag tag = e.UserState as SetupProcessTag;
            this.ShowMessage(tag);
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (SettingsFile.Default.AutomaticUpdate)
            {

                if (SettingsFile.Default.AutomaticUpdate)
                {
                    if (HasErrors || e.Error != null)
                    {
                  
                        SetupProcess.ReportMessageToFile(errorsText + (e.Error != null ? e.Error.Message : ""), true);
                    } else
                    {
                        SetupProcess.ReportMessageToFile("completed", true);
                    }
                }
                this.Close();
            }
            else
            {
                wizardControl1.NextButtonText = "Завершить";
                wizardControl1.NextButtonEnabled = true;
                wizardControl1.CancelButtonVisible = false;
                if (HasErrors)
                {
                    MessageBox.Show("Во время выполнения установки были допущены ошибки " + Environment.NewLine + errorsText, "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void tbPath_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALLLOCATION = Helper.CheckPath(this.tbPath.Text);
            UpdateSetupLog();
        }

        private void treeViewComponents_AfterCheck(object sender, TreeViewEventArgs e)
        {
            Feature f = e.Node.Tag as Feature;
            f.Install = e.Node.Checked;
        }

        private void rNew_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_NEW = sender == this.rNew;
            UpdateNew();
        }

        private void UpdateNew()
        {
            bool tmpb = SettingsFile.Default.ClientInstall && SettingsFile.Default.INSTALL_NEW;
            this.gbClient.Visible = tmpb;

            tmpb = SettingsFile.Default.INSTALL_NEW;
            this.tbInstallerPath.Visible = tmpb;
            this.label11.Visible = tmpb;

            tmpb = SettingsFile.Default.ClientInstall && SettingsFile.Default.INSTALL_NEW;
            this.tbVelraTroName.Visible = tmpb;
            this.tbVelraTroName.Text = SettingsFile.Default.VelraTro;
            this.label1.Visible = tmpb;

            tmpb = SettingsFile.Default.INSTALL_NEW;
            this.tbAlnezaPortName.Visible = tmpb;
            this.tbAlnezaPortName.Text = SettingsFile.Default.VelraTroPort;
            this.label2.Visible = tmpb;

            this.tbPath.Enabled = true;
            this.bSelectFolder.Enabled = true;


            if (!SettingsFile.Default.INSTALL_NEW || SettingsFile.Default.ClientInstall)
            {
                if (this.wizardControl1.WizardSteps.Contains(this.dbStep))
                    wizardControl1.WizardSteps.Remove(this.dbStep);
            }
            else if (!this.wizardControl1.WizardSteps.Contains(this.dbStep))
            {
                wizardControl1.WizardSteps.Insert(this.wizardControl1.WizardSteps.IndexOf(this.stepBeforeInstall), this.dbStep);
            }

            cbupdateMetadata.Visible = !SettingsFile.Default.INSTALL_NEW && !SettingsFile.Default.ClientInstall;
            cbUIpdateData.Visible = !SettingsFile.Default.INSTALL_NEW && !SettingsFile.Default.ClientInstall;
            cbupdateMetadata.Checked = SettingsFile.Default.UpdateMetaData;
            cbUIpdateData.Checked = SettingsFile.Default.UpdateData;
            cbForceUpdate.Visible = !SettingsFile.Default.INSTALL_NEW && SettingsFile.Default.ClientInstall;


        }

        private void tbServer_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_DBSERVER = this.tbServer.Text;
        }

        private void tbDbname_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_DBBASENAME = this.tbDbname.Text;
        }

        private void rbAccess_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_DBTYPE = "MSACCESS";
            UpdateDBControls();
        }

        private void rbMSSQL_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_DBTYPE = "MSSQL";
            UpdateDBControls();    
        }
        
        private void UpdateDBControls()
        {
            this.cbServer.Visible= this.rbMSSQL.Checked;
            this.tbDbname.Visible = this.rbMSSQL.Checked;
            this.tbDbRecycler.Visible = this.rbMSSQL.Checked;

            this.cbServer.Enabled = this.rbMSSQL.Checked;
            this.tbDbname.Enabled = this.rbMSSQL.Checked;
            this.tbDbRecycler.Enabled = this.rbMSSQL.Checked;
        }

        private void tbDbname_VisibleChanged(object sender, EventArgs e)
        {
           
        }

        private void cbServer_DropDown(object sender, EventArgs e)
        {
            if (this.cbServer.Items.Count == 0)
            {
                this.cbServer.Items.Clear();
                foreach (string s in GetServers())
                {
                    this.cbServer.Items.Add(s);
                }
            }
            
        }

        private void cbServer_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_DBSERVER = this.cbServer.Text;

        }

        private void cbServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_DBSERVER = this.cbServer.Text;

        }

        private void tbDbRecycler_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.INSTALL_DBBASERECYCLERNAME = this.tbDbRecycler.Text;
        }

        private void tbVelraTroName_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.VelraTro = this.tbVelraTroName.Text;
        }

        private void tbAlnezaPortName_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.VelraTroPort = this.tbAlnezaPortName.Text;
        }

        private void bTestConnection_Click(object sender, EventArgs e)
        {
            bool hasError = false;

            if (SettingsFile.Default.INSTALL_DBBASENAME == SettingsFile.Default.INSTALL_DBBASERECYCLERNAME)
            {
                MessageBox.Show(this, "Запрещены одинаковые имена '" + SettingsFile.Default.INSTALL_DBBASENAME + "'  для основной БД и БД корзины"  , "Ошибка проверки БД", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }


            string connectionString = $"server={SettingsFile.Default.INSTALL_DBSERVER};database={SettingsFile.Default.INSTALL_DBBASENAME};Connect Timeout=10;MultipleActiveResultSets=True;Integrated Security=SSPI";
            if (SettingsFile.Default.DBUser.Trim() != string.Empty)
            {
                connectionString = $"server={SettingsFile.Default.INSTALL_DBSERVER};uid={SettingsFile.Default.DBUser};pwd={SecureIt.DecryptString(SettingsFile.Default.DBPassword)};database={SettingsFile.Default.INSTALL_DBBASENAME};Connect Timeout=10;MultipleActiveResultSets=True;Max Pool Size=400";
            }


            string connectionStringRecycler = $"server={SettingsFile.Default.INSTALL_DBSERVER};database={SettingsFile.Default.INSTALL_DBBASERECYCLERNAME};Connect Timeout=10;MultipleActiveResultSets=True;Integrated Security=SSPI";
            if (SettingsFile.Default.DBUser.Trim() != string.Empty)
            {
                connectionStringRecycler = $"server={SettingsFile.Default.INSTALL_DBSERVER};uid={SettingsFile.Default.DBUser};pwd={SecureIt.DecryptString(SettingsFile.Default.DBPassword)};database={SettingsFile.Default.INSTALL_DBBASERECYCLERNAME};Connect Timeout=10;MultipleActiveResultSets=True;Max Pool Size=400";
            }


            SqlConnection con = new SqlConnection(connectionString);
            
            SqlConnection conRecycler = new SqlConnection(connectionStringRecycler);
            try
            {
                con.Open();
            }

            catch (Exception exec)
            {
                MessageBox.Show(this,
                    exec.Message + Environment.NewLine + "Строка подключения " + Environment.NewLine + connectionString,
                    "Ошибка проверки БД", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                hasError = true;

            }
            try
            {
                conRecycler.Open();
            }


            catch (Exception exec)
            {
                MessageBox.Show(this,
                    exec.Message + Environment.NewLine + "Строка подключения " + Environment.NewLine + connectionStringRecycler,
                    "Ошибка проверки БД Корзины", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                hasError = true;

            }
            if (!hasError)
            {
                MessageBox.Show(this,
                    "Проверка завершена успешно",
                    "Уведомление", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            con.Dispose();
            conRecycler.Dispose();
        }

        private void tbDomain_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.AutoUpdateDomain = this.tbDomain.Text;
        }

        private void tbUser_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.AutoUpdateUser = this.tbUser.Text;
        }

        private void tbPassword_TextChanged(object sender, EventArgs e)
        {
        }

        private void tbRepeatPassword_TextChanged(object sender, EventArgs e)
        {
           
        }

        private void tbRepeatPassword_Validating(object sender, CancelEventArgs e)
        {

        }

        private void label10_Click(object sender, EventArgs e)
        {

        }

        private void tbInstallerPath_TextChanged(object sender, EventArgs e)
        {
            var defaultInstallLocation = Helper.CheckPath(tbInstallerPath.Text);
                LogManager.AddLine("tbInstallerPath_TextChanged AutoUpdatePathChanged value=" + defaultInstallLocation);
                SettingsFile.Default.AutoUpdatePath = defaultInstallLocation;
        }

        private void cbSimpleMode_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.SimpleMode = this.cbSimpleMode.Checked;
        }

     
        private void tbdefaultUser_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.DefaultUser = this.tbdefaultUser.Text;
        }

        private void tbDefaultPasword_TextChanged(object sender, EventArgs e)
        {

        }

        private void tbDefaultRepeatPassword_TextChanged(object sender, EventArgs e)
        {

        }

        private void cbupdateMetadata_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.UpdateMetaData = this.cbupdateMetadata.Checked;
        }

        private void cbUIpdateData_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.UpdateData = this.cbUIpdateData.Checked;
        }

        private void cbtabletMode_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.TabletMode = this.cbtabletMode.Checked;
        }

        private void bDefaultAutoUpdateSettings_Click(object sender, EventArgs e)
        {
            SettingsFile.Default.AutoUpdateDomain = existLog.GetProperty("domain");
            SettingsFile.Default.AutoUpdateUser = existLog.GetProperty("user");
            SettingsFile.Default.AutoUpdatePassword = existLog.GetProperty("password");

            this.tbUser.Text = SettingsFile.Default.AutoUpdateUser;
            this.tbDomain.Text = SettingsFile.Default.AutoUpdateDomain;
            this.tbPassword.Text = emptyPassword;
            this.tbRepeatPassword.Text = this.tbPassword.Text;
        }

        private void listViewUsers_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {

        }

        class AutoUpdateSetting
        {
            string domain = "";
            string user = "";
            string password = "";

            public string Domain { get => domain; set => domain = value; }
            public string User { get => user; set => user = value; }
            public string Password { get => password; set => password = value; }

            public AutoUpdateSetting() { }

        }

        List<AutoUpdateSetting> autoUpdateSettings = new List<AutoUpdateSetting>();    

        private void listViewUsers_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
           
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
           
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (SettingsFile.Default.ClientInstall && !updateAutoUpdateSettingsNow && dataGridView1.SelectedRows.Count > 0)
            {
                var s = dataGridView1.SelectedRows[0].DataBoundItem as AutoUpdateSetting;
                SettingsFile.Default.AutoUpdateDomain = s.Domain;
                SettingsFile.Default.AutoUpdateUser = s.User;
                SettingsFile.Default.AutoUpdatePassword = SecureIt.EncryptString(s.Password);
                this.tbUser.Text = SettingsFile.Default.AutoUpdateUser;
                this.tbDomain.Text = SettingsFile.Default.AutoUpdateDomain;
                this.tbPassword.Text = emptyPassword;
                this.tbRepeatPassword.Text = this.tbPassword.Text;
            }
        }

        private void cbForceUpdate_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.ForceUpdate = cbForceUpdate.Checked;
        }

        private void bShowPassword_Click(object sender, EventArgs e)
        {

        }

        private void rbDomain_CheckedChanged(object sender, EventArgs e)
        {
            tbDBUserName.Enabled = false;
            tbDBPassword.Enabled = false;
            bShowPassword.Enabled = false;
            tbDBUserName.Text = "";
            tbDBPassword.Text = "";

        }

        private void rbSQL_CheckedChanged(object sender, EventArgs e)
        {
            tbDBUserName.Enabled = true;
            tbDBPassword.Enabled = true;
            bShowPassword.Enabled = true;
        }

        private void tbDBUserName_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.DBUser = tbDBUserName.Text;
        }

        private void tbDBPassword_TextChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.DBPassword = SecureIt.EncryptString(tbDBPassword.Text);
        }

        private void bShowPassword_MouseDown(object sender, MouseEventArgs e)
        {
            tbDBPassword.UseSystemPasswordChar = false;
        }

        private void bShowPassword_MouseUp(object sender, MouseEventArgs e)
        {
            tbDBPassword.UseSystemPasswordChar = true;

        }

        private void cbInstallServices_CheckedChanged(object sender, EventArgs e)
        {
            SettingsFile.Default.InstallAutoUpdateService = cbInstallServices.Checked;
        }
    }

     
}
