#if !DNXCORE50
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Button = System.Windows.Forms.Button;
using Controls.Selections.EditorElement;
using Controls.Dialogs;
using Service;

namespace Controls.Selections
{
	/// <summary>
	/// Redactor vida
	/// </summary>
	public partial class SelectionEditorView : UserControl
	{
		List<SelectionBaseElement> elements = new List<SelectionBaseElement>();

		public SelectionEditorView()
		{
			InitializeComponent();
		}


		SelectionChapter chap;


		public SelectionChapter Chapter
		{
			get { return chap; }
			set
			{
				chap = value;

				if (chap == null) return;

				CreateElements();
				UpdateTree();
				UpdateSelected();
			}
		}


		public void UpdateTree()
		{
			mainTree.Nodes.Clear();

			foreach (SelectionBaseElement element in elements)
			{
				IxsafenTreeNode node = new IxsafenTreeNode() { Tag = element };
				mainTree.Nodes.Add(node);
			}

			mainTree.ExpandAll();
		}

		private Row CreateRow()
		{
			Row row = null;
			if (Chapter.SelectionTypeChapter != null)
				row = (Chapter.SelectionTypeChapter.CreateObject()) as Row;

			if (row != null)
				row.SetFlag(ObjectFlags.IsSelectionStub);

			return row;
		}

		public void AddANDElement(bool before)
		{
			int index = -1;

			if (Selected != null)
			{
				int sel = elements.IndexOf(Selected);

				if (!before) sel++;

				index = sel;
			}

			SelectionBaseElement element;

			element = new ANDSelectionElement();

			element.Row = CreateRow();

			if (index == -1)
				elements.Add(element);
			else
				elements.Insert(index, element);

			UpdateTree();
		}

		public void RemoveElement()
		{
			if (Selected != null)
			{
				elements.Remove(Selected);

				UpdateTree();
			}
		}



		private void CreateElements()
		{
			elements.Clear();

			SelectPropertyDialog dialog = new SelectPropertyDialog(Chapter.Part, Chapter.SelectionTypeChapter);

			if (Chapter.FieldCondition != null)
				foreach (FieldCondition fieldCondition in Chapter.FieldCondition)
				{
					if (fieldCondition.Field == Fields.DocumentID || fieldCondition.Field == Fields.DocumentType)
						continue;

					SelectionBaseElement element = null;
					if (fieldCondition.LogicalOperator == LogicalOperators.AND || fieldCondition.LogicalOperator == LogicalOperators.Empty)
						element = new ANDSelectionElement();

					element.Operation = fieldCondition.RelationalOperator;

					element.Row = CreateRow();

					SetFieldValue(element.Row, fieldCondition.Field.ToString(), fieldCondition.Value);

					string propName = fieldCondition.Field.ToString();
					if (fieldCondition.Field == Fields.ParentObject)
						propName = "ParentObject";

					element.Property = dialog.GetProperty(propName);

					elements.Add(element);
				}

			if (Chapter.PropertyCondition != null)
				foreach (PropertyCondition propertyCondition in Chapter.PropertyCondition)
				{
					SelectionBaseElement element = null;
					if (propertyCondition.LogicalOperator == LogicalOperators.AND || propertyCondition.LogicalOperator == LogicalOperators.Empty)
						element = new ANDSelectionElement();

					element.Operation = propertyCondition.RelationalOperator;

					element.Row = CreateRow();

					element.Row.SetDBValue(propertyCondition.PropName, propertyCondition.Value);

					object value = element.Row[propertyCondition.PropName];
					element.Property = dialog.GetProperty(propertyCondition.PropName);

					elements.Add(element);


				}
		}

		private void SetFieldValue(Row row, String name, object value)
		{
			row.GetType().GetProperty(name).SetValue(row, value, null);
		}

		private object GetFieldValue(Row row, String name)
		{
			object obj = row.GetType().GetProperty(name).GetValue(row, null);

			if (obj is Enum)
				obj = (int)obj;

			return obj;
		}


		public void CreateConditions()
		{
			List<FieldCondition> fieldConditions = new List<FieldCondition>();
			List<PropertyCondition> propertrConditions = new List<PropertyCondition>();

			LogicalOperators connector = LogicalOperators.Empty;

			//Нужно быть главной версией
			if (Chapter.SelectionChapterId == Guid.Empty)
			{
				//Выбираем только Row
				fieldConditions.Add(new FieldCondition(Fields.DocumentType, LogicalOperators.Empty, RelationalOperators.EQU,
					DataTypes.GetTypeId(typeof(Row))));
			}

			foreach (SelectionBaseElement element in elements)
			{
				if (element.Property == null)
					continue;

				if (element is ANDSelectionElement)
				{
					connector = LogicalOperators.AND;
				}

				if (element.Property.Field)
				{
					string name = element.Property.Name;
					if (name == "ParentObject")
						name = Fields.ParentObject.ToString();

					Fields field = (Fields)Enum.Parse(typeof(Fields), name);

					FieldCondition condition = new FieldCondition(field, connector, element.Operation, GetFieldValue(element.Row, name));

					fieldConditions.Add(condition);
				}
				else
				{
					object value = element.Row.RowPropertyHelper.GetPropertyValue(element.Property.Name);

					PropertyCondition condition = new PropertyCondition(
						element.Property.Name,
						Chapter.PartId,
						new string[1] { Chapter.SelectionTypeChapter.Type },
						connector,
						element.Operation,
						element.Row.PropertiesTemplates[element.Property.Name].Type,
						value
						);

					propertrConditions.Add(condition);
				}
			}

			Chapter.FieldCondition = fieldConditions.ToArray();
			Chapter.PropertyCondition = propertrConditions.ToArray();
			Chapter.IsChanged = true;
		}


		#region Designer

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SelectionBaseElement Selected
		{
			get { return (mainTree.SelectedNode != null) ? (mainTree.SelectedNode.Tag as SelectionBaseElement) : null; }
		}

		#endregion

		private void buttonSpecAny1_Click(object sender, EventArgs e)
		{
		}

		private void UpdateSelected()
		{
			mainTree.Refresh();

			if (Selected != null && Selected.Row != null)
			{
				ObjectBaseList objectBaseList = new ObjectBaseList();
				objectBaseList.Add(Selected.Row);

				if (Selected.Property != null)
				{
					formTextBox1.PropName = Selected.Property.Name;
					formTextBox1.SetObjects(objectBaseList);

					tbProperty.Enabled = true;
					cbRelation.Enabled = true;
					formTextBox1.Visible = true;

					tbProperty.Text = Selected.Property.Caption;

					List<RelationalOperators> rels = SelectionAvailableActions.GetOperators(Selected.Row, Selected.Property.Name);

					cbRelation.Items.Clear();

					foreach (RelationalOperators op in rels)
					{
						string descr = EnumCustomConverter.GetEnumDescription(op);
						IxsafenListBoxItem item = new IxsafenListBoxItem(descr, op);
						cbRelation.Items.Add(item);
					}

					cbRelation.SelectedIndex = rels.IndexOf(Selected.Operation);
				}
				else
				{
					tbProperty.Text = "";

					cbRelation.SelectedIndex = -1;

					formTextBox1.SetObjects(null);

					tbProperty.Enabled = true;
					cbRelation.Enabled = false;
					formTextBox1.Visible = false;
				}
			}
			else
			{
				tbProperty.Text = "";
				cbRelation.SelectedIndex = -1;

				formTextBox1.SetObjects(null);

				tbProperty.Enabled = false;
				cbRelation.Enabled = false;
				formTextBox1.Visible = false;
			}
		}

		private void buttonSpecAny2_Click(object sender, EventArgs e)
		{
		}

		private void mainTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
		{
			UpdateSelected();
		}

		private void cbRelation_SelectedIndexChanged(object sender, EventArgs e)
		{
			IxsafenListBoxItem item = cbRelation.SelectedItem as IxsafenListBoxItem;
			if (item != null)
				Selected.Operation = (RelationalOperators)item.Object;
		}

		private void tbProperty_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			SelectPropertyDialog dialog = new SelectPropertyDialog(chap.Part, chap.SelectionTypeChapter);

			List<string> lst = new List<string>();

			lst.AddRange(new string[] { "Id", "MainProductId", "ObjectId", "ProductId", "VersionId", "TypeId", "Object", "ParentObjId", 
				"ReplacedId", "Replaced", "Parent", "DocumentID", "Chapter", "DocumentType"});

			dialog.InvisibleFields = lst;

			if (dialog.ShowDialog() == DialogResult.OK)
			{
				SelectedProperty property = dialog.Selected;

				if (property != null && Selected != null)
				{
					Selected.Property = property;

					UpdateSelected();
				}
			}
		}
	}
}
#endif
