using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Acceleration;
using App.Data;
using Microsoft.Win32;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class CoreTests
    {
        private static readonly string Key = "HKCU\\Software\\ZenithTests-" + Guid.NewGuid().ToString("N") + "\\Core";

        [Fact]
        public void WriteWithBackupThenRestorePutsBackTheOldValueOrRemovesANewOne()
        {
            using (new TestFolder())
            using (new CreatedKeys(Key))
            {
                RegistryHelper.WriteValue(Key, "Kept", "old", RegistryValueKind.String);
                RegistryHelper.WriteValueWithBackup(Key, "Kept", 7, RegistryValueKind.DWord);
                RegistryHelper.WriteValueWithBackup(Key, "Kept", 8, RegistryValueKind.DWord);
                RegistryHelper.WriteValueWithBackup(Key, "New", new byte[] { 1, 2 }, RegistryValueKind.Binary);
                Assert.Equal(8L, RegistryHelper.ReadLongValue(Key, "Kept"));

                RegistryHelper.RestoreValue(Key, "Kept");
                RegistryHelper.RestoreValue(Key, "New");

                Assert.Equal("old", RegistryHelper.ReadString(Key, "Kept"));
                Assert.Null(RegistryHelper.ReadValue(Key, "New"));
                Assert.Equal(0, KeyValueStore.Count);
            }
        }

        [Fact]
        public void KeyValueStoreKeepsTheFirstValueAcrossReloads()
        {
            using (var folder = new TestFolder())
            {
                KeyValueStore.AddIfMissing("reg|a\tb", "first\nline");
                KeyValueStore.AddIfMissing("reg|a\tb", "second");
                StorageLocation.DataFolder = Path.Combine(folder.Path, "other");
                Assert.False(KeyValueStore.Contains("reg|a\tb"));
                StorageLocation.DataFolder = Path.Combine(folder.Path, "data");
                Assert.Equal("first\nline", KeyValueStore.Get("reg|a\tb"));
                Assert.Equal(new[] { "reg|a\tb" }, KeyValueStore.FindKeys("REG|").ToArray());
            }
        }

        [Fact]
        public void KeyValueStoreLockedAtLoadIsReadAgainAndNotOverwritten()
        {
            using (var folder = new TestFolder())
            {
                KeyValueStore.AddIfMissing("reg|kept", "old");
                StorageLocation.DataFolder = Path.Combine(folder.Path, "other");
                KeyValueStore.FindKeys("");
                StorageLocation.DataFolder = Path.Combine(folder.Path, "data");
                using (File.Open(StorageLocation.ResolvePath("backup.dat"), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) // another program holds it
                    KeyValueStore.FindKeys("");

                KeyValueStore.AddIfMissing("reg|new", "value");
                Assert.Equal("old", KeyValueStore.Get("reg|kept"));
                Assert.Equal(2, File.ReadAllLines(StorageLocation.ResolvePath("backup.dat")).Length);
            }
        }

        [Fact]
        public void AudioTweaksApplyAndRevert()
        {
            const string tasks = "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Multimedia\\SystemProfile\\Tasks\\";
            using (new TestFolder())
            using (new CreatedKeys("HKCU\\Software\\Microsoft\\Multimedia\\Audio", tasks + "Audio", tasks + "Pro Audio"))
            {
                const string audio = "HKCU\\Software\\Microsoft\\Multimedia\\Audio";
                object before = RegistryHelper.ReadValue(audio, "SystemResponsiveness");
                AudioRegistry.ApplyAudioTweaks();
                Assert.Equal(3L, RegistryHelper.ReadLongValue(audio, "SystemResponsiveness"));
                Assert.True(KeyValueStore.Contains(Resources2.Strings.aSk()));

                AudioRegistry.ResetAudioTweaks();
                Assert.Equal(before, RegistryHelper.ReadValue(audio, "SystemResponsiveness"));
                Assert.False(KeyValueStore.Contains(Resources2.Strings.aSk()));
            }
        }

        [Fact]
        public void SoundsAreValidWavesAndTheSwitchPersists()
        {
            using (new TestFolder())
            {
                var chime = (byte[])typeof(SoundPlayer).GetMethod("CreateSuccessChime", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(chime, 0, 4));
                Assert.Equal("WAVE", System.Text.Encoding.ASCII.GetString(chime, 8, 4));
                Assert.Equal(chime.Length - 8, BitConverter.ToInt32(chime, 4));

                SoundPlayer.PersistEnabled(false);
                SoundPlayer.ReleaseBuffers();
                SoundPlayer.Enabled = true;
                SoundPlayer.Initialize();
                Assert.False(SoundPlayer.Enabled);
                SoundPlayer.PersistEnabled(true);
                SoundPlayer.Play(LogLevel.Click);
            }
        }

        [Fact]
        public void ProcessSamplerFindsThisBusyProcess()
        {
            string self = Process.GetCurrentProcess().ProcessName;
            bool stop = false;
            var spin = new Thread(() => { while (!Volatile.Read(ref stop)) { } }) { IsBackground = true };
            spin.Start();
            try
            {
                ProcessSampler.GetTopProcesses(0);
                Thread.Sleep(400);
                var top = ProcessSampler.GetTopProcesses(0);
                ProcessUsage usage = top.FirstOrDefault(p => p.Name.StartsWith(self, StringComparison.OrdinalIgnoreCase));
                Assert.NotNull(usage);
                Assert.True(usage.CpuPercent > 0);
                Assert.True(usage.MemoryMb > 0);
            }
            finally { Volatile.Write(ref stop, true); }
        }
    }
}
