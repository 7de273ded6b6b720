/*
 * Defines an exception whose message is an error code, a colon and a message filled in by
 * string.Format, e.g. "ELIBA001:DB name main can not found in config!".
 */
using System;

namespace MyLib
{
    public class AppException : System.ApplicationException
    {
        public AppException(string exceptionNo, string message, params object[] paramters) :
            base(exceptionNo + ":" + string.Format(message, paramters))
        { }

        public AppException(string exceptionNo, string message, Exception innerException, params object[] paramters) :
            base(exceptionNo + ":" + string.Format(message, paramters), innerException)
        { }

    }
}
