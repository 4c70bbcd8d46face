/*
 * Fetches version files and binaries from an update server with RestSharp and builds the URLs for
 * them. Each URL builder keeps the scheme, host and port of the given server address and replaces
 * its path with a fixed path under one of two roots, one for updater service files and one for
 * plugin releases. The version readers pass such URLs to ReadWebVersionFile, which splits each
 * into a base client address and a request path.
 */
using System;
using System.IO;
using System.Net;
using Core.Extensions;
using RestSharp;

namespace Core.Helpers
{
    public static class WebHelper
    {
        private static readonly string UpdaterServerPath = @"iiko-fps/version_control/official";
        private static readonly string PluginServerPath = @"iiko-fps/plugin/official";

        /// <summary>
        /// Returns the trimmed body normalized through Version.Parse when it parses, e.g. "
        /// 01.2.3\n" gives "1.2.3"; a body that is not a version comes back as trimmed text, and a
        /// non-success status gives an empty string.
        /// </summary>
        public static string ReadWebVersionFile(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            var restClient = new RestClient(uri.GetBaseUri());
            var request = new RestRequest(uri.AbsolutePath, Method.GET);
            var response = restClient.Execute(request);

            // A transport error is rethrown as is, unlike an HTTP error status, which ends in the
            // empty result below.
            if (response.ErrorException != null)
                throw response.ErrorException;

            if (!response.IsSuccessful)
                return string.Empty;

            var content = response.Content.Trim();

            try
            {
                return Version.Parse(content).ToString();
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                return content;
            }
        }

        /// <summary>
        /// The Uri constructor throws if url is not a valid absolute URI.
        /// </summary>
        public static void DownloadWebFile(string url, string savePath) => DownloadWebFile(new Uri(url), savePath);

        public static void DownloadWebFile(Uri url, string savePath)
        {
            IRestResponse response;
            // File.Create makes or truncates the target before the request, and the response
            // stream is copied straight into it rather than buffered in memory.
            using (var writer = File.Create(savePath))
            {
                var restClient = new RestClient(url.GetBaseUri());
                var request = new RestRequest(url.AbsolutePath)
                {
                    ResponseWriter = (responseStream) =>
                    {
                        using (responseStream)
                            responseStream.CopyTo(writer);
                    }
                };

                // Execute runs inside the using block so the writer is open while the response is
                // copied; the file is closed before the status check so it can be deleted.
                response = restClient.Execute(request);
            }

            if (response.IsSuccessful)
                return;

            // On failure the partial file is removed, then the transport exception is thrown, or
            // else a WebException built from the status, e.g. "404 Not Found: " followed by the
            // URL.
            File.Delete(savePath);
            throw response.ErrorException ?? new WebException($"{(int) response.StatusCode} {response.StatusDescription}: {url}");
        }

        public static string GetUrlPluginReleaseZip(string server, string pluginVersion)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            if (pluginVersion == null)
                throw new ArgumentNullException(nameof(pluginVersion));

            return new UriBuilder(server)
            {
                Path = $@"{PluginServerPath}/{pluginVersion}.zip"
            }.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Reads the version file under the plugin root, with the results described for
        /// ReadWebVersionFile.
        /// </summary>
        public static string GetLastPluginVersion(string server)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            return ReadWebVersionFile(new UriBuilder(server)
            {
                Path = $@"{PluginServerPath}/version"
            }.Uri);
        }

        public static string GetLastServiceVersion(string server)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            return ReadWebVersionFile(new UriBuilder(server){Path = $@"{UpdaterServerPath}/version"}.Uri);
        }

        /// <summary>
        /// This and the three builders below follow one pattern: a fixed file name under
        /// UpdaterServerPath replaces any path already in server.
        /// </summary>
        public static string GetPluginUpdaterServiceLoadUrl(string server)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            return new UriBuilder(server)
            {
                Path = $@"{UpdaterServerPath}/PluginUpdaterService.exe"
            }.Uri.AbsoluteUri;
        }

        public static string GetPackagesPluginUpdaterServiceLoadUrl(string server)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            return new UriBuilder(server)
            {
                Path = $@"{UpdaterServerPath}/PluginUpdaterServicePackages.zip"
            }.Uri.AbsoluteUri;
        }

        public static string GetUpdaterServiceLoadUrl(string server)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            return new UriBuilder(server)
            {
                Path = $@"{UpdaterServerPath}/UpdaterService.exe"
            }.Uri.AbsoluteUri;
        }

        public static string GetPackagesUpdaterServiceLoadUrl(string server)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            return new UriBuilder(server)
            {
                Path = $@"{UpdaterServerPath}/UpdaterServicePackages.zip"
            }.Uri.AbsoluteUri;
        }
    }
}
