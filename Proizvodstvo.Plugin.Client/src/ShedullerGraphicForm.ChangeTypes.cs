/*
 * Declares two private enumerations that are nested in the partial ShedullerGraphicForm class.
 */
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Service;

using Calculation.Controls.Interfaces;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, Calculation.Database.Interfaces.ICustomCreateReports, Calculation.Controls.Interfaces.ICustomCreateDocuments
    {
        private enum ChangeItemType
        {
            Selected,
            /// <summary>
            /// Group is an alias with the same value 0 as Selected, so comparisons and switches
            /// cannot tell them apart; numbering then continues from it, giving RabMestoLeft 1
            /// through AllRigth 4.
            /// </summary>
            Group = Selected,
            RabMestoLeft,
            RabMestoRigth,
            AllLeft,
            AllRigth,
        }

        private enum ChangeType
        {
            /// <summary>
            /// Members get the implicit values 0 to 3 in declaration order.
            /// </summary>
            Completed,
            DisCompleted,
            Calculated,
            DisCalculated,
        }
    }
}
