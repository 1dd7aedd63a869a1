using System;
namespace ScriptDotNet
{
    class ExpressionEvaluator
    {
        #region Evaluate

        /// <summary>
        /// o1 must be non-null because Equals is called on it. If Equals fails and either side is a
        /// double, both are compared as doubles, so int 1 equals 1.0. A failed conversion leaves
        /// the result false.
        /// </summary>
        public static object EQ(object o1, object o2)
        {
            bool result = o1.Equals(o2);
            if(result==false)
            {
            try
            {
            if(o1 is double || o2 is double)
            {
                result = Convert.ToDouble(o1) == Convert.ToDouble(o2);
            }
            }catch{return result;}
            }
            return result;
        }
        public static object NEQ(object o1, object o2)
        {
            // o1 must be non-null. The double comparison below is tried only when Equals reports
            // the values unequal.
            bool result =!o1.Equals(o2);
            if(result==true)
            {
            try{
            if (o1 is double || o2 is double)
            {
                result = !(Convert.ToDouble(o1) == Convert.ToDouble(o2));
            }
            }catch{return result;}
            }
            return result;
        }

        /// <summary>
        /// o1 {<} o2
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static object LT(object o1, object o2)
        {
            // If either side is a string, both are compared as text under the current culture, so
            // "10" < "9" is true. Otherwise both become doubles, and ChangeType throws for values
            // that cannot convert.
            if (o1 is string || o2 is string)
                return o1.ToString().CompareTo(o2.ToString()) < 0;
            else
                return (double)Convert.ChangeType(o1, typeof(double)) < (double)Convert.ChangeType(o2, typeof(double));
        }
        /// <summary>
        /// o1 {>} o2
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static object GT(object o1, object o2)
        {
            // Strict greater-than, with the same string and double rules as LT.
            if (o1 is string || o2 is string)
                return o1.ToString().CompareTo(o2.ToString()) > 0;
            else
                return (double)Convert.ChangeType(o1, typeof(double)) > (double)Convert.ChangeType(o2, typeof(double));
        }

        /// <summary>
        /// o1 {+} o2
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static object SUM(object o1, object o2)
        {
            if (o1 is string || o2 is string)
            {
                // Null becomes empty text only on the string path, so null + "a" gives "a".
                string p1 = o1 != null ? o1.ToString() : "";
                string p2 = o2 != null ? o2.ToString() : "";
                return p1.ToString() + p2.ToString();
            }
            else
            {
                return (double)Convert.ToDouble(o1) + (double)Convert.ToDouble(o2);
            }
        }
        /// <summary>
        /// o1 {-} o2
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static object DIF(object o1, object o2)
        {
            return (double)Convert.ToDouble(o1) - (double)Convert.ToDouble(o2);
        }
        /// <summary>
        /// o1 {/} o2
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static object DIV(object o1, object o2)
        {
            // Division is done in double, so dividing by zero gives Infinity or NaN instead of
            // throwing.
            return (double)Convert.ToDouble(o1) / (double)Convert.ToDouble(o2);
        }
        /// <summary>
        /// o1 {*} o2
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns></returns>
        public static object MUL(object o1, object o2)
        {
            return (double)Convert.ToDouble(o1) * (double)Convert.ToDouble(o2);
        } 
        #endregion
    }
}
