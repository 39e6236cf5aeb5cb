using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Acceleration;
using App.Data;

namespace Zenith
{
    /// <summary>The network test: latency, jitter and loss to the target host, the first hops on the way and the DNS
    /// server; a grade, and the network tweaks it recommends.</summary>
    public static class NetTester
    {
        private const int Probes = 20;
        private const int TimeoutMs = 1000;
        private const int IntervalMs = 100;

        /// <summary>The kind of connection ("Ethernet", "Wi-Fi"), the adapter's name, its link speed and whether it is wireless.</summary>
        public static void GetNetworkInfo(NetworkAdapter adapter, out string type, out string connection, out string mediaText, out bool isWifi)
        {
            isWifi = adapter != null && adapter.IsWifi;
            type = adapter == null ? "network" : isWifi ? "Wi-Fi" : "Ethernet";
            connection = adapter == null ? "No network adapter" : !string.IsNullOrEmpty(adapter.Description) ? adapter.Description : !string.IsNullOrEmpty(adapter.ConnectionName) ? adapter.ConnectionName : "Network adapter";
            NetworkInterface nic = FindInterface(adapter);
            mediaText = nic == null || nic.Speed <= 0 ? "" : nic.Speed >= 1000000000L ? (nic.Speed / 1e9).ToString("0.#") + " Gbps" : (nic.Speed / 1e6).ToString("0") + " Mbps";
        }

        public static TuningSnapshot Run(NetworkAdapter adapter, List<ComponentStatus> tweaks, Action<string> progress)
        {
            progress = progress ?? (_ => { });
            string host = NetworkAdapter.TargetHost;
            string type, connection, mediaText;
            bool isWifi;
            GetNetworkInfo(adapter, out type, out connection, out mediaText, out isWifi);
            var result = new TuningSnapshot { Timestamp = DateTime.Now, Host = host, Title = host, ConnectionType = type, AdapterName = connection };
            try
            {
                progress("Measuring latency to " + host + " (" + Probes + " pings) …");
                List<long> times = PingTimes(host, Probes);
                if (times.Count == 0)
                {
                    result.Error = "No reply from " + host + ": the connection is down or a firewall blocks ping.";
                    return result;
                }
                result.PacketsSent = Probes;
                result.PacketsLost = Probes - times.Count;
                result.Latency = times.Average();
                result.Jitter = times.Count < 2 ? 0 : Enumerable.Range(1, times.Count - 1).Average(i => Math.Abs(times[i] - times[i - 1]));
                result.LossPercent = 100.0 * result.PacketsLost / Probes;

                progress("Tracing the first hops to " + host + " …");
                double[] hops = HopLatencies(host);
                result.FirstHopLatency = hops[0];
                result.SecondHopLatency = hops[1];
                result.ThirdHopLatency = hops[2];

                double dnsMs = -1;
                IPAddress dns = FindDnsServer(adapter);
                if (dns != null)
                {
                    progress("Measuring the DNS server " + dns + " …");
                    List<long> dnsTimes = PingTimes(dns.ToString(), 5);
                    dnsMs = dnsTimes.Count == 0 ? 999 : dnsTimes.Average();
                }

                Grade(result, isWifi, dns, dnsMs);
                Recommend(result, tweaks, dnsMs >= 40);
            }
            catch (Exception ex)
            {
                result.Error = "The network test failed: " + ex.Message;
            }
            return result;
        }

        // Score 0-100: latency above 20 ms, jitter above 4 ms and any loss take points off.
        private static void Grade(TuningSnapshot result, bool isWifi, IPAddress dns, double dnsMs)
        {
            double score = 100 - Math.Min(40, Math.Max(0, result.Latency - 20) * 0.5) - Math.Min(30, Math.Max(0, result.Jitter - 4) * 2) - Math.Min(30, result.LossPercent * 10);
            result.Score = Math.Round(Math.Max(0, score));
            result.Points = result.Score / 10;
            result.Grade = result.Score >= 95 ? "A+" : result.Score >= 85 ? "A" : result.Score >= 70 ? "B" : result.Score >= 55 ? "C" : result.Score >= 40 ? "D" : "F";
            result.Verdict = result.Score >= 85 ? "Your connection is ready for online games" : result.Score >= 55 ? "Your connection is playable, with room to improve" : "Your connection will be felt in online games";
            result.Advice = result.LossPercent > 0 ? "Packets were lost on the way: expect rubber-banding and missed hits."
                : result.Jitter >= 10 ? "The ping varies a lot from one packet to the next: expect stutter in fast games."
                : result.Latency >= 60 ? "The round trip is long: the server or your provider's route is far away."
                : "Latency, jitter and loss are all within what competitive games need.";
            result.Findings.Clear();
            result.Findings.Add(result.Title + ": " + result.Latency.ToString("0") + " ms average, " + result.Jitter.ToString("0.0") + " ms jitter over " + Probes + " pings");
            if (dns != null)
                result.Findings.Add(dnsMs >= 999 ? "DNS server " + dns + " did not answer ping" : "DNS server " + dns + ": " + dnsMs.ToString("0") + " ms");
            if (isWifi && (result.Jitter >= 5 || result.LossPercent > 0))
                result.Findings.Add("Wi-Fi adds latency and jitter: a network cable gives the steadiest ping");
            if (result.SecondHopLatency > 20)
                result.Findings.Add("The second hop adds " + result.SecondHopLatency.ToString("0") + " ms: the router or the modem is busy");
        }

        // Pending network tweaks: those the catalogue marks as recommended always; all of them when the grade is below A;
        // the fastest-DNS tweak when the DNS server answers slowly.
        private static void Recommend(TuningSnapshot result, List<ComponentStatus> tweaks, bool slowDns)
        {
            result.RecommendedTweaks.Clear();
            foreach (ComponentStatus tweak in tweaks ?? new List<ComponentStatus>())
            {
                if (!AppPolicy.IsNetTweak(tweak))
                    continue;
                try { tweak.Refresh(); } catch { }
                if (tweak.IsReady || !tweak.IsDetected)
                    continue;
                if (tweak.IsRecommended || result.Score < 85 || (slowDns && tweak.Name == Resources2.Strings.DnsTweakName()))
                    result.RecommendedTweaks.Add(tweak.Name);
            }
            if (result.RecommendedTweaks.Count > 0)
                result.Findings.Add(result.RecommendedTweaks.Count + " network tweak" + (result.RecommendedTweaks.Count == 1 ? "" : "s") + " can lower the ping and the jitter");
        }

        // Round-trip times of the replies.
        private static List<long> PingTimes(string host, int count)
        {
            var times = new List<long>();
            using (var ping = new Ping())
            {
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        PingReply reply = ping.Send(host, TimeoutMs);
                        if (reply != null && reply.Status == IPStatus.Success)
                            times.Add(reply.RoundtripTime);
                    }
                    catch (PingException) { }
                    if (i < count - 1)
                        Thread.Sleep(IntervalMs);
                }
            }
            return times;
        }

        // The latency each of the first three hops adds: the hop is found with a ping whose TTL runs out there, then pinged.
        private static double[] HopLatencies(string host)
        {
            var added = new double[3];
            double previous = 0;
            try
            {
                using (var ping = new Ping())
                {
                    for (int ttl = 1; ttl <= 3; ttl++)
                    {
                        PingReply reply = ping.Send(host, TimeoutMs, new byte[32], new PingOptions(ttl, true));
                        if (reply == null || reply.Address == null || (reply.Status != IPStatus.Success && reply.Status != IPStatus.TtlExpired))
                            break;
                        List<long> times = PingTimes(reply.Address.ToString(), 3);
                        double ms = times.Count == 0 ? previous : times.Average();
                        added[ttl - 1] = Math.Max(0, ms - previous);
                        previous = Math.Max(previous, ms);
                        if (reply.Status == IPStatus.Success)
                            break;
                    }
                }
            }
            catch (PingException) { }
            return added;
        }

        private static NetworkInterface FindInterface(NetworkAdapter adapter)
        {
            if (adapter == null || string.IsNullOrEmpty(adapter.InterfaceId))
                return null;
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => string.Equals(n.Id, adapter.InterfaceId, StringComparison.OrdinalIgnoreCase));
            }
            catch (NetworkInformationException)
            {
                return null;
            }
        }

        // The adapter's first IPv4 DNS server.
        private static IPAddress FindDnsServer(NetworkAdapter adapter)
        {
            NetworkInterface nic = FindInterface(adapter);
            return nic == null ? null : nic.GetIPProperties().DnsAddresses.FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        }
    }
}
