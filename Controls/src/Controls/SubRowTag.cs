/*
 * Pairs a state image with its text. RowTag uses it both for single states and for the combined
 * strip and summary text.
 */
using Calculation.Database;
using System.Drawing;

namespace Calculation.Controls
{
	public class SubRowTag
	{
		public SubRowTag(Image im, string text)
		{
			stateImage = im;
			stateText = text;
		}
		
		private Image stateImage;
		public Image StateImage
		{
			get {return stateImage;}
			set {stateImage = value;}
		}
		
		private string stateText;
		public string StateText
		{
			get {return stateText;}
			set {stateText = value;}
		}
	}
}
