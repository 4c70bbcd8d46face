/*
 * Reduces a URI to scheme, host and port, dropping its path, query and fragment.
 */
using System;

namespace Core.Extensions
{
    public static class UriExtensions
    {
        public static Uri GetBaseUri(this Uri uri) => new UriBuilder
        {
            Host   = uri.Host,
            Scheme = uri.Scheme,
            Port   = uri.Port
        }.Uri;
    }
}
