/*
 * Gets the shared helper and initializes it, either from the folder given as the first argument or
 * through the parameterless Init(). It prints whether that worked, then the answer of each named
 * switch and the updater channeling value. It then queries each further argument as a flag key
 * three ways, printing each result beside its status.
 */
using System;
using Helper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper;

namespace FeatureFlagExample
{
    // Loads the Receiver's FeatureFlagHelper.dll through the singleton and prints its answers.
    // Usage: FeatureFlagExample.exe [installFolder [flagKey ...]]; with no folder, or "", Init() looks in the registry.
    static class Program
    {
        static void Main(string[] args)
        {
            Helper helper = Helper.GetFeatureFlagHelper();
            // Because an empty first argument also selects Init(), flag keys can be queried
            // without naming a folder: args {"", "Retries"} calls Init() and then queries
            // "Retries".
            bool loaded = args.Length > 0 && args[0] != "" ? helper.Init(args[0]) : helper.Init();

            Console.WriteLine("Init: " + loaded);
            // These lines print even when Init returned False; the tests then expect each switch
            // to show its fallback value.
            Console.WriteLine("isAuthmanLiteEnabled: " + helper.isAuthmanLiteEnabled());
            Console.WriteLine("isLongLivedTokenEnabled: " + helper.isLongLivedTokenEnabled());
            Console.WriteLine("isConnectionLeaseEnabled: " + helper.isConnectionLeaseEnabled());
            Console.WriteLine("isSentryCrashReportingEnabled: " + helper.isSentryCrashReportingEnabled());
            Console.WriteLine("isIcaFileInMemoryEnabled: " + helper.isIcaFileInMemoryEnabled());
            Console.WriteLine("isSendNetworkInfoToCASEnabled: " + helper.isSendNetworkInfoToCASEnabled());
            Console.WriteLine("isHTTPRedirectionEnabled: " + helper.isHTTPRedirectionEnabled());
            Console.WriteLine("isUserAgentControllerEnabled: " + helper.isUserAgentControllerEnabled());
            Console.WriteLine("isTokenStoringEnabled: " + helper.isTokenStoringEnabled());
            Console.WriteLine("isProxyAuthUIEnabled: " + helper.isProxyAuthUIEnabled());
            Console.WriteLine("isConfigAccountFromSelfServiceEnabled: " + helper.isConfigAccountFromSelfServiceEnabled());
            Console.WriteLine("isSoftwareRenderingEnabledforSelfService: " + helper.isSoftwareRenderingEnabledforSelfService());
            Console.WriteLine("GetUpdaterChannelingConfig: " + helper.GetUpdaterChannelingConfig());

            // Starts at 1 because args[0] is the folder, so every later argument is a flag key.
            for (int i = 1; i < args.Length; i++)
            {
                // Each call gets its own status, starting at FLAG_NOTFOUND, so the value printed
                // beside a result is whatever that call left in it.
                Helper.FEATURE_FLAG_STATUS enabledStatus = Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
                Helper.FEATURE_FLAG_STATUS stringStatus = Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
                Helper.FEATURE_FLAG_STATUS dwordStatus = Helper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
                // C# evaluates the operands left to right, so each query runs before its ref
                // status is read into the string.
                Console.WriteLine(args[i] + ": isFeatureEnabled " + helper.isFeatureEnabled(args[i], ref enabledStatus) + " (" + enabledStatus + ")"
                                  + ", getFeatureFlagStringValue \"" + helper.getFeatureFlagStringValue(args[i], ref stringStatus) + "\" (" + stringStatus + ")"
                                  + ", getFeatureFlagDwordValue " + helper.getFeatureFlagDwordValue(args[i], ref dwordStatus) + " (" + dwordStatus + ")");
            }
        }
    }
}
