/*
 * Converts property values of an element between the typed form callers read and write, the stored
 * field form, and a database form in which each missing value has a sentinel such as NaN,
 * int.MinValue or byte 255. Reads go GetValue → GetVal, which either resolves stored links through
 * GetValue1 or computes the value with CalculateValue. Calculation runs a formula method or a
 * shared Script, and Script_NeedValue recalculates the properties a script asks for under the same
 * recalc id. Link results are resolved by raising NeedObject on the element for each property
 * chapter before any loading. Each instance also keeps lazily created per-name read-only,
 * browsable and nullable flags.
 */
using ScriptDotNet;
using Service;
using System;
using Service;
using System.Collections.Generic;
using System.Data;
using Calculation.Database.Interfaces;
using Calculation.Database.SystemProps;
using Calculation.Database;
using Interfaces;
using Service;
namespace Calculation.Database
{
/// <summary>
/// The only state an instance holds is the three flag dictionaries and the cached Instance helper;
/// every conversion method works only on its arguments.
/// </summary>
public class RowPropertyHelperOld
{
    /// <summary>
    /// Recalculates one property at most once per recalc pass. A property whose stored recalc id
    /// already equals recalcId is left alone.
    /// </summary>
    public void RecalculateValue(IElementWithProperties elem, PropertyTemplate pt, string name, int recalcId)
    {
        if (recalcId == elem.GetRecalcId(name))
            return;
        if (pt.Calculated && pt.CalculateValue)
        {
            // Proceeds when the property is not auto-calculated, or when it is a Link or
            // ProductLink. Other auto-calculated properties are skipped because GetVal computes
            // them on every read.
            if (!(pt.AutoCalculate && pt.Type != PropertyType.Link) || pt.Type == PropertyType.ProductLink)
            {
                // The id is stored before the value is calculated, so a nested request for the
                // same property during the same pass returns at the guard instead of calculating
                // it again.
                elem.SetRecalcId(name, recalcId);
                object v = elem[name];
                // A stored value that can recalculate itself is updated in place with the same id
                // rather than being replaced.
                if (v is Calculation.Interfaces.ICalculatable)
                {
                    ((Calculation.Interfaces.ICalculatable)v).Recalculate(recalcId);
                }
                else
                {
                    elem[name] = CalculateValue(elem, pt, name, recalcId);
                }
            }
        }
    }

    /// <summary>
    /// Chooses one of three routes. A non-empty Formula is run as a script method, otherwise the
    /// template's Script is executed, and when neither exists the current stored value is returned
    /// unchanged.
    /// </summary>
    internal object CalculateValue(IElementWithProperties elem, PropertyTemplate PropertyTemplate, string name, int recalcId)
    {
        string formula = PropertyTemplate.Formula;

        if (formula != null && formula != string.Empty)
        {
            if (formula != string.Empty)
            {
                try
                {
                    // The formula method gets a single argument, a Property that wraps the
                    // template and the element.
                    Property p = new Property(PropertyTemplate, elem as DBObject);
                    object val = PropertyTemplate.ExecuteScriptMethod(formula, new object[] { p });
                    // An object result is passed through GetLinkValue so that, for link types, a
                    // NeedObject handler can replace it with its own instance. For any other type
                    // the object is returned as it is.
                    if (val is ObjectBase)
                    {
                        val = GetLinkValue(elem, (ObjectBase)val, PropertyTemplate.Type, PropertyTemplate.PropertyChapters);
                        if (val is Calculation.Interfaces.ICalculatable)
                        {
                            ((Calculation.Interfaces.ICalculatable)val).Recalculate(recalcId);
                        }
                    }
                    return val;
                }
                catch (Exception e)
                {
                    // Any failure inside the formula is rethrown with a message prefix, and the
                    // original is kept as the inner exception.
                    throw new Exception("Неправильно расчитана формула: " + e.Message, e);
                }
            }
        }
        else
            if (PropertyTemplate.Script != null)
        {
            // The Script object belongs to the template and is shared. Its object list and
            // NeedValue subscription are changed on every call, so calls for the same template run
            // one at a time.
            lock (PropertyTemplate.Script)
            {
                ScriptDotNet.Script script = PropertyTemplate.Script;
                ScriptHelper scriptHelper = new ScriptHelper(elem, (elem as DBObject).Part);
                // Clearing first makes sure no objects left from an earlier run are visible to
                // this one.
                script.ClearObjects();
                // The result is read back from this helper's Result at the end, so the script has
                // to deliver its value through "sh".
                script.AddObject("sh", scriptHelper);
                object result = null;

                script.AddObject("res", result);

                // While the script runs, names it cannot resolve are answered by Script_NeedValue.
                script.NeedValue += new Script.NeedValue_EventHandler(Script_NeedValue);

                try
                {
                    try
                    {
                        // The sender tells Script_NeedValue which element to read values from and
                        // which property's recalc id to use.
                        ExecuteSender es = new ExecuteSender() { Elem = elem, Name = name };
                        script.Execute(es);
                    }

                    catch (Exception e)
                    {
                        // The wrapping exception names the property being calculated.
                        throw new Exception(name + " Неправильно расчитано значение: " + e.Message, e);
                    }
                }
                finally
                {
                    // Runs in finally so that a failing script does not leave the handler
                    // attached. Removing a new delegate works because delegates to the same method
                    // on the same target compare equal.
                    script.NeedValue -= new Script.NeedValue_EventHandler(Script_NeedValue);

                    script.ClearObjects();
                }
                // The helper's Result is returned after the objects have been cleared.
                return scriptHelper.Result;
            }
        }
        return elem[name];
    }

    /// <summary>
    /// Answers a script's request for a named value. A request that already has a value is left
    /// untouched. An unknown property name throws. Otherwise the property is recalculated under the
    /// recalc id of the property whose script is running, and a non-null result becomes e.Value.
    /// </summary>
    private void Script_NeedValue(object sender, Script.NeedValue_EventArgs e)
    {
        if (e.Value != null)
            return;
        ExecuteSender es = e.ExecuteSender as ExecuteSender;
        if (es != null)
        {
            // The name the script asked for is looked up as a property of the same element.
            PropertyTemplate pt = es.Elem.GetPropertyTemplate(e.Name);
            if (pt == null)
                throw new Exception("Поле " + e.Name + " отсутствует");
            object value = null;
            // Using es.Name's recalc id keeps the requested property in the same pass as the one
            // being calculated, so it is computed at most once within that pass.
            es.Elem.RecalculateValue(e.Name, pt, es.Elem.GetRecalcId(es.Name));
            value = es.Elem[e.Name];
            if (value != null)
                e.Value = value;
        }
    }

    /// <summary>
    /// Replaces a calculated object with the one a NeedObject handler supplies. It asks by ObjectId
    /// for Link and by ProductId for ProductLink, trying the chapters in order, and the first
    /// handled event wins. If no handler answers, or the type is not a link, val is returned.
    /// </summary>
    private object GetLinkValue(IElementWithProperties elem, ObjectBase val, PropertyType type, BaseChapterList propChapters)
    {
        object res = val;
        switch (type)
        {
            case PropertyType.Link:
                if (elem != null)
                {
                    foreach (BaseChapter ch in propChapters)
                    {
                        NeedObjectEventArgs e = new NeedObjectEventArgs(elem, val.ObjectId, IdType.ObjectId, "PropertyValue", ch);
                        (elem as DBObject).OnNeedObject(e);
                        if (e.Handled)
                        {
                            res = e.ReturnedObject;
                            break;
                        }
                    }
                }
                break;
            case PropertyType.ProductLink:
                if (elem != null)
                {
                    foreach (BaseChapter ch in propChapters)
                    {
                        NeedObjectEventArgs e = new NeedObjectEventArgs(elem, val.ProductId, IdType.ProductId, "PropertyValue", ch);
                        (elem as DBObject).OnNeedObject(e);
                        if (e.Handled)
                        {
                            res = e.ReturnedObject;
                            break;
                        }
                    }
                }
                break;
        }
        return res;
    }

    /// <summary>
    /// Supplies a type default when val is null: String "", Integer and Enum 0, Boolean false,
    /// Double 0.0, Date and DateTime IxsafenDateTime.MinValue, TimeSpan zero. Link types have no
    /// default and stay null.
    /// </summary>
    public object GetNullValue(object val, PropertyType pt)
    {
        object res = val;
        if (val == null)
        {
            switch (pt)
            {
                case PropertyType.String:
                    res = "";
                    break;
                case PropertyType.Integer:
                    res = 0;
                    break;
                case PropertyType.Enum:
                    res = 0;
                    break;
                case PropertyType.Boolean:
                    res = false;
                    break;
                case PropertyType.Double:
                    res = 0.0;
                    break;
                case PropertyType.DateTime:
                case PropertyType.Date:
                    res = IxsafenDateTime.MinValue;
                    break;
                case PropertyType.TimeSpan:
                    res = TimeSpan.Zero;
                    break;
            }
        }
        return res;
    }

    /// <summary>
    /// Defaults are substituted only for properties that are not marked nullable. For example, a
    /// null Double read from a non-nullable property comes back as 0.0.
    /// </summary>
    public object GetValue(IElementWithProperties elem, PropertyTemplate PropertyTemplate, string name,
        object oldValue, bool calculated, bool autocalculate)
    {
        object ret = GetVal(elem, PropertyTemplate, name, oldValue, calculated, autocalculate);
        if (ret == null && !elem.GetPropertyNullable(name))
            ret = GetNullValue(ret, PropertyTemplate.Type);
        return ret;
    }

    /// <summary>
    /// A plain property is read through GetValue1, which resolves only Link and ProductLink. For
    /// any other type it yields null, and GetValue then turns that into the type default.
    /// </summary>
    private object GetVal(IElementWithProperties elem, PropertyTemplate PropertyTemplate, string name, 
        object oldValue, bool calculated, bool autocalculate)
    {
        if (!calculated && !autocalculate)
        {
            object ret = GetValue1(elem, PropertyTemplate, PropertyTemplate.Type,
                PropertyTemplate.DigitsCount, PropertyTemplate.PropertyChapters, name);
            return ret;
        }
        else
        {
            if (calculated || autocalculate)
            {
                if (autocalculate)
                {
                    // An auto-calculated property is computed again on every read with recalc id
                    // -1.
                    return CalculateValue(elem, PropertyTemplate, name, -1);
                }
                else
                {
                    // A calculated property is recomputed only when the element's current RecalcId
                    // differs from the id stored for that property. The new id is stored first.
                    // When the ids already match, this path falls through to return null.
                    if (elem is Calculation.Interfaces.ICalculatable &&
                        ((Calculation.Interfaces.ICalculatable)elem).RecalcId != elem.GetRecalcId(name))
                    {
                        elem.SetRecalcId(name, ((Calculation.Interfaces.ICalculatable)elem).RecalcId);
                        return CalculateValue(elem, PropertyTemplate, name, ((Calculation.Interfaces.ICalculatable)elem).RecalcId);
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Resolves a stored link Guid. When the element has no Connector, the raw Guid is returned.
    /// Otherwise each property chapter is tried in order: a handled NeedObject event wins, and with
    /// AutoLoad the object is loaded through the chapter, or through the Connector when the chapter
    /// is null.
    /// </summary>
    private object GetValue1(IElementWithProperties elem, PropertyTemplate PropertyTemplate, PropertyType type, int digitsCount, BaseChapterList propChapters, string name)
    {
        object ret = null;

        Guid lv;
        switch (type)
        {
            case PropertyType.Link:
                lv = GetLinkValue(elem, PropertyTemplate, name);
                if ((elem as DBObject).Connector != null)
                {
                    if (elem != null)
                    {
                        foreach (BaseChapter ch in propChapters)
                        {
                            NeedObjectEventArgs e = new NeedObjectEventArgs(elem, lv, IdType.ObjectId, "PropertyValue", ch);
                            (elem as DBObject).OnNeedObject(e);
                            if (e.Handled)
                            {
                                ret = e.ReturnedObject;
                                break;
                            }
                            // Without AutoLoad the Guid itself becomes the result. The loop goes
                            // on, so a later chapter's handled event can still replace it.
                            if (lv != Guid.Empty)
                            {
                                if ((elem as DBObject).AutoLoad)
                                {
                                    if (ch != null)
                                        ret = ch.LoadObject(lv, true, (elem as DBObject).ObjectType);
                                    else
                                        ret = (elem as DBObject).Connector.LoadObject(lv, typeof(ObjectBase), true, (elem as DBObject).ObjectType, null);
                                    // The first successful load ends the search. A null load lets
                                    // the next chapter try.
                                    if (ret != null)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    ret = lv;
                                }
                            }
                        }
                        // The resolved object is told which link type it came from.
                        if (ret != null && ret is IPropertyObject)
                        {
                            (ret as IPropertyObject).PropertyType = type;
                        }
                    }
                    // A non-empty link whose object could not be obtained is still returned,
                    // wrapped in GuidValue, so it never reads as null.
                    if (ret == null && lv != Guid.Empty)
                    {
                        ret = new GuidValue(lv);
                    }
                }
                else
                    ret = lv;
                break;
            case PropertyType.ProductLink:
                // Same resolution as for Link, but by ProductId and through the loaders that take
                // a time and, for the Connector, the element's PartId.
                lv = GetLinkValue(elem, PropertyTemplate, name);
                if ((elem as DBObject).Connector != null)
                {
                    if (elem != null)
                    {
                        foreach (BaseChapter ch in propChapters)
                        {
                            NeedObjectEventArgs e = new NeedObjectEventArgs(elem, lv, IdType.ProductId, "PropertyValue", ch);
                            (elem as DBObject).OnNeedObject(e);
                            if (e.Handled)
                            {
                                ret = e.ReturnedObject;
                                break;
                            }
                            if (lv != Guid.Empty)
                            {
                                if ((elem as DBObject).AutoLoad)
                                {
                                    // Product links load the version valid at
                                    // IxsafenDateTime.MaxTime.
                                    if (ch != null)
                                        ret = ch.LoadObject(lv, IxsafenDateTime.MaxTime, true, (elem as DBObject).ObjectType);
                                    else
                                        ret = (elem as DBObject).Connector.LoadObject(lv, (elem as DBObject).PartId, IxsafenDateTime.MaxTime, true, (elem as DBObject).ObjectType, null);
                                    if (ret != null)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    ret = lv;
                                }
                            }
                        }
                        if (ret != null && ret is IPropertyObject)
                        {
                            (ret as IPropertyObject).PropertyType = type;
                        }
                    }
                    if (ret == null && lv != Guid.Empty)
                    {
                        ret = new GuidValue(lv);
                    }
                }
                else
                    ret = lv;
                break;
        }
        return ret;
    }

    /// <summary>
    /// Each Get*Value helper returns a sentinel when the value has the wrong type: null for
    /// strings, NaN for doubles, 255 for bytes and int.MinValue for ints. SetDBValue tests these
    /// sentinels.
    /// </summary>
    public string GetStringValue(object val)
    {
        if (val is string)
            return (string)val;
        return null;
    }

	public double GetDoubleValue(object val)
	{
		// float and decimal are widened to double. An int is not accepted and gives NaN.
		if (val is double || val is decimal || val is float)
            return Convert.ToDouble(val);
        return double.NaN;
    }

    private byte GetByteValue(object val)
    {
        if (val is byte)
            return (byte)val;
        // 255 is the byte the database form uses for a missing Enum or Boolean value; GetDBValue
        // writes it for null.
        return 255;
    }

    private int GetIntValue(object val)
    {
        if (val is int)
            return (int)val;
        return int.MinValue;
    }

    /// <summary>
    /// Checks and normalizes an incoming value for the property's type. A value of the wrong type
    /// gives DBNull.Value. The Link types also pass null through as null.
    /// </summary>
    public object SetValue(IElementWithProperties elem, PropertyTemplate PropertyTemplate, object value, object oldValue, string name)
    {
        object ret = DBNull.Value;
        switch (PropertyTemplate.Type)
        {
            case PropertyType.String:
                if (value is string)
                {
                    ret = value;
                }
                break;
            case PropertyType.Integer:
                if (value is int || value is double)
                {
                    if (value is double)
                        value = Math.Round((double)value);
                    ret = Convert.ToInt32(value);
                }
                break;
            case PropertyType.TimeSpan:
                if (value is TimeSpan)
                {
                    ret = value;
                }
                break;
            case PropertyType.Boolean:
                if (value is bool)
                {
                    ret = value;
                }
                break;
            case PropertyType.Enum:
                if (value is int || value is double)
                {
                    ret = value;
                }
                if (value is Enum)
                {
                    // Unboxing the boxed enum to int succeeds only when the enum's underlying type
                    // is int.
                    ret = (int)value;
                }
                break;
            case PropertyType.DateTime:
                if (value is DateTime)
                {
                    // A DateTime at or below IxsafenDateTime.MinValue counts as no date and gives
                    // DBNull.Value.
                    if ((DateTime)value > IxsafenDateTime.MinValue)
                    {
                        ret = value;
                    }
                }
                break;
            case PropertyType.Date:
                if (value is DateTime)
                {
                    ret = ((DateTime)value).Date;
                }
                break;
            case PropertyType.Double:
                if (value is double || value is float || value is decimal)
                {
                    ret = Convert.ToDouble(value);
                    int digitsCount = PropertyTemplate.DigitsCount;
                    // With DigitsCount 2, the value 3.14159 is stored as 3.14. A zero or negative
                    // count keeps full precision.
                    if (digitsCount > 0)
                        ret = Math.Round((double)ret, digitsCount);
                }
                else
                {
                    if (value is int)
                    {
                        ret = value;
                    }
                }
                break;
            case PropertyType.Link:
                if (value == null)
                {
                    ret = value;
                }
                if (value is ObjectBase)
                {
                    ret = value;
                }
                break;
            case PropertyType.ProductLink:
                if (value == null)
                {
                    ret = value;
                }
                if (value is ObjectBase)
                {
                    ret = value;
                }
                break;
        }
        return ret;
    }

    /// <summary>
    /// Turns a database-form value back into a field value and stores it with SetFieldValue.
    /// Sentinels become null. A non-empty Link Guid is stored directly and the method returns
    /// early.
    /// </summary>
    public void SetDBValue(IElementWithProperties elem, PropertyTemplate PropertyTemplate, string name, object value)
    {
        object val = null;

        PropertyType type = PropertyTemplate.Type;
        int digitsCount = PropertyTemplate.DigitsCount;
        {

            string s;
            int i;
            byte b;
            double d;
            DateTime t;
            switch (type)
            {
                case PropertyType.String:
                    s = GetStringValue(value);
                    val = s;
                    break;
                case PropertyType.Integer:
                    // Integer has no null sentinel here: a value that is not an int is stored as
                    // int.MinValue.
                    i = GetIntValue(value);
                    val = i;
                    break;
                case PropertyType.Enum:
                    b = GetByteValue(value);
                    // Byte 255 gives null, 254 gives -1 (the value GetDBValue writes for -1), and
                    // any other byte gives the same int.
                    if (b != 255)
                        val = Convert.ToInt32(b);
                    else
                        val = null;
                    if (b == 254) val = -1;
                    break;
                case PropertyType.TimeSpan:
                    d = GetDoubleValue(value);
                    // The double counts seconds, so 90.0 becomes 1 minute 30 seconds. Both 0 and
                    // NaN are stored as null.
                    if (!double.IsNaN(d) && d != 0.0)
                    {
                        val = TimeSpan.FromSeconds(d);
                    }
                    else
                        val = null;
                    break;
                case PropertyType.DateTime:
                    t = GetDateValue(value);
                    // GetDateValue has already mapped the database minimum to
                    // IxsafenDateTime.MinValue, so both minimum values are stored as null.
                    if (t != DateTime.MinValue && t != IxsafenDateTime.MinValue)
                        val = t;
                    else
                        val = null;
                    break;
                case PropertyType.Date:
                    t = GetDateValue(value);
                    if (t != DateTime.MinValue && t != IxsafenDateTime.MinValue)
                        val = t.Date;
                    else
                        val = null;
                    break;
                case PropertyType.Boolean:
                    b = GetByteValue(value);
                    // Byte 1 gives true, 0 and 255 give null, and any other byte gives false.
                    if (b != 255 && b != 0)
                    {
                        if (b == 1) // Истина
                            val = true;
                        else // Ложь
                            val = false;
                    }
                    else
                        val = null;
                    break;
                case PropertyType.Double:
                    d = GetDoubleValue(value);
                    // A zero or NaN double is stored as null. Any other value is rounded to
                    // DigitsCount places when the count is positive.
                    if (!double.IsNaN(d) && d != 0.0)
                    {
                        double k = d;
                        if (digitsCount > 0)
                        {
                            k = Math.Round(k, digitsCount);
                        }
                        val = k;
                    }
                    else
                        val = null;
                    break;
                case PropertyType.Link:
                    if (value is Guid)
                    {
                        // An empty Guid clears the link. A value that is not a Guid leaves val
                        // null, which also clears it.
                        if ((Guid)value != Guid.Empty)
                        {
                            SetLinkValue(elem, name, (Guid)value);
                            return;
                        }
                        val = null;
                    }
                    break;
                case PropertyType.ProductLink:
                    if (value is Guid)
                    {
                        if ((Guid)value != Guid.Empty)
                        {
                            SetLinkValue(elem, name, (Guid)value);
                            return;
                        }
                        val = null;
                    }
                    break;
            }
            elem.SetFieldValue(name, val);
        }
    }

    /// <summary>
    /// Maps the database's minimum date to IxsafenDateTime.MinValue. A value that is not a DateTime
    /// gives DateTime.MinValue, which callers treat as no date.
    /// </summary>
    public DateTime GetDateValue(object val)
    {
        if (val is DateTime)
        {
            if ((DateTime)val == IxsafenDateTime.MinDataBaseValue)
                return IxsafenDateTime.MinValue;
            else
                return (DateTime)val;
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// Extracts the Guid behind a stored link, whether it is held as a Guid, a GuidValue or a
    /// loaded ObjectBase. An object gives its ObjectId for Link and its ProductId for ProductLink.
    /// Anything else gives Guid.Empty.
    /// </summary>
    public Guid GetLinkValue(IElementWithProperties elem, PropertyTemplate PropertyTemplate, string name)
    {
        Guid val = Guid.Empty;
        object value = elem.GetFieldValue(name);
        if (value != null)
        {
            if (value is Guid)
                val = (Guid)value;
            if (value is GuidValue)
            {
                val = (value as GuidValue).Value;
            }
            ObjectBase o = value as ObjectBase;
            if (o != null)
            {
                switch (PropertyTemplate.Type)
                {
                    case PropertyType.Link:
                        val = o.ObjectId;
                        break;
                    case PropertyType.ProductLink:
                        val = o.ProductId;
                        break;
                }
            }
        }
        return val;
    }

    /// <summary>
    /// Only the bare Guid is stored; GetValue1 resolves it to an object when it is read.
    /// </summary>
    public void SetLinkValue(IElementWithProperties elem, string name, Guid val)
    {
        elem.SetFieldValue(name, val);
    }

    /// <summary>
    /// Converts the stored field into the database form, which SetDBValue reverses. For a
    /// non-nullable property, null is first replaced by the type default, so the null sentinels
    /// below are reached only by nullable properties. A value of the wrong type gives DBNull.Value.
    /// </summary>
    public object GetDBValue(IElementWithProperties elem, PropertyTemplate PropertyTemplate, string name)
    {
        object value = elem.GetFieldValue(name);
        {
            if (value == null && !elem.GetPropertyNullable(name))
                value = GetNullValue(value, PropertyTemplate.Type);
            object val = DBNull.Value;
            switch (PropertyTemplate.Type)
            {
                case PropertyType.String:
                    if (value == null)
                    {
                        // A null String, possible only for a nullable property, goes to the
                        // database as an empty string.
                        return string.Empty;
                    }
                    if (value is string)
                    {
                        val = value;
                    }
                    break;
                case PropertyType.Integer:
                    // int.MinValue is the Integer result whenever the value is not a number.
                    val = int.MinValue;
                    if (value is int || value is double)
                    {
                        if (value is double)
                            value = Math.Round((double)value);
                        val = Convert.ToInt32(value);
                    }
                    break;
                case PropertyType.TimeSpan:
                    if (value == null)
                    {
                        val = double.NaN;
                    }
                    if (value is TimeSpan)
                    {
                        // A TimeSpan is stored as total seconds, so 1 minute 30 seconds becomes
                        // 90.0.
                        val = ((TimeSpan)value).TotalSeconds;
                    }
                    break;
                case PropertyType.Boolean:
                    if (value == null)
                    {
                        val = (byte)255;
                    }
                    if (value is bool)
                    {
                        // true is stored as byte 1 and false as 0.
                        val = Convert.ToByte((bool)value ? 1 : 0);
                    }
                    break;
                case PropertyType.Enum:
                    if (value == null)
                    {
                        val = (byte)255;
                    }
                    if (value is int || value is double)
                    {
                        val = value;
                        // -1 is stored as 254, marked in the code as "any value (for comparison)".
                        // Convert.ToByte throws OverflowException for any other value outside
                        // 0–255.
                        if (Convert.ToInt32(value) == -1)
                        {
                            val = 254; //Любое значение (для сравнения)
                        }
                        else
                            val = Convert.ToByte(value);
                    }
                    if (value is Enum)
                    {
                        val = Convert.ToByte((int)value);
                    }
                    break;
                case PropertyType.DateTime:
                    if (value == null)
                    {
                        val = DateTime.MinValue;
                    }
                    if (value is DateTime)
                    {
                        // Dates at or below IxsafenDateTime.MinValue are written as
                        // DateTime.MinValue, which SetDBValue reads back as null.
                        if ((DateTime)value <= IxsafenDateTime.MinValue)
                            val = DateTime.MinValue;
                        else
                        {
                            val = value;
                        }
                    }
                    break;
                case PropertyType.Date:
                    if (value == null)
                    {
                        val = DateTime.MinValue;
                    }
                    if (value is DateTime)
                    {
                        val = ((DateTime)value).Date;
                    }
                    break;
                case PropertyType.Double:
                    if (value == null)
                    {
                        val = double.NaN;
                    }
                    // The value is rounded to DigitsCount places the same way SetValue rounds it.
                    // An int is widened to double.
                    if (value is double || value is float || value is decimal)
                    {
                        val = Convert.ToDouble(value);
                        int digitsCount = PropertyTemplate.DigitsCount;
                        if (digitsCount > 0)
                            val = Math.Round((double)val, digitsCount);
                        val = (double)val;
                    }
                    else
                    {
                        if (value is int)
                        {
                            val = Convert.ToDouble(value);
                        }
                    }
                    break;
                case PropertyType.Link:
                    // Link types are stored as the bare Guid taken from whatever the field holds.
                    val = GetLinkValue(elem, PropertyTemplate, name);
                    break;
                case PropertyType.ProductLink:
                    val = GetLinkValue(elem, PropertyTemplate, name);
                    break;
            }
            return val;
        }
    }

    /// <summary>
    /// Virtual so that a subclass can change where property values come from. By default it asks
    /// the element for its database value.
    /// </summary>
    public virtual object GetPropertyValue(IElementWithProperties elem, string name)
    {
        return elem.GetDBValue(name);
    }

    /// <summary>
    /// Created on first set. A name that was never set reads as not read-only.
    /// </summary>
    private Dictionary<string, bool> readOnlyDict = null;

    public bool GetPropertyReadOnly(string name)
    {
        if (readOnlyDict == null)
            return false;
        else
            if (readOnlyDict.ContainsKey(name))
            return readOnlyDict[name];
        return false;
    }

    public void SetPropertyReadOnly(string name, bool readOnly)
    {
        if (readOnlyDict == null)
            readOnlyDict = new Dictionary<string, bool>();
        readOnlyDict[name] = readOnly;
    }

    /// <summary>
    /// A name that was never set reads as browsable.
    /// </summary>
    private Dictionary<string, bool> browsableDict = null;

    public bool GetPropertyBrowsable(string name)
    {
        if (browsableDict == null)
            return true;
        else
        if (browsableDict.ContainsKey(name))
            return browsableDict[name];
        return true;
    }

    public void SetPropertyBrowsable(string name, bool browsable)
    {
        if (browsableDict == null)
            browsableDict = new Dictionary<string, bool>();
        browsableDict[name] = browsable;
    }

    /// <summary>
    /// A name that was never set reads as not nullable, so GetValue and GetDBValue substitute type
    /// defaults for it.
    /// </summary>
    private Dictionary<string, bool> nullableDict = null;

    public bool GetPropertyNullable(string name)
    {
        if (nullableDict == null)
            return false;
        else
        if (nullableDict.ContainsKey(name))
            return nullableDict[name];
        return false;
    }

    public void SetPropertyNullable(string name, bool nullable)
    {
        if (nullableDict == null)
            nullableDict = new Dictionary<string, bool>();
        nullableDict[name] = nullable;
    }

    /// <summary>
    /// Filled on the first read of Instance and reused after that.
    /// </summary>
    RowPropertyHelperOld instance = null;

    /// <summary>
    /// Creates a helper on first access and returns that same object on every later access through
    /// this instance.
    /// </summary>
    public RowPropertyHelperOld Instance
    {
        get
        {
            if (instance == null)
                instance = new RowPropertyHelperOld();
            return instance;
        }
    }

    /// <summary>
    /// Sent with script.Execute and read back from the NeedValue event arguments, so the handler
    /// knows the element and the property being calculated.
    /// </summary>
    private class ExecuteSender
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private IElementWithProperties elem;

        public IElementWithProperties Elem
        {
            get { return elem; }
            set { elem = value; }
        }
    }
}
}
