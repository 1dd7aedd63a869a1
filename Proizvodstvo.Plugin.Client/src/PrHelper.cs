/*
 * Copies an operation row into a batch, linking the copy to its source operation and the batch,
 * clearing several fields and setting its quantity from the batch.
 */
#region Using directives
using System;
using System.Windows.Forms;
using Calculation.Database;
#endregion
namespace Proizvodstvo.Plugin.Client
{
	public partial class PrHelper : IDisposable
	{
		public Row CloneOperToPartia(Row oper, Row partia, bool isNew = false)
		{
			Calculation.Database.Row oclone = null;
			dynamic dclone = oclone = CloneOper(oper, isNew, false);
			dclone.ParentOper = oper;
			dclone.Sbor = null;
			dclone.RabMestoNorma = null;
			dclone.IzdPartia = partia;
			dclone.Kolvo = ((dynamic)partia).Kolvo;
			// Quantity becomes 0 when the batch's product is FromSklad, 1 for operation type 4,
			// otherwise the batch's quantity.
			if (!((dynamic)partia).Izdelie.FromSklad)
				if (dclone.OperType.Type != 4)
					dclone.Kolvo = ((dynamic)partia).Kolvo;
				else
					dclone.Kolvo = 1;
			else
				dclone.Kolvo = 0;
			dclone.Izdelie = partia["Izdelie"];
			dclone.Comment = null;
			dclone.PerehodText = "";
			return oclone;
		}
	}
}
