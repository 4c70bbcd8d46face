/*
 * Writes log messages through Serilog, building a new logger for each call and disposing it once
 * its single event is written. Every event goes to a daily file, named by date and process name,
 * in the service logs folder. When extended logging is on in the plugin configuration, events also
 * carry build and configuration properties and are sent to an HTTP endpoint and to Sentry.
 * Configuration is read on every call, so a change to it applies from the next message.
 */
using System;
using System.Diagnostics;
using System.IO;
using ConfigManager;
using ConfigManager.Helpers;
using Serilog;
using Serilog.Events;

namespace LogManager
{
	public class Logger : ILogger
	{
		#region Constants

		private const string ProjectPropertyName = "project";
		private const string SourcePropertyName = "source";
		private const string ReleasePropertyName = "release";
		private const string ReleaseTypePropertyName = "release_type";
		private const string ModuleNamePropertyName = "module_name";

		private const string FpsServerPropertyName = "Fps.server";
		private const string FpsApiKeyPropertyName = "Fps.api_key";
		private const string FpsUserTokenPropertyName = "Fps.user_token";
		private const string FpsMachineTokenPropertyName = "Fps.machine_token";

		#endregion

		/// <summary>
		/// Used as the module_name property and Sentry tag, and only when extended logging is on.
		/// </summary>
		private readonly string ModuleName; 
		
		public Logger(String moduleName)
		{
			ModuleName = moduleName;
		}

		public void Info(String message)
		{
			// Disposing the per-call logger flushes and closes its sinks, so the file is not held
			// open between messages.
			using (var logger = GetSerilogLogger())
				logger.Information(message);
		}

		public void Warning(String message)
		{
			using (var logger = GetSerilogLogger())
				logger.Warning(message);
		}

		public void Error(String message)
		{
			using (var logger = GetSerilogLogger())
				logger.Error(message);
		}

		public void Error(Exception ex, String message)
		{
			using (var logger = GetSerilogLogger())
				logger.Error(ex, message);
		}

		private Serilog.Core.Logger GetSerilogLogger()
		{
			var currentProcessName = Process.GetCurrentProcess().ProcessName;
			
			// The fifth argument caps the file at 1073741824 bytes (1 GiB). The date in the name
			// starts a new file each day, and the Verbose minimum lets every level through.
			var logger = new LoggerConfiguration().WriteTo.File(Path.Combine(PathHelper.ServiceLogsFolderPath, $"{DateTime.Now:dd-MM-yyyy}_{currentProcessName}.log"),
				LogEventLevel.Verbose,
				"{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
				null,
				1073741824);

			// A missing plugin configuration counts as disabled, which gives a logger that writes
			// only to the file.
			if (!(ConfigStorage.PluginConfig?.IsEnabledExtendedLogging ?? false))
				return logger.CreateLogger();
			
			// If a UriFormatException is thrown, whatever was already added to the configuration
			// stays, and the logger is still created with at least the file sink.
			try
			{
				logger.Enrich.WithProperty(ProjectPropertyName, BuildInfo.ProjectName)
					.Enrich.WithProperty(SourcePropertyName, BuildInfo.SourceName)
					.Enrich.WithProperty(ReleasePropertyName, BuildInfo.ReleaseVersion)
					.Enrich.WithProperty(ReleaseTypePropertyName, BuildInfo.ReleaseType)
					.Enrich.WithProperty(ModuleNamePropertyName, ModuleName)
					.Enrich.WithProperty(FpsServerPropertyName, ConfigStorage.FpsConfig?.Server)
					.Enrich.WithProperty(FpsApiKeyPropertyName, ConfigStorage.FpsConfig?.ApiKey)
					.Enrich.WithProperty(FpsUserTokenPropertyName, ConfigStorage.FpsConfig?.UserToken)
					.Enrich.WithProperty(FpsMachineTokenPropertyName, ConfigStorage.FpsConfig?.MachineToken)
					.WriteTo.Http(BuildInfo.ElkUrl, null).WriteTo.Sentry(o =>
					{
						o.Dsn = "https://00000000000000000000000000000000@sentry.example/1";
						o.SendDefaultPii = true;
						o.StackTraceMode = Sentry.StackTraceMode.Enhanced;
							
						o.Environment = BuildInfo.ReleaseType;
						o.Release = BuildInfo.ReleaseVersion;

						// Info and Warning messages never reach Sentry; only Error calls are sent
						// there.
						o.MinimumBreadcrumbLevel = LogEventLevel.Error;
						o.MinimumEventLevel = LogEventLevel.Error;
						
						o.DefaultTags.Add(ProjectPropertyName, BuildInfo.ProjectName);
						o.DefaultTags.Add(SourcePropertyName, BuildInfo.SourceName);
						o.DefaultTags.Add(ReleasePropertyName, BuildInfo.ReleaseVersion);
						o.DefaultTags.Add(ReleaseTypePropertyName, BuildInfo.ReleaseType);
						o.DefaultTags.Add(ModuleNamePropertyName, ModuleName);
						o.DefaultTags.Add(FpsServerPropertyName, ConfigStorage.FpsConfig?.Server);
						o.DefaultTags.Add(FpsApiKeyPropertyName, ConfigStorage.FpsConfig?.ApiKey);
						o.DefaultTags.Add(FpsUserTokenPropertyName, ConfigStorage.FpsConfig?.UserToken);
						o.DefaultTags.Add(FpsMachineTokenPropertyName, ConfigStorage.FpsConfig?.MachineToken);
					});
			}
			catch (UriFormatException)
			{
			}

			return logger.CreateLogger();
		}
	}
}
