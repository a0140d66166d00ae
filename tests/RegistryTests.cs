/*
 * Exercises RegistryUtil against scratch keys under HKCU, HKU and HKLM, and checks that the host's
 * exe name follows the App Paths key and that its processes are found by that name.
 */
using Microsoft.Win32;
using System;
using System.IO;
using utils;
using Xunit;

namespace Tests
{
    // Jobs 4 to 9: RegistryUtil, and the host's name read from the registry.
    public class RegistryTests : IDisposable
    {
        const string key = @"Software\CollectorTests";
        const RegistryUtil.WinRegistry user = RegistryUtil.WinRegistry.HKEY_CURRENT_USER;

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so every test
        /// starts without the scratch key; false avoids an error when a test never made it.
        /// </summary>
        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }

        [Fact]
        public void Create_WritesOnceAndIsReadBack()
        {
            // A value that does not exist reads back as null.
            Assert.Null(RegistryUtil.ReadRegistryKey(key, "Value", user));

            Assert.True(RegistryUtil.CreateRegistryKey(user, key, "Value", 7, RegistryValueKind.DWord));
            // A second create of an existing value returns false and keeps the first value, as the
            // 7 read back below shows.
            Assert.False(RegistryUtil.CreateRegistryKey(user, key, "Value", 8, RegistryValueKind.DWord));

            Assert.Equal(7, RegistryUtil.ReadRegistryKey(key, "Value", user));
            Assert.Null(RegistryUtil.ReadRegistryKey(key, "Other", user));
        }

        [Fact]
        public void Update_ReplacesTheValue()
        {
            RegistryUtil.CreateRegistryKey(user, key, "Value", "old", RegistryValueKind.String);

            // No hive is passed here, yet the value under HKCU is the one that changes.
            RegistryUtil.UpdateRegistryKey(key, "Value", "new");

            Assert.Equal("new", RegistryUtil.ReadRegistryKey(key, "Value", user));
        }

        [Fact]
        public void Delete_RemovesTheValueAndLogsAnAbsentOne()
        {
            RegistryUtil.CreateRegistryKey(user, key, "Value", "text", RegistryValueKind.String);

            RegistryUtil.DeleteRegistryKey(user, key, "Value");
            Assert.Null(RegistryUtil.ReadRegistryKey(key, "Value", user));

            Utilityfunctions.CopyDebugLogFile = false;
            // Deleting a value that is already gone logs an error, which sets the copy flag.
            RegistryUtil.DeleteRegistryKey(user, key, "Value");
            Assert.True(Utilityfunctions.CopyDebugLogFile);
        }

        [Fact]
        public void HkeyUsersSubKeys_ListsAKeyMadeThere()
        {
            using (RegistryKey users = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Default))
            {
                users.CreateSubKey("CollectorTests").Close();
                try
                {
                    // The listing is compared ignoring case.
                    Assert.Contains("collectortests", RegistryUtil.GetHKEY_USERS_SubKeys(), StringComparer.OrdinalIgnoreCase);
                }
                finally
                {
                    users.DeleteSubKeyTree("CollectorTests");
                }
            }
        }

        [Fact]
        public void Export_RefusesAQuoteInTheFileName()
        {
            string log = Helpers.ReadLog();

            // The quote in the file name makes ExportRegistry log an error and write no file.
            RegistryUtil.ExportRegistry(@"HKEY_CURRENT_USER\Software", "bad\".reg");

            Assert.Contains("Invalid registry export argument", Helpers.ReadLog().Substring(log.Length));
            Assert.Empty(Directory.GetFiles(RegistryUtil.destination, "bad*"));
        }

        [Fact]
        public void Exename_FollowsTheAppPathsKey_AndItsProcessesAreFound()
        {
            const string appPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Acrobat.exe";
            // The test machine is expected to start without the App Paths key.
            Assert.Equal("AcroRd32.exe", AcrobatVersionInfo.exename);
            try
            {
                // The empty value name sets the key's default value, which is all exename looks
                // for.
                RegistryUtil.CreateRegistryKey(RegistryUtil.WinRegistry.HKEY_LOCAL_MACHINE, appPath, "", "/opt/host/Acrobat.exe", RegistryValueKind.String);
                Assert.Equal("Acrobat.exe", AcrobatVersionInfo.exename);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(appPath, false);
            }

            // After cleanup exename is AcroRd32.exe again, and the process WithHost starts under
            // that name must be among those getProcessByName returns.
            Helpers.WithHost(host => Assert.Contains(Utilityfunctions.getProcessByName(AcrobatVersionInfo.exename), p => p.Id == host.Id));
        }
    }
}
