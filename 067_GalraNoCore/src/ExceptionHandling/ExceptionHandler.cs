using System;
using GalraNo.Core.Logging;

namespace GalraNo.Core.ExceptionHandling
{
    /// <summary>
    /// Reports an exception that a caller is about to rethrow: it goes to the log.
    /// </summary>
    public static class ExceptionHandler
    {
        public static void HandleException(Exception exception)
        {
            Logger.Error(exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
        }
    }
}
