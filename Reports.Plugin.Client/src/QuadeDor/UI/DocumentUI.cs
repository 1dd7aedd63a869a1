/*
 * Represents the whole document in the designer, holding the DocumentItemControl that
 * BaseUI.DocumentControl returns and merging snap lines from every page.
 */
using System;
using System.Collections.Generic;
using QuadeDor.Items;
using QuadeDor.Designer;

namespace QuadeDor.UI
{
    /// <summary>
    /// Набор параметров вывода документа
    /// </summary>
    public class DocumentUI : BaseUI
    {
        public DocumentItemControl DocumentItemControl;
        /// <summary>
        /// Gathers each page's snap lines without grid lines, ignores non-page items, then sorts
        /// and drops repeats. Example: pages giving {5,10} and {10,3} produce 3, 5, 10.
        /// </summary>
        internal override List<float> GetSnapPoints(bool x)
        {       // список прямых привязки
            List<float> res = new List<float>();
            foreach (BaseItem item in Owner.AllItems)
            {
                if (item is PageItem)
                {
                    res.AddRange(((item as PageItem).ItemUI as PageUI).GetSnapPoints(x, false));
                }
            }
            res.Sort();
            List<float> points = new List<float>();
            foreach (float f in res)
            {
                if (!points.Contains(f))
                {
                    points.Add(f);
                }
            }
            return points;
        }

    }
}
