/*
 * Loads a native feature-flag library at run time and lets managed callers query it through one
 * shared instance. Callers get the instance from GetFeatureFlagHelper and then call Init. Init
 * either takes an explicit folder or reads an install folder from the registry, loads the library,
 * looks up sixteen named exports and binds each one to a typed delegate. Each query method calls
 * through its delegate when that delegate is set. When the delegate is null, or the call throws,
 * the method returns a fixed fallback value instead. Queries made before a successful Init, or
 * after a failed one, therefore see only these fallbacks, and Init can be called again until every
 * binding succeeds.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;


namespace FeatureFlagDotNetHelper
{
    // The .NET class
    public sealed class FeatureFlagDotNetHelper
    {
        /// <summary>
        /// Registry subkey read first under LocalMachine and, only when that key does not open,
        /// under CurrentUser. Its value named by CWALaunchLocation holds the install folder.
        /// </summary>
        public const string CWARegistryLocation = @"Software\Obrotro\Install\ICA Client";
        public const string CWALaunchLocation = "InstallFolder";
        /// <summary>
        /// Folder name appended directly to the install folder read from the registry, with no
        /// separator added, before FeatureFlagHelperDLL.
        /// </summary>
        public const string Receiver = "Receiver";
        /// <summary>
        /// The leading backslash lets this be appended straight onto a folder path. Both load paths
        /// in InitializeFeatureFlagLibrary rely on it.
        /// </summary>
        public const string FeatureFlagHelperDLL = "\\FeatureFlagHelper.dll";

        /// <summary>
        /// Crosses the native boundary as an integer. By declaration order FLAG_FOUND is 0 and
        /// FLAG_NOTFOUND is 1, so reordering or inserting members changes what the native side
        /// reads and writes.
        /// </summary>
        public enum FEATURE_FLAG_STATUS
        {
            FLAG_FOUND,
            FLAG_NOTFOUND
            
        };

        /// <summary>
        /// The file name is marshaled as a null-terminated ANSI string, so the path is converted to
        /// the system ANSI code page. The call returns IntPtr.Zero on failure; with SetLastError
        /// set, the Win32 error can be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        /// <summary>
        /// Export names go over as ANSI because Win32 GetProcAddress accepts only narrow names.
        /// ExactSpelling stops the marshaler from probing for A or W suffixed entry points. The
        /// result is IntPtr.Zero when the named export is absent.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public extern static IntPtr GetProcAddress(IntPtr hModule, String procName);

        /// <summary>
        /// Each delegate type here must match its native export's calling convention and parameter
        /// layout exactly, because GetDelegateForFunctionPointer cannot verify them. For this one,
        /// the key goes as a wide string, native code writes the status through the reference, and
        /// the int return is the flag's numeric value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int getFeatureFlagDwordValueHandler([In][MarshalAs(UnmanagedType.LPWStr)]StringBuilder strFlagKey,
                                                             ref FEATURE_FLAG_STATUS FeatureFlagStatus);

        /// <summary>
        /// Native code fills strFlagVal with at most FlagValSize characters. Unlike the other keyed
        /// handlers, it returns the status directly instead of through a reference.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate FEATURE_FLAG_STATUS getFeatureFlagStringValueHandler([In][MarshalAs(UnmanagedType.LPWStr)]StringBuilder strFlagKey, 
                                                                              [Out][MarshalAs(UnmanagedType.LPWStr)]StringBuilder strFlagVal,
                                                                              Int32 FlagValSize);

        /// <summary>
        /// The bool return uses default marshaling as a 4-byte Win32 BOOL, so any nonzero native
        /// result reads as true. The same applies to every bool-returning handler below.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isFeatureEnabledHandler([In][MarshalAs(UnmanagedType.LPWStr)]StringBuilder strFlagKey, 
                                                      ref FEATURE_FLAG_STATUS FeatureFlagStatus);

        /// <summary>
        /// CharSet has no effect on the parameterless handlers because no strings are marshaled.
        /// Those that omit it behave the same way.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isAuthmanLiteEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isLongLivedTokenEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isConnectionLeaseEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isSentryCrashReportingEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isIcaFileInMemoryEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isSendNetworkInfoToCASEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isHTTPRedirectionEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isUserAgentControllerEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool isTokenStoringEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isProxyAuthUIEnabledHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isConfigAccountFromSelfServiceEnabledHandler();

        /// <summary>
        /// The raw 32-bit result is passed through GetUpdaterChannelingConfig unchanged.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Int32 GetUpdaterChannelingConfigHandler();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool isSoftwareRenderingEnabledforSelfServiceHandler();


        /// <summary>
        /// Module handle from LoadLibrary; IntPtr.Zero means nothing is loaded. The handle together
        /// with all sixteen delegate fields forms the initialized state tested at the top of
        /// InitializeFeatureFlagLibrary.
        /// </summary>
        IntPtr _hFeatureFlagHelper;
        /// <summary>
        /// Delegate fields stay null until a bind succeeds, and they are assigned together only
        /// when every export was found. Each public query tests its own field and falls back to its
        /// default while it is null.
        /// </summary>
        private isFeatureEnabledHandler _ptrisFeatureEnabledHandler;
        private isAuthmanLiteEnabledHandler _ptrisAuthmanLiteEnabledHandler;
        private isLongLivedTokenEnabledHandler _ptrisLongLivedTokenEnabledHandler;
        private isConnectionLeaseEnabledHandler _ptrisConnectionLeaseEnabledHandler;
        private isSentryCrashReportingEnabledHandler _ptrisSentryCrashReportingEnabledHandler;
        private isIcaFileInMemoryEnabledHandler _ptrisIcaFileInMemoryEnabledHandler;
        private isSendNetworkInfoToCASEnabledHandler _ptrisSendNetworkInfoToCASEnabledHandler;
        private isHTTPRedirectionEnabledHandler _ptrisHTTPRedirectionEnabledHandler;
        private isUserAgentControllerEnabledHandler _ptrisUserAgentControllerEnabledHandler;
        private isTokenStoringEnabledHandler _ptrisTokenStoringEnabledHandler;
        private getFeatureFlagStringValueHandler _ptrgetFeatureFlagStringValueHandler;
        private getFeatureFlagDwordValueHandler _ptrgetFeatureFlagDwordValueHandler;

        /// <summary>
        /// The one shared instance, created lazily by GetFeatureFlagHelper and never replaced.
        /// Loaded and bound state therefore persists for all callers in the process.
        /// </summary>
        private static FeatureFlagDotNetHelper _ClassInstance;

        private isProxyAuthUIEnabledHandler _ptrisProxyAuthUIEnabledHandler;
        private isConfigAccountFromSelfServiceEnabledHandler _ptrisConfigAccountFromSelfServiceEnabledHandler;
        private GetUpdaterChannelingConfigHandler _ptrGetUpdaterChannelingConfigHandler;
        private isSoftwareRenderingEnabledforSelfServiceHandler _ptrisSoftwareRenderingEnabledforSelfServiceHandler;
        /// <summary>
        /// Returns the install folder from the registry, or an empty string when neither key opens.
        /// If the LocalMachine key opens but has no such value, GetValue returns null and ToString
        /// throws; the catch turns that into "" without trying CurrentUser. Any other registry
        /// exception also yields "".
        /// </summary>
        private string GetInstallPath()
        {
            try
            {
                string InstallPath = "";
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(FeatureFlagDotNetHelper.CWARegistryLocation))
                {
                    if (key != null)
                    {
                        InstallPath = key.GetValue(FeatureFlagDotNetHelper.CWALaunchLocation).ToString();
                    }
                    else
                    {
                        // Reached only when the LocalMachine key is absent or cannot be opened for
                        // reading.
                        using (RegistryKey reskey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(FeatureFlagDotNetHelper.CWARegistryLocation))
                        {
                            if (reskey != null)
                            {
                                InstallPath = reskey.GetValue(FeatureFlagDotNetHelper.CWALaunchLocation).ToString();
                            }
                        }
                    }
                }

                return InstallPath;
            }
            catch
            {
                return ("");
            }
        }

        /// <summary>
        /// Private, so instances come only from GetFeatureFlagHelper.
        /// </summary>
        private FeatureFlagDotNetHelper()
        {
            _hFeatureFlagHelper = IntPtr.Zero;
        }

        /// <summary>
        /// Returns true once the library is loaded and all sixteen exports are bound. An empty path
        /// selects the registry lookup; any other value is treated as the folder containing the
        /// library. On failure the delegates stay null, so queries return defaults, and a later
        /// call retries the whole sequence.
        /// </summary>
        private bool InitializeFeatureFlagLibrary(string path)
        {
            // Fast path: a previous successful bind is recognised by the handle plus every
            // delegate being set, so repeated calls neither reload nor rebind. Adding an export
            // means keeping four places in step: a field, a lookup, the zero test below and an
            // assignment.
            if (_hFeatureFlagHelper != IntPtr.Zero &&
                _ptrisFeatureEnabledHandler != null  &&
                _ptrisAuthmanLiteEnabledHandler != null &&
                _ptrisLongLivedTokenEnabledHandler != null &&
                _ptrisConnectionLeaseEnabledHandler != null &&
                _ptrgetFeatureFlagStringValueHandler != null &&
                _ptrgetFeatureFlagDwordValueHandler != null &&
                _ptrisSentryCrashReportingEnabledHandler != null &&
                _ptrisIcaFileInMemoryEnabledHandler != null &&
                _ptrisSendNetworkInfoToCASEnabledHandler != null &&
                _ptrisHTTPRedirectionEnabledHandler != null &&
                _ptrisUserAgentControllerEnabledHandler != null &&
                _ptrisTokenStoringEnabledHandler != null &&
                _ptrisConfigAccountFromSelfServiceEnabledHandler != null &&
                _ptrisProxyAuthUIEnabledHandler != null &&
                _ptrGetUpdaterChannelingConfigHandler != null &&
                _ptrisSoftwareRenderingEnabledforSelfServiceHandler != null)
            {
                return true;
            }

            bool bRet = false;
            try
            {
                string installpath;
                string featureFlagDLLPath;

                // Example: an InstallFolder of "C:\App\" gives
                // "C:\App\Receiver\FeatureFlagHelper.dll", while a path argument of "C:\Lib" gives
                // "C:\Lib\FeatureFlagHelper.dll". An empty install path skips loading entirely,
                // leaving the handle zero and the result false.
                if (path == "")
                {
                    installpath = GetInstallPath();
                    featureFlagDLLPath = installpath + FeatureFlagDotNetHelper.Receiver + FeatureFlagDotNetHelper.FeatureFlagHelperDLL;
                    if (installpath != "")
                    {
                        _hFeatureFlagHelper = LoadLibrary(featureFlagDLLPath);
                    }
                }
                else
                {
                    // The caller's path is taken as a folder without a trailing backslash, since
                    // FeatureFlagHelperDLL supplies one.
                    _hFeatureFlagHelper = LoadLibrary(path + FeatureFlagDotNetHelper.FeatureFlagHelperDLL);
                }
                
                // After a load that succeeded but an export lookup that failed, the handle remains
                // set while the fast path still fails. A retry then calls LoadLibrary again, which
                // returns the same module handle and raises its load count.
                if (_hFeatureFlagHelper != IntPtr.Zero)
                {
                    IntPtr isFeatureEnabled = GetProcAddress(_hFeatureFlagHelper, "isFeatureEnabled");
                    IntPtr isAuthmanLiteEnabled = GetProcAddress(_hFeatureFlagHelper, "isAuthmanLiteEnabled");
                    IntPtr isLongLivedTokenEnabled = GetProcAddress(_hFeatureFlagHelper, "isLongLivedTokenEnabled");
                    IntPtr isConnectionLeaseEnabled = GetProcAddress(_hFeatureFlagHelper, "isConnectionLeaseEnabled");
                    IntPtr isSentryCrashReportingEnabled = GetProcAddress(_hFeatureFlagHelper, "isSentryCrashReportingEnabled");
                    IntPtr isIcaFileInMemoryEnabled = GetProcAddress(_hFeatureFlagHelper, "isIcaFileInMemoryEnabled");
                    IntPtr isSendNetworkInfoToCASEnabled = GetProcAddress(_hFeatureFlagHelper, "isSendNetworkInfoToCASEnabled");
                    IntPtr isHTTPRedirectionEnabled = GetProcAddress(_hFeatureFlagHelper, "isHTTPRedirectionEnabled");
                    IntPtr isUserAgentControllerEnabled = GetProcAddress(_hFeatureFlagHelper, "isUserAgentControllerEnabled");
                    IntPtr isTokenStoringEnabled = GetProcAddress(_hFeatureFlagHelper, "isTokenStoringEnabled");
                    IntPtr ptrgetFeatureFlagStringValue = GetProcAddress(_hFeatureFlagHelper, "getFeatureFlagStringValue");
                    IntPtr ptrgetFeatureFlagDwordValue = GetProcAddress(_hFeatureFlagHelper, "getFeatureFlagDwordValue");
                    IntPtr isProxyAuthUIEnabled = GetProcAddress(_hFeatureFlagHelper, "isProxyAuthUIEnabled");
                    IntPtr isConfigAccountFromSelfServiceEnabled = GetProcAddress(_hFeatureFlagHelper, "isConfigAccountFromSelfServiceEnabled");
                    IntPtr GetUpdaterChannelingConfig = GetProcAddress(_hFeatureFlagHelper, "GetUpdaterChannelingConfig");
                    IntPtr isSoftwareRenderingEnabledforSelfService = GetProcAddress(_hFeatureFlagHelper, "isSoftwareRenderingEnabledforSelfService");

                    // All or nothing: delegates are created only when every one of the sixteen
                    // exports is present. A library missing any single export leaves every query
                    // on its default, even though the module stays loaded.
                    if ((isFeatureEnabled != IntPtr.Zero) && 
                        (ptrgetFeatureFlagStringValue != IntPtr.Zero) &&
                        (ptrgetFeatureFlagDwordValue != IntPtr.Zero) &&
                        (isAuthmanLiteEnabled != IntPtr.Zero) &&
                        (isLongLivedTokenEnabled != IntPtr.Zero) &&
                        (isConnectionLeaseEnabled != IntPtr.Zero) &&
                        (isSentryCrashReportingEnabled != IntPtr.Zero) &&
                        (isIcaFileInMemoryEnabled != IntPtr.Zero) &&
                        (isSendNetworkInfoToCASEnabled != IntPtr.Zero) &&
                        (isHTTPRedirectionEnabled != IntPtr.Zero) &&
                        (isProxyAuthUIEnabled != IntPtr.Zero) &&
                        (isUserAgentControllerEnabled != IntPtr.Zero) &&
                        (isConfigAccountFromSelfServiceEnabled != IntPtr.Zero) &&
                        (isTokenStoringEnabled != IntPtr.Zero) &&
                        (GetUpdaterChannelingConfig != IntPtr.Zero) &&
                        (isSoftwareRenderingEnabledforSelfService != IntPtr.Zero))
                    {
                        // Each raw export address is wrapped in its matching delegate type. A
                        // delegate whose signature disagrees with the export would not fail here
                        // but would corrupt the later call.
                        _ptrisFeatureEnabledHandler = (isFeatureEnabledHandler)Marshal.GetDelegateForFunctionPointer(isFeatureEnabled, typeof(isFeatureEnabledHandler));
                        _ptrisAuthmanLiteEnabledHandler = (isAuthmanLiteEnabledHandler)Marshal.GetDelegateForFunctionPointer(isAuthmanLiteEnabled, typeof(isAuthmanLiteEnabledHandler));
                        _ptrisLongLivedTokenEnabledHandler = (isLongLivedTokenEnabledHandler)Marshal.GetDelegateForFunctionPointer(isLongLivedTokenEnabled, typeof(isLongLivedTokenEnabledHandler));
                        _ptrisConnectionLeaseEnabledHandler = (isConnectionLeaseEnabledHandler)Marshal.GetDelegateForFunctionPointer(isConnectionLeaseEnabled, typeof(isConnectionLeaseEnabledHandler));
                        _ptrisSentryCrashReportingEnabledHandler = (isSentryCrashReportingEnabledHandler)Marshal.GetDelegateForFunctionPointer(isSentryCrashReportingEnabled, typeof(isSentryCrashReportingEnabledHandler));
                        _ptrisIcaFileInMemoryEnabledHandler = (isIcaFileInMemoryEnabledHandler)Marshal.GetDelegateForFunctionPointer(isIcaFileInMemoryEnabled, typeof(isIcaFileInMemoryEnabledHandler));
                        _ptrisSendNetworkInfoToCASEnabledHandler = (isSendNetworkInfoToCASEnabledHandler)Marshal.GetDelegateForFunctionPointer(isSendNetworkInfoToCASEnabled, typeof(isSendNetworkInfoToCASEnabledHandler));
                        _ptrisHTTPRedirectionEnabledHandler = (isHTTPRedirectionEnabledHandler)Marshal.GetDelegateForFunctionPointer(isHTTPRedirectionEnabled, typeof(isHTTPRedirectionEnabledHandler));
                        _ptrisUserAgentControllerEnabledHandler = (isUserAgentControllerEnabledHandler)Marshal.GetDelegateForFunctionPointer(isUserAgentControllerEnabled, typeof(isUserAgentControllerEnabledHandler));
                        _ptrisTokenStoringEnabledHandler = (isTokenStoringEnabledHandler)Marshal.GetDelegateForFunctionPointer(isTokenStoringEnabled, typeof(isTokenStoringEnabledHandler));
                        _ptrgetFeatureFlagStringValueHandler = (getFeatureFlagStringValueHandler)Marshal.GetDelegateForFunctionPointer(ptrgetFeatureFlagStringValue, typeof(getFeatureFlagStringValueHandler));
                        _ptrgetFeatureFlagDwordValueHandler = (getFeatureFlagDwordValueHandler)Marshal.GetDelegateForFunctionPointer(ptrgetFeatureFlagDwordValue, typeof(getFeatureFlagDwordValueHandler));
                        _ptrisProxyAuthUIEnabledHandler = (isProxyAuthUIEnabledHandler)Marshal.GetDelegateForFunctionPointer(isProxyAuthUIEnabled, typeof(isProxyAuthUIEnabledHandler));
                        _ptrisConfigAccountFromSelfServiceEnabledHandler = (isConfigAccountFromSelfServiceEnabledHandler)Marshal.GetDelegateForFunctionPointer(isConfigAccountFromSelfServiceEnabled, typeof(isConfigAccountFromSelfServiceEnabledHandler));
                        _ptrGetUpdaterChannelingConfigHandler = (GetUpdaterChannelingConfigHandler)Marshal.GetDelegateForFunctionPointer(GetUpdaterChannelingConfig, typeof(GetUpdaterChannelingConfigHandler));
                        _ptrisSoftwareRenderingEnabledforSelfServiceHandler = (isSoftwareRenderingEnabledforSelfServiceHandler)Marshal.GetDelegateForFunctionPointer(isSoftwareRenderingEnabledforSelfService, typeof(isSoftwareRenderingEnabledforSelfServiceHandler));
                        // Set only after all sixteen assignments complete. The catch below turns
                        // any exception from loading or binding into a false return.
                        bRet = true;
                    }

                }
            }
            catch
            {

            }
            return bRet;
        }

        //Singleton class instance
        public static FeatureFlagDotNetHelper GetFeatureFlagHelper()
        {
            // Created on first request without locking; every later call returns the same object.
            if (_ClassInstance == null)
            {
                _ClassInstance = new FeatureFlagDotNetHelper();
            }
            return _ClassInstance;
        }

        /// <summary>
        /// Call once before querying; the default "" means registry lookup. After a success,
        /// further calls return true at once through the fast path.
        /// </summary>
        public bool Init(string path = "")
        {
            return InitializeFeatureFlagLibrary(path);
        }

        /// <summary>
        /// Returns false and leaves FeatureFlagStatus as passed in when the delegate is unbound or
        /// the call throws. Otherwise it returns the native result, with native code setting the
        /// status. The key is copied into a StringBuilder because the delegate declares that type,
        /// marshaled as LPWStr.
        /// </summary>
        public bool isFeatureEnabled(string strFeatureKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus)
        {
            bool bRet = false;
            try
            {

                if (_ptrisFeatureEnabledHandler != null)
                {
                    bRet = _ptrisFeatureEnabledHandler(new StringBuilder(strFeatureKey), ref FeatureFlagStatus);
                }
            }
            catch
            {

            }
            return bRet;
        }

        public bool isAuthmanLiteEnabled()
        {
            // Defaults to true, so an unbound library or a throwing call reports the feature as
            // enabled. The same true default is used by isLongLivedTokenEnabled,
            // isConnectionLeaseEnabled, isSentryCrashReportingEnabled, isTokenStoringEnabled,
            // isHTTPRedirectionEnabled, isUserAgentControllerEnabled, isProxyAuthUIEnabled and
            // isConfigAccountFromSelfServiceEnabled.
            bool bRet = true;
            try
            {

                if (_ptrisAuthmanLiteEnabledHandler != null)
                {
                    bRet = _ptrisAuthmanLiteEnabledHandler();
                }
            }
            catch
            {

            }
            return bRet;
        }

        public bool isLongLivedTokenEnabled()
        {
            bool bRet = true;
            try
            {

                if (_ptrisLongLivedTokenEnabledHandler != null)
                {
                    bRet = _ptrisLongLivedTokenEnabledHandler();
                }
            }
            catch
            {

            }
            return bRet;
        }

        public bool isConnectionLeaseEnabled()
        {
            bool bRet = true;
            try
            {

                if (_ptrisConnectionLeaseEnabledHandler != null)
                {
                    bRet = _ptrisConnectionLeaseEnabledHandler();
                }
            }
            catch
            {

            }
            return bRet;
        }

        public bool isSentryCrashReportingEnabled()
        {
            bool bRet = true;
            try
            {

                if (_ptrisSentryCrashReportingEnabledHandler != null)
                {
                    bRet = _ptrisSentryCrashReportingEnabledHandler();
                }
            }
            catch
            {

            }
            return bRet;
        }

        public bool isIcaFileInMemoryEnabled()
        {
            // Defaults to false, as in isSendNetworkInfoToCASEnabled and
            // isSoftwareRenderingEnabledforSelfService, so these features stay off unless the
            // library reports otherwise. Returning from both try and catch gives the same result
            // as the single trailing return used elsewhere.
            bool bRet = false;
            try
            {

                if (_ptrisIcaFileInMemoryEnabledHandler != null)
                {
                    bRet = _ptrisIcaFileInMemoryEnabledHandler();
                }
                return bRet;
            }
            catch (Exception)
            {
                return bRet;
            }
        }

        public bool isSendNetworkInfoToCASEnabled()
        {
            bool bRet = false;
            try
            {

                if (_ptrisSendNetworkInfoToCASEnabledHandler != null)
                {
                    bRet = _ptrisSendNetworkInfoToCASEnabledHandler();
                }
                return bRet;
            }
            catch (Exception)
            {
                return bRet;
            }
        }

        public bool isTokenStoringEnabled()
        {
            // Defaults to true. bRet changes only if the native call returns, so an exception
            // leaves that default in place.
            bool bRet = true;
            try
            {

                if (_ptrisTokenStoringEnabledHandler != null)
                {
                    bRet = _ptrisTokenStoringEnabledHandler();
                }
                return bRet;
            }
            catch (Exception)
            {
                return bRet;
            }
        }

        public bool isHTTPRedirectionEnabled()
        {
            // Defaults to true when unbound or when the native call throws.
            bool bRet = true;
            try
            {

                if (_ptrisHTTPRedirectionEnabledHandler != null)
                {
                    bRet = _ptrisHTTPRedirectionEnabledHandler();
                }
            }
            catch
            {

            }
            return bRet;

        }

        public bool isUserAgentControllerEnabled()
        {
            // Defaults to true. The catch returns bRet as it stood before the failed call, which
            // is the default.
            bool bRet = true;
            try
            {

                if (_ptrisUserAgentControllerEnabledHandler != null)
                {
                    bRet = _ptrisUserAgentControllerEnabledHandler();
                }
                return bRet;
            }
            catch (Exception)
            {
                return bRet;
            }
        }

        public bool isProxyAuthUIEnabled()
        {
            // Defaults to true when the delegate is null or the native call throws.
            bool bRet = true;
            try
            {

                if (_ptrisProxyAuthUIEnabledHandler != null)
                {
                    bRet = _ptrisProxyAuthUIEnabledHandler();
                }
            }
            catch (Exception)
            {

            }
            return bRet;
        }

        public bool isConfigAccountFromSelfServiceEnabled()
        {
            // Defaults to true when the delegate is null or the native call throws.
            bool bRet = true;
            try
            {

                if (_ptrisConfigAccountFromSelfServiceEnabledHandler != null)
                {
                    bRet = _ptrisConfigAccountFromSelfServiceEnabledHandler();
                }
            }
            catch (Exception)
            {

            }
            return bRet;
        }
        public bool isSoftwareRenderingEnabledforSelfService()
        {

            // Defaults to false, so software rendering is reported off unless the native call
            // succeeds and returns nonzero.
            bool bRet = false;
            try
            {

                if (_ptrisSoftwareRenderingEnabledforSelfServiceHandler != null)
                {
                    bRet = _ptrisSoftwareRenderingEnabledforSelfServiceHandler();

                }
            }
            catch (Exception)
            {

            }
            return bRet;
        }

        /// <summary>
        /// When unbound, returns "" and leaves FeatureFlagStatus unchanged; otherwise the native
        /// return value becomes the status. The value is limited by the 256-character buffer, and
        /// the same size is passed to native code, so the capacity and the size argument must stay
        /// equal.
        /// </summary>
        public string getFeatureFlagStringValue(string strFeatureKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus)
        {
            StringBuilder strval = new StringBuilder(256);
            try
            {
                if (_ptrgetFeatureFlagStringValueHandler != null)
                {
                    // Native code writes into strval in place, and the marshaler copies the text
                    // back into the StringBuilder after the call.
                    FeatureFlagStatus = _ptrgetFeatureFlagStringValueHandler(new StringBuilder(strFeatureKey), strval, 256);
                }

            }
            catch
            {

            }

            // After an exception this returns whatever the buffer holds, normally the empty
            // string.
            return strval.ToString();
        }

        /// <summary>
        /// Returns 0 when unbound or when the call throws, and leaves FeatureFlagStatus unchanged
        /// in those cases. A caller that starts the status at FLAG_NOTFOUND can tell that outcome
        /// apart from a stored value of 0 reported as FLAG_FOUND.
        /// </summary>
        public Int32 getFeatureFlagDwordValue(string strFeatureKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus)
        {
            Int32 intVal = 0;
            try
            {
                if (_ptrgetFeatureFlagDwordValueHandler != null)
                {
                    // Native code returns the numeric value and sets the status through the
                    // reference in the same call.
                    intVal = _ptrgetFeatureFlagDwordValueHandler(new StringBuilder(strFeatureKey), ref FeatureFlagStatus);
                }

            }
            catch
            {

            }

            return intVal;
        }

        public Int32 GetUpdaterChannelingConfig()
        {
            // Returns 0 when unbound or when the native call throws; otherwise the native value is
            // returned unchanged.
            Int32 intRet = 0;
            try
            {
                if (_ptrGetUpdaterChannelingConfigHandler != null)
                {
                    intRet = _ptrGetUpdaterChannelingConfigHandler();
                }

            }
            catch (Exception)
            {

            }
            return intRet;
        }
    }
}
