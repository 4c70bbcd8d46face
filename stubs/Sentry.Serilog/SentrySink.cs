// Stand-in for the package Sentry.Serilog, which the NuGet registry here does not serve.
// Only what LogManager's Logger calls: WriteTo.Sentry(options => ...) with two minimum levels.
// The events themselves go to the served Sentry package.
using System;
using Sentry;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configureOptions)
        {
            var options = new SentrySerilogOptions();
            configureOptions(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }

    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }

    /// <summary>
    /// Sends events at or above MinimumEventLevel to Sentry and records those at or above
    /// MinimumBreadcrumbLevel as breadcrumbs; disposing it flushes and closes the Sentry SDK.
    /// </summary>
    public class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            _sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();

            if (logEvent.Level >= _options.MinimumEventLevel)
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception)
                {
                    Message = message,
                    Level = ToSentryLevel(logEvent.Level)
                });

            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
                SentrySdk.AddBreadcrumb(message, level: ToBreadcrumbLevel(logEvent.Level));
        }

        public void Dispose()
        {
            SentrySdk.Flush(_options.ShutdownTimeout);
            _sdk.Dispose();
        }

        private static SentryLevel ToSentryLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return SentryLevel.Fatal;
                case LogEventLevel.Error: return SentryLevel.Error;
                case LogEventLevel.Warning: return SentryLevel.Warning;
                case LogEventLevel.Information: return SentryLevel.Info;
                default: return SentryLevel.Debug;
            }
        }

        private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return BreadcrumbLevel.Fatal;
                case LogEventLevel.Error: return BreadcrumbLevel.Error;
                case LogEventLevel.Warning: return BreadcrumbLevel.Warning;
                case LogEventLevel.Information: return BreadcrumbLevel.Info;
                default: return BreadcrumbLevel.Debug;
            }
        }
    }
}
