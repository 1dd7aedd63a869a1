/*
 * Extension helpers that replace path characters, store dictionaries in a two-delimiter text
 * format, create instances by reflection and log exceptions through ILogHelper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq.Expressions;
using Service;

namespace Calculation.Service
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Characters a path may not hold, and a colon past the drive, become '_'.
        /// </summary>
        public static string ReplaceInvalidPathSymbols(this string path)
        {
            // Only index 1 may keep a colon, for a drive letter, so "C:\a:b" becomes "C:\a_b".
            char[] chars = path.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (Array.IndexOf(System.IO.Path.GetInvalidPathChars(), chars[i]) >= 0 || (chars[i] == ':' && i != 1))
                    chars[i] = '_';
            return new string(chars);
        }

        public static string SaveToString<TKey,TValue>(this Dictionary<TKey,TValue> dict)
        {
            string res = "";
            char del = '║';
            char del1 = '█';
            foreach (var item in dict)
            {
                // Each pair is written as key ║ value █, so {1: "a"} gives "1║a█". Keys and values
                // must not contain either character if LoadFromString is to read them back.
                res += Convert.ToString(item.Key) + del + Convert.ToString(item.Value) + del1;
            }
            return res;
        }

        public static void LoadFromString<TKey, TValue>(this Dictionary<TKey, TValue> dict, string str)
        {
            char del1 = '█';
            // Adds or overwrites entries without clearing the dictionary. Empty pieces, such as
            // the one after the final █, are skipped, and a piece with no ║ throws
            // IndexOutOfRangeException.
            string[] strs = str.Split(del1);
            foreach (var item in strs)
            {
                if (item != "")
                {
                    char del = '║';
                    string[] strs1 = item.Split(del);
                    TKey key = (TKey)Convert.ChangeType(strs1[0], typeof(TKey));
                    string val = strs1[1];
                    dict[key] = (TValue)Convert.ChangeType(val, typeof(TValue));
                }
            }
        }


        private static Dictionary<Type, Func<object>> delegates = new Dictionary<Type, Func<object>>();
        private static Dictionary<Type, Func<object>> delegates1 = new Dictionary<Type, Func<Object>>();

        public static V NewInstance<V>() where V : class
        {
            return ObjectGenerator(typeof(V)) as V;
        }


        private delegate object ObjectActivator();
        static object ObjectGenerator(Type type)
        {
            // Needs a public parameterless constructor; otherwise Activator throws
            // MissingMethodException.
            return Activator.CreateInstance(type);
        }

        public static object NewInstance(this Type type)
        {
            return ObjectGenerator(type);
        }

        public static void Save(this Exception e, string name="")
        {
            Calculation.Interfaces.ILogHelper logHelper = ServiceProvider.GetService<Calculation.Interfaces.ILogHelper>();
            // If no ILogHelper is registered, the exception is not logged.
            if (logHelper != null) logHelper.CreateLog(e, true, name);
        }

        
      
    }



}
