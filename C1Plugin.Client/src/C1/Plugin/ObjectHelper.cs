/*
 * Holds a code and object id pair, plus a helper that assigns a property value on an element and
 * then flags that property as imported, so the two steps happen together.
 */
using System;
using Calculation.Database;
using Calculation.Service;
using Calculation;
using System.Runtime.InteropServices;

namespace C1.Plugin
{
    public class GARVARENData
    {
        public string Code;
        public Guid ObjectId;
    }

    public class ObjectHelper
    {
        public static void SetProperty(IElementWithProperties elem, string name, object value)
        {
            elem[name] = value;
            // ставим флаг что оно было изменено по внешнему источнику
            elem.SetPropertyFlag(name, PropertyFlags.Imported);
        }

    }
}
