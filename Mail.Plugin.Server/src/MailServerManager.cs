/*
 * Creates mail rows for a list of recipients and can also deliver each one as an e-mail over SMTP.
 * SendMail resolves each user name through GetUser, creates a MailRow in the "Mails" chapter and
 * hands it to SendEMail. SendEMail builds the message with BuildMessage, which strips object links
 * through CheckBody, then takes host, port and credentials from the sender's user row or from the
 * part's coefficients and sends synchronously. The shared Instance is the registered mail manager,
 * while GetMail hands out new managers bound to a given connector.
 */
using System;
using System.Net.Mail;
using System.Net;
using System.ComponentModel;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Service;
using Service;


namespace Mail.Plugin.Server
{
    public class MailServerManager : Calculation.Database.Interfaces.IMail, Calculation.Database.Interfaces.IMailManager
    {
        /// <summary>
        /// Created lazily on first access; the getter takes no lock.
        /// </summary>
        private static MailServerManager instance;

        public static MailServerManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MailServerManager();
                }
                return instance;
            }
        }

        private IDatabaseConnector connector;

        /// <summary>
        /// Falls back to the global connector while none is set; assigning null restores that
        /// fallback.
        /// </summary>
        public IDatabaseConnector Connector
        {
            get 
            {
                if (connector == null)
                    return DatabaseHelper.Connector;
                else
                    return connector;
            }
            set { connector = value; }
        }

        private Part part;

        /// <summary>
        /// Falls back to the active part while none is set; in this class it is read only for the
        /// default mail coefficients.
        /// </summary>
        public Part Part
        {
            get
            {
                if (part == null)
                    return Part.ActivePart;
                else
                    return part;
            }
            set { part = value; }
        }

        public MailServerManager()
        {
            this.connector = DatabaseHelper.Connector;
        }

        public MailServerManager(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        public Row GetUser(string name)
        {
            // Looks the user up by the UserName field in the current part's "Users" chapter; null
            // when that chapter is missing or is not a ChapterElement.
            ChapterElement users = Connector.CurrentPart.FindChapter("Users") as ChapterElement;
            if(users != null)
                return users.GetLastRow(new string[] { "UserName" }, new object[] { name }, IxsafenDateTime.MaxTime) as Row;
            else
                return null;
        }

        public bool SendMail(string subject, string[] users, string body, bool sendEmail)
        {
            // Null or empty recipient lists, a missing current user and unknown user names are all
            // skipped silently; the method returns true whenever it does not throw.
            if (users != null && users.Length > 0)
            {
                MailChapter mails = Connector.CurrentPart.FindChapter("Mails") as MailChapter;
                
                // The logged-in user's row becomes the sender of every mail in this call.
                Row fromUser = Connector.CurrentUser.UserObject;
                if (fromUser != null)
                {
                    foreach (string strUser in users)
                    {
                        Row toUser = GetUser(strUser);
                        if (toUser != null)
                        {
                            // One row per resolved recipient: sending to two known names creates
                            // two MailRow objects with the same subject and body.
                            MailRow mail = mails.CreateObject() as MailRow;
                            mail["FromUser"] = fromUser;
                            mail["ToUser"] = toUser;
                            mail["MailSubject"] = subject;
                            mail.Body = body;

                                // The row is created before any e-mail attempt, and SMTP send
                                // errors are caught inside SendEMail, so they don't stop the loop
                                // over the remaining recipients.
                                mail.Create(false);

                            if (sendEmail)
                            {
                                SendEMail(mail);
                            }
                        }
                    }
                }
            }

            return true;
        }

        private void SendBitrix(MailRow row)
        {
            IBitrixService bitrix = ServiceProvider.GetService<IBitrixService>();
            if (bitrix != null)
                bitrix.SendMessage(row["FromUser"] as Row, row["ToUser"] as Row, (string)row["MailSubject"],  row.Body);
        }

        /// <summary>
        /// An empty host and a zero port mean use the defaults: first the sender's MailHost and
        /// MailPort fields, then the part's coefficients. Nothing is sent when the recipient has no
        /// EMail or BuildMessage returns null.
        /// </summary>
        private void SendEMail(MailRow row, string host = "", int port = 0)
        {
            Row toUser = row["ToUser"] as Row;
            Row fromUser = row["FromUser"] as Row;
            
            string toEMail = Convert.ToString(toUser["EMail"]);

            MailMessage msg = BuildMessage(row);
            if (!string.IsNullOrEmpty(toEMail) && msg != null)
            {

                if (string.IsNullOrEmpty(host))
                {
                    // берем из параметров пользователя
                    host = Convert.ToString(fromUser["MailHost"]);
                    // если свойства у пользователя не заполнены ишем в общих параметрах
                    if (string.IsNullOrEmpty(host) && Part != null)
                        host = (string)Part.Coefficients["MailHost"];
                }

                if (port == 0)
                {
                    // Convert.ToInt32 turns a null field into 0, which is what triggers the
                    // fallback to the part coefficient.
                    port = Convert.ToInt32(fromUser["MailPort"]);

                    if (port == 0 && Part != null)
                        port = (int)Part.Coefficients["MailPort"];
                }


                
                // A filled EMailUser selects explicit login with the sender's Password, SSL and a
                // 30 second timeout; an empty one selects default credentials where the runtime
                // allows them.
                string login = (string)fromUser["EMailUser"];
                string pass = (string)fromUser["Password"]; 

                SmtpClient smtpClient = new SmtpClient(host, port);

                LogManager.Add("host = " + host + " ; port = " + port);

                if (string.IsNullOrEmpty(login))
                {
                    LogManager.Add("Используем пользователя по умолчанию");
                    // Mono has no default credentials (setting them throws): there the message goes without any.
                    if (Type.GetType("Mono.Runtime") == null)
                        smtpClient.UseDefaultCredentials = true;
                }
                else
                {
                    LogManager.Add("Используем пользователя  " + login);
                    smtpClient.Credentials = new NetworkCredential(login, pass);
                    smtpClient.EnableSsl = true;
                    // нужно при создании объекта SmtpClient указать host - а 
                    // для gmail.com - smtp.gmail.com
                    smtpClient.Timeout = 30000;
                }

                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;

                smtpClient.SendCompleted += new SendCompletedEventHandler(Smtp_SendCompleted);

                // Any exception from Send is only logged, and the finally block disposes the
                // client and the message on both paths.
                try
                {
                    smtpClient.Send(msg);
                }
                catch (Exception ex)
                {
                    LogManager.Add("Ошибка отправки письма: " + ex.ToString());
                }
                finally
                {
                    smtpClient.Dispose();
                    msg.Dispose();
                }
            }
        }

        // метод, который будет вызван при завершении отправки
        private void Smtp_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Get the unique identifier for this asynchronous operation.
            String token = (string)e.UserState;

            // The prefix token is e.UserState cast to string, so it is null when no user state was
            // given with the send.
            if (e.Cancelled)
            {
                API.PrintOutput(String.Format("[{0}] Отправка отменена.", token));
            }
            if (e.Error != null)
            {
                API.PrintOutput(String.Format("[{0}] {1}", token, e.Error.ToString()));
            }
            else
            {
                API.PrintOutput(String.Format("[{0}] Сообщение отправлено.", token));
            }
        }

        /// <summary>
        /// Returns null when either address is empty; the sender's address falls back to the part's
        /// "EMail" coefficient only when the user field converts to an empty string.
        /// </summary>
        private MailMessage BuildMessage(MailRow row)
        {
            Row toUser = row["ToUser"] as Row;
            Row fromUser = row["FromUser"] as Row;
            string fromEMail = Convert.ToString(fromUser["EMail"]);
            if (fromEMail == "" && Part != null)
                fromEMail = (string)Part.Coefficients["EMail"];
            
            string toEMail = Convert.ToString(toUser["EMail"]);
            string subject = Convert.ToString(row["MailSubject"]);
            string body = row.Body;

            LogManager.Add("Отправляем письмо от пользователя  '" + fromUser + "' пользователю '" + toUser + "'");
            LogManager.Add("Отправляем письмо с почты '" + fromEMail + "' на почту '" + toEMail + "'");
            
            
            if (!string.IsNullOrEmpty(fromEMail) && !string.IsNullOrEmpty(toEMail))
            {
                var msg = new MailMessage();
                msg.From = new MailAddress(fromEMail);
                msg.To.Add(new MailAddress(toEMail));
                msg.Subject = subject;
                // Marked as HTML so that markup such as MailHelper's <br> renders as a line break.
                msg.IsBodyHtml = true;

                // проверяем на наличие ссылок на объекты игнорируем их
                msg.Body = CheckBody(body);
                return msg;
            }
            else
                return null;
        }

        // метод ишет в письме ссылки на объекты, которые формируются следующим образом <a href = "obj:product.id">caption</a>
        // данный метод корректирует текст письма - ищет нет пары ">" "<a href =" удаляет из пары  символы до "<a href = *" и ">" - оставляя caption в теле письма
        // сейчас данный метод игнорирует ссылки так как не реализованы на клиенте
        private string CheckBody(string body)
        {
            // Example: 'See <a href = "obj:5.12">Order </a> now' first turns the closing tag into
            // a space, then drops everything from "<a href =" through the next '>', giving 'See
            // Order   now'. Only the exact spacing "<a href =" is matched, and an opening tag with
            // no '>' after it ends the loop and stays in the text.
            string newBody = body;

            newBody = newBody.Replace("</a>", " ");
            while (newBody.IndexOf("<a href =") != -1)
            {
                int start = newBody.IndexOf("<a href =");
                int end = newBody.IndexOf(">",start);
                if (end == -1)
                    break;
                newBody = newBody.Remove(start,end - start + 1);
            }

            return newBody;
        }

        #region IMail Members

        /// <summary>
        /// The explicit IMail members delegate to the public SendMail and to MailHelper.
        /// </summary>
        bool IMail.SendMail(string subject, string[] users, string body, bool sendEmail)
        {
            return SendMail(subject, users, body, sendEmail);
        }

        string IMail.GetObjectText(object obj)
        {
            return MailHelper.GetObjectText(obj as Row);
        }

        string IMail.GetNewLine()
        {
            return MailHelper.GetNewLine();
        }

        #endregion
           
        /// <summary>
        /// Each call returns a fresh manager bound to the given connector; its Part still falls
        /// back to the active part.
        /// </summary>
        public IMail GetMail(IDatabaseConnector connector)
        {
            return new MailServerManager(connector);
        }
    }
}
