/*
 * Writes the Group value of a named service's entry under the machine Services registry key;
 * failures are logged and never thrown.
 */
using System;
using LogManager;
using Microsoft.Win32;

namespace Core.Helpers
{
    public static class PriorityRunHelper
    {
        //Путь до папки сервисов в реестре
        private const string SERVICES_FOLDER_REGISTRY_PATH = @"SYSTEM\CurrentControlSet\Services";
        //Настройка, отвечающая за порядок запуска сервисов
        private const string GROUP_REGISTRY_KEY = "Group";
        //https://docs.microsoft.com/en-us/previous-versions/windows/it-pro/windows-server-2003/cc739824(v=ws.10)?redirectedfrom=MSDN
        private const string EVENT_LOG_REGISTRY_VALUE = "Event Log";

        public static void SetPriority(string serviceName, ILogger logger = null)
        {
            try
            {
                using (var registryRoot = Microsoft.Win32.Registry.LocalMachine)
                {
                    // The service name is appended to the Services path; when no key by that name
                    // exists, CreateSubKey creates a new one instead of failing.
                    using (var registryKey = registryRoot.CreateSubKey($"{SERVICES_FOLDER_REGISTRY_PATH}\\{serviceName}"))
                    {
                        // SetValue replaces any Group value the service already had.
                        registryKey.SetValue(GROUP_REGISTRY_KEY, EVENT_LOG_REGISTRY_VALUE, RegistryValueKind.String);
                        registryKey.Flush();
                    }

                    registryRoot.Flush();
                }
            }
            catch (Exception e)
            {
                // The exception message doubles as the log text; with no logger nothing is
                // reported, and callers never learn whether the write succeeded.
                logger?.Error(e, e.Message);
            }
        }
    }
}
