// Stands in for Tools.ErrorHandler of the Tools lexer/parser runtime: counts errors and either throws or writes them out.
using System;

namespace Tools
{
    public class ErrorHandler
    {
        public bool throwExceptions;
        public int counter = 0;

        public ErrorHandler(bool throwExceptions)
        {
            this.throwExceptions = throwExceptions;
        }

        public virtual void Error(string message)
        {
            counter++;
            if (throwExceptions)
                throw new Exception(message);
            Console.WriteLine(message);
        }
    }
}
