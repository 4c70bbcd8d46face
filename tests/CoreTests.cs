/*
 * Tests the Core helpers through their real side effects: LocalMachine registry values, shell
 * commands run through an interpreter, process detection, and HTTP reads from a local
 * HttpListener. Names that tests create carry a fresh Guid so they cannot clash with existing
 * entries. Each test removes what it made in a finally block. The commands use head, chmod and
 * /bin/sleep, so the tests expect a Unix host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Core;
using Core.Extensions;
using Core.Helpers;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        [Fact]
        public void RegistryValuesReadBackWhatWasWritten()
        {
            var registry = Core.Registry.Registry.Current;
            // The cleanup deletes these values from SOFTWARE\FpsPluginVersionControl, which is
            // where Registry.Current is expected to write them.
            var name = $"Test{Guid.NewGuid():N}";
            try
            {
                registry.WriteRegistryValue(name + "String", "1.2.3");
                // Stored as a DWord; reading with an object default returns the boxed int 42.
                registry.WriteRegistryValue(name + "Int", 42, RegistryValueKind.DWord);

                // The casts on the defaults choose which ReadRegistryValue form is called.
                Assert.Equal("1.2.3", registry.ReadRegistryValue(name + "String", (string) null));
                Assert.Equal(42, registry.ReadRegistryValue(name + "Int", (object) 0));
                // A name that was never written gives back the supplied default instead of
                // throwing.
                Assert.Equal("default", registry.ReadRegistryValue(name + "Missing", "default"));
            }
            finally
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\FpsPluginVersionControl", true))
                {
                    // Passing false means no exception is thrown when a value is absent, so
                    // cleanup still works after a failed write.
                    key.DeleteValue(name + "String", false);
                    key.DeleteValue(name + "Int", false);
                }
            }
        }

        [Fact]
        public void TlsAndServiceOrderSettingsAreWritten()
        {
            const string tlsKey = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client";
            var service = $"Test{Guid.NewGuid():N}";
            var serviceKey = $@"SYSTEM\CurrentControlSet\Services\{service}";
            try
            {
                // SetOldTlc is expected to set DisabledByDefault to DWord 0 under the TLS 1.2
                // client key. SetPriority must create the service key for a name that did not
                // exist before and set its Group.
                OldTlcHelper.SetOldTlc();
                PriorityRunHelper.SetPriority(service);

                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(tlsKey))
                {
                    Assert.Equal(0, key.GetValue("DisabledByDefault"));
                    Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("DisabledByDefault"));
                }

                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(serviceKey))
                    Assert.Equal("Event Log", key.GetValue("Group"));
            }
            finally
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(tlsKey, true))
                    key?.DeleteValue("DisabledByDefault", false);
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(serviceKey, false);
            }
        }

        [Fact]
        public void CommandsAndInstallUtilRunThroughTheInterpreter()
        {
            var output = Path.GetTempFileName();
            const string installUtilFolder = "Microsoft.NET/Framework/v4.0.30319";
            try
            {
                // More output on both streams than a pipe holds must not block the command.
                CMD.Run($"head -c 1000000 /dev/zero && head -c 1000000 /dev/zero >&2 && echo ran > '{output}'");
                // The && chain writes "ran" only after both head commands finish, so reading it
                // proves the whole line completed despite a million bytes on each stream.
                Assert.Equal("ran", File.ReadAllText(output).Trim());

                // Under Mono the Windows folder is empty, so InstallUtil's path is relative to the working directory.
                Directory.CreateDirectory(installUtilFolder);
                // Each run of this script appends all its arguments as one line to the output
                // file.
                File.WriteAllText(installUtilFolder + "/InstallUtil.exe", $"#!/bin/sh\necho \"$@\" >> '{output}'\n");
                // The script must be executable for CMD to start it.
                Process.Start("chmod", $"+x {installUtilFolder}/InstallUtil.exe").WaitForExit();
                // The file is emptied so that only the two service calls' lines are compared.
                File.Delete(output);

                CMD.RunInstallService("/opt/my service.exe");
                CMD.RunUninstallService("/opt/my service.exe");

                // Install passes just the service path; uninstall adds /uninstall after it.
                Assert.Equal(new[] { "/opt/my service.exe", "/opt/my service.exe /uninstall" }, File.ReadAllLines(output));
            }
            finally
            {
                File.Delete(output);
                if (Directory.Exists("Microsoft.NET"))
                    Directory.Delete("Microsoft.NET", true);
            }
        }

        [Fact]
        public void FrontIsRunOnlyWhileItsProcessRuns()
        {
            // /bin/sleep is copied under the process name that IsFrontRun is expected to look for.
            var front = Path.Combine(Path.GetTempPath(), "iikoFront.Net");
            File.Copy("/bin/sleep", front, true);
            try
            {
                // Sleeping 60 seconds keeps the process alive through the first check.
                using (var process = Process.Start(front, "60"))
                {
                    Assert.True(IikoHelper.IsFrontRun);
                    process.Kill();
                    // Waiting after Kill ensures the process is gone before the false check.
                    process.WaitForExit();
                }

                Assert.False(IikoHelper.IsFrontRun);
            }
            finally
            {
                File.Delete(front);
            }
        }

        [Fact]
        public void UpdateServerVersionsAndFilesAreRead()
        {
            // The download must return these bytes exactly, compared byte for byte.
            var zip = new byte[] { 0x50, 0x4B, 3, 4, 0, 255, 10, 13 };
            var files = new Dictionary<string, byte[]>
            {
                ["/iiko-fps/plugin/official/version"] = System.Text.Encoding.UTF8.GetBytes(" 1.2.3.4\r\n"),
                ["/iiko-fps/version_control/official/version"] = System.Text.Encoding.UTF8.GetBytes("2.0.1\n"),
                ["/iiko-fps/plugin/official/1.2.3.4.zip"] = zip,
                ["/beta/version"] = System.Text.Encoding.UTF8.GetBytes("beta\n")
            };
            var server = $"http://127.0.0.1:{FreePort()}";
            var saved = Path.GetTempFileName();
            using (var listener = new HttpListener())
            {
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add(server + "/");
                listener.Start();
                // Serve runs on a pool thread until the listener is disposed at the end of the
                // using block.
                Task.Run(() => Serve(listener, files));

                Assert.Equal("1.2.3.4", WebHelper.GetLastPluginVersion(server));
                Assert.Equal("2.0.1", WebHelper.GetLastServiceVersion(server));

                WebHelper.DownloadWebFile(WebHelper.GetUrlPluginReleaseZip(server, "1.2.3.4"), saved);
                Assert.Equal(zip, File.ReadAllBytes(saved));
                File.Delete(saved);

                // A 404 on a version file yields an empty string, while a 404 on a download throws
                // and leaves no file behind.
                Assert.Equal(string.Empty, WebHelper.ReadWebVersionFile(new Uri(server + "/missing/version")));
                Assert.Equal("beta", WebHelper.ReadWebVersionFile(new Uri(server + "/beta/version")));

                Assert.ThrowsAny<Exception>(() => WebHelper.DownloadWebFile(server + "/missing.zip", saved));
                Assert.False(File.Exists(saved));
            }

            // A fresh free port has no listener, so connecting fails and both calls throw; the
            // failed download still creates no file.
            Assert.ThrowsAny<Exception>(() => WebHelper.GetLastPluginVersion($"http://127.0.0.1:{FreePort()}"));
            Assert.ThrowsAny<Exception>(() => WebHelper.DownloadWebFile($"http://127.0.0.1:{FreePort()}/1.zip", saved));
            Assert.False(File.Exists(saved));
            // A null server is rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => WebHelper.GetLastServiceVersion(null));

            // Each loader URL is the server plus a fixed path under
            // iiko-fps/version_control/official.
            Assert.Equal("http://127.0.0.1:8080/iiko-fps/version_control/official/PluginUpdaterService.exe",
                WebHelper.GetPluginUpdaterServiceLoadUrl("http://127.0.0.1:8080"));
            Assert.Equal("http://127.0.0.1:8080/iiko-fps/version_control/official/PluginUpdaterServicePackages.zip",
                WebHelper.GetPackagesPluginUpdaterServiceLoadUrl("http://127.0.0.1:8080"));
            Assert.Equal("http://127.0.0.1:8080/iiko-fps/version_control/official/UpdaterService.exe",
                WebHelper.GetUpdaterServiceLoadUrl("http://127.0.0.1:8080"));
            Assert.Equal("http://127.0.0.1:8080/iiko-fps/version_control/official/UpdaterServicePackages.zip",
                WebHelper.GetPackagesUpdaterServiceLoadUrl("http://127.0.0.1:8080"));
        }

        [Fact]
        public void ExtensionsRoundTripJsonAndKeepBaseUri()
        {
            var source = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };

            Assert.Equal(source, source.ToJson().JsonDeserialize<Dictionary<string, int>>());
            // Null serializes to an empty string rather than "null".
            Assert.Equal(string.Empty, ((object) null).ToJson());
            // GetBaseUri keeps the scheme, host and port and drops the path and query.
            Assert.Equal(new Uri("https://host.local:8443/"), new Uri("https://host.local:8443/a/b?c=d").GetBaseUri());
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick an unused port; stopping the probe releases it, though
            // another process could take it before the test binds.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Answers each request with the body mapped to its exact path, or with 404. GetContext
        /// throws once the listener stops, which ends the loop.
        /// </summary>
        private static void Serve(HttpListener listener, Dictionary<string, byte[]> files)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                if (files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                    context.Response.OutputStream.Write(body, 0, body.Length);
                else
                    context.Response.StatusCode = 404;
                // Close sends the response; without it the client would keep waiting.
                context.Response.Close();
            }
        }
    }
}
