/*
 * Serves remote requests from mobile barcode clients and maps each named command to a private
 * static handler that returns a serialized DObject or raw bytes. GETDATA and GETHASH both build
 * the same sorted list of workplaces and workers from GetData, and GETHASH caches an MD5 of that
 * list for an hour. SENDDATA records shift starts or operation progress in the database, and it
 * uses GetSmena to choose the shift from the workplace's work calendar. GETVERSION and UPDATE read
 * the file at pathToFile. Every dispatched command runs under the static lockObj, so requests are
 * handled one at a time and the shared hash cache is never refreshed by two requests at once.
 */
using Calculation.Database;
using Calculation.Service;
using Service;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Proizvodstvo.Plugin.Server
{
    // A MarshalByRefObject, as the Zyan stand-in publishes components through Remoting.
    class ProizvodstvoZyanConnection : MarshalByRefObject, Proizvodstvo.MobileServer.Interfaces.IZyanConnection
    {
        /// <summary>
        /// MD5 of the last GetData buffer, shared by all instances; null until the first successful
        /// GETHASH.
        /// </summary>
        private static byte[] m_Hash = null;
        /// <summary>
        /// Time the cached hash was computed; MinValue means no hash has been computed yet.
        /// </summary>
        private static DateTime m_HashTime = DateTime.MinValue;
        /// <summary>
        /// Monitor for the dispatcher and for the SENDDATA handler. Both take it on the same
        /// thread, and Monitor locks are reentrant, so the nested lock does not block.
        /// </summary>
        private static string lockObj = "lock";

        /// <summary>
        /// Logging flag and update-file path are read from MobileServer on each access, not copied,
        /// so later changes there are seen here.
        /// </summary>
        internal static bool m_bLogForce => MobileServer.m_bLogForce;
        internal static string pathToFile => MobileServer.pathToFile;
        /// <summary>
        /// Database connector; it is attached to every loaded or created object before its dynamic
        /// properties are read or saved.
        /// </summary>
        private static IDatabaseConnector Connector => DataSchema.Instance.Connector;
        /// <summary>
        /// Single source of the current time for shift lookup and document dates.
        /// </summary>
        private static DateTime DateTimeNow => DateTime.Now;

        public ProizvodstvoZyanConnection()
        {
        }

        /// <summary>
        /// Builds the directory a client needs: one child per workplace and one per worker, each
        /// with Name, Code (the barcode) and Type ("RabMesto" or "User"). Rows without a barcode
        /// are left out, since they cannot be scanned. Any query failure propagates to GetHash or
        /// GetBData, which log it.
        /// </summary>
        private static DObject GetData()
        {
            DObject dobject = new DObject();
            try
            {
                // RabMesto
                ObjectBaseList list = Query.CreateNormal(@"SELECT * FROM (2).RabMesto").LoadRows();
                foreach (dynamic obj in list)
                {
                    (obj as DBObject).Connector = Connector;
                    // The connector is attached before BarCode is read, because the property may
                    // need to load data.
                    if (string.IsNullOrEmpty(obj.BarCode))
                        continue;
                    // Добавляем Dobject
                    DObject childD = dobject.AddChild();
                    // For workplaces the name comes from the row Caption, while for workers it
                    // comes from the Name property.
                    childD.SetValue("Name", (obj as Row).Caption);
                    childD.SetValue("Code", obj.BarCode);
                    childD.SetValue("Type", "RabMesto");
                }

                // Users
                list = Query.CreateNormal(@"SELECT * FROM (2).Worker").LoadRows();
                foreach (dynamic obj in list)
                {
                    (obj as DBObject).Connector = Connector;
                    if (string.IsNullOrEmpty(obj.BarCode))
                        continue;

                    // Добавляем Dobject
                    DObject childD = dobject.AddChild();
                    childD.SetValue("Name", obj.Name);
                    childD.SetValue("Code", obj.BarCode);
                    childD.SetValue("Type", "User");
                }

                // Sorting by Code makes the serialized buffer, and so its hash, independent of the
                // order in which rows load. Only children with equal codes can still swap places.
                dobject.Childs.Sort((x, y) => ((dynamic)x).Code.CompareTo(((dynamic)y).Code));
            }
            catch (Exception)
            {
                throw;
            }
            return dobject;
        }

        /// <summary>
        /// Handles SENDDATA. It reads the status, data type, user and workplace barcodes, scanned
        /// value and count. A non-barcode message with both codes writes a timesheet (TabelRow)
        /// entry. A barcode message with both codes records progress on a daily plan document. Any
        /// failure, including a lookup that finds nothing, is caught, and its message is returned
        /// under "Exception" instead of being thrown to the client.
        /// </summary>
        private static byte[] SendData(Byte[] data)
        {
            lock (lockObj)
            {
                string result = null;
                DObject dobject = null;
                byte[] buffer = null;

                try
                {
                    dobject = DObject.Load(data);
                    LogManager.Add("Command SENDDATA", m_bLogForce);
                    LogManager.Add("data =" + dobject.GetValue("Value")?.ToString(), m_bLogForce);

                    // Convert on a missing field returns 0 or an empty string rather than
                    // throwing. So a request without CodeUser or RabMestoCode matches neither
                    // branch below, and the reply carries no Exception.
                    TaskStatus status = (TaskStatus)Convert.ToInt32(dobject.GetValue("Status"));
                    DataType dataType = (DataType)Convert.ToInt32(dobject.GetValue("DataType"));
                    string codeUser = Convert.ToString(dobject.GetValue("CodeUser"));
                    string rabMestoCode = Convert.ToString(dobject.GetValue("RabMestoCode"));
                    string value = Convert.ToString(dobject.GetValue("Value"));                                         // Штрихкод операции WER1561
                    int count = Convert.ToInt32(dobject.GetValue("Count"));                                             // КолБП
                    LogManager.Add("status = " + status.ToString(), m_bLogForce);
                    LogManager.Add("dataType = " + dataType.ToString(), m_bLogForce);
                    LogManager.Add("codeUser = " + codeUser.ToString(), m_bLogForce);
                    LogManager.Add("rabMestoCode = " + rabMestoCode.ToString(), m_bLogForce);
                    LogManager.Add("value = " + value.ToString(), m_bLogForce);
                    LogManager.Add("count = " + count.ToString(), m_bLogForce);

                    // Работа с кнопками смен
                    if (dataType != DataType.BarCode && !string.IsNullOrEmpty(codeUser) && !string.IsNullOrEmpty(rabMestoCode))
                    {
                        // Получаем объект раб. места и объект рабочего
                        ObjectBase rabObj = Query.CreateNormal("SELECT * FROM (2).RabMesto WHERE BarCode = ?", rabMestoCode).LoadRows().First;
                        ObjectBase workerObj = Query.CreateNormal("SELECT * FROM (2).Worker WHERE BarCode = ?", codeUser).LoadRows().First;
                        // Missing rows throw here so the catch below reports the message to the
                        // client.
                        if (rabObj == null)
                            throw new Exception("Не найдено раб. место в БД.");
                        if (workerObj == null)
                            throw new Exception("Не найден рабочий в БД.");
                        if (workerObj != null && rabObj != null)
                        {
                            (rabObj as DBObject).Connector = Connector;
                            (workerObj as DBObject).Connector = Connector;
                            // Определяем смену с возможностью раннего начала
                            int smenaIndex = GetSmena(rabObj, true);
                            // GetSmena throws when no shift is found, so -1 is not expected here.
                            if (smenaIndex != -1)
                            {
                                // Создаем строку табеля
                                Row docDayPlaneRow = null;
                                // A new TabelRow is created for each shift-button press; no
                                // existing row for the same date and workplace is looked up.
                                docDayPlaneRow = Part.FindPart(SystemConsts.ProizvodstvoPart).FindChapter("TabelRow").CreateObject(Connector) as Row;
                                ((dynamic)docDayPlaneRow).RabMesto = rabObj;
                                ((dynamic)docDayPlaneRow).Date = DateTimeNow.Date;
                                // The shift index selects which of the three worker slots is
                                // filled, e.g. index 1 stores the worker in Smena2Worker. An index
                                // above 2 matches no case, and the row is saved with only RabMesto
                                // and Date.
                                switch (smenaIndex)
                                {
                                    case 0:
                                        ((dynamic)docDayPlaneRow).Smena1Worker = workerObj;
                                        break;
                                    case 1:
                                        ((dynamic)docDayPlaneRow).Smena2Worker = workerObj;
                                        break;
                                    case 2:
                                        ((dynamic)docDayPlaneRow).Smena3Worker = workerObj;
                                        break;
                                }
                                docDayPlaneRow.Save(false);
                            }
                        }
                    }
                    else if (dataType == DataType.BarCode && !string.IsNullOrEmpty(codeUser) && !string.IsNullOrEmpty(rabMestoCode))
                    {
                        // Получаем операцию, раб. место и рабочего
                        ObjectBase operObj = Query.CreateNormal("SELECT * FROM (2).Oper WHERE BarCode = ?", value).LoadRows().First;
                        // The scanned Value is the operation barcode, and the two codes identify
                        // the workplace and the worker.
                        ObjectBase rabObj = Query.CreateNormal("SELECT * FROM (2).RabMesto WHERE BarCode = ?", rabMestoCode).LoadRows().First;
                        ObjectBase workerObj = Query.CreateNormal("SELECT * FROM (2).Worker WHERE BarCode = ?", codeUser).LoadRows().First;

                        // Each missing entity throws with its own message, which the client
                        // receives under "Exception".
                        if (operObj == null)
                            throw new Exception("Не найдена операция в БД.");
                        if (rabObj == null)
                            throw new Exception("Не найдено раб. место в БД.");
                        if (workerObj == null)
                            throw new Exception("Не найден рабочий в БД.");
                        if (operObj != null && rabObj != null && workerObj != null)
                        {
                            (rabObj as DBObject).Connector = Connector;
                            (operObj as DBObject).Connector = Connector;

                            // Если у операции нет родительской, берем из ее дочерних операций незаконченную
                            if (((dynamic)operObj).ParentOper == null)
                            {
                                // A scanned top-level operation stands for its child operations.
                                // The first child, in ItemIndex order, whose KolvoCreated is below
                                // its Kolvo is used. For example, with children at indexes 1 and 2
                                // having 10 of 10 and 3 of 8 done, the child at index 2 is chosen.
                                ObjectBaseList childOpers = ((dynamic)operObj).GetChildOpers();
                                ObjectBase newOper = null;

                                // Сортируем по индексу операции
                                childOpers.Sort((x, y) => ((dynamic)x).ItemIndex.CompareTo(((dynamic)y).ItemIndex));

                                // Rows are read through Row.GetPropertyValue for KolvoCreated,
                                // converted to int, and compared with the dynamic Kolvo.
                                foreach (Row row in childOpers)
                                {
                                    if (Convert.ToInt32(row.GetPropertyValue("KolvoCreated")) < ((dynamic)row).Kolvo)
                                    {
                                        newOper = row;
                                        break;
                                    }
                                }

                                // Если оказалось что все дочерние операции закончены, то берем первую
                                if (newOper == null)
                                    newOper = childOpers.First;
                                // From here on, operObj refers to the chosen child, or to the
                                // first child when every child is finished.
                                operObj = newOper;
                            }

                            // Определяем смену без раннего начала
                            int smenaIndex = GetSmena(rabObj, false);
                            // Unlike the shift button, a scan may not come early, but it may come
                            // up to two hours after the shift ends.
                            if (smenaIndex != -1)
                            {
                                // Получаем документ учета
                                ObjectBase docDayPlaneRow = Query.CreateNormal("SELECT * FROM (2).DocDayPlane WHERE CreationDate = ? AND RabMesto = ? AND Smena = ?"
                                                                                                , DateTimeNow.Date, rabObj, smenaIndex).LoadRows().First;
                                // Документа учета на эту смену нет, создаем его
                                if (docDayPlaneRow == null)
                                {
                                    // One DocDayPlane exists per date, workplace and shift index;
                                    // it is created and saved before rows are added so they have a
                                    // saved parent.
                                    docDayPlaneRow = Part.FindPart(SystemConsts.ProizvodstvoPart).FindChapter("DocDayPlane").CreateObject(Connector);
                                    (docDayPlaneRow as DBObject).Connector = Connector;
                                    ((dynamic)docDayPlaneRow).CreationDate = DateTimeNow.Date;
                                    ((dynamic)docDayPlaneRow).CreationDateTo = DateTimeNow.Date;
                                    ((dynamic)docDayPlaneRow).RabMesto = rabObj;
                                    ((dynamic)docDayPlaneRow).Smena = smenaIndex;
                                    ((dynamic)docDayPlaneRow).Worker = workerObj;
                                    (docDayPlaneRow as Row).Save(false);
                                }
                                // Нашли документ учета, записываем в него рабочего
                                else
                                {
                                    (docDayPlaneRow as DBObject).Connector = Connector;
                                    ((dynamic)docDayPlaneRow).Worker = workerObj;
                                    (docDayPlaneRow as Row).Save(false);
                                }

                                // Ищем строку с этой операцией, по которой еще ничего не создано
                                dynamic rowListObj = null;
                                (docDayPlaneRow as Row).AutoLoad = true;
                                // AutoLoad is set on the document and on each child row so that
                                // Oper and KolvoCreated can be read from rows not yet loaded.
                                foreach (DBObject v in (docDayPlaneRow as Row).ChildRows)
                                {
                                    v.AutoLoad = true;
                                    // A row is reused only when it has the same operation and
                                    // nothing produced yet. A row with a positive KolvoCreated is
                                    // skipped, so a later scan of the same operation gets a new
                                    // row.
                                    if (((dynamic)v).Oper == operObj && ((dynamic)v).KolvoCreated == 0)
                                    {
                                        rowListObj = v as Row;
                                        break;
                                    }
                                }

                                // Строки не нашли, добавляем новую после последней строки с созданным кол-вом
                                if (rowListObj == null)
                                {
                                    // New rows are placed after the last row that has produced
                                    // quantity, or at index 5 when none has. For example, if rows
                                    // at indexes 5 and 6 both have KolvoCreated above 0, the new
                                    // row gets index 7.
                                    int itemIndex = 5;
                                    dynamic lastRow = (docDayPlaneRow as Row).ChildRows.FindLast(x => ((dynamic)x).KolvoCreated > 0);
                                    if (lastRow != null)
                                        itemIndex = lastRow.ItemIndex + 1;

                                    // UpdateDocPlaneRow fills the row from the operation and its
                                    // order (Zakaz). The planned quantity then comes from the
                                    // scanned Count.
                                    rowListObj = Part.FindPart(SystemConsts.ProizvodstvoPart).FindChapter("DocDayPlane_Row").CreateObject() as Row;
                                    rowListObj.Connector = Connector;
                                    rowListObj.RabMesto = rabObj;
                                    ((dynamic)docDayPlaneRow).UpdateDocPlaneRow(rowListObj, ((dynamic)operObj).Zakaz, operObj);
                                    rowListObj.ItemIndex = itemIndex;
                                    rowListObj.Kolvo = count;
                                    (docDayPlaneRow as Row).AddChildRow(rowListObj);
                                }
                                else
                                {
                                    rowListObj.Connector = Connector;
                                }

                                // The status decides which timestamp is set: Setting sets TimePz,
                                // InWork sets TimeStart, Complited sets TimeEnd, and each also
                                // stores the count as produced.
                                if (status == TaskStatus.Setting)
                                {
                                    rowListObj.KolvoCreated = count;
                                    rowListObj.TimePz = DateTimeNow;
                                }
                                if (status == TaskStatus.InWork)
                                {
                                    rowListObj.KolvoCreated = count;
                                    rowListObj.TimeStart = DateTimeNow;
                                }
                                if (status == TaskStatus.Complited)
                                {
                                    rowListObj.TimeEnd = DateTimeNow;
                                    rowListObj.KolvoCreated = count;
                                }
                                // Cancelling clears the produced quantity and all three times.
                                // With KolvoCreated back at 0, the row becomes eligible again for
                                // the lookup above on the next scan of the same operation.
                                if (status == TaskStatus.Cancelled)
                                {
                                    rowListObj.KolvoCreated = 0;
                                    rowListObj.TimePz = Service.IxsafenDateTime.MinValue;
                                    rowListObj.TimeStart = Service.IxsafenDateTime.MinValue;
                                    rowListObj.TimeEnd = Service.IxsafenDateTime.MinValue;
                                }

                                ((dynamic)docDayPlaneRow).BeforeSaveRow(rowListObj);
                                (rowListObj as Row).Save(false);
                                ((dynamic)docDayPlaneRow).CommitRow(rowListObj, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Add(ex.Message, m_bLogForce);
                    result = ex.Message;
                }

                // The request DObject is replaced by a fresh reply. BeforeSaveRow, Save and
                // CommitRow above run in that order on the document's row before the reply is
                // built.
                dobject = new DObject();

                // The failure message, if any, is added. "Result" is set to "All OK" in every
                // case, so clients have to check for "Exception" to detect a failure.
                if (result != null)
                    dobject.SetValue("Exception", result);
                dobject.SetValue("Result", "All OK");
                buffer = dobject.SaveBuffer();
                return buffer;
            }
        }

        /// <summary>
        /// Handles GETCODEDATA. It parses the request, and on any failure it logs the error and
        /// returns null instead of a buffer.
        /// </summary>
        private static byte[] GetCodeData(Byte[] data)
        {
            byte[] buffer = null;
            try
            {
                // Загружаем
                DObject dobject = DObject.Load(data);
                LogManager.Add("Command GETCODEDATA", m_bLogForce);
                LogManager.Add("data =" + dobject.GetValue("Value")?.ToString(), m_bLogForce);

                string codeUser = (string)dobject.GetValue("CodeUser");
                string rabMestoCode = (string)dobject.GetValue("RabMestoCode");
                string value = (string)dobject.GetValue("Value");

                // Создаем
                dobject = new DObject();
                // The reply holds a constant name and a count of 123. The parsed user, workplace
                // and value are not used in building it.
                dobject.SetValue("Name", "Просто деталька");
                dobject.SetValue("Count", 123);
                buffer = dobject.SaveBuffer();
            }
            catch (Exception ex)
            {
                buffer = null;
                LogManager.Add(ex.Message, m_bLogForce);
                return buffer;
            }
            return buffer;
        }

        /// <summary>
        /// Returns the MD5 of the GetData buffer, recomputed only when there is no cached hash or
        /// the cached one is at least an hour old. If GetData fails, the error is logged and the
        /// previous hash is returned, which is null when none was ever computed.
        /// </summary>
        private static byte[] GetHash()
        {
            try
            {
                // Example: a hash computed at 10:00 is served until 10:59; the first call at or
                // after 11:00 rebuilds it.
                if (m_Hash == null || m_HashTime == DateTime.MinValue || m_HashTime.AddHours(1) <= DateTime.Now)
                {
                    LogManager.Add("GETHASH", m_bLogForce);
                    DObject dobject = GetData();
                    m_Hash = dobject.SaveBuffer();
                    // The serialized directory is hashed, so the client receives 16 bytes instead
                    // of the full list.
                    m_Hash = MD5.Create().ComputeHash(m_Hash);
                    m_HashTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // m_HashTime is not updated on failure, so the next call retries the rebuild.
                LogManager.Add(ex.Message, m_bLogForce);
                return m_Hash;
            }

            return m_Hash;
        }

        /// <summary>
        /// Handles GETDATA: it returns the full serialized directory that GETHASH summarizes, or
        /// null after logging if the query or serialization fails.
        /// </summary>
        private static byte[] GetBData()
        {
            byte[] buffer = null;
            try
            {
                LogManager.Add("Get data", m_bLogForce);
                DObject dobject = GetData();
                buffer = dobject.SaveBuffer();
            }
            catch (Exception ex)
            {
                buffer = null;
                LogManager.Add(ex.Message, m_bLogForce);
                return buffer;
            }
            return buffer;
        }

        /// <summary>
        /// Handles GETVERSION: it reports the last write time of the update file. When the file
        /// does not exist, DateTime.MinValue is sent instead.
        /// </summary>
        private static byte[] GetVersion()
        {
            byte[] buffer = null;
            try
            {
                string filepath = pathToFile;
                DateTime dateTime = DateTime.MinValue;
                LogManager.Add("GETVERSION", m_bLogForce);
                // The version is the file's timestamp, so replacing the file changes the version
                // reported.
                if (File.Exists(filepath))
                    dateTime = File.GetLastWriteTime(filepath);

                DObject dobject = new DObject();
                dobject.SetValue("Version", dateTime);
                buffer = dobject.SaveBuffer();
            }
            catch (Exception ex)
            {
                buffer = null;
                LogManager.Add(ex.Message, m_bLogForce);
                return buffer;
            }
            return buffer;
        }

        /// <summary>
        /// Handles UPDATE: it returns the whole file at pathToFile as raw bytes, not as a DObject.
        /// A missing or unreadable file is logged and yields null.
        /// </summary>
        private static byte[] Update()
        {
            byte[] buffer = null;
            try
            {
                string filepath = pathToFile;

                LogManager.Add("Update application from " + filepath, m_bLogForce);
                buffer = File.ReadAllBytes(filepath);
            }
            catch (Exception ex)
            {
                buffer = null;
                LogManager.Add(ex.Message, m_bLogForce);
                return buffer;
            }
            return buffer;
        }

        // Определяем смену по расписанию рабочего места. Если смена не найдена, выбрасываем исключение
        private static int GetSmena(ObjectBase rabMestoObj, bool startEarlier)
        {
            // Example with shifts 08:00-16:00 and 16:00-24:00: at 06:30 an early start gives index
            // 0, and at 17:30 without an early start the second shift is found first and gives
            // index 1.
            int smenaIndex = -1;
            WorkCalendar wc = null;
            // Обрабатываем календарь рабочего места
            wc = WorkCalendar.LoadWorkCalendar(rabMestoObj as Row);
            // A workplace without a calendar aborts the request, and the message reaches the
            // client through SendData's catch.
            if (wc == null)
                throw new Exception("Не найдено расписание рабочего места.");
            if (wc != null)
            {
                // Only today's calendar item is used, so periods are built for today's date.
                WorkCalendarItem item = wc.GetItemByDate(DateTimeNow.Date);
                WorkPeriod[] periods = item.GetPeriods(true);

                // startEarlier показывает нам включить ли кнопку смен для раннего начала
                if (startEarlier)
                {
                    // With early start allowed, periods are scanned from first to last. The first
                    // non-empty period whose window runs from two hours before its start to its
                    // end wins, so where windows overlap the earlier shift is chosen.
                    for (int i = 0; i < periods.Length; i++)
                    {
                        WorkPeriod period = periods[i];
                        if (!period.Empty)
                        {
                            DateTime periodStart = item.CreateTime(period.Start, false);
                            DateTime periodEnd = item.CreateTime(period.End, false);
                            if (DateTimeNow >= periodStart && DateTimeNow <= periodEnd)
                            {
                                smenaIndex = i;
                                break;
                            }
                            // Смену можно начать с 2 часов раньше от планового начала текущей смены, и закончить ее в любое время
                            else if (DateTimeNow >= periodStart.AddHours(-2) && DateTimeNow <= periodEnd)
                            {
                                smenaIndex = i;
                                break;
                            }
                        }
                    }
                }
                // Если startEarlier == false, то ранний выбор смен запрещен
                else
                {
                    // Without early start, periods are scanned from last to first, with each
                    // window running from its start to two hours after its end. Scanning in
                    // reverse makes a later shift win over an earlier one still inside its
                    // two-hour tail.
                    for (int i = periods.Length - 1; i >= 0; i--)
                    {
                        WorkPeriod period = periods[i];
                        if (!period.Empty)
                        {
                            DateTime periodStart = item.CreateTime(period.Start, false);
                            DateTime periodEnd = item.CreateTime(period.End, false);
                            // Смену можно начать с опозданием, но ее можно закончить не позднее, чем через 2 часа от времени окончания смены.
                            if (DateTimeNow >= periodStart && DateTimeNow <= periodEnd)
                            {
                                smenaIndex = i;
                                break;
                            }
                            else if (DateTimeNow >= periodStart && DateTimeNow <= periodEnd.AddHours(2))
                            {
                                smenaIndex = i;
                                break;
                            }
                        }
                    }
                }

                // The index counts empty periods too, so it is the period's position in today's
                // schedule, not a count of active shifts.
                if (smenaIndex == -1)
                    throw new Exception("Не найдена смена.");
            }

            return smenaIndex;
        }

        /// <summary>
        /// Remote entry point: the command string selects a handler and its buffer is returned. An
        /// unknown command returns null.
        /// </summary>
        public byte[] SendData(string command, byte[] data)
        {
            byte[] buffer = null;
            // The whole dispatch runs under the shared lock, so even read-only commands wait for a
            // SENDDATA in progress.
            lock (lockObj)
            {
                switch (command)
                {
                    case "SENDDATA":
                        buffer = SendData(data);
                        break;
                    case "GETCODEDATA":
                        buffer = GetCodeData(data);
                        break;
                    case "GETHASH":
                        buffer = GetHash();
                        break;
                    case "GETDATA":
                        buffer = GetBData();
                        break;
                    case "GETVERSION":
                        buffer = GetVersion();
                        break;
                    case "UPDATE":
                        buffer = Update();
                        break;
                }
            }
            // Logged after the lock is released, for every command, including unknown ones and
            // failed handlers.
            LogManager.Add("\nSent To Client", m_bLogForce);
            return buffer;
        }
    }
}
