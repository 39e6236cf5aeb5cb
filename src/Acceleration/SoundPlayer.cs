/*
 * Builds short UI sound effects in code as mono 16-bit 44.1 kHz WAV byte arrays, pins them in
 * memory and plays them through the Windows PlaySound API straight from memory, asynchronously.
 * Initialize creates one to three variants per sound kind and stores their pinned handles; Play
 * rotates through those variants, and the first Play triggers Initialize if needed. ReleaseBuffers
 * stops playback before unpinning, because an asynchronous PlaySound keeps reading the buffer it
 * was given. A marker file turns sound off across runs: Initialize reads it and PersistEnabled
 * writes it. SoundEntry at the end is a separate plain data holder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Acceleration
{
    /// <summary>Synthesized UI sound — pinned in-memory WAVs, one PlaySound at a time.</summary>
    public static class SoundPlayer
    {
        // ── audio format ─────────────────────────────────
        private const int SampleRate = 44100;
        /// <summary>
        /// Flags for PlaySound: return at once instead of blocking, play no default sound when the
        /// data can't be played, and treat the first argument as a pointer to an in-memory WAV
        /// image.
        /// </summary>
        private const uint SndAsync = 0x0001u;
        private const uint SndNoDefault = 0x0002u;
        private const uint SndMemory = 0x0004u;
        /// <summary>
        /// Guards Initialize and ReleaseBuffers against each other, so the buffers aren't rebuilt
        /// and freed at the same moment.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Each array entry pins one whole WAV (header plus samples) for as long as the program
        /// keeps it. This keeps the address passed to PlaySound fixed while asynchronous playback
        /// reads from it.
        /// </summary>
        private static readonly Dictionary<LogLevel, GCHandle[]> Buffers = new Dictionary<LogLevel, GCHandle[]>();
        /// <summary>
        /// Index of the next variant to play for each sound kind. Register resets it to 0.
        /// </summary>
        private static readonly Dictionary<LogLevel, int> NextVariant = new Dictionary<LogLevel, int>();
        private static bool initialized;
        private static bool enabled = true; // default on; PersistEnabled overrides
        /// <summary>
        /// Time of the last sound that passed the guard in Play, whatever its kind. This also lets
        /// a preceding toggle or chime hold back a following click.
        /// </summary>
        private static long lastPlayTick;

        [DllImport("winmm.dll", EntryPoint = "PlaySoundW", CharSet = CharSet.Unicode)]
        private static extern bool PlaySound(IntPtr sound, IntPtr module, uint flags);

        public static bool Enabled { get { return enabled; } set { enabled = value; } }

        public static void Initialize()
        {
            lock (SyncRoot)
            {
                // The flag is set before generating, so a failure inside the try blocks is not
                // retried on every Play.
                if (initialized) return;
                initialized = true;
                try
                {
                    // A marker file in the data folder turns sound off. Any error in resolving or
                    // checking the path leaves enabled at its current value.
                    if (File.Exists(global::App.Data.StorageLocation.ResolvePath(Resources2.Strings.akF())))
                        enabled = false;
                }
                catch { }
                try
                {
                    // Each variant gets a slightly different pitch factor and noise seed. The
                    // rotation in Play then avoids repeating the exact same waveform.
                    Register(LogLevel.Click, new[] { CreateClick(0.985, 11), CreateClick(1.000, 29), CreateClick(1.016, 47) });
                    Register(LogLevel.Select, new[] { CreateTap(0.984, 71), CreateTap(1.000, 97), CreateTap(1.017, 131) });
                    Register(LogLevel.ToggleOn, new[] { CreateRiseTone(1.000, 157), CreateRiseTone(1.010, 173) });
                    Register(LogLevel.ToggleOff, new[] { CreateFallTone(1.000, 193), CreateFallTone(0.990, 211) });
                    Register(LogLevel.Success, new[] { CreateSuccessChime() });
                    Register(LogLevel.Error, new[] { CreateErrorTone() });
                }
                catch { }
            }
        }

        /// <summary>Persists the play preference as a marker file in the data folder.</summary>
        public static void PersistEnabled(bool value)
        {
            // The in-memory flag changes first, so it takes effect for this run even if writing or
            // deleting the marker fails.
            enabled = value;
            try
            {
                Directory.CreateDirectory(global::App.Data.StorageLocation.DataFolder);
                string markerPath = global::App.Data.StorageLocation.ResolvePath(Resources2.Strings.akF());
                if (value)
                {
                    if (File.Exists(markerPath)) File.Delete(markerPath);
                }
                else
                {
                    // Writing the marker when sound is turned off matches the File.Exists check in
                    // Initialize. Turning sound on deletes the marker instead.
                    File.WriteAllText(markerPath, Resources2.Strings.Q());
                }
            }
            catch { }
        }

        public static void Play(LogLevel sound)
        {
            if (!initialized) Initialize();
            if (!enabled) return;
            // Environment.TickCount counts milliseconds, so a Click or Select less than 30 ms
            // after the last played sound is dropped.
            long now = Environment.TickCount;
            if (sound == LogLevel.Click || sound == LogLevel.Select)
            {
                if (Math.Abs(now - lastPlayTick) < 30) return; // 30 ms rapid-click guard
            }
            lastPlayTick = now;
            try
            {
                GCHandle[] handles;
                if (Buffers.TryGetValue(sound, out handles) && handles != null && handles.Length > 0)
                {
                    int index = 0;
                    if (handles.Length > 1)
                    {
                        int next;
                        NextVariant.TryGetValue(sound, out next);
                        // Rotation example with three handles: NextVariant goes 0, 1, 2, 0, and
                        // the handles played are 0, 1, 2, 0. Kinds with a single variant always
                        // use index 0 and leave NextVariant alone.
                        index = next % handles.Length;
                        NextVariant[sound] = (next + 1) % handles.Length;
                    }
                    GCHandle handle = handles[index];
                    // PlaySound is given the pinned array's address. A new asynchronous call
                    // replaces whatever sound is still playing.
                    if (handle.IsAllocated)
                        PlaySound(handle.AddrOfPinnedObject(), IntPtr.Zero, SndNoDefault | SndAsync | SndMemory);
                }
            }
            catch { }
        }

        public static void ReleaseBuffers()
        {
            lock (SyncRoot)
            {
                // A null sound pointer stops any playback in progress. This has to come before the
                // handles are freed, or playback could read memory that is no longer pinned.
                try { PlaySound(IntPtr.Zero, IntPtr.Zero, 0); } catch { }
                foreach (KeyValuePair<LogLevel, GCHandle[]> entry in Buffers)
                {
                    if (entry.Value == null) continue;
                    for (int i = 0; i < entry.Value.Length; i++)
                    {
                        try { if (entry.Value[i].IsAllocated) entry.Value[i].Free(); } catch { }
                    }
                }
                Buffers.Clear();
                NextVariant.Clear();
                // Clearing the flag makes the next Play rebuild every buffer and read the marker
                // file again.
                initialized = false;
            }
        }

        private static void Register(LogLevel sound, byte[][] waves)
        {
            if (waves == null || waves.Length == 0) return;
            List<GCHandle> handles = new List<GCHandle>(waves.Length);
            for (int i = 0; i < waves.Length; i++)
            {
                // 44 bytes is the size of the header ToWav writes, so shorter arrays can't hold
                // any samples. A sound kind whose variants are all rejected gets no entry, and
                // Play then stays silent for it.
                if (waves[i] == null || waves[i].Length < 44) continue;
                handles.Add(GCHandle.Alloc(waves[i], GCHandleType.Pinned));
            }
            if (handles.Count > 0)
            {
                Buffers[sound] = handles.ToArray();
                NextVariant[sound] = 0;
            }
        }

        private static double NextNoise(ref uint state)
        {
            // Linear congruential step on a 32-bit state, which wraps modulo 2^32. Callers pass
            // their seed by ref, so each call moves that sequence forward.
            state = state * 1664525u + 1013904223u;
            // The top 24 bits give 0 to 16777215. Dividing by 2^23 gives 0 to just under 2, and
            // subtracting 1 maps that to the range -1 up to just under 1.
            return (state >> 8) / 8388608.0 - 1.0;
        }

        /// <summary>
        /// One-pole low-pass filter applied in place, starting from 0. Example for cutoff 4200 Hz:
        /// dt ≈ 22.68 µs and rc ≈ 37.89 µs, so alpha ≈ 0.374, and each output moves 37.4% of the
        /// way toward its input.
        /// </summary>
        private static void LowPass(double[] samples, double cutoff)
        {
            double dt = 1.0 / SampleRate;
            double rc = 1.0 / (2.0 * Math.PI * cutoff);
            double alpha = dt / (rc + dt);
            double value = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                value += alpha * (samples[i] - value);
                samples[i] = value;
            }
        }

        private static byte[] CreateClick(double pitch, uint seed)
        {
            // 44100 × 0.018 = 793.8, which truncates to 793 samples, about 18 ms.
            int count = (int)(SampleRate * 0.018);
            double[] samples = new double[count];
            double phase = 0, noise = 0, previous = 0;
            for (int i = 0; i < count; i++)
            {
                double t = i / (double)SampleRate;
                double progress = i / (double)count;
                double raw = NextNoise(ref seed);
                // Smooths the white noise with a one-pole filter. The next two lines subtract 82%
                // of the previous smoothed value, a leaky difference that keeps the brighter part
                // of the noise.
                noise += 0.3 * (raw - noise);
                double highPassed = noise - previous;
                previous = noise * 0.82;
                double noiseEnvelope = Math.Exp(-t * 1150.0);
                // The tone sweeps down from 245 × pitch at the start toward 115 × pitch at the
                // end. The 0.55 exponent makes most of the drop happen early.
                double frequency = (245.0 - 130.0 * Math.Pow(progress, 0.55)) * pitch;
                phase += 2.0 * Math.PI * frequency / SampleRate;
                // A quarter-sine ramp over 0.8 ms (about 35 samples) avoids a hard start. After
                // that, the exponential decay shapes the tone.
                double toneEnvelope = Math.Sin(Math.Min(1.0, t / 0.0008) * Math.PI * 0.5) * Math.Exp(-t * 240.0);
                samples[i] = (highPassed * noiseEnvelope * 0.42 + Math.Sin(phase) * toneEnvelope * 0.58) * 0.135;
            }
            LowPass(samples, 4200.0);
            return ToWav(samples);
        }

        private static byte[] CreateTap(double pitch, uint seed)
        {
            // 44100 × 0.025 = 1102.5, which truncates to 1102 samples.
            int count = (int)(SampleRate * 0.025);
            double[] samples = new double[count];
            double phase = 0, overtonePhase = 0, noise = 0, previous = 0;
            for (int i = 0; i < count; i++)
            {
                double t = i / (double)SampleRate;
                double progress = i / (double)count;
                double raw = NextNoise(ref seed);
                noise += 0.34 * (raw - noise);
                double highPassed = noise - previous;
                previous = noise * 0.78;
                double noiseEnvelope = Math.Exp(-t * 820.0);
                double frequency = (295.0 - 175.0 * Math.Pow(progress, 0.5)) * pitch;
                phase += 2.0 * Math.PI * frequency / SampleRate;
                double toneEnvelope = Math.Sin(Math.Min(1.0, t / 0.0010) * Math.PI * 0.5) * Math.Exp(-t * 165.0);
                // A quieter overtone slides linearly from 1120 × pitch down to 880 × pitch and
                // fades faster than the main tone.
                double overtoneFrequency = (1120.0 - 240.0 * progress) * pitch;
                overtonePhase += 2.0 * Math.PI * overtoneFrequency / SampleRate;
                double overtoneEnvelope = Math.Exp(-t * 460.0);
                double mix = highPassed * noiseEnvelope * 0.36 + (Math.Sin(phase) * 0.85 + Math.Sin(phase * 2.0) * 0.15) * toneEnvelope * 0.62 + Math.Sin(overtonePhase) * overtoneEnvelope * 0.14;
                samples[i] = mix * 0.165;
            }
            LowPass(samples, 4600.0);
            return ToWav(samples);
        }

        private static byte[] CreateRiseTone(double pitch, uint seed)
        {
            // 2293 samples, about 52 ms. The first 9 ms (about 397 samples) hold only the
            // noise-and-thump attack.
            int count = (int)(SampleRate * 0.052);
            double[] samples = new double[count];
            double thumpPhase = 0, tonePhase = 0, noise = 0, previous = 0;
            for (int i = 0; i < count; i++)
            {
                double t = i / (double)SampleRate;
                double raw = NextNoise(ref seed);
                noise += 0.32 * (raw - noise);
                double highPassed = noise - previous;
                previous = noise * 0.80;
                thumpPhase += 2.0 * Math.PI * (260.0 * pitch) / SampleRate;
                double attack = highPassed * Math.Exp(-t * 950.0) * 0.40
                          + Math.Sin(thumpPhase) * Math.Exp(-t * 280.0) * 0.35;
                double tone = 0;
                double toneTime = t - 0.009;
                if (toneTime > 0)
                {
                    // glide rises from 0 toward 1, reaching about 63% roughly 10.5 ms after the
                    // tone starts. The pitch therefore climbs from 659.25 toward 987.77 times the
                    // pitch factor.
                    double glide = 1.0 - Math.Exp(-toneTime * 95.0);
                    double frequency = (659.25 + 328.52 * glide) * pitch;
                    tonePhase += 2.0 * Math.PI * frequency / SampleRate;
                    double fadeIn = Math.Sin(Math.Min(1.0, toneTime / 0.0030) * Math.PI * 0.5);
                    double envelope = fadeIn * Math.Exp(-toneTime * 72.0);
                    // The second harmonic decays faster than the fundamental, so the tone gets
                    // purer as it rings.
                    tone = (Math.Sin(tonePhase) * 0.88 + Math.Sin(tonePhase * 2.0) * 0.12 * Math.Exp(-toneTime * 120.0)) * envelope * 0.72;
                }
                samples[i] = (attack + tone) * 0.155;
            }
            LowPass(samples, 2800.0);
            return ToWav(samples);
        }

        private static byte[] CreateFallTone(double pitch, uint seed)
        {
            // 1852 samples, about 42 ms. The tone starts after 7 ms.
            int count = (int)(SampleRate * 0.042);
            double[] samples = new double[count];
            double thumpPhase = 0, tonePhase = 0, noise = 0, previous = 0;
            for (int i = 0; i < count; i++)
            {
                double t = i / (double)SampleRate;
                double raw = NextNoise(ref seed);
                noise += 0.28 * (raw - noise);
                double highPassed = noise - previous;
                previous = noise * 0.82;
                thumpPhase += 2.0 * Math.PI * (200.0 * pitch) / SampleRate;
                double attack = highPassed * Math.Exp(-t * 1050.0) * 0.32
                          + Math.Sin(thumpPhase) * Math.Exp(-t * 300.0) * 0.32;
                double tone = 0;
                double toneTime = t - 0.007;
                if (toneTime > 0)
                {
                    double glide = 1.0 - Math.Exp(-toneTime * 100.0);
                    // Mirrors the rise tone in the other direction: the pitch glides from 493.88
                    // down toward 329.63 times the pitch factor.
                    double frequency = (493.88 - 164.25 * glide) * pitch;
                    tonePhase += 2.0 * Math.PI * frequency / SampleRate;
                    double fadeIn = Math.Sin(Math.Min(1.0, toneTime / 0.0025) * Math.PI * 0.5);
                    double envelope = fadeIn * Math.Exp(-toneTime * 88.0);
                    tone = (Math.Sin(tonePhase) * 0.9 + Math.Sin(tonePhase * 2.0) * 0.1) * envelope * 0.65;
                }
                samples[i] = (attack + tone) * 0.135;
            }
            LowPass(samples, 2400.0);
            return ToWav(samples);
        }

        private static byte[] CreateSuccessChime()
        {
            // 10804 samples, about 245 ms. The four notes enter at 0, 8, 56 and 66 ms and are
            // added into the same buffer.
            int count = (int)(SampleRate * 0.245);
            double[] samples = new double[count];
            double[] frequencies = { 523.25, 783.99, 659.25, 987.77 };
            double[] offsets = { 0.000, 0.008, 0.056, 0.066 };
            double[] levels = { 0.300, 0.220, 0.260, 0.220 };
            double[] decays = { 15.0, 18.0, 14.5, 16.5 };
            for (int note = 0; note < frequencies.Length; note++)
            {
                double frequency = frequencies[note], offset = offsets[note], level = levels[note], decay = decays[note];
                for (int i = 0; i < count; i++)
                {
                    // Each note uses a fixed frequency, so its sine is computed from absolute time
                    // instead of a running phase. Samples before the note's offset are skipped.
                    double t = i / (double)SampleRate - offset;
                    if (t < 0) continue;
                    double fadeIn = Math.Sin(Math.Min(1.0, t / 0.006) * Math.PI * 0.5);
                    double envelope = fadeIn * Math.Exp(-t * decay);
                    // The octave above decays quickly at rate 32, while the octave below stays for
                    // the note's whole decay.
                    double wave = Math.Sin(2.0 * Math.PI * frequency * t) * 0.84
                              + Math.Sin(2.0 * Math.PI * frequency * 2.0 * t) * 0.10 * Math.Exp(-t * 32.0)
                              + Math.Sin(2.0 * Math.PI * frequency * 0.5 * t) * 0.12;
                    samples[i] += wave * envelope * level;
                }
            }
            // Scaling after all four notes are summed keeps the peaks of overlapping notes small
            // before ToWav's soft clip.
            for (int i = 0; i < count; i++) samples[i] *= 0.20;
            LowPass(samples, 2400.0);
            return ToWav(samples);
        }

        private static byte[] CreateErrorTone()
        {
            // 5071 samples, about 115 ms. The second, lower note starts at 48 ms.
            int count = (int)(SampleRate * 0.115);
            double[] samples = new double[count];
            double[] frequencies = { 205.0, 152.0 };
            double[] offsets = { 0.000, 0.048 };
            // One seed is shared by both notes, so the second note's noise continues the same
            // sequence. The smoothed noise value, however, starts again from 0 for each note.
            uint seed = 313u;
            for (int note = 0; note < frequencies.Length; note++)
            {
                double frequency = frequencies[note], offset = offsets[note];
                double noise = 0;
                for (int i = 0; i < count; i++)
                {
                    double t = i / (double)SampleRate - offset;
                    if (t < 0) continue;
                    double raw = NextNoise(ref seed);
                    noise += 0.22 * (raw - noise);
                    double fadeIn = Math.Sin(Math.Min(1.0, t / 0.002) * Math.PI * 0.5);
                    // Adds a fifth above (1.5 × frequency) at low level to the fundamental.
                    double tone = (Math.Sin(2.0 * Math.PI * frequency * t) * 0.88 + Math.Sin(2.0 * Math.PI * frequency * 1.5 * t) * 0.12)
                        * fadeIn * Math.Exp(-t * 58.0);
                    // The noise burst decays at rate 700, so only the first few milliseconds of
                    // each note carry it.
                    double burst = noise * Math.Exp(-t * 700.0) * 0.24;
                    samples[i] += (tone + burst) * 0.16;
                }
            }
            LowPass(samples, 1800.0);
            return ToWav(samples);
        }

        /// <summary>Raw float mix → short fade-out on the tail + tanh soft clip + PCM16 RIFF bytes.</summary>
        private static byte[] ToWav(double[] samples)
        {
            int count = samples.Length;
            // The tail fade lasts the smaller of a quarter of the sound and 132 samples (3 ms).
            // For the 793-sample click that is 132, since 793 / 4 is 198.
            int fadeLength = Math.Min(count / 4, (int)(SampleRate * 0.003));
            for (int i = 0; i < fadeLength; i++)
            {
                double gain = 0.5 * (1.0 - Math.Cos(Math.PI * i / fadeLength));
                // A raised-cosine gain that runs backward from the end: the last sample gets 0 and
                // the gain rises toward 1 at the start of the fade.
                samples[count - 1 - i] *= gain;
            }

            int dataLength = count * 2;
            using (MemoryStream stream = new MemoryStream(44 + dataLength))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // RIFF chunk size is the file length minus 8: the 36 bytes of header after this
                // field plus the sample data.
                writer.Write(36 + dataLength);
                writer.Write(Encoding.ASCII.GetBytes("WAVE"));
                writer.Write(Encoding.ASCII.GetBytes("fmt "));
                writer.Write(16);
                // PCM format 1, one channel, 44100 Hz, byte rate 88200, block align 2 and 16 bits
                // per sample. These give the 44-byte header that Register expects.
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(SampleRate);
                writer.Write(SampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(dataLength);
                for (int i = 0; i < count; i++)
                {
                    // tanh keeps values strictly between -1 and 1 and rounds off peaks softly. The
                    // clamps below only guard the integer conversion.
                    double clipped = Math.Tanh(samples[i]);
                    int value = (int)Math.Round(clipped * 32767.0);
                    if (value > 32767) value = 32767;
                    if (value < -32768) value = -32768;
                    writer.Write((short)value);
                }
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// Plain container with four public fields and no behaviour of its own.
    /// </summary>
    public class SoundEntry
    {
        public string Title;
        public string Description;
        public string Category;
        public int Priority;
    }
}
