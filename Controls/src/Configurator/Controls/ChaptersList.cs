/*
 * Edits an ordered list of chapters stored in a named property of any object, which it reaches
 * through a TypeDescriptor property descriptor. SetObject binds the object and finds the browsable
 * property whose name equals PropName, so PropName must be set before SetObject is called. Each
 * edit (add, remove, move up or down) follows the same steps. It changes the list, builds a
 * BaseChapterList from the list box items, and writes that list back through the descriptor. It
 * then reloads the box with UpdateControls and raises Changed. UpdateStatus sets which buttons are
 * enabled and runs again whenever the selection changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;

using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Controls.Dialogs;


namespace Calculation.Configurator.Controls
{
	public partial class ChaptersList : ExtUserControl
	{
		List<BaseChapter> chapters;

		public ChaptersList()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Список расчетов
		/// </summary>
		public List<BaseChapter> Chapters
		{
			get 
			{ 
				return chapters;
			}
			set 
			{ 
				chapters = value; 
			}
		}
		/// <summary>
		/// Значение в списке
		/// </summary>
		BaseChapterList GetString()
		{
			// Copies the list box items in display order; an item that is not a BaseChapter is
			// added as null by the as cast.
			BaseChapterList ret= new BaseChapterList();
			for (int i = 0; i < ixsafenListBox3.Items.Count; i++)
			{
				BaseChapter bc= ixsafenListBox3.Items[i] as BaseChapter;
				ret.Add(bc);
			}
			return ret;
		}
		/// <summary>
		/// Добавление значения в список
		/// </summary>
		private void bAdd_Click(object sender, EventArgs e)
		{
			BaseChapter ch= ChapterSelectorDlg.Execute(DataSchema.Instance.ActivePart.Config.AllChapters, true);
			if (ch!=null)
			{
				// The chosen chapter goes into a copy of the box items, not into the box itself;
				// it shows up only after UpdateControls reloads the box from the property.
				BaseChapterList l = GetString();
				l.Add(ch);
				pd.SetValue(Instance, l);
				UpdateControls();
				ixsafenListBox3.SelectedValue = ch;
				OnChanged();
			}
		}
	
		internal void SetObject(object obj)
		{
			try
			{
				Instance = obj;
				if (Instance!=null)
				{
					PropertyDescriptorCollection c=TypeDescriptor.GetProperties(Instance);
					pd=null;
					foreach(PropertyDescriptor p in c)
					{
						// If no browsable property matches PropName, pd stays null, so
						// UpdateControls clears the box and disables Add.
						if (p.Name==PropName && p.IsBrowsable)
						{
							pd=p;
							break;
						}
					}
					UpdateControls();
				}
				else
				{
					Instance=null;
					pd=null;
					UpdateControls();
				}
			}
			finally
			{
			}
		}
		/// <summary>
		/// Обновление состояния
		/// </summary>
		private void UpdateStatus()
		{
			bAdd.Enabled = Instance!=null && pd!=null;
			bRemove.Enabled = ixsafenListBox3.SelectedItem!=null;
			// Down is disabled on the last item and Up on the first, so the move handlers always
			// insert within 0..Count-1; with 3 items and index 2 selected, Down is off.
			bDown.Enabled = ixsafenListBox3.SelectedItem!=null && ixsafenListBox3.SelectedIndex !=ixsafenListBox3.Items.Count-1;
			bUp.Enabled = ixsafenListBox3.SelectedItem!=null && ixsafenListBox3.SelectedIndex !=0;
		}
		/// <summary>
		/// Обновление управляющих компонент
		/// </summary>
		public void UpdateControls()
		{
			if (Instance!=null && pd!=null)
			{
				ixsafenLabel1.Text=pd.DisplayName;
				try
				{
					// The selection is saved before clearing and set again after reloading, so the
					// same item stays selected when the reloaded list still holds it.
					object item=ixsafenListBox3.SelectedItem;
					ixsafenListBox3.Items.Clear();
					ixsafenListBox3.Images.Images.Clear();
					BaseChapterList cl=pd.GetValue(Instance) as BaseChapterList;
					if (cl!=null)
					{
						foreach(BaseChapter bc in cl)
						{
							ixsafenListBox3.Items.Add(bc);
						}
					}
					ixsafenListBox3.SelectedItem=item;
					bAdd.Enabled=true;
					bRemove.Enabled=item!=null;
				}
				finally
				{
				}
			}
			else
			{
				ixsafenLabel1.Text="";
				ixsafenListBox3.Items.Clear();
				bAdd.Enabled=false;
				bRemove.Enabled=false;
			}
			
			UpdateStatus();
		}
		string propName;
		/// <summary>
		/// Имя свойства
		/// </summary>
		[DisplayName("Имя свойства")]
		[Category("Данные")]
		public string PropName
		{
			set
			{
				propName=value;
			}
			get
			{
				return propName;
			}
		}

		private void bRemove_Click(object sender, EventArgs e)
		{
			// The item is removed from the box first, then the remaining items become the new
			// property value.
			ixsafenListBox3.Items.Remove(ixsafenListBox3.SelectedItem);
			BaseChapterList l = GetString();
			pd.SetValue(Instance, l);
			UpdateControls();
			OnChanged();
		}

		private void bDown_Click(object sender, EventArgs e)
		{
			int index= ixsafenListBox3.SelectedIndex;
			object item=ixsafenListBox3.SelectedItem;
			// With items A, B, C and B at index 1, B is removed and reinserted at index 2, giving
			// A, C, B; index 2 is selected again after the reload.
			ixsafenListBox3.Items.RemoveAt(index);
			ixsafenListBox3.Items.Insert(index + 1, item);
			BaseChapterList l = GetString();
			pd.SetValue(Instance, l);
			UpdateControls();
			ixsafenListBox3.SelectedIndex = index + 1;
			OnChanged();
		}

		private void bUp_Click(object sender, EventArgs e)
		{
			int index= ixsafenListBox3.SelectedIndex;
			object item=ixsafenListBox3.SelectedItem;
			ixsafenListBox3.Items.RemoveAt(index);
			// Mirror of the move down: the item goes to index - 1, which is never negative because
			// Up is disabled at index 0.
			ixsafenListBox3.Items.Insert(index - 1, item);
			BaseChapterList l = GetString();
			pd.SetValue(Instance, l);
			UpdateControls();
			ixsafenListBox3.SelectedIndex = index - 1;
			OnChanged();
		}

		object Instance;
		PropertyDescriptor pd;
		public event EventHandler Changed;
		/// <summary>
		/// При изменении списка расчетов
		/// </summary>
		public void OnChanged()
		{
			if (Changed!=null)
				Changed(this, EventArgs.Empty);
		}

		private void ixsafenListBox3_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateStatus();
		}
	}
}
