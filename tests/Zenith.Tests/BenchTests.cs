using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using App.Data;
using Benchmarking;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class BenchTests
    {
        private static void Present(LiveFpsMonitor monitor, uint pid, long timestamp)
        {
            typeof(LiveFpsMonitor).GetMethod("OnPresent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(monitor, new object[] { pid, timestamp });
        }

        [Fact]
        public void FpsStatisticsComeFromTheTrackedProcessFrameTimes()
        {
            var monitor = new LiveFpsMonitor("test", true);
            long tick = Stopwatch.Frequency / 100; // 10 ms
            long t = Stopwatch.GetTimestamp() - 1100 * tick;
            monitor.SetTargetProcess(42);
            Present(monitor, 42, t);
            for (int i = 0; i < 10; i++) Present(monitor, 42, t += 4 * tick); // ten 40 ms stutters
            monitor.SetTargetProcess(0); // tabbed out: neither these presents nor the gap count
            Present(monitor, 42, t += 50 * tick);
            monitor.SetTargetProcess(42);
            Present(monitor, 42, t += 3 * tick);
            for (int i = 0; i < 990; i++)
            {
                Present(monitor, 7, t + tick / 2); // another process
                Present(monitor, 42, t += tick);
            }

            FpsSummary summary = monitor.GetSummary();
            Assert.True(summary.HasData);
            Assert.Equal(1000, summary.FrameCount);
            Assert.Equal(1000 / 10.3, summary.AverageFps, 3);
            Assert.Equal(100, summary.MedianFps, 3);
            Assert.Equal(25, summary.OnePercentLowFps, 3);
            Assert.Equal(25, summary.PointOnePercentLowFps, 3);
            Assert.Equal(100, summary.MaxFps, 3);
            Assert.Equal(25 * 10.3 / 10, summary.StabilityPercent, 3);
            Assert.Equal(10, summary.StutterCount);
            Assert.Equal(Math.Sqrt(0.01 * 29.7 * 29.7 + 0.99 * 0.3 * 0.3), summary.FrameTimeVariance, 3);

            ScoreCard card = monitor.Summarize();
            Assert.Equal(1000, card.FrameCount);
            Assert.Equal(summary.AverageFps, card.AverageFps, 6);
            Assert.Equal(25, card.OnePercentLowFps, 3);
            Assert.Equal(10.3, card.AverageFrameMs, 3);
            Assert.Equal(40, card.MaxFrameMs, 3);
            Assert.Equal(10, card.StutterCount);
            Assert.True(card.IsValid);

            FpsReading now = monitor.ReadCurrent();
            Assert.True(now.HasData);
            Assert.Equal(100, now.Fps, 3);
            Assert.Equal(10, now.FrameTimeMs, 3);
            Assert.Equal(1000 / 19.0, now.OnePercentLow, 3); // the last 10 s hold 3 of the stutters
            Assert.Equal(summary.AverageFps, now.AverageFps, 6);
        }

        [Fact]
        public void TheLiveMonitorKeepsOnlyTheLastSecondsAndGoesStale()
        {
            var monitor = new LiveFpsMonitor("test", false);
            long tick = Stopwatch.Frequency / 100;
            long t = Stopwatch.GetTimestamp() - 3000 * tick - 2 * Stopwatch.Frequency;
            monitor.SetTargetProcess(9);
            for (int i = 0; i <= 1000; i++) Present(monitor, 9, t += 2 * tick); // 20 s at 50 FPS
            for (int i = 0; i < 1000; i++) Present(monitor, 9, t += tick); // 10 s at 100 FPS
            Assert.InRange(monitor.GetSummary().AverageFps, 99.8, 100.0);
            Assert.False(monitor.ReadCurrent().HasData); // the last frame is 2 s old

            monitor.SetTargetProcess(10); // another game starts afresh
            Assert.Equal(0, monitor.GetSummary().FrameCount);
        }

        [Fact]
        public void FpsProofIsSavedLoadedAndDeleted()
        {
            using (new TestFolder())
            {
                var before = new ScoreCard { Mode = "before", GameName = "Cyber\tpunk", Recorded = new DateTime(2025, 3, 1, 20, 15, 0, DateTimeKind.Local), Seconds = 60, FrameCount = 8400, AverageFps = 140.04, OnePercentLowFps = 95.5, PointOnePercentLowFps = 80.25, AverageFrameMs = 7.141, MaxFrameMs = 41.5, StutterCount = 3 };
                BenchmarkRunner.SaveProof(before);
                BenchmarkRunner.SaveProof(new ScoreCard { Mode = "after", FrameCount = 5, AverageFps = 150 }); // too few frames: not kept
                BenchmarkRunner.SaveProof(new ScoreCard { Mode = "after", FrameCount = 9000, AverageFps = 150, OnePercentLowFps = 110 });

                Tuple<ScoreCard, ScoreCard> proofs = BenchmarkRunner.LoadProofs();
                Assert.Equal("Cyber punk", proofs.Item1.GameName);
                Assert.Equal(before.Recorded, proofs.Item1.Recorded);
                Assert.Equal(new object[] { 60, 8400, 140.04, 95.5, 80.25, 7.14, 41.5, 3 },
                    new object[] { proofs.Item1.Seconds, proofs.Item1.FrameCount, proofs.Item1.AverageFps, proofs.Item1.OnePercentLowFps, proofs.Item1.PointOnePercentLowFps, proofs.Item1.AverageFrameMs, proofs.Item1.MaxFrameMs, proofs.Item1.StutterCount });
                Assert.Equal(9000, proofs.Item2.FrameCount);
                Assert.Equal(110, proofs.Item2.OnePercentLowFps);

                BenchmarkRunner.DeleteProof();
                proofs = BenchmarkRunner.LoadProofs();
                Assert.Null(proofs.Item1);
                Assert.Null(proofs.Item2);
            }
        }

        [Fact]
        public void TheProofCardIsAPngOfTheBeforeAfterPair()
        {
            using (var folder = new TestFolder())
            {
                var before = new ScoreCard { Mode = "before", GameName = "Fortnite", FrameCount = 6000, Seconds = 60, AverageFps = 100, OnePercentLowFps = 60, PointOnePercentLowFps = 45, AverageFrameMs = 10, StutterCount = 4 };
                var after = new ScoreCard { Mode = "after", GameName = "Fortnite", FrameCount = 7200, Seconds = 60, AverageFps = 120, OnePercentLowFps = 80, PointOnePercentLowFps = 66, AverageFrameMs = 8.3, StutterCount = 1 };
                var profile = new SystemProfile { CpuName = "AMD Ryzen 7 7800X3D", TotalRamBytes = 32L << 30, RamConfiguredMhz = 6000 };
                string path = Path.Combine(folder.Path, "proof.png");

                Assert.Equal(path, ReportRenderer.RenderReport(profile, before, after, path));

                byte[] bytes = File.ReadAllBytes(path);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
                using (var image = new Bitmap(path))
                {
                    Assert.Equal(new Size(1080, 560), image.Size);
                    Assert.Equal(Color.FromArgb(9, 9, 11).ToArgb(), image.GetPixel(5, 5).ToArgb());
                    Assert.Equal(Color.FromArgb(17, 17, 20).ToArgb(), image.GetPixel(50, 400).ToArgb()); // a panel
                }
            }
        }

        [Fact]
        public void TheDpcBaselineIsReadBackAsWritten()
        {
            using (new TestFolder())
            {
                Assert.Null(BenchmarkHistory.LoadHistory());
                var probe = new BenchmarkResult
                {
                    Completed = true, Timestamp = new DateTime(2025, 3, 1, 21, 0, 0, DateTimeKind.Local), DurationSeconds = 20, TimerMs = 0.5, TimerMinMs = 15.625,
                    MedianLatency = 80.5, P99Latency = 1150.25, MaxLatency = 3100, SpikeCount = 4, DpcPercent = 0.85, PeakDpcPercent = 2.75, InterruptPercent = 0.42,
                    BackgroundCpuPercent = 3.5, ThrottlePercent = 12
                };
                BenchmarkHistory.SaveHistory(probe);

                BenchmarkResult loaded = BenchmarkHistory.LoadHistory();
                Assert.Equal(new object[] { probe.Timestamp, 20, 0.5, 15.625, 80.5, 1150.25, 3100.0, 4, 0.85, 2.75, 0.42, 3.5, 12.0 },
                    new object[] { loaded.Timestamp, loaded.DurationSeconds, loaded.TimerMs, loaded.TimerMinMs, loaded.MedianLatency, loaded.P99Latency, loaded.MaxLatency,
                        loaded.SpikeCount, loaded.DpcPercent, loaded.PeakDpcPercent, loaded.InterruptPercent, loaded.BackgroundCpuPercent, loaded.ThrottlePercent });
                Assert.StartsWith("Clean", loaded.Summary); // DPC under 1 % and p99 under 1.2 ms
            }
        }
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }

        [Fact]
        public void SessionReportAndAdviceComeFromTheSamples()
        {
            using (var folder = new TestFolder())
            {
                string[] names = { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "APPDATA", "LOCALAPPDATA" };
                string[] old = names.Select(Environment.GetEnvironmentVariable).ToArray();
                foreach (string name in names) Environment.SetEnvironmentVariable(name, Path.Combine(folder.Path, "apps"));
                try
                {
                    ActivitySummary.Save(new SessionReport { HasFps = true, Label = "Fortnite", AverageFps = 80, OnePercentLowFps = 20, MaxGpuHotspot = 90 });
                    var monitor = new SessionMonitor();
                    SetField(monitor, "activeSeconds", 60.0);
                    List<SessionSample> samples = Field<List<SessionSample>>(monitor, "samples");
                    for (int i = 0; i < 20; i++)
                    {
                        samples.Add(new SessionSample
                        {
                            TimerOvershootUs = i == 7 ? 3000 : 200, TimerMs = 1.0, CpuPercent = 50, DpcInterruptPercent = 2, BackgroundCpuPercent = 40, HardFaultRate = 5,
                            IsUnderLoad = true, HasGpuData = true, GpuClockMhz = 2500, GpuHotspot = 96, GpuLoad = 97, RamUsedMb = 14000, RamAvailableMb = 900, RamLoadPercent = 85
                        });
                    }
                    Field<Dictionary<string, int>>(monitor, "titleSampleCounts")["Fortnite"] = 20;
                    Field<Dictionary<string, BackgroundProcess>>(monitor, "backgroundProcesses")["chrome"] = new BackgroundProcess { Name = "chrome", CpuSeconds = 6, MemoryMb = 900, SampleCount = 5 };
                    LiveFpsMonitor fps = Field<LiveFpsMonitor>(monitor, "fpsMonitor");
                    long tick = Stopwatch.Frequency / 100, t = 0;
                    fps.SetTargetProcess(42);
                    Present(fps, 42, t += tick);
                    for (int i = 0; i < 510; i++) Present(fps, 42, t += i < 10 ? 4 * tick : tick);

                    var report = (SessionReport)typeof(SessionMonitor).GetMethod("BuildReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(monitor, null);

                    Assert.Equal("Fortnite", report.Label);
                    Assert.Equal(510, report.FrameCount);
                    Assert.Equal(1000 / (5400 / 510.0), report.AverageFps, 3);
                    Assert.Equal(25, report.OnePercentLowFps, 3);
                    Assert.Equal(3000, report.P99OvershootUs);
                    Assert.Equal(40, report.BackgroundCpuPercent);
                    Assert.True(report.GpuTooHot); // GPU hotspot at 96 °C
                    Assert.StartsWith("GPU-bound", report.Caption);
                    Assert.Equal(100 - 18 - 5 - 12 - 14, report.Score); // frame pacing, stutters, hot GPU, latency spikes
                    Assert.Equal("vs last run: +18.1 % avg FPS · +25.0 % 1% low · +6 °C GPU hotspot", report.Summary);

                    var profile = new SystemProfile { CpuName = "AMD Ryzen 7 7800X3D 8-Core Processor", CpuCoreCount = 8, CpuThreadCount = 16, TotalRamBytes = 32L << 30, Gpus = { new GpuInfo { Name = "NVIDIA GeForce RTX 4070" } } };
                    var tweaks = new List<ComponentStatus>
                    {
                        new ComponentStatus { Name = Resources2.Strings.TU(), Description = "Games scheduled first", Category = "CPU", Explanation = "MMCSS" },
                        new ComponentStatus { Name = Resources2.Strings.Tw(), Description = "Kernel kept in RAM", Category = "RAM/SSD", IsVisible = false }
                    };
                    var boost = (BoostController)FormatterServices.GetUninitializedObject(typeof(BoostController));
                    SessionMonitor.BuildAdvice(report, profile, tweaks, boost);

                    Assert.Equal("standby", report.Recommendations[0].Fix); // little free RAM, 14 GB used: the high-priority row comes first
                    Assert.Equal(RowKind.High, report.Recommendations[0].Priority);
                    Assert.Contains(report.Recommendations, recommendation => recommendation.Fix == "timer");
                    Assert.Contains(report.Recommendations, recommendation => recommendation.Fix == "background" && recommendation.Reason.Contains("chrome (900 MB)"));
                    Recommendation scheduling = report.Recommendations.Single(recommendation => recommendation.TweakName == Resources2.Strings.TU());
                    Assert.Equal("tweak", scheduling.Fix);
                    Assert.Contains("40 %", scheduling.Reason);
                    Assert.Equal("watch", report.TweakAudit.Single(note => note.TweakName == Resources2.Strings.Tw()).Verdict);
                    Assert.Equal("Needs 16 GB of RAM or more.", report.TweakAudit.Single(note => note.TweakName == Resources2.Strings.Tw()).Reason);

                    SessionMonitor.AppendToLog(report);
                    Assert.Contains("| Fortnite | 60 s | score 51 |", SessionMonitor.ReadRecentLog().Single());
                }
                finally
                {
                    for (int i = 0; i < names.Length; i++) Environment.SetEnvironmentVariable(names[i], old[i]);
                }
            }
        }

        [Fact]
        public void AdviceIsBuiltWithoutAHardwareProfile()
        {
            using (new TestFolder())
            {
                var report = new SessionReport { CpuThrottled = true };
                var boost = (BoostController)FormatterServices.GetUninitializedObject(typeof(BoostController));
                SessionMonitor.BuildAdvice(report, null, new List<ComponentStatus>(), boost);
                Assert.Contains(report.Recommendations, recommendation => recommendation.Title == "CPU is throttling: check cooling");
            }
        }

        [Fact]
        public void RestartDuringTheGameWaitLeavesOneWorker()
        {
            using (new TestFolder())
            {
                var monitor = new SessionMonitor();
                var game = new ScanResult { DisplayName = "Nova Strike", FilePath = "novastrike-not-running.exe" };
                monitor.Start(TimeSpan.FromSeconds(6), null, game, true);
                Thread first = Field<Thread>(monitor, "worker");
                monitor.Stop();
                monitor.Start(TimeSpan.FromSeconds(6), null, game, true); // both runs wait for the game: no Windows call, no ping
                Assert.False(first.IsAlive); // the stopped worker has ended: it cannot run the session a second time
                monitor.Stop();
                Field<Thread>(monitor, "worker").Join();
            }
        }
    }
}
