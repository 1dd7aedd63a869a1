/*
 * ZoomFactor reads and writes the active view's zoom; TextUI holds no members.
 */
using System.Windows.Forms;
using Calculation.BaseControls;

namespace QuadeDor.UI
{
	class TextEditor: IxsafenRichTextBox
	{
		public float ZoomFactor
		{
			get
			{
				return ActiveView.ZoomFactor;
			}
			set
			{
				ActiveView.ZoomFactor = value;
			}
		}
	}
	class TextUI
	{

	}
}
