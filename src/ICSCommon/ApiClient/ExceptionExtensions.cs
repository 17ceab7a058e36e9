/*
 * Walks the InnerException chain to the deepest exception and returns ex itself when it has no
 * inner one; null input throws ArgumentNullException.
 */
using System;


namespace Brimerel.ICSCommon.ApiClient
{
    public static class ExceptionExtensions
    {
        public static Exception GetInnermostException(this Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return ex;
        }
    }
}
