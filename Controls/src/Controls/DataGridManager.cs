/*
 * Provides one shared, lazily created manager that passes each cell-data request on to every
 * subscriber of NeedCellData.
 */
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Controls.Properties;

namespace Calculation.Controls
{
    public delegate void NeedCellDataEventHandler(object sender, NeedCellDataEventArgs e);

    public class DataGridManager
    {
        #region static

        private static DataGridManager instance;
        
        public static DataGridManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new DataGridManager();
                return instance;
            }
        }
        #endregion

        public event NeedCellDataEventHandler NeedCellData;

        /// <summary>
        /// Raises NeedCellData with the manager as sender; with no subscribers it does nothing and
        /// leaves e untouched.
        /// </summary>
        public void OnNeedCellData(NeedCellDataEventArgs e)
        {
            if (NeedCellData != null)
            {
                NeedCellData(this, e);
            }
        }

    }
}
