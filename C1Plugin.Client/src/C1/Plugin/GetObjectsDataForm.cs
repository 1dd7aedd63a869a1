/*
 * Shows a small dialog where the user types an item code and picks either the semi-finished or the
 * order option, then asks C1ImportHelper to fetch the matching objects and closes. The other
 * helpers support importing. GetObject takes the chapter that GetChapter derives from an imported
 * object's group code, or from the letters of its code. It then either finds an existing row with
 * the same Code in that chapter or creates and saves a new one, and reports through needCheckIn
 * whether the row was checked out or created. CompareConstructorSostav compares two link lists by
 * their component children, and GetCount sizes an imported object tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BaseControls;
using Calculation.Database;
using Calculation.Service;
using Calculation.Controls;
using Service;
using Alneza;
using C1Common;
using DevExpress.XtraEditors;

namespace C1.Plugin
{
	public class GetObjectsDataForm : IxsafenForm
	{
		private IxsafenPanel ixsafenPanel1;
		private Calculation.BaseControls.IxsafenButton bGet;
		private RadioGroup radioGroup1;
		private LabelControl labelControl1;
		private TextEdit tbIzdelie;

		/// <summary>
		/// Maps an object code to its CenaData; GetObject writes an entry for each row it creates.
		/// </summary>
		private Dictionary<string, CenaData> codes = null;
		private System.ComponentModel.IContainer components = null;
		public GetObjectsDataForm()
		{
			InitializeComponent();
		}

		#region Свойства
		public string Code
		{
			get
			{
				return tbIzdelie.Text;
			}
			set
			{
				tbIzdelie.Text = value;
			}
		}

		public bool Zakaz
		{
			get
			{
				// Index 1 is the second radio item, "Заказ"; index 0 or no selection (-1) reads as
				// false.
				return radioGroup1.SelectedIndex == 1;
			}
			set
			{
				if (value)
					radioGroup1.SelectedIndex = 1;
				else
					radioGroup1.SelectedIndex = 0;
			}
		}
		#endregion

		private void bGet_Click(object sender, EventArgs e)
		{
			// Only a null dictionary lets the import run.
			if (codes != null)
				return;

			C1ImportHelper imp = new C1ImportHelper();
			// Sends just the one typed code; the order flag comes from the second radio item being
			// selected.
			imp.Get1CObjects(new string[] { tbIzdelie.Text }, radioGroup1.SelectedIndex == 1, true, true);

			Close();
		}

		public void UpdateC1Objects()
		{

		}

		/// <summary>
		/// Проверяет совпадают ли составы. Нужно для того чтобы узнать создавать ли новую версию или обновить 
		/// </summary>
		public static bool CompareConstructorSostav(LinkList oldList, LinkList newList)
		{
			// Only links whose child chapter lies under "AllPocup" or "Izdelie" are compared; all
			// other links are ignored on both sides.
			bool equ = true;
			LinkList oldDetList = new LinkList();

			foreach (Link item in oldList)
				if (item.ChildChapter.IsChildOf("AllPocup") || item.ChildChapter.IsChildOf("Izdelie"))
					oldDetList.Add(item);

			LinkList newDetList = new LinkList();

			foreach (Link item in newList)
				if (item.ChildChapter.IsChildOf("AllPocup") || item.ChildChapter.IsChildOf("Izdelie"))
					newDetList.Add(item);

			// Each old component must appear among the new ones with the same child row, and its
			// first match must have the same Kolvo.
			foreach (Link link in oldDetList)
			{
				LinkList newLinks = newDetList.FindByChildRowId(link.ChildRowId);
				if ((newLinks.Count == 0) || ((newLinks[0] as Link)["Kolvo"] != link["Kolvo"]))
				{
					return false;
				}
			}

			// The reverse pass only checks presence, catching components added in the new list;
			// two empty filtered lists compare as equal.
			foreach (Link link in newDetList)
			{
				LinkList oldLinks = oldDetList.FindByChildRowId(link.ChildRowId);
				if ((oldLinks.Count == 0))
				{
					return false;
				}
			}
			return equ;
		}

		/// <summary>
		/// Counts every descendant reached through Childs and AnalogsList, but not obj itself. For
		/// example, a root with children A and B, where A has one analog, gives 1 + 1 for A plus 1
		/// for B, which is 3.
		/// </summary>
		private int GetCount(DObject obj)
		{
			int count = 0;

			foreach (DObject dObject in obj.Childs)
			{
				count++;

				count += GetCount(dObject);
			}
			foreach (DObject dObject in obj.AnalogsList)
			{
				count++;

				count += GetCount(dObject);
			}

			return count;
		}

		private ObjectBase GetObject(DObject c1obj, out bool needCheckIn, bool createObject)
		{
			string code = (string)c1obj.GetValue("Code");
			DateTime time = IxsafenDateTime.MinValue;
			BaseChapter baseChapter = GetChapter(c1obj);
			ObjectBase res = null;
			needCheckIn = false;
			if (baseChapter != null)
			{

				bool createVersion = false;

				// Looks up an existing row by its Code string within the chapter's element type
				// and part.
				res = QueryCommands.GetBaseRow("Code", (baseChapter as Chapter).ChapterElement.Type, PropertyType.String_, code, baseChapter.Part.Id);

				if (res != null)
				{
					if (!createVersion)
						if (res.UserId == 0)
						{
							res = DatabaseHelper.Connector.CheckOut(res);
							needCheckIn = true;
						}
				}

				if (res == null)
				{
					res = baseChapter.CreateObject();
					res.CreationTime = time;

					CenaData codeData = new CenaData();

					ObjectHelper.SetProperty(res as Row, "Code", code);

					string name = c1obj.GetValue("Name").ToString();
					int index = name.IndexOf(" СБ ");

					string designation = "";
					string newName = name;
					// Assemblies and parts have their name split into a designation and a plain
					// name. For example, "АБВ.123 СБ Корпус" has " СБ " at index 7, so the
					// designation is "АБВ.123 СБ" (later "АБВ.123СБ") and the name is "Корпус".
					if (((baseChapter.ProductId == GuidHelper.Sb) || (baseChapter.ProductId == GuidHelper.Det)))
					{
						if (index != -1)
						{
							designation = name.Substring(0, index + 3);
							newName = name.Substring(index + 4, (name.Length - (index + 4)));
						}
						else
						{
							// Without " СБ ", the name is split at the first space, and only when
							// the character before it is a digit; "ДЕТ-12 Втулка" gives "ДЕТ-12"
							// and "Втулка".
							index = name.IndexOf(" ");
							if (index != -1)
							{
								if (Char.IsNumber(name[index - 1]))
								{
									designation = name.Substring(0, index);
									newName = name.Substring(index + 1, (name.Length - (index + 1)));
								}
							}
						}
					}
					designation = designation.Replace(" ", "");

					ObjectHelper.SetProperty(res as Row, "Name", newName);
					// The designation is stored only when the row's Description already holds a
					// non-null value.
					if ((res as Row)["Description"] != null)
					{
						ObjectHelper.SetProperty(res as Row, "Description", designation);
					}

					ObjectHelper.SetProperty(res as Row, "Ed_Izm", c1obj.GetValue("EdIzm"));

					res = DatabaseHelper.Connector.CreateRow(res, true);

					codeData.Code = code;
					codeData.ObjectId = Guid.Empty;
					codes[code] = codeData;

					needCheckIn = true;
				}
				if (createVersion)
				{
					ObjectCreateOptions options = new ObjectCreateOptions(false, false, false);
					options.Time = time;
					options.Edit = true;
					res = DatabaseHelper.Connector.CreateVersion(res, options);

					CenaData codeData = new CenaData();
					codeData.Code = code;
					codeData.ObjectId = res.ObjectId;

					codes[code] = codeData;


					needCheckIn = true;
				}

			}
			return res;
		}

		private BaseChapter GetChapter(DObject obj)
		{
			string groupCode = (string)obj.GetValue("GroupCode");
			string code = (string)obj.GetValue("Code");
			string name = (string)obj.GetValue("Name");
			Guid groupGuid = GuidHelper.VspomogMater;

			// A null group code also passes this test, and the switch then takes the default
			// branch.
			if (groupCode != string.Empty)
			{
				//take Groupcode from export file
				switch (groupCode)
				{
					case "ПФ":
						if (name.Contains(" СБ "))
							groupGuid = GuidHelper.Sb;
						else
							groupGuid = GuidHelper.Det;
						break;
					case "Б":
						groupGuid = GuidHelper.VspomogMater;
						break;
					case "А":
						groupGuid = GuidHelper.OsnMater;
						break;
					case "В":
						groupGuid = GuidHelper.Pocup;
						break;
					case "000000031":
					case "000000054":
						groupGuid = GuidHelper.Zakaz;
						break;
					default://just id that we have no such group in our databse
						groupGuid = GuidHelper.VspomogMater;
						break;
				}
			}
			else
			{
				// The fallback checks run in order, so the last match wins; a code containing both
				// "ПФ" and "В" ends up as Pocup.
				if (code != null)
				{
					if (code.Contains("ПФ"))
					{
						if (name.Contains(" СБ "))
							groupGuid = GuidHelper.Sb;
						else
							groupGuid = GuidHelper.Det;
					}
					if (code.Contains("Б"))
						groupGuid = GuidHelper.VspomogMater;

					if (code.Contains("А"))
						groupGuid = GuidHelper.OsnMater;

					if (code.Contains("В"))
						groupGuid = GuidHelper.Pocup;
				}
			}
			// A chapter is returned only for a non-empty group Guid, looked up in the active part
			// of the schema.
			if (groupGuid != Guid.Empty)
				return DataSchema.Instance.ActivePart.FindChapter(groupGuid);

			return null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
			this.radioGroup1 = new DevExpress.XtraEditors.RadioGroup();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.tbIzdelie = new DevExpress.XtraEditors.TextEdit();
			this.bGet = new Calculation.BaseControls.IxsafenButton();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
			this.ixsafenPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbIzdelie.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.radioGroup1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// ixsafenPanel1
			// 
			this.ixsafenPanel1.Controls.Add(this.radioGroup1);
			this.ixsafenPanel1.Controls.Add(this.labelControl1);
			this.ixsafenPanel1.Controls.Add(this.tbIzdelie);
			this.ixsafenPanel1.Controls.Add(this.bGet);
			this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel1.Name = "ixsafenPanel1";
			this.ixsafenPanel1.Size = new System.Drawing.Size(227, 183);
			this.ixsafenPanel1.TabIndex = 0;
			// 
			// bGet
			// 
			this.bGet.Location = new System.Drawing.Point(97, 133);
			this.bGet.Name = "bGet";
			this.bGet.Size = new System.Drawing.Size(118, 25);
			this.bGet.TabIndex = 2;
			this.bGet.Values.Text = "Получить данные";
			this.bGet.Click += new System.EventHandler(this.bGet_Click);
			// 
			// tbIzdelie
			// 
			this.tbIzdelie.Location = new System.Drawing.Point(43, 18);
			this.tbIzdelie.Name = "tbIzdelie";
			this.tbIzdelie.Size = new System.Drawing.Size(172, 20);
			this.tbIzdelie.TabIndex = 5;
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(17, 21);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(20, 13);
			this.labelControl1.TabIndex = 6;
			this.labelControl1.Text = "Код";
			// 
			// radioGroup1
			// 
			this.radioGroup1.Location = new System.Drawing.Point(17, 52);
			this.radioGroup1.Name = "radioGroup1";
			this.radioGroup1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.radioGroup1.Properties.Appearance.Options.UseBackColor = true;
			this.radioGroup1.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Полуфабрикат"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Заказ")});
			this.radioGroup1.Size = new System.Drawing.Size(198, 62);
			this.radioGroup1.TabIndex = 7;
			// 
			// GetObjectsDataForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(227, 183);
			this.Controls.Add(this.ixsafenPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "GetObjectsDataForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Получение данных";
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
			this.ixsafenPanel1.ResumeLayout(false);
			this.ixsafenPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbIzdelie.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.radioGroup1.Properties)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
