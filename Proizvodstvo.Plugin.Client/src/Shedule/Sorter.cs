/*
 * Sorts a list by routing each comparison through SorterComparer to an ISorter. SelectionSort
 * hands the list to List.Sort, which is unstable, so equal elements may change order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    class Sorter<T>
    {
        public static void SelectionSort(List<T> a, ISorter<T> srt)
        {
            a.Sort(new SorterComparer<T>(srt));
        }
    

        private static void Swap(IList a, int i, int j)
        {
            Object temp = a[j];
            a[j] = a[i];
            a[i] = temp;
        }
    }

    public class SorterComparer<T> : IComparer<T>
    {
        private ISorter<T> srt;
        public SorterComparer(ISorter<T> srt)
        {
            this.srt = srt;
        }
        public int Compare(T x, T y)
        {
            // Passes null, -1 and -1 as the first three arguments.
            return srt.Compare(null,-1,-1, x, y);
        }
    }
}
