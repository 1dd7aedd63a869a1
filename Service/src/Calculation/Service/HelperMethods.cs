/*
 * Picks one of three word forms for a count, judged by its last two digits.
 */
namespace Calculation.Service
{
    public class HelperMethods 
    {
        public static string GetNumericCase(int number, string one, string two, string five)
        {
            if (number<0)
            {
                number = 0 - number;
            }
            number %= 100;
            // After % 100, the range 5–20 also covers 11–14, so 112 gives five. 23 falls through
            // to 3 and gives two, 21 gives one and 0 gives five.
            if (number >= 5 && number <= 20)
            {
                return five;
            }
            number %= 10;
            if (number == 1)
            {
                return one;
            }
            if (number >= 2 && number <= 4)
            {
                return two;
            }
            return five;
        }
       
    }

}
