using Calculation.Service;
using System;
using System.Data.Common;

namespace Calculation.Controls.Service
{
    public static class ServerExtensions
    {
        /// <summary>
        /// Выполняет SQL запрос, в данном случае на запись в БД,
        /// т.е. например INSERT, UPDATE, CREATE TABLE и т.д.
        /// В случае возникновения ошибки, обрабатывает его, сохраняя запрос в лог
        /// </summary>
        /// <param name="com">Команда (объект реализующий DbCommand), созданная в диалекте
        /// соединения к БД</param>
        /// <returns>Результат ExecuteNonQuery (число затронутых строк)</returns>
        public static int ExecuteNonQuery1(this DbCommand com)
        {
            try
            {
                // MariaDB has no multiple active result sets: the threads that share a connection take turns.
                if (com is MySqlConnector.MySqlCommand)
                    lock (com.Connection)
                        return com.ExecuteNonQuery();
                return com.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The command text is logged before rethrowing, so the failing query is recorded
                // even if a caller later swallows the exception.
                LogManager.Add(com.CommandText, true);

                // The query is appended to the message and the original error is kept as
                // InnerException; callers always receive a plain Exception, not the provider's
                // type.
                throw new Exception(ex.Message + " " + com.CommandText, ex);
            }
        }

        /// <summary>
        /// Выполняет SQL запрос, в данном случае на чтение из БД,
        /// т.е. например SELECT.
        /// В случае возникновения ошибки, обрабатывает его, сохраняя запрос в лог
        /// </summary>
        /// <param name="com">Команда (объект реализующий DbCommand), созданная в диалекте
        /// соединения к БД</param>
        /// <returns>DbDataReader для чтения результата</returns>
        public static DbDataReader ExecuteReader1(this DbCommand com)
        {
            try
            {
                // MariaDB allows one open reader per connection, and readers are not always closed
                // before the next command: the result is read at once, in the connection's turn.
                if (com is MySqlConnector.MySqlCommand)
                    lock (com.Connection)
                        return new BufferedDataReader(com.ExecuteReader());
                return com.ExecuteReader();
            }
            catch (Exception ex)
            {
                // Only errors raised while opening the reader are logged here; failures during
                // later Read calls are not caught.
                LogManager.Add(com.CommandText, true);

                throw new Exception(ex.Message + " " + com.CommandText, ex);
            }
        }
    }
}
