/*
 * Builds a working list of rows from an order when the helper is created, and finds configuration
 * links for rows, as a partial subclass of CloneHelper. When the three-argument constructor gets a
 * real order item, it joins the order's list with that item's own list. In every other case it
 * takes one list from the order. Link lookups first reuse a Link stored in the row's Tag and then
 * search the parent row's own links.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ZakazCloneHelper : CloneHelper
    {
        Row ParentIzdelie;
        Row UpdatingIzdelie;
        ObjectBaseList allizdelie;
        ObjectBaseList izdelieizdelie;
        private Row defaulTechMarshrut;
        private bool updateChilds = true;
        private bool importedIzdelie = false;
        
        Row configData = null;

        public ZakazCloneHelper(Row zakaz, Row parentIzdelie)
        {

            allizdelie = ((dynamic)zakaz).GetAllIzdeliaWithNotInTree();

            ParentIzdelie = parentIzdelie;
        }

        public ZakazCloneHelper(Row zakaz, Row zakazizdelie, Row izdelie)
        {
            ParentIzdelie = izdelie;
           
            UpdatingIzdelie = zakazizdelie;

            ObjectBaseList zakazProductIzdelie = ((dynamic)zakaz).GetProductIzdelia();
            // Row.Empty is treated the same as null, so the order's other list is used instead.
            if (zakazizdelie != null && zakazizdelie != Row.Empty)
            {
                allizdelie = ((dynamic)zakaz).GetlIzdeliaNotInTree();
                izdelieizdelie = ((dynamic)zakazizdelie).GetAllIzdelia();
            }
            else
            {
                allizdelie = ((dynamic)zakaz).GetAllIzdeliaWithNotInTree();
            }
            // izdelieizdelie is set only in the branch above, so the two lists are joined only for
            // a real order item.
            if (izdelieizdelie != null) allizdelie.AddRange(izdelieizdelie);
        }

        public bool ImportedIzdelie
        {
            get { return importedIzdelie; }
            set { importedIzdelie = value; }
        }

        public Row ConfigData
        {
            get { return configData; }
            set { configData = value; }
        }

        public bool UpdateChilds
        {
            get { return updateChilds; }
            set { updateChilds = value; }
        }

        public Link GetConfigLink(Row row)
        {
            if (row.Tag is Link) return row.Tag as Link;
            dynamic dynRow = row;
            if (dynRow.ParentIzdelie != null && dynRow.Izdelie != null)
            {
                // Takes the first of the parent's own links whose child row id matches.
                return (dynRow.ParentIzdelie as Row).OwnLinks.FindByChildRowId(dynRow.Izdelie.ObjectId).First;
            }
            return null;
        }

        private Link FindConfigLink(Link link)
        {
            // Without ConfigData there is nothing to search, so the lookup returns null.
            if (ConfigData == null) return null;
            else return FindConfigLink(link, ConfigData);
        }
    }
}
