/*
 * Exception types the API clients can throw. They let callers catch unauthorized, forbidden and
 * other service failures separately, and each message is optional.
 */
using System;


namespace Brimerel.ICSCommon.ApiClient
{
    public class AdaptUnauthorizedException : Exception
    {
        public AdaptUnauthorizedException(string message = null) : base(message)
        {
        }
    }

    public class AdaptForbiddenException : Exception
    {
        public AdaptForbiddenException(string message = null) : base(message)
        {
        }
    }

    public class AdaptException : Exception
    {
        public AdaptException(string message = null) : base(message)
        {
        }
    }
}
