using System.IO;
using utils;
using Xunit;

namespace Tests
{
    // Job 3: the dump mode rule of TakeDump.
    public class ProcdumpTests
    {
        [Theory]
        [InlineData(false, true, 0x1826UL)]
        [InlineData(true, true, 0x1025UL)]
        [InlineData(false, false, 0UL)]
        public void TakeDump_FlagsFollowTheMode(bool mini, bool full, ulong flags)
        {
            Directory.CreateDirectory(Utilityfunctions.tempOutputDirPath);
            Helpers.WithHost(host =>
            {
                Utilityfunctions.procdumpmini = mini;
                Utilityfunctions.procdumpFull = full;
                int logged = Helpers.ReadLog().Length;

                ProcdumpNative.TakeDump();

                if (flags != 0)
                {
                    Assert.Equal(flags, Helpers.DumpFlags(Utilityfunctions.tempOutputDirPath, host));
                }
                else
                {
                    Assert.Empty(Directory.GetFiles(Utilityfunctions.tempOutputDirPath, "*_" + host.Id + "_*.dmp"));
                    Assert.Contains("Check Debug mode value", Helpers.ReadLog().Substring(logged));
                }
            });
        }
    }
}
