/*
 * Gives order helpers through one shared Orders object that is created on first use. CreateOrder
 * returns a full clone of a content row. The four summary methods each pass their rows and an
 * optional counts list (null by default) to SvodnViews.GetSvodn. They differ only in the SvodnType
 * they pass: Materials, Oper, Pocup or Product.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Service;
using Calculation.Database;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client
{
    public class Orders
    {
        static Orders instance;
        public static Orders Instance
        {
            get
            {
                // Built on the first read of Instance; every later read returns that same object.
                if (instance == null)
                    instance = new Orders();
                return instance;
            }
        }

        public ContentObjectRow CreateOrder(ContentObjectRow obj)
        {
            // The caller's row is left as it is; the order is a separate full copy.
            return obj.CreateFullClone();
        }

        public ObjectBase GetSvodnMaterials(ObjectBaseList rows, List<double> counts = null)
        {
            return SvodnViews.GetSvodn(rows, SvodnType.Materials, counts);
        }
        public ObjectBase GetSvodnOper(ObjectBaseList rows, List<double> counts = null)
        {
            return SvodnViews.GetSvodn(rows, SvodnType.Oper, counts);
        }
        public ObjectBase GetSvodnPocup(ObjectBaseList rows, List<double> counts = null)
        {
            return SvodnViews.GetSvodn(rows, SvodnType.Pocup, counts);
        }
        public ObjectBase GetSvodnProduct(ObjectBaseList rows, List<double> counts = null)
        {
            return SvodnViews.GetSvodn(rows, SvodnType.Product, counts);
        }
    }
}
