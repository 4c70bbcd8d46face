/*
 * Compile-time constants for this release: the error-reporting and log endpoints, the version
 * string, the release type, and the project and source names.
 */
namespace ConfigManager
{
    public static class BuildInfo
    {
        public const string SentryDsn = "https://YOUR_SENTRY_KEY@sentry.example/74";
        public const string ElkUrl = "https://logs.example";
        public const string ReleaseVersion = "1.0.0.40543";
        public const string ReleaseType = "official";
        public const string ProjectName = "iiko-fps";
        public const string SourceName = "updater";
    }
}
