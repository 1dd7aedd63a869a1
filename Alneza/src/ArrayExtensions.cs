using System;

namespace Calculation
{
    /// <summary>
    /// Array helpers in the form of the List methods.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Index of the first item that matches, -1 when none does.
        /// </summary>
        public static int FindIndex<T>(this T[] array, Func<T, bool> match)
        {
            return Array.FindIndex(array, x => match(x));
        }
    }
}
