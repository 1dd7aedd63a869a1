/*
 * Deletes orders after asking the user, together with the objects, links and calendar operations
 * that refer to them. The list overload asks one question for the whole batch and then calls the
 * single-row overload with prompting turned off. The single-row overload builds a dialog listing
 * referring objects and links, shows it only when prompting, and then deletes in a fixed order
 * while printing progress to the output window. The dialog is disposed on every path once it has
 * been built.
 */
using System;
using System.Linq;
using Calculation;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Dialogs;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    public class ZakazRemover
    {
        /// <summary>
        /// The names in the question come from String.Join, which uses each element's ToString.
        /// Null entries are skipped, and each order is removed without its own question or dialog.
        /// </summary>
        public void Remove(ObjectBaseList zakazs)
        {
            var names = String.Join(",", zakazs);
            if (IxsafenMessage.ShowQuestion(String.Format("Вы собираетесь удалить заказы '{0}' со всеми документами которые ссылаются на заказы. Данное действие необратимо. Продолжить?", names)) == MessageResult.Yes)
            {
                foreach (dynamic obj in zakazs)
                {
                    if (obj != null)
                    {
                        Remove(obj, false);
                    }
                }
            }
        }

        /// <summary>
        /// With ask set to false, both the question and the dialog are skipped, but the dialog's
        /// Objects and Links lists are still walked and deleted.
        /// </summary>
        public void Remove(Row zakaz, Boolean ask = true)
        {
            if (!ask || IxsafenMessage.ShowQuestion(String.Format("Вы собираетесь удалить заказ '{0}' со всеми документами которые ссылаются на заказ. Данное действие необратимо. Продолжить?", zakaz.Caption)) == MessageResult.Yes)
            {
                //Показываем список ссылающихся на заказ перед удалением
                var applicabilitiesDialog = new ShowApplicabilitiesDialog(zakaz);
                applicabilitiesDialog.Text = "Список удаляемых объектов с которыми связан заказ";
                // Cancelling the dialog skips all deletion and goes to the else branch, which only
                // disposes the dialog.
                if (!ask || applicabilitiesDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //Удаляем зависимости от заказов-нарядов
                    try
                    {
                        API.PrintOutput("Начинаем удаление заказа " + zakaz.Caption);

                        API.PrintOutput("На удаление помечены объекты в количестве: " + applicabilitiesDialog.Objects.Count);
                        var count = 0;
                        foreach (dynamic obj in applicabilitiesDialog.Objects)
                        {
                            Row applicability = obj.Object;
                            if (applicability != null)
                            {
                                // Delete reports success as a bool. A failure is logged and not
                                // counted, and the loop goes on to the next object.
                                var isDeleted = applicability.Delete();

                                if (isDeleted)
                                {
                                    var output = "Удален объект " + applicability.Caption;
                                    if (applicability.ParentObject != null)
                                    {
                                        output += $" из состава объекта {applicability.ParentObject.Id} {applicability.ParentObject.Caption}";
                                    }
                                    API.PrintOutput(output);
                                    count++;
                                }
                                else
                                {
                                    var output = "Не удалось удалить объект " + applicability.Caption;
                                    if (applicability.ParentObject != null)
                                    {
                                        output += $" из состава объекта {applicability.ParentObject.Id} {applicability.ParentObject.Caption}";
                                    }
                                    API.PrintOutput(output);
                                }
                            }
                        }
                        // The count covers successful deletions only. For example, five listed
                        // objects with one failure print 4.
                        API.PrintOutput("Объекты удалены в количестве: "+count);

                        API.PrintOutput("На удаление помечены связи в количестве: " + applicabilitiesDialog.Links.Count);
                        count = 0;
                        foreach (dynamic link in applicabilitiesDialog.Links)
                        {
                            // Each link entry carries its database Link in Tag. Entries without
                            // one are skipped, and failed deletions are simply left out of the
                            // count.
                            Link dbLink = link.Tag;
                            if (dbLink != null)
                            {
                                var isDeleted = dbLink.Delete();
                                if (isDeleted) count++;
                            }
                        }
                        API.PrintOutput("Связи удалены в количестве: " + count);

                        //Попытаемся удалить операции на календаре
                        var operTimes = Query.CreateNormal("SELECT * FROM OperTime WHERE ParentObjId = ?", zakaz.Id).LoadRows();
                        API.PrintOutput("На удаление помечены операции в количестве: "+operTimes.Count);
                        foreach (var operTime in operTimes)
                        {
                            operTime.Delete();
                        }

                        //Удаляем сам заказ
                        zakaz.Delete();
                        API.PrintOutput("Заказ удален");
                    }
                    finally
                    {
                        Wait.HideWaitForm();
                        applicabilitiesDialog.Dispose();
                    }
                }
                else
                {
                    applicabilitiesDialog.Dispose();
                }
            }
        }
    }
}
