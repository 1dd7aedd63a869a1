/*
 * An image viewer usable as a document viewer with a caption; Caption and GetCaption both read one
 * field, and the explicit Image member always returns null.
 */
using System.Drawing;
using Calculation.BaseControls;
using Calculation.Controls.CommonControls;
using Calculation.Editors;

namespace Calculation.Editors
{
	class ImageViewControl : Calculation.BaseControls.KpImageViewer, Calculation.Editors.IViewer, ICaptionControl
	{
		string caption;
		public string Caption
		{
			get 
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}
		public string GetCaption()
		{
			return caption;
		}


		#region ICaptionControl Members

		Image ICaptionControl.Image
		{
			get { return null; }
		}

		#endregion
	}
}
