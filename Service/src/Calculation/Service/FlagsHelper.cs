/*
 * Tests and clears flag bits of enums whose values fit in int.
 */
using System;

namespace Calculation.Service
{
    public class FlagsHelper
    {
        public static bool FlagExist(Enum enumVal, Enum flag)
        {
            int val1 = (int)Convert.ChangeType(enumVal, typeof(int));
            int val2 = (int)Convert.ChangeType(flag, typeof(int));

            // True if any bit is shared; for 5 and 6, 5 & 6 = 4, so the result is true.
            return (val1 & val2) > 0;
        }

        public static int ResetFlag(Enum enumVal, Enum flag)
        {
            int val1 = (int)Convert.ChangeType(enumVal, typeof(int));
            int val2 = (int)Convert.ChangeType(flag, typeof(int));

            // Returns an int, not an enum; clearing 4 from 5 gives 1.
            if (FlagExist(enumVal, flag))
            {
                return val1 & ~val2;
            }
            else return val1;            
        }
    }
}
