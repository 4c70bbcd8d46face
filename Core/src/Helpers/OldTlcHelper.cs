/*
 * Sets DisabledByDefault to zero on the TLS 1.2 client key under the machine SCHANNEL protocols
 * registry, creating the key if absent; any failure is logged, never thrown.
 */
using System;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using LogManager;
using Microsoft.Win32;

namespace Core.Helpers
{
    public static class OldTlcHelper
    {
        private const string TLS_CLIENT_REGISTRY_FOLDER = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client";
        private const string DISABLED_BY_DEFAULT_REGISTRY_KEY = "DisabledByDefault";
        private const int DISABLED_BY_DEFAULT_VALUE = 0;

        public static void SetOldTlc(ILogger logger = null)
        {
            try
            {
                logger?.Info("TLS 1.2 Add");
                using (var registryRoot = Microsoft.Win32.Registry.LocalMachine)
                {
                    // CreateSubKey opens the key when it already exists, so repeated calls just
                    // overwrite the same DWORD value.
                    using (var registryKey = registryRoot.CreateSubKey(TLS_CLIENT_REGISTRY_FOLDER))
                    {
                        registryKey.SetValue(DISABLED_BY_DEFAULT_REGISTRY_KEY, DISABLED_BY_DEFAULT_VALUE, RegistryValueKind.DWord);
                        registryKey.Flush();
                    }

                    registryRoot.Flush();
                }
            }
            catch (Exception e)
            {
                // With no logger the exception is swallowed without any trace, so callers cannot
                // tell whether the value was written.
                logger?.Error(e, "TLS 1.2 Add");
            }
        }
    }
}
