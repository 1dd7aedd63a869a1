using Calculation.BaseControls;

namespace Setup
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.wizardControl1 = new WizardControl();
            this.startStep1 = new StartStep();
            this.installTypeStep = new IntermediateStep();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbForceUpdate = new System.Windows.Forms.CheckBox();
            this.cbUIpdateData = new System.Windows.Forms.CheckBox();
            this.cbupdateMetadata = new System.Windows.Forms.CheckBox();
            this.rUpdate = new System.Windows.Forms.RadioButton();
            this.rNew = new System.Windows.Forms.RadioButton();
            this.stepSelectFolder = new IntermediateStep();
            this.gbClient = new System.Windows.Forms.GroupBox();
            this.cbtabletMode = new System.Windows.Forms.CheckBox();
            this.cbSimpleMode = new System.Windows.Forms.CheckBox();
            this.tbDefaultRepeatPassword = new System.Windows.Forms.TextBox();
            this.lbUser = new System.Windows.Forms.Label();
            this.tbDefaultPasword = new System.Windows.Forms.TextBox();
            this.lbPassword = new System.Windows.Forms.Label();
            this.tbdefaultUser = new System.Windows.Forms.TextBox();
            this.lbRepeatPassword = new System.Windows.Forms.Label();
            this.tbAlnezaPortName = new System.Windows.Forms.TextBox();
            this.tbVelraTroName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.bSelectFolder = new System.Windows.Forms.Button();
            this.tbPath = new System.Windows.Forms.TextBox();
            this.ComponentsStep = new IntermediateStep();
            this.labelProperties = new System.Windows.Forms.Label();
            this.treeViewComponents = new System.Windows.Forms.TreeView();
            this.dbStep = new IntermediateStep();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.bShowPassword = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.tbDBPassword = new System.Windows.Forms.TextBox();
            this.tbDBUserName = new System.Windows.Forms.TextBox();
            this.rbSQL = new System.Windows.Forms.RadioButton();
            this.rbDomain = new System.Windows.Forms.RadioButton();
            this.bTestConnection = new System.Windows.Forms.Button();
            this.cbDbName = new System.Windows.Forms.ComboBox();
            this.cbServer = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbMSSQL = new System.Windows.Forms.RadioButton();
            this.rbAccess = new System.Windows.Forms.RadioButton();
            this.tbDbRecycler = new System.Windows.Forms.TextBox();
            this.tbDbname = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.stepAutoUpdate = new IntermediateStep();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ColumnDomain = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bDefaultAutoUpdateSettings = new System.Windows.Forms.Button();
            this.tbInstallerPath = new System.Windows.Forms.TextBox();
            this.tbRepeatPassword = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUser = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.tbDomain = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.stepBeforeInstall = new IntermediateStep();
            this.stepInstall = new IntermediateStep();
            this.labelReportProgress1 = new System.Windows.Forms.Label();
            this.viewState = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.labelReportProgress = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.finishStep1 = new FinishStep();
            this.label3 = new System.Windows.Forms.Label();
            this.cbInstallServices = new System.Windows.Forms.CheckBox();
            this.installTypeStep.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.stepSelectFolder.SuspendLayout();
            this.gbClient.SuspendLayout();
            this.ComponentsStep.SuspendLayout();
            this.dbStep.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.stepAutoUpdate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.stepInstall.SuspendLayout();
            this.finishStep1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "ball_green.png");
            this.imageList2.Images.SetKeyName(1, "ball_red.png");
            this.imageList2.Images.SetKeyName(2, "ball_yellow.png");
            // 
            // wizardControl1
            // 
            this.wizardControl1.BackButtonEnabled = true;
            this.wizardControl1.BackButtonText = "< Назад";
            this.wizardControl1.BackButtonVisible = true;
            this.wizardControl1.CancelButtonEnabled = true;
            this.wizardControl1.CancelButtonText = "Отмена";
            this.wizardControl1.CancelButtonVisible = true;
            this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl1.EulaButtonEnabled = true;
            this.wizardControl1.EulaButtonText = "eula";
            this.wizardControl1.EulaButtonVisible = false;
            this.wizardControl1.FinishButtonText = "Установить";
            this.wizardControl1.HelpButtonEnabled = true;
            this.wizardControl1.HelpButtonText = "Помощь";
            this.wizardControl1.HelpButtonVisible = false;
            this.wizardControl1.Location = new System.Drawing.Point(0, 0);
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.NextButtonEnabled = true;
            this.wizardControl1.NextButtonText = "Вперед >";
            this.wizardControl1.NextButtonVisible = true;
            this.wizardControl1.Size = new System.Drawing.Size(523, 403);
            this.wizardControl1.WizardSteps.AddRange(new WizardStep[] {
            this.startStep1,
            this.installTypeStep,
            this.stepSelectFolder,
            this.ComponentsStep,
            this.dbStep,
            this.stepAutoUpdate,
            this.stepBeforeInstall,
            this.stepInstall,
            this.finishStep1});
            this.wizardControl1.CurrentStepIndexChanged += new System.EventHandler(this.wizardControl1_CurrentStepIndexChanged);
            this.wizardControl1.NextButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardControl1_NextButtonClick);
            // 
            // startStep1
            // 
            this.startStep1.BindingImage = global::Setup.Properties.Resources.banner2;
            this.startStep1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.startStep1.Icon = null;
            this.startStep1.Location = new System.Drawing.Point(0, 0);
            this.startStep1.Name = "startStep1";
            this.startStep1.Size = new System.Drawing.Size(523, 363);
            this.startStep1.Subtitle = "";
            this.startStep1.Title = "Вас приветствует мастер установки Alneza";
            // 
            // installTypeStep
            // 
            this.installTypeStep.BindingImage = global::Setup.Properties.Resources.banner1;
            this.installTypeStep.Controls.Add(this.groupBox1);
            this.installTypeStep.Dock = System.Windows.Forms.DockStyle.Fill;
            this.installTypeStep.ForeColor = System.Drawing.SystemColors.ControlText;
            this.installTypeStep.Location = new System.Drawing.Point(0, 0);
            this.installTypeStep.Name = "installTypeStep";
            this.installTypeStep.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.installTypeStep.Size = new System.Drawing.Size(523, 363);
            this.installTypeStep.Subtitle = "Тип установки приложения";
            this.installTypeStep.Title = "Тип установки";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbForceUpdate);
            this.groupBox1.Controls.Add(this.cbUIpdateData);
            this.groupBox1.Controls.Add(this.cbupdateMetadata);
            this.groupBox1.Controls.Add(this.rUpdate);
            this.groupBox1.Controls.Add(this.rNew);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(523, 323);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // cbForceUpdate
            // 
            this.cbForceUpdate.AutoSize = true;
            this.cbForceUpdate.Location = new System.Drawing.Point(24, 159);
            this.cbForceUpdate.Name = "cbForceUpdate";
            this.cbForceUpdate.Size = new System.Drawing.Size(173, 17);
            this.cbForceUpdate.TabIndex = 2;
            this.cbForceUpdate.Text = "Принудительное обновление";
            this.cbForceUpdate.UseVisualStyleBackColor = true;
            this.cbForceUpdate.CheckedChanged += new System.EventHandler(this.cbForceUpdate_CheckedChanged);
            // 
            // cbUIpdateData
            // 
            this.cbUIpdateData.AutoSize = true;
            this.cbUIpdateData.Location = new System.Drawing.Point(24, 136);
            this.cbUIpdateData.Name = "cbUIpdateData";
            this.cbUIpdateData.Size = new System.Drawing.Size(122, 17);
            this.cbUIpdateData.TabIndex = 2;
            this.cbUIpdateData.Text = "Обновлять данные";
            this.cbUIpdateData.UseVisualStyleBackColor = true;
            this.cbUIpdateData.CheckedChanged += new System.EventHandler(this.cbUIpdateData_CheckedChanged);
            // 
            // cbupdateMetadata
            // 
            this.cbupdateMetadata.AutoSize = true;
            this.cbupdateMetadata.Location = new System.Drawing.Point(24, 113);
            this.cbupdateMetadata.Name = "cbupdateMetadata";
            this.cbupdateMetadata.Size = new System.Drawing.Size(147, 17);
            this.cbupdateMetadata.TabIndex = 2;
            this.cbupdateMetadata.Text = "Обновлять метаданные";
            this.cbupdateMetadata.UseVisualStyleBackColor = true;
            this.cbupdateMetadata.CheckedChanged += new System.EventHandler(this.cbupdateMetadata_CheckedChanged);
            // 
            // rUpdate
            // 
            this.rUpdate.AutoSize = true;
            this.rUpdate.Location = new System.Drawing.Point(25, 72);
            this.rUpdate.Name = "rUpdate";
            this.rUpdate.Size = new System.Drawing.Size(87, 17);
            this.rUpdate.TabIndex = 1;
            this.rUpdate.TabStop = true;
            this.rUpdate.Text = "Обновление";
            this.rUpdate.UseVisualStyleBackColor = true;
            this.rUpdate.CheckedChanged += new System.EventHandler(this.rNew_CheckedChanged);
            // 
            // rNew
            // 
            this.rNew.AutoSize = true;
            this.rNew.Location = new System.Drawing.Point(25, 29);
            this.rNew.Name = "rNew";
            this.rNew.Size = new System.Drawing.Size(112, 17);
            this.rNew.TabIndex = 0;
            this.rNew.TabStop = true;
            this.rNew.Text = "Новая установка";
            this.rNew.UseVisualStyleBackColor = true;
            this.rNew.CheckedChanged += new System.EventHandler(this.rNew_CheckedChanged);
            // 
            // stepSelectFolder
            // 
            this.stepSelectFolder.BindingImage = global::Setup.Properties.Resources.banner1;
            this.stepSelectFolder.Controls.Add(this.gbClient);
            this.stepSelectFolder.Controls.Add(this.tbAlnezaPortName);
            this.stepSelectFolder.Controls.Add(this.tbVelraTroName);
            this.stepSelectFolder.Controls.Add(this.label2);
            this.stepSelectFolder.Controls.Add(this.label1);
            this.stepSelectFolder.Controls.Add(this.bSelectFolder);
            this.stepSelectFolder.Controls.Add(this.tbPath);
            this.stepSelectFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepSelectFolder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.stepSelectFolder.Location = new System.Drawing.Point(0, 0);
            this.stepSelectFolder.Name = "stepSelectFolder";
            this.stepSelectFolder.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.stepSelectFolder.Size = new System.Drawing.Size(523, 363);
            this.stepSelectFolder.Subtitle = "Выберите путь для установки приложения";
            this.stepSelectFolder.Title = "Выберите путь для установки";
            // 
            // gbClient
            // 
            this.gbClient.Controls.Add(this.cbtabletMode);
            this.gbClient.Controls.Add(this.cbSimpleMode);
            this.gbClient.Controls.Add(this.tbDefaultRepeatPassword);
            this.gbClient.Controls.Add(this.lbUser);
            this.gbClient.Controls.Add(this.tbDefaultPasword);
            this.gbClient.Controls.Add(this.lbPassword);
            this.gbClient.Controls.Add(this.tbdefaultUser);
            this.gbClient.Controls.Add(this.lbRepeatPassword);
            this.gbClient.Location = new System.Drawing.Point(22, 163);
            this.gbClient.Name = "gbClient";
            this.gbClient.Size = new System.Drawing.Size(422, 132);
            this.gbClient.TabIndex = 13;
            this.gbClient.TabStop = false;
            this.gbClient.Text = "Настройки запуска клиента";
            // 
            // cbtabletMode
            // 
            this.cbtabletMode.AutoSize = true;
            this.cbtabletMode.Location = new System.Drawing.Point(200, 16);
            this.cbtabletMode.Name = "cbtabletMode";
            this.cbtabletMode.Size = new System.Drawing.Size(71, 17);
            this.cbtabletMode.TabIndex = 13;
            this.cbtabletMode.Text = "Планшет";
            this.cbtabletMode.UseVisualStyleBackColor = true;
            this.cbtabletMode.CheckedChanged += new System.EventHandler(this.cbtabletMode_CheckedChanged);
            // 
            // cbSimpleMode
            // 
            this.cbSimpleMode.AutoSize = true;
            this.cbSimpleMode.Location = new System.Drawing.Point(6, 19);
            this.cbSimpleMode.Name = "cbSimpleMode";
            this.cbSimpleMode.Size = new System.Drawing.Size(174, 17);
            this.cbSimpleMode.TabIndex = 5;
            this.cbSimpleMode.Text = "Упрощенный режим запуска";
            this.cbSimpleMode.UseVisualStyleBackColor = true;
            this.cbSimpleMode.CheckedChanged += new System.EventHandler(this.cbSimpleMode_CheckedChanged);
            // 
            // tbDefaultRepeatPassword
            // 
            this.tbDefaultRepeatPassword.Location = new System.Drawing.Point(121, 99);
            this.tbDefaultRepeatPassword.Name = "tbDefaultRepeatPassword";
            this.tbDefaultRepeatPassword.PasswordChar = '*';
            this.tbDefaultRepeatPassword.Size = new System.Drawing.Size(199, 20);
            this.tbDefaultRepeatPassword.TabIndex = 12;
            this.tbDefaultRepeatPassword.TextChanged += new System.EventHandler(this.tbDefaultRepeatPassword_TextChanged);
            // 
            // lbUser
            // 
            this.lbUser.AutoSize = true;
            this.lbUser.Location = new System.Drawing.Point(6, 45);
            this.lbUser.Name = "lbUser";
            this.lbUser.Size = new System.Drawing.Size(80, 13);
            this.lbUser.TabIndex = 7;
            this.lbUser.Text = "Пользователь";
            // 
            // tbDefaultPasword
            // 
            this.tbDefaultPasword.Location = new System.Drawing.Point(121, 70);
            this.tbDefaultPasword.Name = "tbDefaultPasword";
            this.tbDefaultPasword.PasswordChar = '*';
            this.tbDefaultPasword.Size = new System.Drawing.Size(199, 20);
            this.tbDefaultPasword.TabIndex = 11;
            this.tbDefaultPasword.TextChanged += new System.EventHandler(this.tbDefaultPasword_TextChanged);
            // 
            // lbPassword
            // 
            this.lbPassword.AutoSize = true;
            this.lbPassword.Location = new System.Drawing.Point(6, 73);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(45, 13);
            this.lbPassword.TabIndex = 9;
            this.lbPassword.Text = "Пароль";
            // 
            // tbdefaultUser
            // 
            this.tbdefaultUser.Location = new System.Drawing.Point(121, 42);
            this.tbdefaultUser.Name = "tbdefaultUser";
            this.tbdefaultUser.Size = new System.Drawing.Size(199, 20);
            this.tbdefaultUser.TabIndex = 10;
            this.tbdefaultUser.TextChanged += new System.EventHandler(this.tbdefaultUser_TextChanged);
            // 
            // lbRepeatPassword
            // 
            this.lbRepeatPassword.AutoSize = true;
            this.lbRepeatPassword.Location = new System.Drawing.Point(6, 102);
            this.lbRepeatPassword.Name = "lbRepeatPassword";
            this.lbRepeatPassword.Size = new System.Drawing.Size(100, 13);
            this.lbRepeatPassword.TabIndex = 8;
            this.lbRepeatPassword.Text = "Повторите пароль";
            // 
            // tbAlnezaPortName
            // 
            this.tbAlnezaPortName.BackColor = System.Drawing.SystemColors.Window;
            this.tbAlnezaPortName.Location = new System.Drawing.Point(256, 137);
            this.tbAlnezaPortName.Name = "tbAlnezaPortName";
            this.tbAlnezaPortName.Size = new System.Drawing.Size(188, 20);
            this.tbAlnezaPortName.TabIndex = 4;
            this.tbAlnezaPortName.Visible = false;
            this.tbAlnezaPortName.TextChanged += new System.EventHandler(this.tbAlnezaPortName_TextChanged);
            // 
            // tbVelraTroName
            // 
            this.tbVelraTroName.BackColor = System.Drawing.SystemColors.Window;
            this.tbVelraTroName.Location = new System.Drawing.Point(22, 137);
            this.tbVelraTroName.Name = "tbVelraTroName";
            this.tbVelraTroName.Size = new System.Drawing.Size(192, 20);
            this.tbVelraTroName.TabIndex = 3;
            this.tbVelraTroName.Visible = false;
            this.tbVelraTroName.TextChanged += new System.EventHandler(this.tbVelraTroName_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(253, 121);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Порт";
            this.label2.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 121);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Имя сервера";
            this.label1.Visible = false;
            // 
            // bSelectFolder
            // 
            this.bSelectFolder.Location = new System.Drawing.Point(369, 83);
            this.bSelectFolder.Name = "bSelectFolder";
            this.bSelectFolder.Size = new System.Drawing.Size(75, 22);
            this.bSelectFolder.TabIndex = 1;
            this.bSelectFolder.Text = "Выбрать";
            this.bSelectFolder.UseVisualStyleBackColor = true;
            this.bSelectFolder.Click += new System.EventHandler(this.bSelectFolder_Click);
            // 
            // tbPath
            // 
            this.tbPath.Location = new System.Drawing.Point(22, 85);
            this.tbPath.Name = "tbPath";
            this.tbPath.Size = new System.Drawing.Size(341, 20);
            this.tbPath.TabIndex = 0;
            this.tbPath.TextChanged += new System.EventHandler(this.tbPath_TextChanged);
            // 
            // ComponentsStep
            // 
            this.ComponentsStep.BindingImage = global::Setup.Properties.Resources.banner1;
            this.ComponentsStep.Controls.Add(this.labelProperties);
            this.ComponentsStep.Controls.Add(this.treeViewComponents);
            this.ComponentsStep.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ComponentsStep.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ComponentsStep.Location = new System.Drawing.Point(0, 0);
            this.ComponentsStep.Name = "ComponentsStep";
            this.ComponentsStep.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.ComponentsStep.Size = new System.Drawing.Size(523, 363);
            this.ComponentsStep.Subtitle = "Выбор компонентов для установки";
            this.ComponentsStep.Title = "Выбор компонентов";
            // 
            // labelProperties
            // 
            this.labelProperties.Location = new System.Drawing.Point(264, 43);
            this.labelProperties.Name = "labelProperties";
            this.labelProperties.Size = new System.Drawing.Size(247, 317);
            this.labelProperties.TabIndex = 1;
            // 
            // treeViewComponents
            // 
            this.treeViewComponents.CheckBoxes = true;
            this.treeViewComponents.Location = new System.Drawing.Point(3, 43);
            this.treeViewComponents.Name = "treeViewComponents";
            this.treeViewComponents.Size = new System.Drawing.Size(255, 317);
            this.treeViewComponents.TabIndex = 0;
            this.treeViewComponents.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewComponents_BeforeCheck);
            this.treeViewComponents.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewComponents_AfterCheck);
            this.treeViewComponents.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewComponents_AfterSelect);
            // 
            // dbStep
            // 
            this.dbStep.BindingImage = global::Setup.Properties.Resources.banner1;
            this.dbStep.Controls.Add(this.groupBox3);
            this.dbStep.Controls.Add(this.bTestConnection);
            this.dbStep.Controls.Add(this.cbDbName);
            this.dbStep.Controls.Add(this.cbServer);
            this.dbStep.Controls.Add(this.groupBox2);
            this.dbStep.Controls.Add(this.tbDbRecycler);
            this.dbStep.Controls.Add(this.tbDbname);
            this.dbStep.Controls.Add(this.label6);
            this.dbStep.Controls.Add(this.tbServer);
            this.dbStep.Controls.Add(this.label4);
            this.dbStep.Controls.Add(this.label5);
            this.dbStep.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dbStep.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dbStep.Location = new System.Drawing.Point(0, 0);
            this.dbStep.Name = "dbStep";
            this.dbStep.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.dbStep.Size = new System.Drawing.Size(523, 363);
            this.dbStep.Subtitle = "Настройки установки базы данных";
            this.dbStep.Title = "Настройки БД";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.bShowPassword);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Controls.Add(this.label12);
            this.groupBox3.Controls.Add(this.tbDBPassword);
            this.groupBox3.Controls.Add(this.tbDBUserName);
            this.groupBox3.Controls.Add(this.rbSQL);
            this.groupBox3.Controls.Add(this.rbDomain);
            this.groupBox3.Location = new System.Drawing.Point(16, 228);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(464, 116);
            this.groupBox3.TabIndex = 12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Параметры подключения к БД";
            // 
            // bShowPassword
            // 
            this.bShowPassword.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bShowPassword.BackgroundImage")));
            this.bShowPassword.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.bShowPassword.Location = new System.Drawing.Point(310, 78);
            this.bShowPassword.Name = "bShowPassword";
            this.bShowPassword.Size = new System.Drawing.Size(22, 22);
            this.bShowPassword.TabIndex = 5;
            this.bShowPassword.UseVisualStyleBackColor = true;
            this.bShowPassword.Click += new System.EventHandler(this.bShowPassword_Click);
            this.bShowPassword.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bShowPassword_MouseDown);
            this.bShowPassword.MouseUp += new System.Windows.Forms.MouseEventHandler(this.bShowPassword_MouseUp);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(10, 82);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(45, 13);
            this.label13.TabIndex = 4;
            this.label13.Text = "Пароль";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 56);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(103, 13);
            this.label12.TabIndex = 3;
            this.label12.Text = "Имя пользователя";
            // 
            // tbDBPassword
            // 
            this.tbDBPassword.Location = new System.Drawing.Point(126, 79);
            this.tbDBPassword.Name = "tbDBPassword";
            this.tbDBPassword.Size = new System.Drawing.Size(185, 20);
            this.tbDBPassword.TabIndex = 2;
            this.tbDBPassword.TextChanged += new System.EventHandler(this.tbDBPassword_TextChanged);
            // 
            // tbDBUserName
            // 
            this.tbDBUserName.Location = new System.Drawing.Point(126, 53);
            this.tbDBUserName.Name = "tbDBUserName";
            this.tbDBUserName.Size = new System.Drawing.Size(206, 20);
            this.tbDBUserName.TabIndex = 2;
            this.tbDBUserName.TextChanged += new System.EventHandler(this.tbDBUserName_TextChanged);
            // 
            // rbSQL
            // 
            this.rbSQL.AutoSize = true;
            this.rbSQL.Location = new System.Drawing.Point(210, 20);
            this.rbSQL.Name = "rbSQL";
            this.rbSQL.Size = new System.Drawing.Size(206, 17);
            this.rbSQL.TabIndex = 1;
            this.rbSQL.Text = "Проверка подлинности SQL сервер";
            this.rbSQL.UseVisualStyleBackColor = true;
            this.rbSQL.CheckedChanged += new System.EventHandler(this.rbSQL_CheckedChanged);
            // 
            // rbDomain
            // 
            this.rbDomain.AutoSize = true;
            this.rbDomain.Location = new System.Drawing.Point(7, 20);
            this.rbDomain.Name = "rbDomain";
            this.rbDomain.Size = new System.Drawing.Size(190, 17);
            this.rbDomain.TabIndex = 0;
            this.rbDomain.Text = "Проверка подлинности Windows";
            this.rbDomain.UseVisualStyleBackColor = true;
            this.rbDomain.CheckedChanged += new System.EventHandler(this.rbDomain_CheckedChanged);
            // 
            // bTestConnection
            // 
            this.bTestConnection.Location = new System.Drawing.Point(250, 199);
            this.bTestConnection.Name = "bTestConnection";
            this.bTestConnection.Size = new System.Drawing.Size(188, 23);
            this.bTestConnection.TabIndex = 11;
            this.bTestConnection.Text = "Тестировать соединение";
            this.bTestConnection.UseVisualStyleBackColor = true;
            this.bTestConnection.Click += new System.EventHandler(this.bTestConnection_Click);
            // 
            // cbDbName
            // 
            this.cbDbName.FormattingEnabled = true;
            this.cbDbName.Location = new System.Drawing.Point(122, 164);
            this.cbDbName.Name = "cbDbName";
            this.cbDbName.Size = new System.Drawing.Size(45, 21);
            this.cbDbName.TabIndex = 10;
            this.cbDbName.Visible = false;
            // 
            // cbServer
            // 
            this.cbServer.FormattingEnabled = true;
            this.cbServer.Location = new System.Drawing.Point(16, 128);
            this.cbServer.Name = "cbServer";
            this.cbServer.Size = new System.Drawing.Size(192, 21);
            this.cbServer.TabIndex = 10;
            this.cbServer.DropDown += new System.EventHandler(this.cbServer_DropDown);
            this.cbServer.SelectedIndexChanged += new System.EventHandler(this.cbServer_SelectedIndexChanged);
            this.cbServer.TextChanged += new System.EventHandler(this.cbServer_TextChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbMSSQL);
            this.groupBox2.Controls.Add(this.rbAccess);
            this.groupBox2.Location = new System.Drawing.Point(16, 55);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(464, 52);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Тип базы данных";
            // 
            // rbMSSQL
            // 
            this.rbMSSQL.AutoSize = true;
            this.rbMSSQL.Location = new System.Drawing.Point(196, 23);
            this.rbMSSQL.Name = "rbMSSQL";
            this.rbMSSQL.Size = new System.Drawing.Size(99, 17);
            this.rbMSSQL.TabIndex = 1;
            this.rbMSSQL.TabStop = true;
            this.rbMSSQL.Text = "MS SQL Server";
            this.rbMSSQL.UseVisualStyleBackColor = true;
            this.rbMSSQL.CheckedChanged += new System.EventHandler(this.rbMSSQL_CheckedChanged);
            // 
            // rbAccess
            // 
            this.rbAccess.AutoSize = true;
            this.rbAccess.Enabled = false;
            this.rbAccess.Location = new System.Drawing.Point(14, 23);
            this.rbAccess.Name = "rbAccess";
            this.rbAccess.Size = new System.Drawing.Size(79, 17);
            this.rbAccess.TabIndex = 0;
            this.rbAccess.TabStop = true;
            this.rbAccess.Text = "MS Access";
            this.rbAccess.UseVisualStyleBackColor = true;
            this.rbAccess.CheckedChanged += new System.EventHandler(this.rbAccess_CheckedChanged);
            // 
            // tbDbRecycler
            // 
            this.tbDbRecycler.BackColor = System.Drawing.SystemColors.Window;
            this.tbDbRecycler.Enabled = false;
            this.tbDbRecycler.Location = new System.Drawing.Point(250, 172);
            this.tbDbRecycler.Name = "tbDbRecycler";
            this.tbDbRecycler.Size = new System.Drawing.Size(188, 20);
            this.tbDbRecycler.TabIndex = 8;
            this.tbDbRecycler.Visible = false;
            this.tbDbRecycler.TextChanged += new System.EventHandler(this.tbDbRecycler_TextChanged);
            this.tbDbRecycler.VisibleChanged += new System.EventHandler(this.tbDbname_VisibleChanged);
            // 
            // tbDbname
            // 
            this.tbDbname.BackColor = System.Drawing.SystemColors.Window;
            this.tbDbname.Enabled = false;
            this.tbDbname.Location = new System.Drawing.Point(250, 128);
            this.tbDbname.Name = "tbDbname";
            this.tbDbname.Size = new System.Drawing.Size(188, 20);
            this.tbDbname.TabIndex = 8;
            this.tbDbname.Visible = false;
            this.tbDbname.TextChanged += new System.EventHandler(this.tbDbname_TextChanged);
            this.tbDbname.VisibleChanged += new System.EventHandler(this.tbDbname_VisibleChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(247, 156);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(156, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Имя базы данных \"Корзины\"";
            // 
            // tbServer
            // 
            this.tbServer.BackColor = System.Drawing.SystemColors.Window;
            this.tbServer.Enabled = false;
            this.tbServer.Location = new System.Drawing.Point(23, 161);
            this.tbServer.Name = "tbServer";
            this.tbServer.Size = new System.Drawing.Size(34, 20);
            this.tbServer.TabIndex = 7;
            this.tbServer.Visible = false;
            this.tbServer.TextChanged += new System.EventHandler(this.tbServer_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(247, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Имя базы данных";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 112);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(93, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Имя сервера БД";
            // 
            // stepAutoUpdate
            // 
            this.stepAutoUpdate.BindingImage = global::Setup.Properties.Resources.banner1;
            this.stepAutoUpdate.Controls.Add(this.cbInstallServices);
            this.stepAutoUpdate.Controls.Add(this.dataGridView1);
            this.stepAutoUpdate.Controls.Add(this.bDefaultAutoUpdateSettings);
            this.stepAutoUpdate.Controls.Add(this.tbInstallerPath);
            this.stepAutoUpdate.Controls.Add(this.tbRepeatPassword);
            this.stepAutoUpdate.Controls.Add(this.tbPassword);
            this.stepAutoUpdate.Controls.Add(this.tbUser);
            this.stepAutoUpdate.Controls.Add(this.label11);
            this.stepAutoUpdate.Controls.Add(this.label10);
            this.stepAutoUpdate.Controls.Add(this.tbDomain);
            this.stepAutoUpdate.Controls.Add(this.label9);
            this.stepAutoUpdate.Controls.Add(this.label8);
            this.stepAutoUpdate.Controls.Add(this.label7);
            this.stepAutoUpdate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepAutoUpdate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.stepAutoUpdate.Location = new System.Drawing.Point(0, 0);
            this.stepAutoUpdate.Name = "stepAutoUpdate";
            this.stepAutoUpdate.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.stepAutoUpdate.Size = new System.Drawing.Size(523, 363);
            this.stepAutoUpdate.Subtitle = "Настройка параметров применяемых при автообновлении клиента";
            this.stepAutoUpdate.Title = "Настройка автообновления";
            // 
            // dataGridView1
            // 
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnDomain,
            this.ColumnUser,
            this.ColumnPassword});
            this.dataGridView1.Location = new System.Drawing.Point(27, 167);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersWidth = 20;
            this.dataGridView1.Size = new System.Drawing.Size(453, 109);
            this.dataGridView1.TabIndex = 10;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // ColumnDomain
            // 
            this.ColumnDomain.DataPropertyName = "Domain";
            this.ColumnDomain.HeaderText = "Домен";
            this.ColumnDomain.Name = "ColumnDomain";
            this.ColumnDomain.Width = 120;
            // 
            // ColumnUser
            // 
            this.ColumnUser.DataPropertyName = "User";
            this.ColumnUser.HeaderText = "Пользователь";
            this.ColumnUser.Name = "ColumnUser";
            this.ColumnUser.Width = 120;
            // 
            // ColumnPassword
            // 
            this.ColumnPassword.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnPassword.DataPropertyName = "Password";
            this.ColumnPassword.HeaderText = "Пароль";
            this.ColumnPassword.Name = "ColumnPassword";
            // 
            // bDefaultAutoUpdateSettings
            // 
            this.bDefaultAutoUpdateSettings.Location = new System.Drawing.Point(358, 57);
            this.bDefaultAutoUpdateSettings.Name = "bDefaultAutoUpdateSettings";
            this.bDefaultAutoUpdateSettings.Size = new System.Drawing.Size(122, 23);
            this.bDefaultAutoUpdateSettings.TabIndex = 8;
            this.bDefaultAutoUpdateSettings.Text = "Использовать настройки сервера";
            this.bDefaultAutoUpdateSettings.UseVisualStyleBackColor = true;
            this.bDefaultAutoUpdateSettings.Visible = false;
            this.bDefaultAutoUpdateSettings.Click += new System.EventHandler(this.bDefaultAutoUpdateSettings_Click);
            // 
            // tbInstallerPath
            // 
            this.tbInstallerPath.Location = new System.Drawing.Point(139, 282);
            this.tbInstallerPath.Name = "tbInstallerPath";
            this.tbInstallerPath.Size = new System.Drawing.Size(199, 20);
            this.tbInstallerPath.TabIndex = 7;
            this.tbInstallerPath.TextChanged += new System.EventHandler(this.tbInstallerPath_TextChanged);
            this.tbInstallerPath.Validating += new System.ComponentModel.CancelEventHandler(this.tbRepeatPassword_Validating);
            // 
            // tbRepeatPassword
            // 
            this.tbRepeatPassword.Location = new System.Drawing.Point(139, 138);
            this.tbRepeatPassword.Name = "tbRepeatPassword";
            this.tbRepeatPassword.PasswordChar = '*';
            this.tbRepeatPassword.Size = new System.Drawing.Size(199, 20);
            this.tbRepeatPassword.TabIndex = 6;
            this.tbRepeatPassword.TextChanged += new System.EventHandler(this.tbRepeatPassword_TextChanged);
            this.tbRepeatPassword.Validating += new System.ComponentModel.CancelEventHandler(this.tbRepeatPassword_Validating);
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(139, 111);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(199, 20);
            this.tbPassword.TabIndex = 5;
            this.tbPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
            // 
            // tbUser
            // 
            this.tbUser.Location = new System.Drawing.Point(139, 83);
            this.tbUser.Name = "tbUser";
            this.tbUser.Size = new System.Drawing.Size(199, 20);
            this.tbUser.TabIndex = 4;
            this.tbUser.TextChanged += new System.EventHandler(this.tbUser_TextChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(26, 285);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(109, 13);
            this.label11.TabIndex = 2;
            this.label11.Text = "Путь к установщику";
            this.label11.Click += new System.EventHandler(this.label10_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(26, 141);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 13);
            this.label10.TabIndex = 2;
            this.label10.Text = "Повторите пароль";
            this.label10.Click += new System.EventHandler(this.label10_Click);
            // 
            // tbDomain
            // 
            this.tbDomain.Location = new System.Drawing.Point(139, 55);
            this.tbDomain.Name = "tbDomain";
            this.tbDomain.Size = new System.Drawing.Size(199, 20);
            this.tbDomain.TabIndex = 3;
            this.tbDomain.TextChanged += new System.EventHandler(this.tbDomain_TextChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(24, 114);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(45, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "Пароль";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(24, 86);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(80, 13);
            this.label8.TabIndex = 1;
            this.label8.Text = "Пользователь";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(24, 58);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(42, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Домен";
            // 
            // stepBeforeInstall
            // 
            this.stepBeforeInstall.BindingImage = global::Setup.Properties.Resources.banner1;
            this.stepBeforeInstall.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepBeforeInstall.ForeColor = System.Drawing.SystemColors.ControlText;
            this.stepBeforeInstall.Location = new System.Drawing.Point(0, 0);
            this.stepBeforeInstall.Name = "stepBeforeInstall";
            this.stepBeforeInstall.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.stepBeforeInstall.Size = new System.Drawing.Size(523, 363);
            this.stepBeforeInstall.Subtitle = "";
            this.stepBeforeInstall.Title = "Все готово к установке";
            // 
            // stepInstall
            // 
            this.stepInstall.BindingImage = global::Setup.Properties.Resources.banner1;
            this.stepInstall.Controls.Add(this.labelReportProgress1);
            this.stepInstall.Controls.Add(this.viewState);
            this.stepInstall.Controls.Add(this.labelReportProgress);
            this.stepInstall.Controls.Add(this.progressBar);
            this.stepInstall.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stepInstall.ForeColor = System.Drawing.SystemColors.ControlText;
            this.stepInstall.Location = new System.Drawing.Point(0, 0);
            this.stepInstall.Name = "stepInstall";
            this.stepInstall.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.stepInstall.Size = new System.Drawing.Size(523, 363);
            this.stepInstall.Subtitle = "Установка приложения";
            this.stepInstall.Title = "Установка";
            // 
            // labelReportProgress1
            // 
            this.labelReportProgress1.Location = new System.Drawing.Point(12, 117);
            this.labelReportProgress1.Name = "labelReportProgress1";
            this.labelReportProgress1.Size = new System.Drawing.Size(468, 23);
            this.labelReportProgress1.TabIndex = 3;
            // 
            // viewState
            // 
            this.viewState.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.viewState.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.viewState.HideSelection = false;
            this.viewState.Location = new System.Drawing.Point(15, 145);
            this.viewState.Name = "viewState";
            this.viewState.ShowItemToolTips = true;
            this.viewState.Size = new System.Drawing.Size(496, 215);
            this.viewState.SmallImageList = this.imageList2;
            this.viewState.TabIndex = 2;
            this.viewState.UseCompatibleStateImageBehavior = false;
            this.viewState.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "";
            this.columnHeader1.Width = 445;
            // 
            // labelReportProgress
            // 
            this.labelReportProgress.Location = new System.Drawing.Point(12, 87);
            this.labelReportProgress.Name = "labelReportProgress";
            this.labelReportProgress.Size = new System.Drawing.Size(468, 23);
            this.labelReportProgress.TabIndex = 1;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(12, 53);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(499, 23);
            this.progressBar.TabIndex = 0;
            // 
            // finishStep1
            // 
            this.finishStep1.BindingImage = global::Setup.Properties.Resources.banner;
            this.finishStep1.Controls.Add(this.label3);
            this.finishStep1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.finishStep1.Location = new System.Drawing.Point(0, 0);
            this.finishStep1.Name = "finishStep1";
            this.finishStep1.Size = new System.Drawing.Size(492, 312);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(211, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(254, 79);
            this.label3.TabIndex = 0;
            this.label3.Text = "Установка завершена, нажмите \"Завершить\" для завершения";
            // 
            // cbInstallServices
            // 
            this.cbInstallServices.AutoSize = true;
            this.cbInstallServices.Location = new System.Drawing.Point(27, 318);
            this.cbInstallServices.Name = "cbInstallServices";
            this.cbInstallServices.Size = new System.Drawing.Size(211, 17);
            this.cbInstallServices.TabIndex = 11;
            this.cbInstallServices.Text = "Установить сервис автообновления";
            this.cbInstallServices.UseVisualStyleBackColor = true;
            this.cbInstallServices.CheckedChanged += new System.EventHandler(this.cbInstallServices_CheckedChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(523, 403);
            this.Controls.Add(this.wizardControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Установка Alneza";
            this.installTypeStep.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.stepSelectFolder.ResumeLayout(false);
            this.stepSelectFolder.PerformLayout();
            this.gbClient.ResumeLayout(false);
            this.gbClient.PerformLayout();
            this.ComponentsStep.ResumeLayout(false);
            this.dbStep.ResumeLayout(false);
            this.dbStep.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.stepAutoUpdate.ResumeLayout(false);
            this.stepAutoUpdate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.stepInstall.ResumeLayout(false);
            this.finishStep1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private WizardControl wizardControl1;
        private StartStep startStep1;
        private IntermediateStep ComponentsStep;
        private System.Windows.Forms.TreeView treeViewComponents;
        private System.Windows.Forms.ImageList imageList1;
        private IntermediateStep stepSelectFolder;
        private System.Windows.Forms.Button bSelectFolder;
        private System.Windows.Forms.TextBox tbPath;
        private System.Windows.Forms.Label labelProperties;
        private System.Windows.Forms.TextBox tbAlnezaPortName;
        private System.Windows.Forms.TextBox tbVelraTroName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private IntermediateStep stepInstall;
        private System.Windows.Forms.ProgressBar progressBar;
        private IntermediateStep stepBeforeInstall;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Label labelReportProgress;
        private FinishStep finishStep1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListView viewState;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ImageList imageList2;
        private IntermediateStep installTypeStep;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rUpdate;
        private System.Windows.Forms.RadioButton rNew;
        private IntermediateStep dbStep;
        private System.Windows.Forms.TextBox tbDbname;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbMSSQL;
        private System.Windows.Forms.RadioButton rbAccess;
        private System.Windows.Forms.ComboBox cbDbName;
        private System.Windows.Forms.ComboBox cbServer;
        private System.Windows.Forms.TextBox tbDbRecycler;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button bTestConnection;
        private IntermediateStep stepAutoUpdate;
        private System.Windows.Forms.TextBox tbRepeatPassword;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.TextBox tbUser;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tbDomain;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbInstallerPath;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox cbSimpleMode;
        private System.Windows.Forms.TextBox tbDefaultRepeatPassword;
        private System.Windows.Forms.TextBox tbDefaultPasword;
        private System.Windows.Forms.TextBox tbdefaultUser;
        private System.Windows.Forms.Label lbRepeatPassword;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.Label lbUser;
        private System.Windows.Forms.GroupBox gbClient;
        private System.Windows.Forms.CheckBox cbupdateMetadata;
        private System.Windows.Forms.CheckBox cbUIpdateData;
        private System.Windows.Forms.CheckBox cbtabletMode;
        private System.Windows.Forms.Button bDefaultAutoUpdateSettings;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDomain;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPassword;
        private System.Windows.Forms.CheckBox cbForceUpdate;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button bShowPassword;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox tbDBPassword;
        private System.Windows.Forms.TextBox tbDBUserName;
        private System.Windows.Forms.RadioButton rbSQL;
        private System.Windows.Forms.RadioButton rbDomain;
        private System.Windows.Forms.Label labelReportProgress1;
        private System.Windows.Forms.CheckBox cbInstallServices;
    }
}
