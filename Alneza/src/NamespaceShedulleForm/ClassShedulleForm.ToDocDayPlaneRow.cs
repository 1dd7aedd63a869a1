/*
 * Copies a fixed list of named values from one database row onto another, one property at a time,
 * leaving any other values on the target untouched.
 */
namespace NamespaceShedulleForm
{
	using Calculation;
	using Calculation.Database;
	using Calculation.Controls.FormsDesigner.Controls;

	public partial class ClassShedulleForm : FormUserControl
	{
		/// <summary>
		/// Overwrites each listed property of dayPlaneRow with the same-named value from row; both
		/// rows need to expose every name used here.
		/// </summary>
		public void ToDocDayPlaneRow(Row row, Row dayPlaneRow)
		{
			// Member lookup happens at run time, so the compiler does not check these names on
			// either row, and if one lookup fails, the assignments before it remain applied.
			dynamic source = row;
			dynamic target = dayPlaneRow;
			// This method does no conversion or null check on any value it assigns.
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
		}
	}
}
