/*
 * Edits one string property of an object picked at run time, where the property holds a list of
 * document names separated by ';'. SetObject finds the property named by PropName through
 * TypeDescriptor, and UpdateControls splits its value into the list box. Add, remove, move and
 * in-place edits rebuild the whole string with GetString and write it back with pd.SetValue.
 * UpdateControls then reloads the list from the property. PropName must be set before SetObject,
 * since the property lookup happens only there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using Calculation.Editors;
using Service;

namespace Calculation.Configurator.Controls
{
	public partial class ReportList : UserControl
	{
		/// <summary>
		/// This event occurs when list will be changed
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Constructor
		/// </summary>
		public ReportList()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Working form id
		/// </summary>
		public string FormName
		{
			get
			{
				return formName;
			}
			set
			{
				formName = value;
			}
		}

		private void ixsafenButton1_Click(object sender, System.EventArgs e)
		{
			// Create parses the selected entry, and only its Name is used to fetch the report
			// object. The editor opens only if EditorHelper has one for that object's type.
			string s = ixsafenEditableListBox.SelectedValue.ToString();
			ReportNameStruct rns = ReportNameStruct.Create(s);
			s = rns.Name;

			IReportManager rm = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
			ObjectBase o = rm.GetReportObject(s);
			if (o == null) return;
			EditorBase ed = EditorHelper.Instance.GetEditor(o.GetType(), (DBObject)o);
			if (ed != null) ed.Edit((DBObject)o);
		}

        private void bCard_Click(object sender, EventArgs e)
        {
            string s = ixsafenEditableListBox.SelectedValue.ToString();
            ReportNameStruct rns = ReportNameStruct.Create(s);
            s = rns.Name;
            IReportManager rm = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            ObjectBase o = rm.GetReportObject(s);
            if (o != null)
            {
                CardForm cf = new CardForm { CurrentObject = (DBObject)o };
	            cf.ShowDialog();
            }
            // Runs even when no object was found, so the list and buttons are always reread from
            // the property after the card closes.
            UpdateControls();
        }

		/// <summary>
		/// Joins items with ';' and no trailing separator. For example, items "A" and "B" give
		/// "A;B", and an empty list gives "".
		/// </summary>
		private string GetString()
		{
			string s = "";
			for(int i = 0; i < ixsafenEditableListBox.Items.Count; i++)
			{
				string ss = Convert.ToString(ixsafenEditableListBox.Items[i]);
				if (i != 0) s += ";";
				s += ss;
			}
			return s;
		}

		private void bAdd_Click(object sender, System.EventArgs e)
		{
			BaseChapter bc = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.DocTemplates);
			if (bc != null) 
			{
				LinkDialog ld = new LinkDialog(bc, IxsafenDateTime.MaxTime);
                ld.MultiSelect = false;
				if (ld.ShowDialog() ==  DialogResult.OK && ld.SelectedRows.Count > 0)
				{
                    Document doc = ld.SelectedRows[0] as Document;
					if (doc != null)
					{
						string s = doc.Name;
						// When the current value is blank, the new name stands alone. Otherwise it
						// is appended, so "A;B" plus document "C" becomes "A;B;C".
						string ss = GetString();
						if (ss.Trim() != string.Empty)
						{
							s = ss + ";" + doc.Name;
						}
						pd.SetValue(Instance, s);
						UpdateControls();
						// The reload replaces the items, so the new entry, which is always last,
						// is selected again here.
						ixsafenEditableListBox.SelectedIndex = ixsafenEditableListBox.Items.Count - 1;
					}
				}
			}
		}

		internal void SetObject(object obj)
		{
			
			try
			{
				Instance = obj;
				if (Instance != null)
				{
					// pd becomes the first browsable property whose name equals PropName. If none
					// matches, pd stays null and UpdateControls clears the control.
					System.ComponentModel.PropertyDescriptorCollection pdc = System.ComponentModel.TypeDescriptor.GetProperties(Instance);
					pd = null;
					foreach(System.ComponentModel.PropertyDescriptor p in pdc)
					{
						if (p.Name == PropName && p.IsBrowsable == true)
						{
							pd = p;
							break;
						}
					}
					UpdateControls();
				}
				else
				{
					Instance = null;
					pd = null;
					UpdateControls();
				}
			}
			finally
			{

			}

		}

		/// <summary>
		/// Update panel buttons
		/// </summary>
		private void UpdateStatus()
		{
            // Card and Remove need a bound property and a selection.
            bCard.Enabled = Instance != null && pd != null && ixsafenEditableListBox.SelectedValue != null;
			bAdd.Enabled = true;
            bRemove.Enabled = Instance != null && pd != null && ixsafenEditableListBox.SelectedValue != null;
            // Down is off on the last item and Up on the first, so the moves below stay inside the
            // list.
            bDown.Enabled = ixsafenEditableListBox.SelectedValue != null && ixsafenEditableListBox.SelectedIndex != (ixsafenEditableListBox.Items.Count - 1);
            bUp.Enabled = ixsafenEditableListBox.SelectedValue != null && ixsafenEditableListBox.SelectedIndex != 0;
		}


		/// <summary>
		/// Update panel controls
		/// </summary>
		public void UpdateControls()
		{
			if (Instance != null && pd != null)
			{
				ixsafenLabel1.Text = pd.DisplayName;
				ixsafenLabel1.ToolTip = pd.Description;
				try
				{
					// The selected value is saved before Items is replaced so the same entry can
					// be reselected. Empty segments are dropped, so "A;;B;" loads as A and B.
					string cv = ixsafenEditableListBox.SelectedValue;
					string s = Convert.ToString(pd.GetValue(Instance));
					List<string> l = new List<string>();
					string[] sa = s.Split(';');
					if (sa != null)
					{
						foreach(string s1 in sa)
						{
							if (s1 != string.Empty) l.Add(s1);
						}
					}
					ixsafenEditableListBox.Items = l;
					ixsafenEditableListBox.SelectedValue = cv;

                    // These states are provisional: the UpdateStatus call at the end of this
                    // method sets Card, Add and Remove again.
                    bCard.Enabled = s != string.Empty;
                    bAdd.Enabled = true;
                    bRemove.Enabled = s != null;
				}
				finally
				{
				}
			}
			else
			{
				ixsafenLabel1.Text = "";
				ixsafenEditableListBox.Items = null;
                bCard.Enabled = false;
				bAdd.Enabled = false;
                bRemove.Enabled = false;
			}
			// In the cleared branch this re-enables Add, because UpdateStatus sets bAdd to true
			// unconditionally.
			UpdateStatus();
		}


		/// <summary>
		/// Название редактируемого свойства
		/// </summary>
		[System.ComponentModel.DisplayName("Имя свойства")]
		[System.ComponentModel.Category("Данные")]
		public string PropName
		{
			get
			{
				return propName;
			}
			set
			{
				propName = value;
			}
		}

		private void bRemove_Click(object sender, System.EventArgs e)
		{
			ixsafenEditableListBox.RemoveItem (ixsafenEditableListBox.SelectedIndex);
			string s = GetString();
			pd.SetValue(Instance, s);
			UpdateControls();
		}

		private void bDown_Click(object sender, EventArgs e)
		{
			// A move removes the item and reinserts it one place lower. For example, index 2 goes
			// to 3. The reload drops the selection, so it is set again afterwards.
			int i = ixsafenEditableListBox.SelectedIndex;
			string s = ixsafenEditableListBox.SelectedValue;
			ixsafenEditableListBox.RemoveItem(i);
			ixsafenEditableListBox.InsertItem(i + 1, s);
			string t = GetString();
			pd.SetValue(Instance, t);
			UpdateControls();
			ixsafenEditableListBox.SelectedIndex = i + 1;
		}

		private void bUp_Click(object sender, System.EventArgs e)
		{
			int i = ixsafenEditableListBox.SelectedIndex;
			string s = ixsafenEditableListBox.SelectedValue;
			ixsafenEditableListBox.RemoveItem(i);
			ixsafenEditableListBox.InsertItem(i - 1, s);
			string t = GetString();
			pd.SetValue(Instance, t);
			UpdateControls();
			ixsafenEditableListBox.SelectedIndex = i - 1;
		}

		/// <summary>
		/// Call this method when focus (selected item) will be changed
		/// </summary>
		public void OnChanged()
		{
			// Changed is raised only when a caller invokes this method, not by the edits made
			// inside this control.
			if (Changed != null)
				Changed(this, System.EventArgs.Empty);
		}

		private void ixsafenEditableListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            UpdateStatus();
        }

		private void ixsafenEditableListBox_Changed(object sender, System.EventArgs e)
		{
			// Edits typed into the list are written back to the property at once, without a
			// reload.
			string s = GetString();
			pd.SetValue(Instance, s);
		}
	}
}
