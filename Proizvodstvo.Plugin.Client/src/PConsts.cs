/*
 * Holds shared values for the plugin. AnyZakaz is a placeholder Zakaz, built on first use and
 * marked Temp, whose ProductId and ObjectId both equal AnyZakazGuid. Four lists, each filled on
 * first use, hold chapter guids taken from GuidHelper: Mater, Oper, Pocup and Izdelie. IsMaterial,
 * IsPocup, IsProduct and IsOper each walk their list, find that chapter in the given chapter's
 * Part, and report whether the given chapter lies under it.
 */
using System;
using System.Collections.Generic;
using Calculation.Controls;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Database;
using Service;
using Proizvodstvo.ObjectTypes;
using Calculation;
using System.Runtime.Remoting.Messaging;

namespace Proizvodstvo.Plugin.Client
{
    public class PConsts
    {
        public static Guid AnyZakazGuid = new Guid("{3896A9BB-48CE-473D-8820-03C16395E37F}");
        static Zakaz anyZakaz = null;
        public static Zakaz AnyZakaz
        {
            get
            {
                // Built once on the first read and then reused, so every caller gets the same
                // instance and any change one makes to it.
                if (anyZakaz == null)
                {
                    anyZakaz = Objects.Zakaz.CreateObject() as Zakaz;

                    // The Temp flag is set first, then both ids get the same fixed guid and the
                    // display name is set.
                    anyZakaz.SetFlag(ObjectFlags.Temp);
                    anyZakaz.ProductId = AnyZakazGuid;
                    anyZakaz.ObjectId = AnyZakazGuid;
                    anyZakaz.Name = "Заказ";
                }

                return anyZakaz;
            }

        }

        static List<Guid> materials = null;
        static List<Guid> opers = null;
        static List<Guid> pocup = null;

        static List<Guid> products = null;

        public static List<Guid> Materials
        {
            get
            {
                // Each list is created on the first read with a single guid. The list object
                // itself is returned, so an Add by any caller changes what the Is* checks search.
                if (materials == null)
                {
                    materials = new List<Guid>();
                    materials.AddRange(new Guid[] {GuidHelper.Mater});
                }

                return materials;
            }
        }

        public static List<Guid> Opers
        {
            get
            {
                if (opers == null)
                {
                    opers = new List<Guid>();
                    opers.AddRange(new Guid[] { GuidHelper.Oper });
                }

                return opers;
            }
        }

        public static List<Guid> Pocup
        {
            get
            {
                if (pocup == null)
                {
                    pocup = new List<Guid>();
                    pocup.AddRange(new Guid[] { GuidHelper.Pocup });
                }

                return pocup;
            }
        }

        public static List<Guid> Products
        {
            get
            {
                if (products == null)
                {
                    products = new List<Guid>();
                    products.AddRange(new Guid[] { GuidHelper.Izdelie });
                }

                return products;
            }
        }

        /// <summary>
        /// Returns true as soon as objChap is a subchapter of a listed chapter. With the one Mater
        /// guid, this is one FindChapter lookup in objChap.Part and one IsSubchapterOf test.
        /// Returns false if nothing matches.
        /// </summary>
        public static bool IsMaterial(BaseChapter objChap)
        {
            bool ret = false;
            foreach (Guid guid in PConsts.Materials)
            {
                BaseChapter chap = objChap.Part.FindChapter(guid);

                if (objChap.IsSubchapterOf(chap))
                {
                    return true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same search as IsMaterial, over the Pocup guids.
        /// </summary>
        public static bool IsPocup(BaseChapter objChap)
        {
            bool ret = false;
            foreach (Guid guid in PConsts.Pocup)
            {
                BaseChapter chap = objChap.Part.FindChapter(guid);

                if (objChap.IsSubchapterOf(chap))
                {
                    return true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same search as IsMaterial, over the Izdelie guid in Products.
        /// </summary>
        public static bool IsProduct(BaseChapter objChap)
        {
            bool ret = false;
            foreach (Guid guid in PConsts.Products)
            {
                BaseChapter chap = objChap.Part.FindChapter(guid);

                if (objChap.IsSubchapterOf(chap))
                {
                    return true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same search as IsMaterial, over the Oper guids.
        /// </summary>
        public static bool IsOper(BaseChapter objChap)
        {
            bool ret = false;
            foreach (Guid guid in PConsts.Opers)
            {
                BaseChapter chap = objChap.Part.FindChapter(guid);

                if (objChap.IsSubchapterOf(chap))
                {
                    return true;
                }
            }

            return ret;
        }
    }
}
