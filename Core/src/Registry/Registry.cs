/*
 * Stores named values under one key below HKEY_LOCAL_MACHINE, reached through the static Current
 * instance, which can be replaced by another IRegistry. Every call opens the key afresh, creating
 * it if absent, and closes it again, so no handle is kept between calls.
 */
using Microsoft.Win32;

namespace Core.Registry
{
    public class Registry : IRegistry
    {
        private const string REGISTRY_VERSION_CONTROL_PATH = @"SOFTWARE\FpsPluginVersionControl";

        public static IRegistry Current = new Registry();

        /// <summary>
        /// Returns null when the stored value is not a string, even if it exists, because the as
        /// cast discards other types.
        /// </summary>
        public string ReadRegistryValue(string key, string value) => ReadRegistryValue(key, (object) value) as string;

        public object ReadRegistryValue(string key, object value)
        {
            object result;
            using (var registryRoot = Microsoft.Win32.Registry.LocalMachine)
            {
                using (var registryKey = registryRoot.CreateSubKey(REGISTRY_VERSION_CONTROL_PATH))
                {
                    // When the value name is missing, the supplied default comes back instead.
                    result = registryKey.GetValue(key, value);
                    registryKey.Flush();
                }

                registryRoot.Flush();
            }

            return result;
        }

        /// <summary>
        /// Plain strings are stored as the String value kind.
        /// </summary>
        public void WriteRegistryValue(string key, string value) => WriteRegistryValue(key, value, RegistryValueKind.String);

        public void WriteRegistryValue(string key, object value, RegistryValueKind kind)
        {
            using (var registryRoot = Microsoft.Win32.Registry.LocalMachine)
            {
                using (var registryKey = registryRoot.CreateSubKey(REGISTRY_VERSION_CONTROL_PATH))
                {
                    // SetValue replaces any existing value of the same name, even one of another
                    // kind.
                    registryKey.SetValue(key, value, kind);
                    registryKey.Flush();
                }

                registryRoot.Flush();
            }
        }
    }
}
