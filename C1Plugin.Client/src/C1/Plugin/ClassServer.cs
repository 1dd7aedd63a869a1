/*
 * Reads material norms, last purchase prices and stock-based prices from an accounting system in
 * three ways: late-bound automation calls on an application object, direct SQL over an OLE DB
 * connection, and a request object handed to C1Connector. Every automation call goes through
 * InvokeMethod and GetProperty, which resolve members by name at run time. The public lookups
 * start by calling Connect. On failure, GetObjectData, GetLastCena1 and GetLastCena call
 * Disconnect before rethrowing, while GetLastCena2 returns null instead. A separate small class
 * forwards a named text payload to WebService1CProvider.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Data.OleDb;
namespace C1.Plugin
{
    public class C1Server:IDisposable
    {
        /// <summary>
        /// Returns a fixed identifying string and does not touch any connection state.
        /// </summary>
        public string Result()
        {
            return "C1Server";
        }
        /// <summary>
        /// Application automation object shared by the automation-based lookups; Disconnect sets it
        /// to null.
        /// </summary>
        private object AppObj=null;
        private OleDbConnection connection = null;
        /// <summary>
        /// True if either access channel, the automation object or the OLE DB connection, is held,
        /// so it does not say which one is usable.
        /// </summary>
        public bool Connected
        {
            get { return AppObj!=null ||connection!=null; }
        }
        /// <summary>
        /// Drops the automation reference and closes the OLE DB connection only if it is open, then
        /// forces a collection and waits for finalizers so that released objects are actually let
        /// go before the method returns.
        /// </summary>
        public void Disconnect()
        {
            AppObj = null;
            if (connection != null && connection.State == System.Data.ConnectionState.Open)
                connection.Close();
            System.GC.Collect();
            System.GC.GetTotalMemory(true);
            System.GC.WaitForPendingFinalizers();
            // Mono does not implement full GC notifications.
            if (Type.GetType("Mono.Runtime") == null)
                System.GC.WaitForFullGCComplete();
        }
        private object Connect()
        {
            return null;
        }
        /// <summary>
        /// Calls a public method by name through reflection, so the caller needs no compiled type
        /// for obj; if the target throws, reflection wraps the error in a
        /// TargetInvocationException.
        /// </summary>
        private object InvokeMethod(string name, object obj, object[] arg)
        {
            object result = obj.GetType().InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.Public,
                        null, obj, arg);
            return result;
        }
        /// <summary>
        /// Reads a public property by name through reflection with no index arguments; same
        /// late-bound rules as InvokeMethod.
        /// </summary>
        private object GetProperty(string name, object obj)
        {
            object result = obj.GetType().InvokeMember(name, BindingFlags.GetProperty | BindingFlags.Public,
                        null, obj, null);
            return result;
        }
        /// <summary>
        /// Picks one of two catalogs by the flag, limits it to elements owned by mainObj and
        /// selects them; the result is the matching element, or null when the final search does not
        /// return 1.
        /// </summary>
        private object GetVersion(object obj, object mainObj,string versionCode, bool nomenclatura)
        {
            object version = null;
            if(!nomenclatura)
            version = InvokeMethod("CreateObject", obj, new object[] { "Справочник.ВерсияНормПФ" });
            else version = InvokeMethod("CreateObject", obj, new object[] { "Справочник.ВерсияНорм" });
            InvokeMethod("ИспользоватьВладельца", version, new object[]{mainObj});
            Int32 cntr=Convert.ToInt32(InvokeMethod("ВыбратьЭлементы", version, null));
            // Searches by code only when the selection call returned 1 and a code was given; in
            // every other case, including a null versionCode, it searches by the name "базовая".
            if(cntr==1&&versionCode!=null)
            cntr = Convert.ToInt32(InvokeMethod("НайтиПоКоду", version, new object[]{versionCode}));
            else cntr = Convert.ToInt32(InvokeMethod("НайтиПоНаименованию", version, new object[] { "базовая" }));
            if (cntr == 1)
                return InvokeMethod("ТекущийЭлемент", version, null);
            else return null;

        }
        /// <summary>
        /// Builds a request object with one child per code and sends it to C1Connector; the zakaz
        /// flag chooses the "NormiZakaz" method over "Normi", and the connector's result is
        /// returned unchanged.
        /// </summary>
        public Calculation.Service.DObject GetObjectData(string[] objectCodes, bool includeObject, int includeChilds,bool zakaz)
        {
            object obj_1c = Connect();
            
            try
            {
                dynamic obj_child = new Calculation.Service.DObject();
                Calculation.Service.DObject obj_result=null;
                C1Connector con;
                // Each child carries the code, the includeChilds depth and IncludeOnlyGP = 0; an
                // empty objectCodes array gives a request with no children.
                foreach (string objectCode in objectCodes)
                {
                    dynamic child = obj_child.AddChild();
                    child.Code = objectCode;
                    child.IncludeChilds = includeChilds;
                    child.IncludeChilds = includeChilds;
                    child.IncludeOnlyGP = 0;
                }
                con = new C1Connector();
                if (!zakaz)
                {
                    obj_result = con.ExecuteMethod("Normi", obj_child, true);
                }
                else
                {
                    obj_result = con.ExecuteMethod("NormiZakaz", obj_child, true);
                }
                return obj_result;
            }
            catch (Exception exc)
            {
                obj_1c=null;
                Disconnect();
                throw;
            }
            finally
            {
            };
        }
        /// <summary>
        /// Copies code, name, parent code and unit name from an automation catalog element into a
        /// DObject under the keys Code, Name, GroupCode and EdIzm.
        /// </summary>
        private Calculation.Service.DObject GetObject(object obj)
        {
            Calculation.Service.DObject ret = new Calculation.Service.DObject();
            object code = GetProperty("Код", obj);
            object name = GetProperty("Наименование", obj);
            object ei = GetProperty("ЕдиницаИзмерения", obj);
            object ei_name=null;
            // The unit name is read only when a unit is set, so EdIzm stays null for elements
            // without one.
            if (ei != null)
                ei_name = GetProperty("Наименование", ei);
            object group = GetProperty("Родитель", obj);
            object groupCode = GetProperty("Код", group);

            ret.SetValue("Code", code);
            ret.SetValue("Name", name);
            ret.SetValue("GroupCode", groupCode);
            ret.SetValue("EdIzm", ei_name);
            return ret;
        }
        private OleDbConnection Connection
        {
            get { return null;}
        }
        public double GetOstatok(string code)
        {
            object obj = Connect();
            
            try
            {
                return 0;
            }
            catch (Exception exc)
            {
                return 0;
            }
            finally
            { };
        }
        /// <summary>
        /// SQL-based price lookup: for each code it reads receipt lines in the date range and
        /// groups the resulting materials by trimmed code in the returned dictionary.
        /// </summary>
        public Dictionary<string,List<C1Common.C1Material>> GetLastCena1(List<string> objectCodes, DateTime from, DateTime to, bool allPrices)
        {
            C1Common.C1Material[] materials = null;
            Dictionary<string, List<C1Common.C1Material>> ret = new Dictionary<string, List<C1Common.C1Material>>();
            List<C1Common.C1Material> tl=new List<C1Common.C1Material>();

            // A null or empty list is replaced by a single empty code, so the loop still runs
            // once.
            if (objectCodes == null || objectCodes.Count == 0)
            {
                objectCodes = new List<string>();
                objectCodes.Add(string.Empty);
            }
            try
            {
                Connection.Open();

                foreach (string objectCode in objectCodes)
                {
                    // The three ? placeholders are positional in OLE DB, so the parameters below
                    // must be added in the order From, To, Code; their names are ignored.
                    string cmdText = "SELECT C1.Date, DT2833.SP2850 AS Cena, DT2833.SP16495 AS Coef, SC1817.CODE " +
                    "FROM DH2833 INNER JOIN 1SJOURN AS C1 ON DH2833.iddoc = C1.iddoc INNER JOIN DT2833 ON DH2833.iddoc = DT2833.iddoc INNER JOIN " +
                    "SC1817 ON DT2833.SP2848 = SC1817.id WHERE C1.Date >= ? AND C1.Date <= ? AND SC1817.CODE = ?";
                    using (OleDbCommand cmd = new OleDbCommand(cmdText, Connection))
                    {
                    cmd.Parameters.AddWithValue("@From", from);
                    cmd.Parameters.AddWithValue("@To", to);
                    cmd.Parameters.AddWithValue("@Code", objectCode);
                    using (OleDbDataReader dr = cmd.ExecuteReader())
                    {
                    bool bFound = false;
                    if (dr.HasRows)
                    {
                        // With allPrices false, bFound ends reading after the first row that
                        // creates a new key, so each code keeps one price.
                        while (dr.Read() && !bFound)
                        {
                            DateTime dd = dr.GetDateTime(0);
                            double price = Convert.ToDouble(dr.GetValue(1));
                            double coef = 1;
                            object temp = dr.GetValue(2);
                            // A missing Coef counts as 1, and a zero Coef leaves the price
                            // undivided; for example, price 120 with Coef 12 gives 10.
                            if (temp != null && !(temp is System.DBNull))
                                coef = Convert.ToDouble(temp);
                            if (coef != 0)
                                price = price / coef;
                            // The code is trimmed before it is used as the key, so padded database
                            // values and the later lookups match.
                            string code = dr.GetString(3).Trim();
                            C1Common.C1Material material = new C1Common.C1Material(code, price, dd);
                            // If the same code appears twice in objectCodes and allPrices is
                            // false, the second pass finds the key already present and adds
                            // nothing.
                            if (!ret.ContainsKey(material.Code))
                            {
                                List<C1Common.C1Material> tempList = new List<C1Common.C1Material>();
                                tempList.Add(material);
                                ret.Add(material.Code, tempList);
                                if (!allPrices)
                                {
                                    bFound = true;
                                    continue;
                                }
                            }
                            else
                            {
                                if (allPrices)
                                {
                                    ret[material.Code].Add(material);
                                    continue;
                                }
                            }

                        }
                    }
                    }
                    }
                }
                // The connection is closed here only on success; on failure Disconnect in the
                // catch closes it if it is open.
                Connection.Close();
                return ret;
            }
            catch (Exception exc)
            {
                Disconnect();
                throw;
            }
            finally
            {
            };
        }
        /// <summary>
        /// Automation-based version of GetLastCena1: for each code it runs a query over material
        /// receipt documents and groups the results by code in the same way; nothing runs when
        /// Connect returns null, and the empty dictionary is returned.
        /// </summary>
        public Dictionary<string,List<C1Common.C1Material>> GetLastCena(List<string> objectCodes, DateTime from, DateTime to, bool allPrices)
        {
            C1Common.C1Material[] materials = null;
            Dictionary<string, List<C1Common.C1Material>> ret = new Dictionary<string, List<C1Common.C1Material>>();
            List<C1Common.C1Material> tl=new List<C1Common.C1Material>();
            Type mexType = null;
            object otherObj =null;
            object appObj1 = Connect();
            if (objectCodes == null || objectCodes.Count == 0)
            {
                objectCodes = new List<string>();
                objectCodes.Add(string.Empty);
            }
            if (appObj1 != null)
             try
             {
                foreach (string objectCode in objectCodes)
                {
                    object req = InvokeMethod("CreateObject", appObj1, new object[] { "Запрос" });
                
                    // Dates are passed to the query text in day.month.year form.
                    string stDF = from.ToString("dd.MM.yyyy");
                    string stDT = to.ToString("dd.MM.yyyy");
                    string queryString = "Период с '" + stDF + "' по '" + stDT +
                    "'; ОбрабатыватьДокументы все; Обрабатывать НеПомеченныеНаУдаление; ДатаДок = Документ.ПоступлениеМатериалов.ДатаДок; НомерДок = Документ.ПоступлениеМатериалов.НомерДок; НомерСтроки = Документ.ПоступлениеМатериалов.НомерСтроки; Цена = Документ.ПоступлениеМатериалов.Цена; Коэф = Документ.ПоступлениеМатериалов.Коэф; Материал = Документ.ПоступлениеМатериалов.Материал; Группировка ДатаДок; Группировка НомерДок; Группировка НомерСтроки;";

                    // An empty code adds no condition, so the query covers all materials; quote
                    // characters inside a code are doubled before it is embedded in the condition
                    // string.
                    if(objectCode!=string.Empty)
                         queryString+=" Условие(Материал.Код = \"" + objectCode.Replace("\"", "\"\"") + "\");";

                    int cntr = Convert.ToInt32(InvokeMethod("Выполнить", req, new object[] { queryString }));
                    if (cntr == 1)
                    {
                        bool bLoop = false;
                        // The three nested grouping loops walk date, document number and line
                        // number; bLoop makes all three exit once the first price for a new code
                        // has been stored when allPrices is false.
                        while (Convert.ToInt32(InvokeMethod("Группировка", req, new object[] { "ДатаДок", -1 })) == 1 && !bLoop)
                        {
                            while (Convert.ToInt32(InvokeMethod("Группировка", req, new object[] { "НомерДок" })) == 1 && !bLoop)
                            {
                                while (Convert.ToInt32(InvokeMethod("Группировка", req, new object[] { "НомерСтроки" })) == 1 && !bLoop)
                                {
                                    DateTime dd =  Convert.ToDateTime(GetProperty("ДатаДок", req));
                                    double price = Convert.ToDouble(GetProperty("Цена", req));
                                    // Unlike GetLastCena1, a missing coefficient here stays 0,
                                    // which leaves the price undivided just as a zero coefficient
                                    // does.
                                    double coef = 0; 
                                    object temp=GetProperty("Коэф", req);
                                    if (temp != null)
                                        coef = Convert.ToDouble(temp);
                                    if (coef != 0)
                                        price = price / coef;
                                    object material_obj = GetProperty("Материал", req);
                                    string code = Convert.ToString(GetProperty("Код", material_obj));
                                    C1Common.C1Material material = new C1Common.C1Material(code, price, dd);
                                    if (!ret.ContainsKey(material.Code))
                                    {
                                        List<C1Common.C1Material> tempList = new List<C1Common.C1Material>();
                                        tempList.Add(material);
                                        ret.Add(material.Code, tempList);
                                        if (!allPrices)
                                        {
                                            bLoop = true;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (allPrices)
                                        {
                                            ret[material.Code].Add(material);
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
             }
             catch (Exception exc)
             {
                 appObj1 = null;
                 Disconnect();
                 throw;
             }
            finally
            {
            };

            return ret;
        }
        /// <summary>
        /// Returns a material with a price and the balance read from the accounting totals object,
        /// or null if no automation object is held or any step throws, because the catch below
        /// discards the exception.
        /// </summary>
        public C1Common.C1Material GetLastCena2(string objectCode, DateTime data)
        {
            C1Common.C1Material res = null;
            Connect();
            if (AppObj != null)
            {
                
                object otrT = GetProperty("глТаблица", AppObj);
                object oo2 = InvokeMethod("глЧислоПрописью", AppObj, new object[] { 134 });
                try
                {
                    object b_i = InvokeMethod("CreateObject", AppObj, new object[] { "БухгалтерскиеИтоги" });

                    object materialsC = InvokeMethod("CreateObject", AppObj, new object[] { "Справочник.Материалы" });
                    // The lookup must find exactly one material; otherwise the thrown exception is
                    // absorbed by the empty catch and the method returns null.
                    int cntr = Convert.ToInt32(InvokeMethod("НайтиПоКоду", materialsC, new object[] { objectCode }));
                    if (cntr != 1)
                        throw new Exception("Не найден объект для введенного кода");
                    object material = InvokeMethod("ТекущийЭлемент", materialsC, null);
                    if (material == null)
                        throw new Exception("Не найден объект для введенного кода");

                    InvokeMethod("ИспользоватьСубконто", b_i, new object[] { "Материалы", material });
                    InvokeMethod("ИспользоватьСубконто", b_i, new object[] { "ю11_НомерПартии" });
                    string stDF = data.ToString("dd.MM.yyyy");
                    InvokeMethod("ВыполнитьЗапрос", b_i, new object[] { stDF,null, "10.15" });
                    
                    InvokeMethod("ВыбратьСубконто", b_i, new object[] { 1 });
                    InvokeMethod("ПолучитьСубконто", b_i, new object[] { 1, null, material });
                    // The balance is read after the first subconto is positioned on the material,
                    // before the second subconto is iterated.
                    double ostatok=Convert.ToDouble(InvokeMethod("СНД", b_i, new object[] { "К" }));
                    
                    InvokeMethod("ВыбратьСубконто", b_i, new object[] { 2, null, null, null, null, null,1 });
                    int cnt = 0;
                    double currPrice = 0;
                    DateTime dd = Service.IxsafenDateTime.MinValue;
                    // Only the first item of the second subconto is processed because of the
                    // break; its price is the ratio of the two totals, or 0 when the divisor is 0.
                    while (Convert.ToInt32(InvokeMethod("ПолучитьСубконто", b_i, new object[] { 2 })) == 1)
                    {
                        double quantityS = Convert.ToDouble(InvokeMethod("СНД", b_i, new object[] { "С" }));
                        double quantityK = Convert.ToDouble(InvokeMethod("СНД", b_i, new object[] { "К" }));
                        currPrice = quantityK != 0 ? quantityS / quantityK : 0;
                        object obj1 = InvokeMethod("Субконто", b_i, new object[] { 2 });
                        object objZ=GetProperty("ПриходныйДокумент", obj1);
                        if (objZ != null)
                        {
                            string ddt = Convert.ToString(GetProperty("ДатаДок", objZ));
                            // A date that cannot be parsed falls back to
                            // Service.IxsafenDateTime.MinValue.
                            if (!DateTime.TryParse(ddt, out dd))
                            {
                                dd = Service.IxsafenDateTime.MinValue;
                            }
                        }
                        break;
                    }
                    // A zero price, whether none was found or its divisor was 0, triggers the
                    // second query over a wider date range.
                    if (currPrice == 0)
                    {
                        //no current price for period
                        //looking back...

                        object b_i_2 = InvokeMethod("CreateObject", AppObj, new object[] { "БухгалтерскиеИтоги" });
                        InvokeMethod("ИспользоватьСубконто", b_i_2, new object[] { "Материалы", material });
                        // The range starts ten days before January 1 of the requested year, a few
                        // days into the previous December, and ends at the requested date.
                        DateTime dd1 = new DateTime(data.Year, 1, 1);
                        dd1 = dd1.AddDays(-10);
                        string stDF1=dd1.ToString("dd.MM.yyyy");
                        InvokeMethod("ВыполнитьЗапрос", b_i_2, new object[] { stDF1, stDF, "10.15", null, null, 1, "проводка", "СК" });
                        InvokeMethod("ВыбратьПериоды", b_i_2, new object[] { null, 1 });
                        // Each period overwrites currPrice (when its quantity is non-zero) and dd,
                        // so the last period returned decides the result.
                        while (Convert.ToInt32(InvokeMethod("ПолучитьПериод", b_i_2, null)) == 1)
                        {
                            object op = GetProperty("Операция", b_i_2);
                            double summa = Convert.ToDouble(GetProperty("Сумма", op));
                            double quant = Convert.ToDouble(GetProperty("Количество", op));
                            if (quant!=0)
                                currPrice = summa / quant;          
                            string ddt = Convert.ToString(GetProperty("ДатаОперации", op));
                            if (!DateTime.TryParse(ddt, out dd))
                            {
                                dd = Service.IxsafenDateTime.MinValue;
                            }
                        }
                        
                    }
                    
                    // The result keeps the caller's objectCode as given rather than the code
                    // stored on the found element.
                    res = new C1Common.C1Material(objectCode, currPrice, dd);
                    res.Ostatok = ostatok;
                }
                catch (Exception exc)
                {
                }
                finally
                {
                };

            }
            return res;
        }

        /// <summary>
        /// Explicit interface implementation, so Dispose is reached only through IDisposable, for
        /// example at the end of a using block.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

    }

    /// <summary>
    /// Thin wrapper that passes a named text payload to WebService1CProvider.
    /// </summary>
    public class C1WebConnector
    {
        public string SendData(string name, string text)
        {
            // The provider is initialized on every call, before each send, and the provider's
            // reply string is returned as is.
            WebService1CProvider.Initialize();
            return WebService1CProvider.SendStringToWebService(name, text);
        }
    }
}
