using System;
using Microsoft.Win32;

namespace Syromex.AppFramework.Foundation {
    /// <summary>
    /// The framework as this process sees it. ProductCode, the local-server flag and the update
    /// flags are values of the framework's key HKLM\Software\Dormetia\IAF; ExceptionServices is
    /// the framework's exception service from its COM server, or null where it cannot be activated.
    /// </summary>
    public static class WAF {
        public const string ProductCodeValue = "ProductCode";

        private static readonly Lazy<IPreferenceStore> exceptionServices = new Lazy<IPreferenceStore>(CreateExceptionServices);

        public static string ProductCode {
            get { return Convert.ToString(ReadValue(ProductCodeValue)); }
        }

        public static bool WAFServicesIsLocalServer {
            get { return IsSet(AppConstants.IsAppServiceValue); }
        }

        /// <summary>
        /// The process is shutting down.
        /// </summary>
        public static bool IsExited {
            get { return Environment.HasShutdownStarted; }
        }

        /// <summary>
        /// The framework's update installer is running.
        /// </summary>
        public static bool IsUpdating {
            get { return IsSet(AppConstants.UpdateInstallerFlagValue) || IsSet(AppConstants.InstallingIafUpdateValue); }
        }

        public static IPreferenceStore ExceptionServices {
            get { return exceptionServices.Value; }
        }

        private static IPreferenceStore CreateExceptionServices() {
            try {
                return new IPreferenceStore();
            }
            catch (Exception exception) {
                Logger.Error("ExceptionServices: ", exception);
                return null;
            }
        }

        private static bool IsSet(string name) {
            object value = ReadValue(name);
            return value != null && Convert.ToInt32(value) == 1;
        }

        private static object ReadValue(string name) {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(AppConstants.RegistryPathIafSuite, false)) {
                return key == null ? null : key.GetValue(name);
            }
        }
    }
}
