/*
 * Minimal logging contract: errors and warnings carry an exception, but info messages do not.
 */
using System;

namespace Brimerel.ICSCommon.ApiClient
{
    public interface ISimpleAgentLogger
    {
        void Error(string msg, Exception ex);
        void Warn(string msg, Exception ex);
        void Info(string msg);
    }
}
