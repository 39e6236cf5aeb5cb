/*
 * Gathers pending work from three sources and applies the entries a caller selects. The sources
 * are device problems from a management query, updates from a COM update session found with two
 * search criteria, and rows parsed from the text output of an external command. Scanning returns
 * one ScanResult whose Entries carry either a live COM update object in Payload or a command token
 * in Command. InstallUpdates relies on those fields, so it only makes sense on entries produced by
 * ScanForUpdates. Every COM session is used inside RunWithDriversAllowed, which zeroes a policy
 * registry value for the duration of the work and then restores it.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using App.Data;
using Strings = Resources2.Strings;

namespace Acceleration
{
    /// <summary>
    /// Keeps no state between calls: each public method creates its own COM session, searcher and
    /// collections. Entry status strings are the only link between one call and the next.
    /// </summary>
    public static class DriverUpdateManager
    {
        const string PolicyKeyPath = "SOFTWARE\\Policies\\Microsoft\\Windows\\WindowsUpdate";
        const string ExcludeDriversValue = "ExcludeWUDriversInQualityUpdate";

        /// <summary>
        /// Runs the action while the registry value named by Strings.Sg() reads 0. It writes only
        /// when the value exists and is nonzero, and it writes back the saved value afterwards. If
        /// the value is absent or already 0, the registry is never touched.
        /// </summary>
        static void RunWithDriversAllowed(Action action)
        {
            // previous keeps the original value for the restore. changed records whether this call
            // actually wrote, so a value it never modified is never overwritten.
            object previous = null; bool changed = false;
            // Every registry failure is swallowed, including a key that cannot be opened for
            // writing, so the action still runs with the setting unchanged.
            try { using (var key = Registry.LocalMachine.OpenSubKey(Strings.aKh(), true)) { if (key != null) { previous = key.GetValue(Strings.Sg()); if (previous != null && Convert.ToInt32(previous) != 0) { key.SetValue(Strings.Sg(), 0, RegistryValueKind.DWord); changed = true; } } } } catch { }
            // The restore sits in finally, so the original value comes back even when the action
            // throws.
            try { action(); }
            finally { if (changed) { try { using (var key = Registry.LocalMachine.OpenSubKey(Strings.aKh(), true)) { if (key != null) key.SetValue(Strings.Sg(), previous, RegistryValueKind.DWord); } } catch { } } }
        }

        /// <summary>
        /// Reports progress at 12, 38, 78 and 100 percent across three independent phases. A
        /// failure in one phase is logged or stored in Message, and later phases still run.
        /// Counters are bumped as entries are added, so DeviceIssues + DriverUpdates +
        /// WindowsUpdates + AppUpdates equals Entries.Count.
        /// </summary>
        public static ScanResult ScanForUpdates(Action<string, int> progress)
        {
            var result = new ScanResult();
            Report(progress, Strings.aKI(), 12);
            try
            {
                var deviceSearcher = new ManagementObjectSearcher(Strings.aKi());
                try
                {
                    foreach (ManagementObject device in deviceSearcher.Get())
                    {
                        // If the property cannot be read, problem stays 0 and the device is still
                        // listed. Only devices reporting 22 are skipped.
                        int problem = 0; try { problem = Convert.ToInt32(device[Strings.NM()]); } catch { }
                        if (problem == 22) continue;
                        var name = (device[Strings.kN()] ?? Strings.aKJ()).ToString().Trim();
                        var detail = (device[Strings.aKj()] ?? Strings.aKK()).ToString().Trim();
                        // Device entries have no Payload and no Command, and Enabled is false, so
                        // InstallUpdates never selects them; they are informational only.
                        result.DeviceIssues++;
                        result.Entries.Add(new ServiceEntry { Kind = Strings.aKk(), Title = name, Details = Strings.aKL() + problem + Strings.cP() + detail + Strings.aKl(), Status = Strings.aKM(), Enabled = false });
                    }
                }
                finally { if (deviceSearcher != null) deviceSearcher.Dispose(); }
            }
            catch (Exception ex) { Logger.Write(Strings.aKm() + ex.Message); }

            Report(progress, Strings.aKN(), 38);
            bool serviceDisabled = false;
            // If the service cannot be queried, serviceDisabled stays false and the COM search is
            // still attempted.
            try { using (var service = new ServiceController(Strings.aKn())) { if (service.StartType == ServiceStartMode.Disabled) serviceDisabled = true; } } catch { }
            if (serviceDisabled) { result.Message = Strings.aKO(); Logger.Write(result.Message); }
            else RunWithDriversAllowed(() =>
            {
                try
                {
                    // A null type means the ProgID is not registered. In that case the whole COM
                    // search is skipped and Message is left unset.
                    var sessionType = Type.GetTypeFromProgID(Strings.BFN());
                    if (sessionType != null)
                    {
                        object session = Activator.CreateInstance(sessionType);
                        SetComProperty(session, Strings.BFn(), Strings.BFO());
                        object updateSearcher = InvokeCom(session, Strings.BFo());
                        // The seen set spans both search criteria, so an update returned by both
                        // searches is listed once. Ids are compared case-insensitively.
                        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        string searchError = null;
                        foreach (string criteria in new[] { Strings.BFP(), Strings.BFp() })
                        {
                            try
                            {
                                // Each criteria string gets its own try. A failing search keeps
                                // only its message in searchError, and the other criteria still
                                // runs; a later error overwrites an earlier one.
                                object found = InvokeCom(updateSearcher, Strings.BFQ(), criteria);
                                int count = Convert.ToInt32(GetComProperty(GetComProperty(found, Strings.BFR()), Strings.BFq()));
                                for (int i = 0; i < count; i++)
                                {
                                    object update = InvokeCom(GetComProperty(found, Strings.BFR()), Strings.BFr(), i);
                                    string id = Strings.m();
                                    try { id = (string)GetComProperty(GetComProperty(update, Strings.BFs()), Strings.BFS()); } catch { }
                                    // An update whose id cannot be read or is empty is never
                                    // treated as a duplicate.
                                    if (!string.IsNullOrEmpty(id) && !seen.Add(id)) continue;
                                    // kind defaults to 1 when unreadable. Only a value of 2 routes
                                    // the update to DriverUpdates; any other value counts toward
                                    // WindowsUpdates.
                                    int kind = 1; try { kind = Convert.ToInt32(GetComProperty(update, Strings.BFT())); } catch { }
                                    string title = Strings.m(); try { title = (string)GetComProperty(update, Strings.BFt()); } catch { }
                                    // The property is converted through a Convert method invoked
                                    // by name and divided by 1048576 (2^20). For example, 5242880
                                    // becomes 5.0. Any failure leaves sizeMb at 0.
                                    double sizeMb = 0; try { sizeMb = Convert.ToDouble(typeof(Convert).InvokeMember(Strings.BFU(), BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, new[] { GetComProperty(update, Strings.BFu()) })) / 1048576.0; } catch { }
                                    bool isNew = kind == 2;
                                    if (isNew) result.DriverUpdates++; else result.WindowsUpdates++;
                                    // The size suffix is appended only when sizeMb is at least
                                    // 0.1, so 0.05 is omitted. Payload keeps the live COM object
                                    // that InstallUpdates later downloads and installs.
                                    result.Entries.Add(new ServiceEntry { Kind = isNew ? Strings.ea() : Strings.eB(), Title = string.IsNullOrEmpty(title) ? (isNew ? Strings.BFv() : Strings.BFV()) : title, Details = (isNew ? Strings.BFw() : Strings.BFW()) + (sizeMb >= 0.1 ? Strings.aF() + sizeMb.ToString(Strings.Z()) + Strings.aai() : Strings.m()), Status = Strings.eI(), SizeMb = sizeMb, Payload = update, Enabled = true });
                                }
                            }
                            catch (Exception ex) { searchError = ex.Message; }
                        }
                        int total = result.DriverUpdates + result.WindowsUpdates;
                        // Three outcomes: nothing found and at least one search error gives a
                        // message with the shortened error, nothing found without errors gives a
                        // plain message, and otherwise the message states both counts.
                        result.Message = total == 0 && searchError != null ? Strings.BFZ() + Shorten(searchError) + Strings.BFz() : total == 0 ? Strings.BFY() : Strings.aU() + result.DriverUpdates + Strings.BFX() + result.WindowsUpdates + Strings.BFx();
                        Logger.Write(Strings.BFy() + result.Message);
                    }
                }
                catch (Exception ex) { result.Message = Strings.BFZ() + Shorten(ex.Message) + Strings.BFz(); Logger.Write(Strings.BfA() + ex.Message); }
            });

            Report(progress, Strings.aKo(), 78);
            try
            {
                // Waits up to 45 seconds. RunCommand returns a string even on failure, so its
                // output is tested by content rather than by exceptions.
                string output = RunCommand(Strings.aKP(), 45000);
                // Output containing the Strings.UC() marker, in any case, is treated as the
                // package manager being unavailable, and no app entries are added.
                if (!string.IsNullOrEmpty(output) && output.IndexOf(Strings.UC(), StringComparison.OrdinalIgnoreCase) < 0)
                {
                    // HasPackageManager becomes true as soon as usable output appears, even if
                    // parsing yields no rows.
                    result.HasPackageManager = true; var parsed = ParseUpdateList(output);
                    foreach (var entry in parsed) { result.AppUpdates++; result.Entries.Add(entry); }
                    Logger.Write(Strings.aKp() + result.AppUpdates + Strings.aKQ());
                }
            }
            catch (Exception ex) { Logger.Write(Strings.aKq() + ex.Message); }

            Report(progress, Strings.aKR(), 100);
            return result;
        }

        /// <summary>
        /// Installs the selected entries in two stages: COM updates first, as one batch download
        /// and one batch install, then command entries one process at a time. Each entry's Status
        /// is updated in place, so the caller's list reflects the outcome. Entries already marked
        /// with Strings.Ez() are skipped by both filters.
        /// </summary>
        public static Bounds InstallUpdates(List<ServiceEntry> entries, Action<string, int> progress)
        {
            var result = new Bounds();
            // An entry with both a Payload and a Command would qualify for both stages.
            var comItems = entries.Where(IsComCandidate).ToList();
            var commandItems = entries.Where(IsCommandCandidate).ToList();
            // Math.Max keeps total at least 1, so the percentage arithmetic below never divides by
            // zero when nothing is selected.
            int total = Math.Max(1, comItems.Count + commandItems.Count), processed = 0;
            if (comItems.Count > 0) RunWithDriversAllowed(() =>
            {
                try
                {
                    var sessionType = Type.GetTypeFromProgID(Strings.BFN());
                    var collectionType = Type.GetTypeFromProgID(Strings.Bfa());
                    if (sessionType != null && collectionType != null)
                    {
                        object session = Activator.CreateInstance(sessionType);
                        SetComProperty(session, Strings.BFn(), Strings.BFO());
                        object toDownload = Activator.CreateInstance(collectionType);
                        foreach (var item in comItems)
                        {
                            try
                            {
                                object update = item.Payload;
                                // When the boolean read through Strings.BfB() is false, the method
                                // Strings.Bfb() is invoked on the update before it is queued. If
                                // either call throws, the entry is marked failed and is not
                                // queued.
                                if (!Convert.ToBoolean(GetComProperty(update, Strings.BfB()))) InvokeCom(update, Strings.Bfb());
                                InvokeCom(toDownload, Strings.BfC(), update);
                                item.Status = Strings.Bfc();
                            }
                            catch { item.Status = Strings.eA(); result.Failed += 1; }
                        }
                        // The count is read from the collection itself, so updates that failed to
                        // queue above do not count.
                        if (Convert.ToInt32(GetComProperty(toDownload, Strings.BFq())) > 0)
                        {
                            Report(progress, Strings.BfD() + Convert.ToInt32(GetComProperty(toDownload, Strings.BFq())) + Strings.Bfd(), 15);
                            object downloader = InvokeCom(session, Strings.BfE());
                            SetComProperty(downloader, Strings.BFR(), toDownload);
                            InvokeCom(downloader, Strings.Bfe());
                            object toInstall = Activator.CreateInstance(collectionType);
                            // installing is filled in the same order as toInstall. The install
                            // loop below pairs result i with installing[i], so the two must stay
                            // parallel.
                            var installing = new List<ServiceEntry>();
                            foreach (var item in comItems)
                            {
                                try
                                {
                                    object update = item.Payload;
                                    // Only updates whose Strings.BfF() property reads true after
                                    // the download are installed. The rest are marked failed
                                    // without an install attempt.
                                    if (Convert.ToBoolean(GetComProperty(update, Strings.BfF())))
                                    {
                                        InvokeCom(toInstall, Strings.BfC(), update);
                                        installing.Add(item);
                                        item.Status = Strings.aKr();
                                    }
                                    else { item.Status = Strings.eA(); result.Failed += 1; }
                                }
                                catch { item.Status = Strings.eA(); result.Failed += 1; }
                            }
                            if (Convert.ToInt32(GetComProperty(toInstall, Strings.BFq())) > 0)
                            {
                                Report(progress, Strings.Bff() + Convert.ToInt32(GetComProperty(toInstall, Strings.BFq())) + Strings.BfG(), 45);
                                object installer = InvokeCom(session, Strings.Bfg());
                                SetComProperty(installer, Strings.BFR(), toInstall);
                                object installResult = InvokeCom(installer, Strings.BfH());
                                // An unreadable flag leaves RebootRequired false rather than
                                // failing the batch.
                                try { if (Convert.ToBoolean(GetComProperty(installResult, Strings.Bfh()))) result.RebootRequired = true; } catch { }
                                for (int i = 0; i < installing.Count; i++)
                                {
                                    int code = 0;
                                    try { code = Convert.ToInt32(GetComProperty(InvokeCom(installResult, Strings.Bfi(), i), Strings.BfI())); } catch { }
                                    // Result codes 2 and 3 both count as installed. Every other
                                    // code, including the default 0 when the code cannot be read,
                                    // counts as failed and is logged with that code.
                                    if (code == 2 || code == 3) { installing[i].Status = Strings.Ez(); result.Installed++; Logger.Write(Strings.BfJ() + installing[i].Title); }
                                    else { installing[i].Status = Strings.eA(); result.Failed++; Logger.Write(Strings.Bfj() + code + Strings.wH() + installing[i].Title); }
                                    // processed advances only for COM updates that reached the
                                    // install step, not for those that failed earlier.
                                    processed++;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the COM stage lands here, so entries still pending or in
                    // progress are reset to failed.
                    Logger.Write(Strings.BfK() + ex.Message);
                    foreach (var item in comItems.Where(u => u.Status != Strings.Ez())) item.Status = Strings.eA();
                    result.Failed = comItems.Count(u => u.Status != Strings.Ez()); // the failures counted before the error are among them
                }
            });

            foreach (var item in commandItems)
            {
                processed++;
                // The extra 1 in the divisor and the cap keep the bar below 100 until the final
                // report. For example, with total 4 and processed 2, round(200 / 5) gives 40.
                int percent = Math.Min(95, (int)Math.Round(100d * processed / (total + 1)));
                item.Status = Strings.aKr();
                Report(progress, Strings.aKS() + processed + Strings.aa() + total + Strings.wH() + item.Title + Strings.BU(), percent);
                // Removes the Strings.LC() text, then strips quotes, backticks, $, ;, &, |, <, >,
                // parentheses, braces and line breaks before the id is placed into an argument
                // string. For example, Foo.Bar;x becomes Foo.Barx.
                string updateId = item.Command.Replace(Strings.LC(), Strings.m());
                updateId = Regex.Replace(updateId, @"[""'`$;&|<>(){}\r\n]", string.Empty);
                // The Strings.aKs() pattern picks which of two argument templates wraps the
                // cleaned id.
                bool matches = Regex.IsMatch(updateId, Strings.aKs(), RegexOptions.IgnoreCase);
                string arguments = matches ? Strings.aKU() + updateId + Strings.aKu() : Strings.aKT() + updateId + Strings.aKt();
                string output = RunCommand(arguments, 180000);
                // Success is judged only by whether the output contains one of three markers, in
                // any case; the process exit code is never checked.
                bool succeeded = output.IndexOf(Strings.aKV(), StringComparison.OrdinalIgnoreCase) >= 0 || output.IndexOf(Strings.aKv(), StringComparison.OrdinalIgnoreCase) >= 0 || output.IndexOf(Strings.aKW(), StringComparison.OrdinalIgnoreCase) >= 0;
                if (succeeded)
                {
                    item.Status = Strings.Ez();
                    result.Installed++;
                    Logger.Write(Strings.aKw() + item.Title + Strings.cP() + item.Command + Strings.aY());
                }
                else
                {
                    item.Status = Strings.eA();
                    result.Failed++;
                    Logger.Write(Strings.aKX() + item.Title + Strings.aAS() + Shorten(output));
                }
            }
            // Runs once after the whole batch, only if something installed, with a 10-second
            // limit; its failure is ignored.
            if (result.Installed > 0) { try { ProcessRunner.RunProcess(Strings.aKx(), Strings.aKY(), 10000); } catch { } }
            Report(progress, Strings.aKy(), 100);
            return result;
        }

        /// <summary>
        /// Searches with one criteria, keeps updates whose title matches titlePattern
        /// case-insensitively, then downloads and installs them. It returns how many install
        /// results reported 2 or 3. An empty or null pattern selects every update found.
        /// </summary>
        public static int HideMatchingUpdates(string titlePattern, Action<string, int> progress)
        {
            int hiddenCount = 0;
            RunWithDriversAllowed(() =>
            {
                try
                {
                    // A return inside the lambda only ends the lambda, so RunWithDriversAllowed
                    // still restores the registry value. The service check here is not wrapped
                    // separately; if it throws, the outer catch logs the error and 0 is returned.
                    using (var service = new ServiceController(Strings.aKn())) if (service.StartType == ServiceStartMode.Disabled) return;
                    var sessionType = Type.GetTypeFromProgID(Strings.BFN()); var collectionType = Type.GetTypeFromProgID(Strings.Bfa()); if (sessionType == null || collectionType == null) return;
                    object session = Activator.CreateInstance(sessionType);
                    // The session property is set to Strings.Bfk() here, not the Strings.BFO()
                    // value used by the scan and install paths.
                    SetComProperty(session, Strings.BFn(), Strings.Bfk());
                    object updateSearcher = InvokeCom(session, Strings.BFo());
                    object found = InvokeCom(updateSearcher, Strings.BFQ(), Strings.BFP());
                    int count = Convert.ToInt32(GetComProperty(GetComProperty(found, Strings.BFR()), Strings.BFq())); if (count == 0) return;
                    object toDownload = Activator.CreateInstance(collectionType);
                    for (int i = 0; i < count; i++)
                    {
                        object update = InvokeCom(GetComProperty(found, Strings.BFR()), Strings.BFr(), i);
                        string title = Strings.m(); try { title = (string)GetComProperty(update, Strings.BFt()); } catch { }
                        // A title that could not be read keeps the Strings.m() default and is
                        // still tested against the pattern.
                        if (string.IsNullOrEmpty(titlePattern) || Regex.IsMatch(title, titlePattern, RegexOptions.IgnoreCase))
                        {
                            try { if (!Convert.ToBoolean(GetComProperty(update, Strings.BfB()))) InvokeCom(update, Strings.Bfb()); InvokeCom(toDownload, Strings.BfC(), update); } catch { }
                        }
                    }
                    if (Convert.ToInt32(GetComProperty(toDownload, Strings.BFq())) == 0) return;
                    Report(progress, Strings.BfD() + Convert.ToInt32(GetComProperty(toDownload, Strings.BFq())) + Strings.BfL(), 45);
                    object downloader = InvokeCom(session, Strings.BfE());
                    SetComProperty(downloader, Strings.BFR(), toDownload);
                    InvokeCom(downloader, Strings.Bfe());
                    object toInstall = Activator.CreateInstance(collectionType);
                    // Reads the collection count again on every pass and indexes the download
                    // collection directly, so nothing else tracks which updates were queued.
                    for (int i = 0; i < Convert.ToInt32(GetComProperty(toDownload, Strings.BFq())); i++)
                    {
                        object update = InvokeCom(toDownload, Strings.BFr(), i);
                        try { if (Convert.ToBoolean(GetComProperty(update, Strings.BfF()))) InvokeCom(toInstall, Strings.BfC(), update); } catch { }
                    }
                    if (Convert.ToInt32(GetComProperty(toInstall, Strings.BFq())) == 0) return;
                    Report(progress, Strings.Bff() + Convert.ToInt32(GetComProperty(toInstall, Strings.BFq())) + Strings.BfL(), 65);
                    object installer = InvokeCom(session, Strings.Bfg());
                    SetComProperty(installer, Strings.BFR(), toInstall);
                    object installResult = InvokeCom(installer, Strings.BfH());
                    // Counts only results reporting 2 or 3. An unreadable code stays 0 and is not
                    // counted.
                    for (int i = 0; i < Convert.ToInt32(GetComProperty(toInstall, Strings.BFq())); i++)
                    {
                        int code = 0;
                        try { code = Convert.ToInt32(GetComProperty(InvokeCom(installResult, Strings.Bfi(), i), Strings.BfI())); } catch { }
                        if (code == 2 || code == 3) hiddenCount++;
                    }
                    if (hiddenCount > 0) { try { ProcessRunner.RunProcess(Strings.aKx(), Strings.aKY(), 10000); } catch { } }
                }
                catch (Exception ex) { Logger.Write(Strings.Bfl() + ex.Message); }
            });
            return hiddenCount;
        }

        /// <summary>
        /// Parses fixed-width table output: it finds the header row, takes column start positions
        /// from it, and slices each data row at those positions. It returns an empty list when no
        /// usable header exists.
        /// </summary>
        static List<ServiceEntry> ParseUpdateList(string text)
        {
            var entries = new List<ServiceEntry>();
            // Both line-ending forms are normalized to '\n' before splitting, so a trailing '\r'
            // never ends up inside the last column.
            string[] lines = text.Replace(Strings.aKZ(), Strings.dV()).Replace('\r', '\n').Split('\n');
            int header = -1;
            // The loop stops one line early because the header test also reads lines[i + 1], which
            // must start with the Strings.aka() separator.
            for (int i = 0; i < lines.Length - 1; i++)
            {
                if (lines[i].IndexOf(Strings.kN(), StringComparison.OrdinalIgnoreCase) >= 0 && lines[i].IndexOf(Strings.aKz(), StringComparison.OrdinalIgnoreCase) >= 0 && lines[i].IndexOf(Strings.akA(), StringComparison.OrdinalIgnoreCase) >= 0 && lines[i].IndexOf(Strings.Rp(), StringComparison.OrdinalIgnoreCase) >= 0 && lines[i + 1].Trim().StartsWith(Strings.aka()))
                {
                    header = i;
                    break;
                }
            }
            if (header < 0) return entries;
            string headerLine = lines[header];
            int secondStart = headerLine.IndexOf(Strings.aKz(), StringComparison.OrdinalIgnoreCase);
            int thirdStart = headerLine.IndexOf(Strings.akA(), StringComparison.OrdinalIgnoreCase);
            int fourthStart = headerLine.IndexOf(Strings.Rp(), StringComparison.OrdinalIgnoreCase);
            int fourthEnd = headerLine.IndexOf(Strings.akB(), StringComparison.OrdinalIgnoreCase);
            // A start at 0 or -1 for the second column, or columns out of order, means the layout
            // cannot be sliced, so nothing is returned.
            if (secondStart <= 0 || thirdStart <= secondStart || fourthStart <= thirdStart) return entries;
            for (int k = header + 2; k < lines.Length; k++)
            {
                string line = lines[k];
                if (string.IsNullOrWhiteSpace(line)) continue;
                string trimmed = line.Trim();
                // A line matching the Strings.akb() pattern or starting with Strings.akC() ends
                // the table, and later lines are ignored.
                if (Regex.IsMatch(trimmed, Strings.akb(), RegexOptions.IgnoreCase) || trimmed.StartsWith(Strings.akC(), StringComparison.OrdinalIgnoreCase)) break;
                // Rows that end before the fourth column cannot yield all fields and are skipped.
                if (line.Length <= fourthStart) continue;
                string name = Slice(line, 0, secondStart).Trim();
                string command = Slice(line, secondStart, thirdStart).Trim();
                string middle = Slice(line, thirdStart, fourthStart).Trim();
                // If the Strings.akB() column was not found (-1) or lies before the fourth column,
                // the fourth field runs to the end of the line.
                string tail = (fourthEnd > fourthStart ? Slice(line, fourthStart, fourthEnd) : Slice(line, fourthStart, line.Length)).Trim();
                // Rows without a name or a command, or whose command contains Strings.F(), are
                // dropped.
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(command) || command.IndexOf(Strings.F(), StringComparison.OrdinalIgnoreCase) >= 0) continue;
                // Name and command are joined so the Strings.akc() pattern can match either one.
                bool isNew = Regex.IsMatch(name + Strings.go() + command, Strings.akc(), RegexOptions.IgnoreCase);
                entries.Add(new ServiceEntry { Kind = isNew ? Strings.eb() : Strings.zT(), Title = name, Details = Strings.akD() + middle + Strings.nv() + tail + Strings.akd() + command + Strings.aY(), Status = Strings.eI(), Command = command, Enabled = true });
            }
            // Entries of Kind Strings.eb() come first. OrderBy is stable, so rows keep their table
            // order within each group.
            return entries.OrderBy(SortOrder).ToList();
        }

        /// <summary>
        /// Clamps to the string bounds instead of throwing. For example, Slice("abc", 1, 10) gives
        /// "bc", while a start of 5 or an end not past the start gives the Strings.m() value.
        /// </summary>
        static string Slice(string text, int start, int end)
        {
            if (start >= text.Length) return Strings.m();
            if (end > text.Length) end = text.Length;
            if (end <= start) return Strings.m();
            return text.Substring(start, end - start);
        }

        /// <summary>
        /// Returns standard output followed by standard error. If the process cannot start, it
        /// returns Strings.mH() plus the exception message instead of throwing.
        /// </summary>
        static string RunCommand(string arguments, int timeoutMs)
        {
            try
            {
                var info = new ProcessStartInfo(Strings.akE(), arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8, CreateNoWindow = true };
                using (var process = new Process { StartInfo = info })
                {
                    var errors = new StringBuilder();
                    // Standard error is collected by events and standard output is read
                    // asynchronously, so a full buffer on either stream cannot block the process.
                    process.ErrorDataReceived += (sender, e) => { if (e.Data != null) errors.AppendLine(e.Data); };
                    process.Start();
                    process.BeginErrorReadLine();
                    var output = process.StandardOutput.ReadToEndAsync();
                    // On timeout the process is killed, and a failed kill is ignored; whatever
                    // output was produced is still returned.
                    if (!process.WaitForExit(timeoutMs)) { try { process.Kill(); } catch { } }
                    return output.Result + errors;
                }
            }
            catch (Exception ex) { return Strings.mH() + ex.Message; }
        }

        static void Report(Action<string, int> progress, string text, int percent)
        {
            if (progress != null) progress(text, percent);
        }

        /// <summary>
        /// Keeps only the first non-empty line and cuts it to 90 characters plus the Strings.BU()
        /// suffix. A 120-character line becomes its first 90 characters plus that suffix, and blank
        /// input returns Strings.ake().
        /// </summary>
        static string Shorten(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return Strings.ake();
            string first = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? text;
            if (first.Length <= 90) return first;
            return first.Substring(0, 90) + Strings.BU();
        }

        /// <summary>
        /// Entries already marked with the Strings.Ez() status are excluded, so calling
        /// InstallUpdates again does not reinstall them.
        /// </summary>
        static bool IsComCandidate(ServiceEntry entry)
        {
            return entry.Enabled && entry.Payload != null && entry.Status != Strings.Ez();
        }

        static bool IsCommandCandidate(ServiceEntry entry)
        {
            return entry.Enabled && !string.IsNullOrEmpty(entry.Command) && entry.Status != Strings.Ez();
        }

        /// <summary>
        /// Gives the ordering key used by ParseUpdateList: 0 for Kind Strings.eb(), 1 for
        /// everything else.
        /// </summary>
        static int SortOrder(ServiceEntry entry)
        {
            return entry.Kind == Strings.eb() ? 0 : 1;
        }

        /// <summary>
        /// Reads a property by name through late binding on the object's runtime type. No COM
        /// interop types are referenced at compile time.
        /// </summary>
        static object GetComProperty(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }

        static void SetComProperty(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new[] { value });
        }

        /// <summary>
        /// Combining InvokeMethod with GetProperty lets one helper call either a method or a
        /// parameterized property getter, passing args to whichever member exists.
        /// </summary>
        static object InvokeCom(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.GetProperty, null, target, args);
        }
    }
}
