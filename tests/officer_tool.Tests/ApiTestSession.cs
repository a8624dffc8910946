/*
 * Sets up one test's service. It creates a fresh temp folder with a keys file and a data file that
 * holds the service name, both passwords, the keys record and the session length, and it puts the
 * data file's path in the OFFICER_API_DATA environment variable before the API control is fetched.
 * LogIn and Pump turn the API's callbacks into blocking calls by running the thread's messages
 * until a result arrives. Dispose releases the control and deletes the folder. Tests in the
 * assembly run one at a time because each session rewrites the same process-wide environment
 * variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using synoVio.Enums;
using synoVio.OfficerAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace officer_tool.Tests
{
    /// <summary>
    /// One test's service: the officer_api stand-in reads a data file written here, and the API
    /// control is created on this thread, whose Windows Forms context takes its callbacks.
    /// </summary>
    internal sealed class ApiTestSession : IDisposable
    {
        internal const string Service = "acme-service";
        internal const string OfficerPassword = "officer-pass1";
        internal const string AdminPassword = "admin-pass1";
        /// <summary>
        /// A new Guid for each session keeps the folders of different sessions and earlier runs
        /// apart.
        /// </summary>
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), "officer_tool_tests_" + Guid.NewGuid().ToString("N"));
        internal string KeysFolder => Path.Combine(Folder, "keys");
        internal readonly eOfficerAPIControl Api;

        internal ApiTestSession(string _extraData = "", int _sessionSeconds = 600)
        {
            Directory.CreateDirectory(KeysFolder);
            File.WriteAllText(Path.Combine(KeysFolder, "officer.keys"), "KEYS-1\n");
            string data = Path.Combine(Folder, "service.txt");
            // _extraData becomes the last line, so a test can append its own records; the default
            // empty string leaves a blank last line.
            File.WriteAllText(data, string.Join("\n",
                "service|" + Service, "officer_password|" + OfficerPassword, "admin_password|" + AdminPassword,
                "keys_file|officer.keys|KEYS-1", "session_seconds|" + _sessionSeconds, _extraData));
            Environment.SetEnvironmentVariable("OFFICER_API_DATA", data);
            // Installed before GetInstance so that the control is created with this context; its
            // callbacks then run when Pump processes messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Api = eOfficerAPIControl.GetInstance();
        }

        /// <summary>
        /// Logs in and waits for the result.
        /// </summary>
        internal eLoginResult LogIn(eAppUserType _userType, string _password, string _keysFolder = null)
        {
            eLoginResult? result = null;
            // The handler only records the result. Pump waits until the result is set, and if
            // nothing arrives within 5 seconds the assert fails.
            OnLogInHandler handler = (type, r, end) => result = r;
            Api.OnLogIn += handler;
            Assert.True(Api.LogIn(Ansi(Service), Ansi(_keysFolder ?? KeysFolder), _userType, Ansi(_password)));
            Assert.True(Pump(() => result != null));
            Api.OnLogIn -= handler;
            return result.Value;
        }

        internal static byte[] Ansi(string _text) => Encoding.Default.GetBytes(_text);

        /// <summary>
        /// Runs the posted callbacks until the condition holds; false after the timeout.
        /// </summary>
        internal bool Pump(Func<bool> _until, int _timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!_until())
            {
                if (watch.ElapsedMilliseconds > _timeoutMs)
                {
                    return false;
                }
                // DoEvents runs the queued messages, including posted callbacks, and the 5 ms
                // sleep keeps the loop from spinning. The timeout is checked before each round, so
                // the wait can overrun by one round.
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return true;
        }

        public void Dispose()
        {
            Api.Dispose();
            // The recursive delete removes the keys and data files, and it runs after the control
            // is disposed.
            Directory.Delete(Folder, true);
        }
    }
}
