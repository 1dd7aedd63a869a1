/*
 * Hosts the property-template editor in an OK/Cancel dialog; only the three-argument constructor
 * loads data into it.
 */
using System;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
	public partial class PropTemplatesEditorDlg : OKCancelDialog
	{
		Database.Config Config;

		public PropTemplatesEditorDlg ( Database.PropertyTemplateList list, Type type, Database.Config cfg )
		{
			InitializeComponent ();
			propTemplatesControl.SetObject ( list, type, cfg );
		}

		public PropTemplatesEditorDlg ()
		{
			InitializeComponent ();
		}
	}
}
