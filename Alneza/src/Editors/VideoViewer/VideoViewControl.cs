/*
 * Hosts a Windows Media Player control that fills the view. A video is shown by handing its
 * location to SetVideo, which sets the player's URL.
 */
using System.Windows.Forms;
using Calculation.Controls.CommonControls;
using Calculation.Editors;

namespace Calculation.Editors.VideoViewer
{
	public partial class VideoViewControl : UserControl, IViewer, ICaptionControl
	{
		#region constructors

		public VideoViewControl()
		{
			InitializeComponent();
		}

		public void SetVideo(string url)
        {
            axWindowsMediaPlayer1.URL =  url;
        }
		#endregion
        
        #region ICaptionControl Members
        /// <summary>
        /// Read and written only by the caption members; it stays null until Caption is assigned.
        /// </summary>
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
        #endregion

        #region ICaptionControl Members


        public System.Drawing.Image Image
        {
            get { return null; }
        }

        #endregion
    }
}
