/*
 * Fills a schedule row from a day-plan row by copying its fields one by one, then points the
 * target back to the source row. Both rows are used as dynamic, so each property name is resolved
 * at run time instead of being checked when compiling.
 */
namespace NamespaceShedulleForm
{
    public partial class ClassShedulleForm : Calculation.Controls.FormsDesigner.Controls.FormUserControl
    {
        /// <summary>
        /// Заполнение полей
        /// </summary>
        public void FromDocDayPlaneRow(Calculation.Database.Row row, Calculation.Database.Row dayPlaneRow)
        {
            // Because binding is dynamic, a name that cannot be resolved on either row raises an
            // error only when its line runs, and the fields assigned before that line stay
            // written.
            dynamic source = dayPlaneRow;
            dynamic target = row;
            target.KolvoInPartia = source.KolvoInPartia;
            target.Oper = source.Oper;
            target.IzdPartia = source.IzdPartia;
            target.Kolvo = source.Kolvo;
            target.Izdelie = source.Izdelie;
            target.ItemIndex = source.ItemIndex;
            target.Zakaz = source.Zakaz;
            target.TimeStart = source.TimeStart;
            target.TimeEnd = source.TimeEnd;
            target.TPz = source.TPz;
            target.TSh = source.TSh;
            target.Brak = source.Brak;
            target.Worker = source.Worker;
            target.KolvoCreated = source.KolvoCreated;
            target.RabMesto = source.RabMesto;
            // Planned values (TPzPlan, TShPlan, the *P and *Plan times) are copied next to the
            // actual ones, so the target holds both plan and fact.
            target.TPzPlan = source.TPzPlan;
            target.TShPlan = source.TShPlan;
            target.NomerOper = source.NomerOper;
            target.TimeStartP = source.TimeStartP;
            target.TimeEndP = source.TimeEndP;
            target.ProstoiType = source.ProstoiType;
            target.ProstoiText = source.ProstoiText;
            target.Sbor = source.Sbor;
            target.To1C = source.To1C;
            target.Characteristic = source.Characteristic;
            target.Series = source.Series;
            target.ReportTo1C = source.ReportTo1C;
            target.OperTimeType = source.OperTimeType;
            target.TimeStartPlan = source.TimeStartPlan;
            target.TimeEndPlan = source.TimeEndPlan;
            target.TimePzPlan = source.TimePzPlan;
            target.TimePz = source.TimePz;
            target.OperStatus = source.OperStatus;
            // The source row object itself goes into both DayPlaneRow and Document.
            target.DayPlaneRow = source;
            target.Document = source;
        }
    }
}
