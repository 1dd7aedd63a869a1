/*
 * Builds document numbers and named counters from text templates. Date tokens such as {dd.MM.yy}
 * become parts of a date, {Field} tokens become values of the object's row, and {$Field} tokens
 * are removed while their values extend the local counter name. {999} becomes a zero-padded global
 * counter and {T999} a zero-padded local counter. Every public entry point funnels into the
 * CounterOptions overload of ParseFormula. Counter values are read by GetCounterValue and written
 * by SetCounterValue, and a value is written back only when it grows and the options allow it.
 */
using System;
using Calculation.Database;
using System.Data.Common;
using System.Text.RegularExpressions;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;

namespace CalculationServer.Services
{
    internal class CounterGenerator : ServerService, ICounterGenerator
    {
        public String GenerateDocumentNumber(ObjectBase obj)
        {
            // The lock on the instance covers the whole read, increment and write of the counter,
            // so calls through the Generate methods run one at a time.
            lock (this)
            {
                string f = string.Empty;
                // The default template is a five-digit local counter named after the chapter type,
                // so a stored value of 41 yields "00042". With no object there is no chapter and
                // no counter name, so the text "{T99999}" is returned unchanged.
                f = "{T99999}";
                return ParseDocumentNumber(f, obj, DateTime.Now, DocumentNumberType.NoJobDate);
            }
        }

        public String GenerateDocumentNumber(string pattern, ObjectBase obj)
        {
            lock (this)
            {
                string f = pattern;
                // A null, empty or whitespace-only pattern falls back to the same default
                // template.
                if (String.IsNullOrWhiteSpace(f))
                {
                    f = "{T99999}";
                }
                return ParseDocumentNumber(f, obj, DateTime.Now, DocumentNumberType.NoJobDate);
            }
        }

        public String GenerateCounter(String formula, String counterName, String globalCounterName = null, ObjectBase obj = null, DateTime? date = null, DocumentNumberType type = DocumentNumberType.NoJobDate)
        {
            lock (this)
            {
                // The type is passed through as given; Auto here means the period is taken from
                // the first date token.
                GeneratedValue gv = ParseCounter(formula, obj, globalCounterName, counterName, date, type);
                return gv.Value;
            }
        }

        public GeneratedValue GenerateCounter(String formula, String counterName, String globalCounterName = null, ObjectBase obj = null, DateTime? date = null)
        {
            lock (this)

            {
                // This overload always passes Auto, so the counter period follows the first date
                // token found in the formula.
                return ParseCounter(formula, obj, globalCounterName, counterName, date, DocumentNumberType.Auto);
            }
        }

        public GeneratedValue ParseCounter(string formula, ObjectBase obj, string globalCounterName, string counterName, DateTime? date, DocumentNumberType type)
        {
            // A null global name becomes "Global" and is prefixed with "Counters.", and a missing
            // date means now. Zero override values make both counters increment from their stored
            // values.
            if (globalCounterName == null)
                globalCounterName = "Global";
            if (!date.HasValue)
                date = DateTime.Now;
            return ParseFormula(formula, obj, "Counters." + globalCounterName, counterName, date.Value, type, 0, 0);
        }

        /// <summary>
        /// Создать номер документа
        /// </summary>
        /// <param name="formula">Шаблон номера</param>
        /// <param name="obj">Документ, для которого создается номер</param>
        /// <param name="date">Дата создания</param>
        /// <returns>Номер документа</returns>
        public String ParseDocumentNumber(string formula, ObjectBase obj, DateTime date, DocumentNumberType type)
        {
            // The counter name is null, so the local counter is named after the chapter type
            // unless {$...} tokens set a name.
            return ParseFormula(formula, obj, "DocumentNumber.Counter", null, date, type);
        }

        /// <summary>
        /// Возвращает строку - отформатированный номер документа по шаблону formula
        /// </summary>
        /// <param name="formula">Шаблон номера</param>
        /// <param name="obj">Обрабатываемый обые</param>
        /// <param name="globalCounterName">Имя глобального счетчика</param>
        /// <param name="counterName">Локальное имя счетчика</param>
        /// <param name="date">Дата формирования счетчика</param>
        /// <returns>Сформированный счетчик в виде строки в формате</returns>
        public String ParseFormula(string formula, ObjectBase obj, string globalCounterName, string counterName, DateTime date, DocumentNumberType type)
        {
            return ParseFormula(formula, obj, globalCounterName, counterName, date, type, 0, 0).Value;
        }

        /// <summary>
        /// Возвращает текущее значение пользовательского счетчика, не меняя его значения
        /// </summary>
        /// <param name="counterName">Имя счетчика</param>
        /// <returns>Текущее значение счетчика или 0, если он не существует</returns>
        public long GetCounterValue(string counterName)
        {
            IUserPropertiesService ups = ((LocalConnector)DataSchema.Instance.Connector).Services.GetService<IUserPropertiesService>();
            long result = 0;
            // The prefixed key is read first and the bare name is the fallback. Missing or
            // non-numeric text leaves 0, so a new counter starts at 1 after the increment in
            // ParseFormula.
            string val = ups.GetProperty(0, "Counter." + counterName);
            if (val == null) val = ups.GetProperty(0, counterName);
            long.TryParse(val, out result);
            return result;
        }

        /// <summary>
        /// Устанавливает значение пользовательского счетчика
        /// </summary>
        /// <param name="counterName">Имя счетчика</param>
        public void SetCounterValue(string counterName, long counterValue)
        {
            IUserPropertiesService ups = ((LocalConnector)DataSchema.Instance.Connector).Services.GetService<IUserPropertiesService>();
            //ВАЖНО!!!!!!! ДАННЫЕ УСТАНАВЛИВАЮТСЯ ПО НОЛЕВОМУ ID
            ups.SetProperty(0, "Counter." + counterName, counterValue.ToString());
        }

        public GeneratedValue ParseFormula(string formula, ObjectBase obj, string globalCounterName, string counterName, DateTime date, DocumentNumberType type, long globalCounterValue, long counterValue)
        {
            // ChangeValueInDB is not set here, so whether this path stores counters depends on the
            // default in CounterOptions.
            return ParseFormula(formula, obj, globalCounterName, counterName, date,
                new CounterOptions() { CounterValue = counterValue, GlobalCounterValue = globalCounterValue, Type = type });
        }

        /// <summary>
        /// Steps run in a fixed order: date tokens, then field tokens, then {999} global counters,
        /// then {T999} local counters. Each step sees the text left by the one before it. Any
        /// exception stops processing and is passed on to the caller.
        /// </summary>
        public GeneratedValue ParseFormula(string formula, ObjectBase obj, string globalCounterName, string counterName, DateTime date, CounterOptions opts)
        {
            GeneratedValue val = new GeneratedValue();
            string resultNumber = formula;
            ChapterElement chapter = null;

            // obj must be a Row, otherwise this cast throws before the try block.
            if (obj != null)
                chapter = ((Row)obj).ChapterElement;

            try
            {
                DateTime d = date;
                // The braces enclose a character class, so any run of d, M, y, parentheses, plus,
                // dot, slash, colon, comma, asterisk or whitespace matches, such as {dd.MM.yyyy}
                // or {MMyy}, but not {999}.
                string pattern = @"{[(dMy)+(\.\/:\s\,)*]+}";
                MatchCollection matches = Regex.Matches(formula, pattern);
                for (int i = 0; i < matches.Count; i++)
                {
                    string mat = matches[i].Value;
                    string str = mat.Trim(new char[] { '{', '}' });
                    // Only the first date token decides an Auto type, because Type becomes a
                    // concrete value at once. The 'm' check runs after the 'y' check, so {MM.yy}
                    // gives Month and {yyyy} gives Year. With no date token the type stays Auto,
                    // and the period switch adds nothing for it.
                    if (opts.Type == DocumentNumberType.Auto)
                    {
                        opts.Type = DocumentNumberType.NoJobDate;
                        if (str.ToLower().Contains("y"))
                        {
                            opts.Type = DocumentNumberType.Year;
                        }
                        if (str.ToLower().Contains("m"))
                        {
                            opts.Type = DocumentNumberType.Month;
                        }
                    }
                    // Replace swaps every occurrence of the token, so a repeated token is fully
                    // handled by its first match.
                    resultNumber = resultNumber.Replace(mat, d.ToString(str));
                }
                formula = resultNumber;
                // This matches any braced text without whitespace, '}' or '^', so {999} and {T999}
                // match too. They stay in the text unless the chapter has a property of that exact
                // name.
                pattern = @"{[^}^\s]+}";
                matches = Regex.Matches(formula, pattern);

                for (int i = 0; i < matches.Count; i++)
                {
                    string mat = matches[i].Value;
                    string str = mat.Trim(new char[] { '{', '}' });
                    if (str.StartsWith("$")) //значит это имя
                    {
                        str = str.TrimStart(new char[] { '$' }); //имя
                        // Any $ token turns a null counterName into an empty string, even with no
                        // chapter, and that lets the local counter step run without an object.
                        // With Dept equal to 7, counterName becomes ".7", so the local key is
                        // globalCounterName + "..7" plus the period.
                        if (counterName == null)
                            counterName = "";
                        if (chapter != null)
                        {
                            if (chapter.Properties[str] != null)
                            {
                                string st = Convert.ToString(((Row)obj)[str]);
                                resultNumber = resultNumber.Replace(mat, "");
                                counterName = counterName + "." + st;
                            }
                        }
                    }
                    else
                    {
                        if (chapter != null)
                        {
                            if (chapter.Properties[str] != null)
                            {
                                string st = Convert.ToString(((Row)obj)[str]);
                                // A plain field token is replaced by the field's text. A token
                                // naming no property is left as written.
                                resultNumber = resultNumber.Replace(mat, st);
                            }
                        }
                    }
                }
                formula = resultNumber;
                //GLOBAL COUNTER
                pattern = @"{9+}";
                matches = Regex.Matches(formula, pattern);
                IUserPropertiesService ups = ((LocalConnector)DataSchema.Instance.Connector).Services.GetService<IUserPropertiesService>();
                string period = "";
                // The period adds ".MMyy" for Month and ".yy" for Year to both counter keys, so
                // each month or year reads a fresh key and starts again at 1.
                switch (opts.Type)
                {
                    case DocumentNumberType.NoJobDate:
                        break;
                    case DocumentNumberType.Month:
                        {
                            period = "." + d.ToString("MMyy");
                            break;
                        }
                    case DocumentNumberType.Year:
                        {
                            period = "." + d.ToString("yy");
                            break;
                        }
                }
                if (matches.Count > 0)
                {
                    long l = 0;
                    long l_old = GetCounterValue(globalCounterName + period);
                    // A nonzero override is used as is; zero means the stored value plus one.
                    if (opts.GlobalCounterValue != 0)
                    {
                        l = opts.GlobalCounterValue;
                    }
                    else
                    {
                        l = l_old;
                        l++;
                    }
                    for (int i = 0; i < matches.Count; i++)
                    {
                        string mat = matches[i].Value;
                        // The pad width is the count of 9s, so {9999} with 42 gives "0042". A
                        // value with more digits than there are 9s is written in full.
                        resultNumber = resultNumber.Replace(mat, l.ToString("D" + (mat.Length - 2).ToString()));
                    }
                    val.GlobalCounterValue = l;
                    // Only a value above the stored one is written, so an override at or below it
                    // leaves the stored counter unchanged.
                    if (l > l_old)
                    {
                        if (opts.ChangeValueInDB)
                        {
                            //это надо сохранять только в том случае, если сохраняется документ
                            SetCounterValue(globalCounterName + period, l);
                        }
                    }
                }
                formula = resultNumber;
                // LOCAL COUNTER
                pattern = @"{T9+}";
                matches = Regex.Matches(formula, pattern);

                // This step runs when there is a {T...} token and there is either a chapter or a
                // counter name. When counterName is null, the chapter type names the counter.
                if ((chapter != null || counterName != null) && matches.Count > 0)
                {
                    long l = 0;
                    String localCounterName = "";
                    if (counterName == null)
                        counterName = chapter.Type;
                    localCounterName = globalCounterName + "." + counterName + period;
                    long l_old = GetCounterValue(localCounterName);
                    if (opts.CounterValue == 0)
                    {
                        l = l_old;
                        l++;
                    }
                    else
                    {
                        l = opts.CounterValue;
                    }

                    for (int i = 0; i < matches.Count; i++)
                    {
                        string mat = matches[i].Value;
                        // The width is the token length minus the braces and the T, so {T99999}
                        // with 42 gives "00042".
                        resultNumber = resultNumber.Replace(mat, l.ToString("D" + (mat.Length - 3).ToString()));
                    }
                    val.CounterValue = l;
                    if (l > l_old && opts.ChangeValueInDB) SetCounterValue(localCounterName, l);
                }
                formula = resultNumber;
            }
            catch (Exception)
            {
                throw;
            }
            // The counter fields of the result are set only when their tokens appeared in the
            // text.
            val.Value = formula;
            return val;
        }
    }
}
