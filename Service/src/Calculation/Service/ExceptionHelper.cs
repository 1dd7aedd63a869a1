/*
 * Extension methods that walk an exception's InnerException chain. One builds a readable text from
 * the messages; the others return the innermost exception or the first one of a given exact type.
 */
using System;
using System.Text;
using Calculation.Interfaces;
using Service;

namespace Calculation.Service
{
    public static class ExceptionHelper
    {        
        /// <summary>
        /// An outer TargetInvocationException that has an inner exception is skipped. Inside the
        /// loop e.InnerException is never null, so every TargetInvocationException in the chain is
        /// skipped. Example: a TargetInvocationException wrapping an IOException gives a separator
        /// line followed by the IOException's message.
        /// </summary>
        public static string GetErrorText(this Exception e, bool withStack = false)
        {
            StringBuilder sb = new StringBuilder(256);
            string LINE = new string('=', 32);
            if (e is System.Reflection.TargetInvocationException
                && ((System.Reflection.TargetInvocationException)e).InnerException != null)
            {
                // skip this exception
            }
            else
            {
                sb.AppendLine("Текст ошибки " + e.Message);
                if (withStack)
                {
                    sb.AppendLine(LINE);
                    sb.AppendLine(e.StackTrace);
                }                
            }

            for (Exception child = e.InnerException; child != null; child = child.InnerException)
            {
                if (child is System.Reflection.TargetInvocationException
                    && e.InnerException != null)
                {
                    // skip this exception
                }
                else
                {
                    sb.AppendLine(LINE);
                    sb.AppendLine("Текст ошибки " + child.Message);
                    if (withStack)
                    {
                        sb.AppendLine(child.StackTrace);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the last exception of the chain, or null when ex has no inner exception; ex must
        /// not be null.
        /// </summary>
        public static Exception GetInnerException(this Exception ex)
        {

            Exception lastInnerException = null;
            for (; ex.InnerException!=null; ex = ex.InnerException)
            {
                lastInnerException = ex.InnerException;
            }
            return lastInnerException;
        }

        /// <summary>
        /// The innermost exception, the one that tells the cause; ex itself when it has no inner one.
        /// </summary>
        public static Exception GetException(this Exception ex)
        {
            return ex.GetInnerException() ?? ex;
        }

        /// <summary>
        /// найти исключение с типом
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Exception GetException(this Exception ex, Type type)
        {
            Exception resultEx=null;
            // Compares exact types, so subclasses do not match. The outermost match wins, and null
            // is returned when nothing matches.
            for (; ex != null; ex = ex.InnerException)
            {
                if(ex.GetType()==type)
                {
                    return ex;
                }
            }
            return resultEx;
        }


    }
}
