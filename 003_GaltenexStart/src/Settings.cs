/*
 * Reads the log path and the update server address from the application settings in the
 * executable's config file, once, when the class is first used.
 */
using System;
using System.Configuration;
using System.IO;

namespace Galtenex.Start
{
    public static class Settings
    {
        private static readonly KeyValueConfigurationCollection appSettings = ConfigurationManager.OpenExeConfiguration(typeof(Settings).Assembly.Location).AppSettings.Settings;

        /// <summary>
        /// Path.Combine resolves a relative LogPath against the application base folder and keeps
        /// an absolute one as it is.
        /// </summary>
        public static string LogPath { get; set; } = Path.Combine(AppContext.BaseDirectory, appSettings["LogPath"].Value);
        public static string Latest_Revision_URL { get; set; } = appSettings["Latest_Revision_URL"].Value;
    }
}
