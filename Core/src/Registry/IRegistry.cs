/*
 * Abstracts reading and writing named values in one registry location, with object and string
 * overloads for each.
 */
using Microsoft.Win32;

namespace Core.Registry
{
    public interface IRegistry
    {
        object ReadRegistryValue(string key, object value);
        string ReadRegistryValue(string key, string value);
        void WriteRegistryValue(string key, object value, RegistryValueKind kind);
        void WriteRegistryValue(string key, string value);
    }
}
