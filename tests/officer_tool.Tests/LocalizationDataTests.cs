/*
 * Checks that every uid the program can ask for has a text in each installed language file.
 * ResolvedUids gathers eUid's static string properties by reflection, one literal title, the
 * event-type uids for ids 0 to 11, the filter option name uids and every [uid] binding found by
 * scanning the project's XAML files. The test then compares that set with the keys of each .loc
 * file and lists the missing ones as "language: uid".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using synoVio;
using synoVio.Enums;
using synoVio.ViewModel.Pages.UserEventsPage;
using xLocalization;
using Xunit;

namespace officer_tool.Tests
{
    public class LocalizationDataTests
    {
        /// <summary>
        /// Every uid the program resolves: eUid's values, the login page's own title, each event
        /// kind, each filter option and the labels the views bind.
        /// </summary>
        private static IEnumerable<string> ResolvedUids()
        {
            var uids = typeof(eUid).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).Select(p => (string)p.GetValue(null)).ToList();
            uids.Add("officer_login_page_title");
            // Ids 0 to 11 inclusive, so twelve event types are checked; an id outside that range
            // is not.
            for (int id = 0; id <= 11; id++)
            {
                uids.Add(new eViewModelEvent { EventType = (eOfficerAPI_EventId)id }.EventTypeUid);
            }
            // A null remove callback is enough here, because only Options is read.
            uids.AddRange(new eViewModelFilterOptionItem(null).Options.Select(o => o.NameUid));
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until it reaches the folder that holds
            // src/officer_tool.csproj.
            while (!File.Exists(Path.Combine(root, "src", "officer_tool.csproj")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            foreach (string view in Directory.GetFiles(Path.Combine(root, "src"), "*.xaml", SearchOption.AllDirectories))
            {
                // Only bindings written exactly as "Binding [uid]" with word characters are
                // caught; for example, {Binding [title]} yields title.
                uids.AddRange(Regex.Matches(File.ReadAllText(view), @"Binding \[(\w+)\]").Cast<Match>().Select(m => m.Groups[1].Value));
            }
            return uids.Distinct();
        }

        [Fact]
        public void EveryResolvedUidHasATextInEachLanguage()
        {
            eLocalizationService localization = LocalizationFixture.Start();
            var languages = localization.InstalledLanguages.Select(c => c.Name).ToList();
            Assert.Equal(new[] { "en-US", "ru-RU" }, languages.ToArray());
            var uids = ResolvedUids().ToList();
            Assert.Contains("users_activity_page_event_type_LOGIN", uids);

            foreach (string language in languages)
            {
                // A key is everything before the first '=' on a line and is not trimmed, unlike
                // the keys the service's own reader stores.
                var texts = File.ReadAllLines(Path.Combine(LocalizationFixture.LocFolder, language + ".loc"))
                    .Where(l => l.Contains("=")).Select(l => l.Substring(0, l.IndexOf('='))).ToList();
                // The prefixed list makes a failing assert name each missing uid together with its
                // language.
                Assert.Empty(uids.Except(texts).Select(u => language + ": " + u));
            }
        }
    }
}
