using System;
using System.IO;
using App.Data;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class LicenceServerTests
    {
        [Fact]
        public void TheLicenceServerRefusesAndItsBroadcastIsKept()
        {
            using (var folder = new TestFolder())
            {
                LicenseCheckResult offline = LicenseManager.RequestLicense("KEY-1", null, null, null, null, null, true);
                Assert.False(offline.Responded);
                Assert.True(offline.Valid);

                using (var server = new StubServer(folder.Path, "news-1|Zenith 2.3 is out|https://zenith.example/news"))
                {
                    LicenseCheckResult result = LicenseManager.RequestLicense("KEY-1", null, new ActivationFilter { Text1 = "Apex Legends" }, null, null, null, false);

                    Assert.True(result.Responded);
                    Assert.False(result.Valid);
                    Assert.Equal("This licence key is not recognised by the licence server.", result.Message);
                    Assert.Equal(Tuple.Create("news-1", "Zenith 2.3 is out", "https://zenith.example/news"), LicenseManager.ReadBroadcast());
                    string received = File.ReadAllText(server.Reports);
                    Assert.Contains("\"key\": \"KEY-1\"", received);
                    Assert.Contains(LicenseManager.ComputeMachineId(), received);
                    Assert.Contains("Apex Legends", received);
                }
            }
        }
    }
}
