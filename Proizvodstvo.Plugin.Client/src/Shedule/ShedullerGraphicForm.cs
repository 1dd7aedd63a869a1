using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Calculation.BaseControls;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraBars;
using Calculation.Controls;
using Calculation.Database;
using DevExpress.XtraEditors;
using Calculation.Controls.FormsDesigner.Controls;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using GanttChart;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class ShedullerGraphicForm
    {
    }
}
