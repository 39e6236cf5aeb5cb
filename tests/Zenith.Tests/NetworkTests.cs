using System.Collections.Generic;
using System.Linq;
using Acceleration;
using App.Data;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class NetworkTests
    {
        private const string SystemProfileKey = "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Multimedia\\SystemProfile";

        private static TuningSnapshot TestThisMachine(List<ComponentStatus> tweaks, List<string> statuses)
        {
            System.IO.File.WriteAllText(StorageLocation.ResolvePath("target.txt"), "127.0.0.1\n");
            return NetTester.Run(new NetworkAdapter(), tweaks, statuses.Add);
        }

        [Fact]
        public void NetworkTestOfThisMachineGivesLatencyGradeAndThePendingNetworkTweaks()
        {
            using (new TestFolder())
            {
                var statuses = new List<string>();
                List<ComponentStatus> tweaks = BenchmarkStore.BuildCatalog(new SystemProfile());

                TuningSnapshot result = TestThisMachine(tweaks, statuses);

                Assert.True(string.IsNullOrEmpty(result.Error), result.Error);
                Assert.Equal("127.0.0.1", result.Host);
                Assert.InRange(result.Latency, 0, 20);
                Assert.Equal(0, result.LossPercent);
                Assert.Equal(0, result.PacketsLost);
                Assert.Equal("A+", result.Grade);
                Assert.Contains(statuses, s => s.Contains("127.0.0.1"));
                Assert.Contains(Resources2.Strings.sS(), result.RecommendedTweaks);
                Assert.All(result.RecommendedTweaks, name => Assert.Contains(tweaks, t => t.Name == name && AppPolicy.IsNetTweak(t)));
            }
        }

        [Fact]
        public void RecommendedTweaksApplyAndUndoThroughTheCatalogue()
        {
            using (new TestFolder())
            using (new CreatedKeys(SystemProfileKey))
            {
                object throttling = RegistryHelper.ReadValue(SystemProfileKey, "NetworkThrottlingIndex");
                object responsiveness = RegistryHelper.ReadValue(SystemProfileKey, "SystemResponsiveness");
                List<ComponentStatus> tweaks = ZenithTweakCatalog.BuildDefaultCatalog();
                TuningSnapshot result = TestThisMachine(tweaks, new List<string>());
                Assert.NotEmpty(result.RecommendedTweaks);

                var undo = new List<UnifiedChangeSnapshot>();
                foreach (string name in result.RecommendedTweaks)
                {
                    TweakControlResult applied = ZenithTweakCatalog.Control(name, TweakAction.Apply);
                    Assert.True(applied.Success, name);
                    undo.AddRange(applied.UndoSnapshot);
                }
                Assert.Equal(0xFFFFFFFFL, RegistryHelper.ReadLongValue(SystemProfileKey, "NetworkThrottlingIndex"));
                Assert.Equal(10L, RegistryHelper.ReadLongValue(SystemProfileKey, "SystemResponsiveness"));
                Assert.Empty(TestThisMachine(tweaks, new List<string>()).RecommendedTweaks);

                ZenithTweakCatalog.Undo(undo);

                Assert.Equal(throttling, RegistryHelper.ReadValue(SystemProfileKey, "NetworkThrottlingIndex"));
                Assert.Equal(responsiveness, RegistryHelper.ReadValue(SystemProfileKey, "SystemResponsiveness"));
                Assert.Empty(KeyValueStore.FindKeys("reg|"));
                Assert.Equal(result.RecommendedTweaks, TestThisMachine(tweaks, new List<string>()).RecommendedTweaks);
            }
        }
    }
}
