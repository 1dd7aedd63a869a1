/*
 * Decides whether a target object passes the clone pre-filter by building additional-data rows
 * from its links and comparing the planned and calculated workplaces. The object is rejected when
 * only one of those workplaces has the ParentRabMesto flag set, or when it sits in another tech
 * process with the same item index; two static comparison helpers follow.
 */
using System;
using Calculation.Service;
using System.Windows.Forms;
using System.Data.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using Controls;
using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class TPHelper
    {


        private partial class TPCloneHelper:CloneHelper
        {
            protected override bool CustomIsPreFilter(DBObject target_object)
            {
                // NomerOper's additional data goes through OperType and then TechProcess, so
                // glavn_row carries all three links before both workplace rows are derived from
                // it.
                Row glavn_row = (target_object as dynamic).OperType.SetAdditionalData((target_object as dynamic).NomerOper.AdditionalData); ;
                glavn_row=(target_object as dynamic).TechProcess.SetAdditionalData(glavn_row);

                Row oper_center_row= (target_object as dynamic).RabMestoPlan.SetAdditionalData(glavn_row);
                Row raschet_rm_row = (target_object as dynamic).RabMesto.SetAdditionalData(glavn_row);
                // This check and the next reject a ParentRabMesto flag mismatch; equal flags pass.
                if (Convert.ToBoolean(oper_center_row.GetLinkValue("RabMesto.ParentRabMesto")) == true && Convert.ToBoolean(raschet_rm_row.GetLinkValue("RabMesto.ParentRabMesto")) == false)
                {
                    return false;
                }
                if (Convert.ToBoolean(oper_center_row.GetLinkValue("RabMesto.ParentRabMesto")) == false && Convert.ToBoolean(raschet_rm_row.GetLinkValue("RabMesto.ParentRabMesto")) == true)
                {
                    return false;
                }
                // Compares the item index with the one stored in the tech process's additional
                // data.
                if ((target_object as dynamic).TechProcess.ObjectId != (target_object as dynamic).ParentTechProcess && (target_object as dynamic).TechProcess.ItemIndex == (target_object as dynamic).TechProcess.AdditionalData.GetLinkValue("TechProcess.ItemIndex"))
                {
                    return false;
                }
                return true;
            }

            private static bool IsSameOperation(DBObject x, Row row)
            {
                // All three must hold: same type, same number and x's parent tech process equal to
                // the row's.
                return (x as dynamic).OperType == (row as dynamic).OperType
                    && (x as dynamic).NomerOper == (row as dynamic).NomerOper
                    && (x as dynamic).TechProcess.GetLinkValue("ParentTechProcess") == (row as dynamic).TechProcess.ObjectId;
            }

            private static bool IsSameWorkplace(DBObject x, Row row)
            {
                // Either a matching workplace or an equal item index is enough.
                return (x as dynamic).RabMestoPlan == (row as dynamic).RabMesto
                    || (x as dynamic).ItemIndex == (row as dynamic).ItemIndex;
            }
        }
    }
}
