using System;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.Tests.Support
{
    /// <summary>
    /// One company web API stand-in (stubs/WebApi) for the whole test run, stopped when the test
    /// process ends; the product's WebApiComms is pointed at it.
    /// </summary>
    public static class CompanyWebApi
    {
        private static readonly object Gate = new object();
        private static StandInServer _server;

        public static void EnsureStarted()
        {
            lock (Gate)
            {
                if (_server == null)
                {
                    _server = new StandInServer("WebApi");
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
                    AppDomain.CurrentDomain.DomainUnload += (s, e) => Stop();
                }
                WebApiComms.BaseAddress = _server.BaseAddress;
            }
        }

        private static void Stop()
        {
            lock (Gate)
            {
                _server?.Dispose();
                _server = null;
            }
        }
    }
}
