using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Form that edits the shared values of one or more property templates at once.
	/// </summary>
	public class PropTemplateControl : UserControl
	{
		private PropertyTemplateList properties;
		private BasePropertyGrid propertyGrid;

		public PropTemplateControl()
		{
			propertyGrid = new BasePropertyGrid();
			propertyGrid.Dock = DockStyle.Fill;
			propertyGrid.ToolbarVisible = false;
			propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
			Controls.Add(propertyGrid);
		}

		/// <summary>
		/// The edited templates; an empty list or null turns the form off.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PropertyTemplateList Properties
		{
			get { return properties; }
			set
			{
				properties = value;
				if (properties != null && properties.Count > 0)
					propertyGrid.SelectedObjects = properties.ToArray();
				else
					propertyGrid.SelectedObject = null;
				SetEnabledControls(properties != null && properties.Count > 0);
			}
		}

		public void SetEnabledControls(bool value)
		{
			Enabled = value;
		}

		public event EventHandler Changed;

		private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
