/*
 * Tests the Logger by reading the daily file it appends to, named by date and process name in the
 * service logs folder. The constructor records whether that file already existed, so Dispose
 * deletes it only when the test created it. Dispose also resets PluginConfig, which the
 * extended-logging test changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using ConfigManager;
using ConfigManager.Helpers;
using ConfigManager.Models;
using LogManager;
using Xunit;

namespace Tests
{
    public class LogManagerTests : IDisposable
    {
        /// <summary>
        /// The name is fixed when the test object is built and uses the same pattern as the example
        /// program.
        /// </summary>
        private readonly string _logFile = Path.Combine(PathHelper.ServiceLogsFolderPath,
            $"{DateTime.Now:dd-MM-yyyy}_{Process.GetCurrentProcess().ProcessName}.log");

        private readonly bool _logFileExisted;

        public LogManagerTests()
        {
            _logFileExisted = File.Exists(_logFile);
        }

        public void Dispose()
        {
            ConfigStorage.PluginConfig = new PluginConfig();
            if (!_logFileExisted)
                File.Delete(_logFile);
        }

        [Fact]
        public void EachLevelIsAppendedToTheDailyFile()
        {
            var id = Guid.NewGuid();
            ILogger logger = new Logger("Tests");

            logger.Info($"info {id}");
            logger.Warning($"warning {id}");
            logger.Error($"error {id}");
            // The exception overload logs the message at ERR and also writes the exception's type
            // and message.
            logger.Error(new InvalidOperationException($"broken {id}"), $"failed {id}");

            var text = File.ReadAllText(_logFile);
            Assert.Contains($"[INF] info {id}", text);
            Assert.Contains($"[WRN] warning {id}", text);
            Assert.Contains($"[ERR] error {id}", text);
            Assert.Contains($"[ERR] failed {id}", text);
            Assert.Contains($"System.InvalidOperationException: broken {id}", text);
        }

        [Fact]
        public void ExtendedLoggingStillWritesTheFile()
        {
            var id = Guid.NewGuid();
            // The flag is set before the Logger is created; the file must still receive the entry
            // with extended logging on.
            ConfigStorage.PluginConfig.IsEnabledExtendedLogging = true;

            new Logger("Tests").Error(new InvalidOperationException($"broken {id}"), $"extended {id}");

            Assert.Contains($"[ERR] extended {id}", File.ReadAllText(_logFile));
        }
    }
}
