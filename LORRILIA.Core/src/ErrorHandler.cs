using System;

namespace LORRILIA.Core
{
    /// <summary>
    /// Handles the exceptions that the back end catches: they are written to the log
    /// and do not reach the user.
    /// </summary>
    public class ErrorHandler
    {
        private static readonly ErrorHandler instance = new ErrorHandler();

        private ErrorHandler()
        {
        }

        public static ErrorHandler getInstance()
        {
            return instance;
        }

        public void Handle(Exception exception)
        {
            Logger.getInstance().error(exception);
        }

        public T TryExecute<T>(Func<T> function)
        {
            return TryExecute(function, default(T));
        }

        public T TryExecute<T>(Func<T> function, T defaultValue)
        {
            try
            {
                return function();
            }
            catch (Exception exception)
            {
                Handle(exception);
                return defaultValue;
            }
        }
    }
}
