using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;

using System.Diagnostics;

namespace utils
{
    /// <summary>
    /// Thin wrappers over Microsoft.Win32.Registry for reading, creating, updating and deleting
    /// values, and for exporting branches through reg.exe.
    /// </summary>
    public static class RegistryUtil

    {
        #region Fields

        public enum WinRegistry
        {
            HKEY_LOCAL_MACHINE,
            HKEY_CURRENT_USER,
            HKEY_CLASSES_ROOT,
            HKEY_USERS,
            HKEY_PERFORMANCE_DATA,
            HKEY_CURRENT_CONFIG

        }

        /// <summary>
        /// Concatenated without a separator, so the folder name depends on tempOutputDirPath ending
        /// with one.
        /// </summary>
        public static string destination = string.Concat(Utilityfunctions.tempOutputDirPath, "Registries");


        #endregion

        #region Registry Methods       

        /// <summary>
        /// Read an [value] from the registry.
        /// </summary>
        /// <param name="keyPath">Path of the key for example: "SOFTWARE\FFB7F6E9D23649F995EA7CD9C8272704". </param>
        /// <param name="keyName">Name of the key for example: "UpdateAvailable". </param>
        /// <param name="registryType">Local Machine,Current User</param>
        /// <returns>Value of the specified [key]</returns>
        public static object ReadRegistryKey(string keyPath, string keyName, WinRegistry registryType)
        {
            // GetRegistryKeytype returns null for HKEY_PERFORMANCE_DATA and HKEY_CURRENT_CONFIG,
            // so those types throw a NullReferenceException on the next line.
            var registryKey = GetRegistryKeytype(registryType);

            // The key is opened read-only; a missing value also yields null, the same as a
            // missing key.
            using (RegistryKey rk = registryKey.OpenSubKey(keyPath))
            {
                // If the RegistryKey exists.

                if (rk != null)
                {
                    return rk.GetValue(keyName);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Get the registry root for the specified registry type.
        /// </summary>
        /// <param name="registryType">Local Machine,Current User,Users,Classes Root</param>
        /// <returns>Root key, or null when the type is not supported</returns>
        private static RegistryKey GetRegistryKeytype(WinRegistry registryType)
        {
            // Only four roots are mapped; callers dereference the result without a null check.
            RegistryKey registryKey;
            switch (registryType)
            {
                case WinRegistry.HKEY_LOCAL_MACHINE:
                    registryKey = Registry.LocalMachine;
                    break;
                case WinRegistry.HKEY_CURRENT_USER:
                    registryKey = Registry.CurrentUser;
                    break;
                case WinRegistry.HKEY_USERS:
                    registryKey = Registry.Users;
                    break;
                case WinRegistry.HKEY_CLASSES_ROOT:
                    registryKey = Registry.ClassesRoot;
                    break;
                default:
                    return null;
            }
            return registryKey;
        }


        /// <summary>
        /// Create a registry [key] with matching [value] under the  CURRENT_USER or LOCAL_MACHINE.
        /// </summary>
        /// <param name="registryType">Local Machine,Current User</param>
        /// <param name="keyPath">Path of the key for example: "SOFTWARE\FFB7F6E9D23649F995EA7CD9C8272704".</param>
        /// <param name="keyName">Name of the key for example: "UpdateAvailable". </param>
        /// <param name="value">Value of the key.</param>
        /// /// <param name="valueKind">value kind for example REG_SZ,REG_DWORD.</param>
        public static bool CreateRegistryKey(WinRegistry registryType, string keyPath, string keyName, object value,RegistryValueKind valueKind)
        {
            var registryKey = GetRegistryKeytype(registryType);
            // Opened writable, so the calling process needs write access to the root, which for
            // HKEY_LOCAL_MACHINE usually means elevation.
            RegistryKey rk = registryKey.OpenSubKey(keyPath, true);
            if (rk == null)
            {
                Logging.logWarning("Unable to write as key does not exist" + keyPath);
                Logging.logInfo("Creating Subkey");
                rk = registryKey.CreateSubKey(keyPath); 
               

            }
            using (rk)
            {
                // An existing value is never overwritten; the method returns false and
                // UpdateRegistryKey has to be used instead.
                if (rk.GetValue(keyName) == null)
                {
                    rk.SetValue(keyName, value, valueKind);
                    Logging.logInfo("Registry write success");
                    return true;
                }
                Logging.logInfo("key already exist");
                return false;
            }
        }

        /// <summary>
        /// Update the specified registry [key] to new [value] under the CurrentUser branch 
        /// </summary>
        /// <param name="keyPath">Path of the key for example: "SOFTWARE\FFB7F6E9D23649F995EA7CD9C8272704".</param>
        /// <param name="keyName">Name of the key for example: "UpdateAvailable". </param>
        /// <param name="value">New value of the key.</param>
        public static void UpdateRegistryKey(string keyPath, string keyName, object value)
        {
            // Always targets HKEY_CURRENT_USER; when keyPath does not exist OpenSubKey returns
            // null and SetValue throws.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
            {
                // Without an explicit kind, the registry type is inferred from the runtime type of
                // value, for example int becomes REG_DWORD.
                key.SetValue(keyName, value);
            }
        }

        /// <summary>
        /// Delete the specified registry key from the specified registry.
        /// </summary>
        /// <param name="registryType">Which Registry to Delete security info from</param>
        /// <param name="registryKey">SubKey to delete</param>
        /// <param name="name">Name of the registry value to delete </param>
        public static void DeleteRegistryKey(WinRegistry registryType,string registryKey, string name)
        {
            try
            {
                var key = GetRegistryKeytype(registryType);

                // A blank subkey path is rejected so the delete never runs against the root
                // itself.
                if (string.IsNullOrWhiteSpace(registryKey))
                {
                    return;
                }
                using (var rk = key.OpenSubKey(registryKey, true))
                {
                    if (rk != null)
                    {
                        // DeleteValue throws when the value is absent; the catch below only logs it.
                        rk.DeleteValue(name);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
            }

        }

        #endregion

        #region export registry
        //dumps the registry using the reg.exe
        public static void ExportRegistry(string dumpKey, string exportfilename)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists, so repeated exports
                // are fine.
                Directory.CreateDirectory(destination);
                
                var path = Path.Combine(destination , exportfilename);

                // A double quote in either argument would break the quoting on the reg.exe command
                // line, so the export is refused.
                if ((dumpKey ?? string.Empty).IndexOf('"') >= 0 || path.IndexOf('"') >= 0)
                {
                    Logging.logError("Invalid registry export argument:" + exportfilename);
                    return;
                }

                using (Process proc = new Process  
                {
                    StartInfo = { FileName = "reg.exe", Arguments = $"export \"{dumpKey}\" \"{path}\" /y", UseShellExecute =false,RedirectStandardOutput =true,CreateNoWindow=true}
                })
                {
                    proc.Start();

                    // Waits at most 5 seconds; a slower export is logged as false and stopped.
                    bool procstatus = proc.WaitForExit(5000);
                    if (!procstatus)
                    {
                        proc.Kill();
                        Logging.logError("Exit Status for registry:" + exportfilename + ":" + procstatus);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
            }
         }

        #endregion

        #region method to get registries
        public static List<string> GetHKEY_USERS_SubKeys()
        {
            List<string> regKeys = new List<string>();
            // Disposing the Registry.Users static root inside using affects later users of that
            // shared instance.
            using (RegistryKey key = Registry.Users)
            {
                foreach (string keyName in key.GetSubKeyNames())
                {
                    regKeys.Add(keyName);
                }
            }
            return regKeys;
            }

        #endregion
    }
}
