namespace utils
{
    /// <summary>
    /// Which host application is installed, worked out from the registry.
    /// </summary>
    static class AcrobatVersionInfo
    {
        /// <summary>
        /// Exe file name of the host process: "Acrobat.exe" when its App Paths key has a default
        /// value, else "AcroRd32.exe". Read from the registry each time it is used.
        /// </summary>
        public static string exename
        {
            get
            {
                object appPath = RegistryUtil.ReadRegistryKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Acrobat.exe", "", RegistryUtil.WinRegistry.HKEY_LOCAL_MACHINE);
                return appPath != null ? "Acrobat.exe" : "AcroRd32.exe";
            }
        }
    }
}
