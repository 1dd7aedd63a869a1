#region Using directives
using Calculation.Database;
#endregion
namespace Proizvodstvo.Plugin.Client
{
	public partial class PrHelper
	{
		/// <summary>
		/// The product's own item for a catalogue item: a new row of the item's chapter under the product,
		/// with the item's values and ParentIzdelie pointing at the item, linked to the product.
		/// </summary>
		public Row AddIzdelieToProduct(Row product, Row izdelie)
		{
			Row row = AddIzdelieToZakaz(product, izdelie, null);
			product.AddLink(row);
			return row;
		}

		/// <summary>
		/// The order's own copy of a catalogue item (under parent, or under the order when parent is null);
		/// the caller links it to the order.
		/// </summary>
		public Row AddIzdelieToZakaz(Row zakaz, Row izdelie, Row parent)
		{
			Row row = izdelie.Chapter.CreateObject() as Row;
			row.ParentObjId = (parent ?? zakaz).Id;
			UpdateIzdelie(zakaz, row, izdelie, false);
			return row;
		}

		/// <summary>
		/// Copies the catalogue item's values onto the order's item and saves it; with updateChilds the
		/// order's item also takes the item's links it lacks.
		/// </summary>
		public void UpdateIzdelie(Row zakaz, Row zakazIzdelie, Row izdelie, bool updateChilds)
		{
			foreach (PropertyTemplate p in izdelie.PropertiesTemplates)
				if (zakazIzdelie.PropertiesTemplates[p.Name] != null)
					zakazIzdelie[p.Name] = izdelie[p.Name];
			if (zakazIzdelie.PropertiesTemplates["ParentIzdelie"] != null)
				zakazIzdelie["ParentIzdelie"] = izdelie;
			if (updateChilds)
				foreach (Link link in izdelie.OwnLinks)
					if (zakazIzdelie.OwnLinks.FindByChildRowId(link.ChildRow.ObjectId).First == null)
						zakazIzdelie.AddLink(link.ChildRow as Row);
			zakazIzdelie.Save(false);
		}
	}
}
