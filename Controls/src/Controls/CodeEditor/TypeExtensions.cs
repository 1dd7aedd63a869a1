using System;
using System.Linq;

namespace Calculation.Controls.CodeEditor
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// The type's name as written in C#: "void", or "List<String>" for a generic type.
        /// </summary>
        public static string ToGenericTypeString(this Type type)
        {
            if (type == typeof(void))
                return "void";
            if (!type.IsGenericType)
                return type.Name;
            string name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(t => t.ToGenericTypeString())) + ">";
        }
    }
}
