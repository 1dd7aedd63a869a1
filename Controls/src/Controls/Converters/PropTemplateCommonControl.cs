/*
 * Edits one property template in two ways: a form page and a property-grid page. Setting Template
 * hands the template to both pages and enables the form only when a template is present. Edits
 * made on either page are raised again as this control's Changed event, so subscribers need to
 * watch only one control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using DevExpress.XtraTreeList;

using Calculation;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using Calculation.Controls;
using Calculation.Controls.Converters;
using Service;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Общий контрол. Позволяет редактировать свойства PropertyTemplate как в виде формы, так и окном свойств
	/// </summary>
	public partial class PropTemplateCommonControl : UserControl

	{
		private PropertyTemplate template;

		public PropTemplateCommonControl()
			: base()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Ссылка на редактируемую колонку
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PropertyTemplate Template
		{
			get
			{
				return template;
			}
			set
			{
				template = value;
				PropertyTemplateList pTList = new PropertyTemplateList();
				// A null template leaves the form with an empty list and disabled controls, while
				// the grid shows nothing.
				if (template != null)
					pTList.Add(template);

				// The form works on lists, so the single template is wrapped in a one-item list.
				propTemplateControl.Properties = pTList;
				basePropertyGrid.SelectedObject = template;
				SetEnabledControls(template != null);
				
			}
		}

		public void SetEnabledControls(bool value)
		{
			propTemplateControl.SetEnabledControls(value);
		}

		public event EventHandler Changed;
		/// <summary>
		/// Событие 
		/// </summary>
		/// <param name="e"></param>
		protected void OnChanged(EventArgs e)
		{
			if (Changed != null)
			{
				// Changed is raised with a null sender, so handlers must hold their own reference
				// to this control.
				Changed(null, e);
			}
		}
		private void propTemplateControl_Changed(object sender, EventArgs e)
		{
			OnChanged(EventArgs.Empty);
		}

		private void basePropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			OnChanged(EventArgs.Empty);
		}

		private void alnezaNavigator1_Paint(object sender, PaintEventArgs e)
		{
		}

		private void alnezaPage1_Paint(object sender, PaintEventArgs e)
		{
		}

	}
}
