/*
 * Runs the built FeatureFlagExample.exe under mono in a child process and checks what it prints.
 * HOME and the working directory are set to a new temporary folder for each run. NewFolder and
 * LayOutLibrary build install folders by copying FeatureFlagHelper.dll from the test output and
 * writing a FeatureFlags.txt. RunExample quotes each argument and returns standard output with
 * line endings made uniform. The tests cover the output with no library, finding the library
 * through a mono registry value under HOME, and Init failing on a library that lacks an export.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FeatureFlagDotNetHelper.Tests
{
    // The singleton keeps a library once loaded, so what needs a fresh one runs the example in its own process.
    public class ExampleProcessTests
    {
        /// <summary>
        /// The test run's base directory, where the example executable, FeatureFlagHelper.dll and
        /// the Incomplete folder are expected to be.
        /// </summary>
        static readonly string OutputFolder = AppDomain.CurrentDomain.BaseDirectory;

        internal static string NewFolder()
        {
            // A GUID name gives every call a new, empty folder, so runs never see each other's
            // files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        // Lays the stand-in FeatureFlagHelper.dll and a FeatureFlags.txt of these lines into folder.
        internal static string LayOutLibrary(string folder, params string[] flags)
        {
            File.Copy(Path.Combine(OutputFolder, "FeatureFlagHelper.dll"), Path.Combine(folder, "FeatureFlagHelper.dll"));
            // Each flags string becomes one line of the file, for example "Retries=7".
            File.WriteAllLines(Path.Combine(folder, "FeatureFlags.txt"), flags);
            return folder;
        }

        static string RunExample(string home, params string[] args)
        {
            // Every argument is wrapped in double quotes so an empty one still reaches the
            // example: args {"", "Retries"} yields "...exe" "" "Retries".
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(OutputFolder, "FeatureFlagExample.exe") + "\" \"" + string.Join("\" \"", args) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = home
            };
            // Mono keeps its registry under ~/.mono/registry, so pointing HOME at the folder gives
            // each run a registry holding only what the test writes there.
            start.EnvironmentVariables["HOME"] = home;
            using (Process example = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so the child cannot stall on a
                // full pipe while the test waits for it.
                string output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                // Makes the output use "\n" only, so the expected strings match on any platform.
                return output.Replace("\r\n", "\n");
            }
        }

        [Fact]
        public void WithoutTheLibraryEachQueryReturnsItsFallback()
        {
            // The folder exists but holds no FeatureFlagHelper.dll, so Init(folder) fails and
            // every query, including the one for the key "NewUI", prints its fallback.
            string folder = NewFolder();
            Assert.Equal("Init: False\n" +
                         "isAuthmanLiteEnabled: True\n" +
                         "isLongLivedTokenEnabled: True\n" +
                         "isConnectionLeaseEnabled: True\n" +
                         "isSentryCrashReportingEnabled: True\n" +
                         "isIcaFileInMemoryEnabled: False\n" +
                         "isSendNetworkInfoToCASEnabled: False\n" +
                         "isHTTPRedirectionEnabled: True\n" +
                         "isUserAgentControllerEnabled: True\n" +
                         "isTokenStoringEnabled: True\n" +
                         "isProxyAuthUIEnabled: True\n" +
                         "isConfigAccountFromSelfServiceEnabled: True\n" +
                         "isSoftwareRenderingEnabledforSelfService: False\n" +
                         "GetUpdaterChannelingConfig: 0\n" +
                         "NewUI: isFeatureEnabled False (FLAG_NOTFOUND), getFeatureFlagStringValue \"\" (FLAG_NOTFOUND), getFeatureFlagDwordValue 0 (FLAG_NOTFOUND)\n",
                         RunExample(folder, folder, "NewUI"));
        }

        [Fact]
        public void InitWithoutFolderFindsTheLibraryThroughTheCurrentUsersInstallFolder()
        {
            // The trailing "/" makes install + "Receiver" the Receiver subfolder, and the same
            // string is later stored as InstallFolder.
            string home = NewFolder(), install = home + "/";
            LayOutLibrary(Directory.CreateDirectory(install + "Receiver").FullName, "isSoftwareRenderingEnabledforSelfService=true", "Retries=7");
            // Without an InstallFolder value, the Receiver folder under the working directory is not searched.
            Assert.StartsWith("Init: False\n", RunExample(home, ""));
            // The current user's key in mono's registry layout; values.xml holds its string value
            // InstallFolder.
            string key = Directory.CreateDirectory(Path.Combine(home, ".mono/registry/CurrentUser/software/obrotro/install/ica client")).FullName;
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"InstallFolder\" type=\"string\">" + install + "</value></values>");

            // The empty folder argument makes the example call Init(), and "Retries" is then read
            // as 7 from the library's FeatureFlags.txt.
            string output = RunExample(home, "", "Retries");
            Assert.StartsWith("Init: True\n", output);
            Assert.Contains("isSoftwareRenderingEnabledforSelfService: True\n", output);
            Assert.Contains("getFeatureFlagDwordValue 7 (FLAG_FOUND)", output);
        }

        [Fact]
        public void InitFailsWhenTheLibraryLacksAnExport()
        {
            string incomplete = Path.Combine(OutputFolder, "Incomplete");
            // Confirms the library file is present, so a False from Init comes from the missing
            // export and not from a missing file.
            Assert.True(File.Exists(Path.Combine(incomplete, "FeatureFlagHelper.dll")));
            Assert.StartsWith("Init: False\n", RunExample(NewFolder(), incomplete));
        }
    }
}
