/*
 * Carries the Graphics to draw on and a design-mode flag into BaseUI.Paint and its overrides; both
 * are plain settable properties with no checks.
 */
using System.Drawing;

namespace QuadeDor.UI
{
    /// <summary>
    /// Параметры прорисовки ui-представлений элементов документа
    /// </summary>
    public class UIPaintArgs
    {
        Graphics gr;
        public Graphics Graphics
        {
            get
            {
                return this.gr;
            }
            set
            {
                this.gr = value;
            }
        }
        bool designMode;
        public bool DesignMode
        {
            get 
            {
                return this.designMode; 
            }
            set
            {
                this.designMode = value;
            }
        }
    }
}
