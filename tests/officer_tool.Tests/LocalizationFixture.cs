using System;
using System.IO;
using xLocalization;

namespace officer_tool.Tests
{
    /// <summary>
    /// Starts localization as App.StartLocalizationSerice does, on the language files the build
    /// puts beside the program, with a copy of app.conf.
    /// </summary>
    internal static class LocalizationFixture
    {
        internal static readonly string LocFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "loc");

        internal static eLocalizationService Start()
        {
            string config = Path.Combine(Path.GetTempPath(), "officer_tool_tests_app_" + Guid.NewGuid().ToString("N") + ".conf");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.conf"), config);
            eLocalizationService service = eLocalizationService.GetInstance();
            service.SubstituteText = "*^#%#@";
            service.SetConfigPath(config);
            service.SetLocalizationRootFolderPath(LocFolder);
            service.Start();
            return service;
        }
    }
}
