/*
 * Plugin enums whose Description attributes hold the Russian display text: aggregation (maximum or
 * sum), kind of operation time (working time, preparation, repair, idle) and shift number. Values
 * are explicit, so Smena1 is 0 and Smena3 is 2.
 */
using Calculation;
using Calculation.Database;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls.Dialogs;
using Proizvodstvo.ObjectTypes;
using Interfaces;
using Service;

namespace Proizvodstvo.Plugin.Client
{
	public enum Enum_Enum_SborType
	{
		[System.ComponentModel.Description("Максимум")]
		Max = 0,
		[System.ComponentModel.Description("Сумма")]
		Sum = 1,
	}
	public enum Enum_Enum_OperTimeType
	{
		[System.ComponentModel.Description("Рабочее время")]
		RabTime = 0,
		[System.ComponentModel.Description("Подготовка")]
		Podgotov = 1,
		[System.ComponentModel.Description("Ремонт")]
		Remont = 2,
		[System.ComponentModel.Description("Простой")]
		Prostoi = 3,
	}

	public enum Enum_Enum_Smena
	{
		[System.ComponentModel.Description("1 смена")]
		Smena1 = 0,
		[System.ComponentModel.Description("2 смена")]
		Smena2 = 1,
		[System.ComponentModel.Description("3 смена")]
		Smena3 = 2,
	}
}
