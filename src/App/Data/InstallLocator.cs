/*
 * Builds a list of installed executables by probing fixed folders, manifest files, a registry
 * value and drive-level folders, with most sources wrapped in their own try block so a failure in
 * one leaves the rest running. Every candidate passes through one local addCandidate that checks
 * the file exists, filters names, normalizes the path and drops duplicates, so the first source to
 * report a path decides its name and Source. FindMainExecutable and CollectExecutables choose a
 * likely main executable inside a folder tree, and ReadJsonValue pulls one string field out of
 * JSON text by regex. A pipe-separated custom list is read by LoadCustomEntries, appended by
 * AddCustomEntry and merged last into the scan, while IsIgnoredProduct and GetProductCategory
 * classify names by lower-case tests and ComponentStatus recomputes its flags from two delegates
 * in Refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;

namespace App.Data
{
    /// <summary>
    /// One found executable. FilePath is a full path when the entry comes out of FindInstallations,
    /// but LoadCustomEntries keeps the path exactly as written in the file.
    /// </summary>
    public class ScanResult
    {
        public string DisplayName;

        public string FilePath;

        /// <summary>
        /// Label of the scan block that first reported this path; later sources reporting the same
        /// path never overwrite it.
        /// </summary>
        public string Source;

        /// <summary>
        /// True for every entry from LoadCustomEntries, and set by FindInstallations on any result
        /// whose full path matches a custom line; false otherwise.
        /// </summary>
        public bool IsCustom;
    }

    public static class InstallLocator
    {
        /// <summary>
        /// Substrings tested with ordinal Contains against lower-cased text in IsIgnoredProduct and
        /// FindMainExecutable, so an entry holding upper-case letters can never match.
        /// </summary>
        private static readonly string[] excludedKeywords = new string[21]
        {
            Resources2.Strings.RA(),
            Resources2.Strings.Ra(),
            Resources2.Strings.en(),
            Resources2.Strings.qx(),
            Resources2.Strings.RB(),
            Resources2.Strings.Rb(),
            Resources2.Strings.RC(),
            Resources2.Strings.Rc(),
            Resources2.Strings.RD(),
            Resources2.Strings.Rd(),
            Resources2.Strings.RE(),
            Resources2.Strings.Re(),
            Resources2.Strings.RF(),
            Resources2.Strings.Rf(),
            Resources2.Strings.RG(),
            Resources2.Strings.Rg(),
            Resources2.Strings.RH(),
            Resources2.Strings.Rh(),
            Resources2.Strings.RI(),
            Resources2.Strings.Ri(),
            Resources2.Strings.RJ()
        };

        /// <summary>
        /// Folder-name prefixes compared case-insensitively with StartsWith; a match skips the
        /// installDir in the appManifest loop and the subfolder in the drive-folder loop.
        /// </summary>
        private static readonly string[] excludedPrefixes = new string[10]
        {
            Resources2.Strings.Rj(),
            Resources2.Strings.RK(),
            Resources2.Strings.Rk(),
            Resources2.Strings.RL(),
            Resources2.Strings.Rl(),
            Resources2.Strings.RM(),
            Resources2.Strings.Rm(),
            Resources2.Strings.RN(),
            Resources2.Strings.Rn(),
            Resources2.Strings.RO()
        };

        /// <summary>
        /// Whole display names that addCandidate rejects case-insensitively, except when the source
        /// is the custom label Pq(), so a user-added entry is kept even under one of these names.
        /// </summary>
        private static readonly string[] excludedNames = new string[7]
        {
            Resources2.Strings.Rn(),
            Resources2.Strings.Ro(),
            Resources2.Strings.Rl(),
            Resources2.Strings.RM(),
            Resources2.Strings.Rm(),
            Resources2.Strings.RN(),
            Resources2.Strings.RP()
        };

        /// <summary>
        /// Resolved again on every access, so AddCustomEntry resolves it up to three times per
        /// call.
        /// </summary>
        private static string CustomFile => StorageLocation.ResolvePath(Resources2.Strings.oN());

        /// <summary>
        /// Runs the sources in a fixed order and returns the accumulated list, which may be empty
        /// when nothing is found. Because duplicates are dropped by full path, an earlier source
        /// wins the name and Source of a shared executable, and custom entries, handled last, can
        /// only add new paths or flag existing ones.
        /// </summary>
        public static List<ScanResult> FindInstallations()
        {
            List<ScanResult> games = new List<ScanResult>();
            // Shared gate for all candidates: empty or missing paths are ignored, excludedNames
            // applies to every source except Pq(), and any exception inside is swallowed so one
            // bad path cannot stop a scan block.
            Action<string, string, string> addCandidate = delegate (string name, string path, string source)
            {
                try
                {
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        if (source != Resources2.Strings.Pq() && excludedNames.Any((string excluded) => string.Equals(name, excluded, StringComparison.OrdinalIgnoreCase)))
                        {
                            return;
                        }
                        // Normalizing before the duplicate test makes equivalent spellings
                        // collide, e.g. "C:\A\..\B\x.exe" and "c:\b\x.exe" both become the same
                        // full path and only the first is kept.
                        path = Path.GetFullPath(path);
                        if (!games.Any((ScanResult e) => string.Equals(e.FilePath, path, StringComparison.OrdinalIgnoreCase)))
                        {
                            games.Add(new ScanResult
                            {
                                DisplayName = name,
                                FilePath = path,
                                Source = source
                            });
                        }
                    }
                }
                catch
                {
                }
            };
            // Resolved once and reused below; programFilesX86 also serves as the fallback root for
            // steamPath and as one of the two roots for battleNetGames.
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            try
            {
                // riotRoot starts from a resource default and is replaced by the first capture
                // group of the first regex match in riotInstalls, with forward slashes turned into
                // backslashes.
                string riotRoot = Resources2.Strings.on();
                string riotInstalls = Path.Combine(programData, Resources2.Strings.oO());
                if (File.Exists(riotInstalls))
                {
                    Match match = Regex.Match(File.ReadAllText(riotInstalls), Resources2.Strings.oo());
                    if (match.Success)
                    {
                        riotRoot = match.Groups[1].Value.Replace('/', '\\');
                    }
                }
                addCandidate(Resources2.Strings.oP(), Path.Combine(riotRoot, Resources2.Strings.op()), Resources2.Strings.oQ());
                // The second candidate uses an absolute path from resources instead of riotRoot,
                // and both share source oQ().
                addCandidate(Resources2.Strings.oq(), Resources2.Strings.oR(), Resources2.Strings.oQ());
            }
            catch
            {
            }
            try
            {
                // Each manifest matching oS() is read as UTF-8; a read error on one file jumps to
                // the catch and skips every remaining manifest.
                string manifestFolder = Path.Combine(programData, Resources2.Strings.@or());
                if (Directory.Exists(manifestFolder))
                {
                    string[] files = Directory.GetFiles(manifestFolder, Resources2.Strings.oS());
                    foreach (string manifestPath in files)
                    {
                        string manifest = File.ReadAllText(manifestPath, Encoding.UTF8);
                        string displayName = ReadJsonValue(manifest, Resources2.Strings.os());
                        string installLocation = ReadJsonValue(manifest, Resources2.Strings.oT());
                        string launchExecutable = ReadJsonValue(manifest, Resources2.Strings.ot());
                        // Only manifests with a non-empty installLocation that also match the oU()
                        // pattern are used; two substrings are stripped from displayName before it
                        // is tested and trimmed.
                        if (!string.IsNullOrEmpty(installLocation) && Regex.IsMatch(manifest, Resources2.Strings.oU()))
                        {
                            displayName = displayName.Replace(Resources2.Strings.ou(), Resources2.Strings.DefaultText()).Replace(Resources2.Strings.oV(), Resources2.Strings.DefaultText()).Trim();
                            // Two display names are special-cased first: a match yields a fixed
                            // name and a fixed relative executable regardless of launchExecutable,
                            // and continue stops the generic path below from adding a second
                            // entry.
                            if (displayName.IndexOf(Resources2.Strings.BO(), StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                addCandidate(Resources2.Strings.BO(), Path.Combine(installLocation, Resources2.Strings.ov()), Resources2.Strings.oW());
                                continue;
                            }
                            if (displayName.IndexOf(Resources2.Strings.ow(), StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                addCandidate(Resources2.Strings.ow(), Path.Combine(installLocation, Resources2.Strings.oX()), Resources2.Strings.oW());
                                continue;
                            }
                            // Generic case needs launchExecutable; manifests without one add
                            // nothing, and its forward slashes become backslashes before joining
                            // with installLocation.
                            if (!string.IsNullOrEmpty(launchExecutable))
                            {
                                addCandidate(displayName, Path.Combine(installLocation, launchExecutable.Replace('/', '\\')), Resources2.Strings.oW());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            try
            {
                // When the registry value is missing or empty, the fallback folder under
                // programFilesX86 is used; a found value has its forward slashes converted.
                string steamPath = RegistryHelper.ReadString(Resources2.Strings.ox(), Resources2.Strings.oY());
                steamPath = (string.IsNullOrEmpty(steamPath) ? Path.Combine(programFilesX86, Resources2.Strings.oy()) : steamPath.Replace('/', '\\'));
                // The base folder is always the first library; every capture from libraryFile is
                // added with Lb() replaced by LB(), and Distinct below stops a library listed
                // twice from being scanned twice.
                List<string> libraries = new List<string> { steamPath };
                string libraryFile = Path.Combine(steamPath, Resources2.Strings.oZ());
                if (File.Exists(libraryFile))
                {
                    foreach (Match item in Regex.Matches(File.ReadAllText(libraryFile), Resources2.Strings.oz()))
                    {
                        libraries.Add(item.Groups[1].Value.Replace(Resources2.Strings.Lb(), Resources2.Strings.LB()));
                    }
                }
                foreach (string library in libraries.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    string steamApps = Path.Combine(library, Resources2.Strings.PA());
                    if (!Directory.Exists(steamApps))
                    {
                        continue;
                    }
                    // An appManifest without an installDir match is skipped; the display name
                    // falls back to installDir when nameMatch fails.
                    string[] files = Directory.GetFiles(steamApps, Resources2.Strings.Pa());
                    foreach (string appManifest in files)
                    {
                        string manifest = File.ReadAllText(appManifest);
                        Match nameMatch = Regex.Match(manifest, Resources2.Strings.PB());
                        Match installDirMatch = Regex.Match(manifest, Resources2.Strings.Pb());
                        if (!installDirMatch.Success)
                        {
                            continue;
                        }
                        string installDir = installDirMatch.Groups[1].Value;
                        if (!excludedPrefixes.Any((string prefix) => installDir.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                        {
                            // The game folder is steamApps, then PC(), then installDir;
                            // FindMainExecutable returns null for a missing folder or one without
                            // usable files, and nothing is added then.
                            string gameFolder = Path.Combine(steamApps, Resources2.Strings.PC(), installDir);
                            string mainExe = FindMainExecutable(gameFolder);
                            if (mainExe != null)
                            {
                                addCandidate(nameMatch.Success ? nameMatch.Groups[1].Value : installDir, mainExe, Resources2.Strings.oy());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            try
            {
                // Every direct subfolder of the three roots contributes its fixed inner executable
                // if that file exists; only the newest by last write time is added, so several
                // version folders yield one entry, e.g. files written on two different days give
                // the later one.
                List<string> robloxExes = new List<string>();
                string[] robloxFolders = new string[3]
                {
                    Path.Combine(programFiles, Resources2.Strings.Pc()),
                    Path.Combine(programFilesX86, Resources2.Strings.Pc()),
                    Path.Combine(localAppData, Resources2.Strings.Pc())
                };
                foreach (string versionsFolder in robloxFolders)
                {
                    if (Directory.Exists(versionsFolder))
                    {
                        robloxExes.AddRange(from dir in Directory.GetDirectories(versionsFolder)
                                       select GetInnerExecutable(dir) into exe
                                       where File.Exists(exe)
                                       select exe);
                    }
                }
                string newest = (from exe in robloxExes
                                 orderby File.GetLastWriteTime(exe) descending
                                 select exe).FirstOrDefault();
                if (newest != null)
                {
                    addCandidate(Resources2.Strings.PD(), newest, Resources2.Strings.PD());
                }
            }
            catch
            {
            }
            // Pairs of display name and relative path; each pair is tried under both program-files
            // roots, and addCandidate drops the missing one and any duplicate full path.
            string[][] battleNetGames = new string[6][]
            {
                new string[2]
                {
                    Resources2.Strings.Pd(),
                    Resources2.Strings.PE()
                },
                new string[2]
                {
                    Resources2.Strings.Pe(),
                    Resources2.Strings.PF()
                },
                new string[2]
                {
                    Resources2.Strings.Pf(),
                    Resources2.Strings.PG()
                },
                new string[2]
                {
                    Resources2.Strings.Pg(),
                    Resources2.Strings.PH()
                },
                new string[2]
                {
                    Resources2.Strings.Ph(),
                    Resources2.Strings.PI()
                },
                new string[2]
                {
                    Resources2.Strings.Pi(),
                    Resources2.Strings.PJ()
                }
            };
            foreach (string[] game in battleNetGames)
            {
                addCandidate(game[0], Path.Combine(programFilesX86, game[1]), Resources2.Strings.Pj());
                addCandidate(game[0], Path.Combine(programFiles, game[1]), Resources2.Strings.Pj());
            }
            try
            {
                List<Tuple<string, string>> gameFolders = new List<Tuple<string, string>>();
                // Four drive roots times five folder/source pairs gives twenty folders to check;
                // two of the folders share source Pn().
                string[] driveRoots = new string[4]
                {
                    Resources2.Strings.PK(),
                    Resources2.Strings.Pk(),
                    Resources2.Strings.PL(),
                    Resources2.Strings.Pl()
                };
                foreach (string drive in driveRoots)
                {
                    gameFolders.Add(Tuple.Create(Path.Combine(drive, Resources2.Strings.PM()), Resources2.Strings.Pm()));
                    gameFolders.Add(Tuple.Create(Path.Combine(drive, Resources2.Strings.PN()), Resources2.Strings.Pn()));
                    gameFolders.Add(Tuple.Create(Path.Combine(drive, Resources2.Strings.PO()), Resources2.Strings.Pn()));
                    gameFolders.Add(Tuple.Create(Path.Combine(drive, Resources2.Strings.Po()), Resources2.Strings.PP()));
                    gameFolders.Add(Tuple.Create(Path.Combine(drive, Resources2.Strings.Pp()), Resources2.Strings.PQ()));
                }
                foreach (Tuple<string, string> targetFolder in gameFolders)
                {
                    if (!Directory.Exists(targetFolder.Item1))
                    {
                        continue;
                    }
                    // Each direct subfolder is one candidate named after the folder; empty names
                    // and excludedPrefixes matches are skipped before the costlier executable
                    // search.
                    string[] directories = Directory.GetDirectories(targetFolder.Item1);
                    foreach (string directoryName in directories)
                    {
                        string objectName = Path.GetFileName(directoryName);
                        if (string.IsNullOrEmpty(objectName) || excludedPrefixes.Any((string prefix) => objectName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }
                        string mainExe = FindMainExecutable(directoryName);
                        if (mainExe != null)
                        {
                            addCandidate(objectName, mainExe, targetFolder.Item2);
                        }
                    }
                }
            }
            catch
            {
            }
            // Custom entries bypass excludedNames through the Pq() source. Whether addCandidate
            // added a new entry or found an existing one, the lookup then finds that entry and
            // flags it, so every custom path that exists ends up with IsCustom set; missing files
            // are ignored.
            foreach (ScanResult custom in LoadCustomEntries())
            {
                addCandidate(custom.DisplayName, custom.FilePath, Resources2.Strings.Pq());
                ScanResult existing = File.Exists(custom.FilePath) ? games.FirstOrDefault((ScanResult e) => string.Equals(e.FilePath, Path.GetFullPath(custom.FilePath), StringComparison.OrdinalIgnoreCase)) : null;
                if (existing != null)
                {
                    existing.IsCustom = true;
                }
            }
            return games;
        }

        /// <summary>
        /// Returns true for a null or empty name, for an exact lower-cased match against 21 fixed
        /// strings, or when any excludedKeywords entry occurs inside the lower-cased name;
        /// otherwise false.
        /// </summary>
        public static bool IsIgnoredProduct(string productName)
        {
            if (string.IsNullOrEmpty(productName))
            {
                return true;
            }
            // Lowering with the invariant culture makes the test case-insensitive only for
            // comparison strings that are themselves lower case.
            string raw = productName.ToLowerInvariant();
            if (raw == Resources2.Strings.PR() || raw == Resources2.Strings.Pr() || raw == Resources2.Strings.PS() || raw == Resources2.Strings.Ps() || raw == Resources2.Strings.PT() || raw == Resources2.Strings.Pt() || raw == Resources2.Strings.PU() || raw == Resources2.Strings.Pu() || raw == Resources2.Strings.PV() || raw == Resources2.Strings.Pv() || raw == Resources2.Strings.PW() || raw == Resources2.Strings.Pw() || raw == Resources2.Strings.PX() || raw == Resources2.Strings.Px() || raw == Resources2.Strings.PY() || raw == Resources2.Strings.Py() || raw == Resources2.Strings.PZ() || raw == Resources2.Strings.Pz() || raw == Resources2.Strings.pA() || raw == Resources2.Strings.pa() || raw == Resources2.Strings.pB())
            {
                return true;
            }
            return excludedKeywords.Any((string keyword) => raw.Contains(keyword));
        }

        /// <summary>
        /// Returns the category of the first keyword group that has any substring in the
        /// lower-cased name, testing groups top to bottom, and jD() for blank or unmatched names. A
        /// whitespace-only name is not ignored by IsIgnoredProduct but gets jD() here.
        /// </summary>
        public static string GetProductCategory(string productName)
        {
            if (string.IsNullOrWhiteSpace(productName))
            {
                return Resources2.Strings.jD();
            }
            string raw = productName.ToLowerInvariant();
            // Group order is the tie-break: a name holding terms from this group and a later one
            // always gets this group's category.
            if (raw.Contains(Resources2.Strings.pb()) || raw.Contains(Resources2.Strings.pC()) || raw.Contains(Resources2.Strings.pc()) || raw.Contains(Resources2.Strings.pD()) || raw.Contains(Resources2.Strings.pd()) || raw.Contains(Resources2.Strings.pE()))
            {
                return Resources2.Strings.pe();
            }
            if (raw.Contains(Resources2.Strings.pF()) || raw.Contains(Resources2.Strings.pf()) || raw.Contains(Resources2.Strings.pG()) || raw.Contains(Resources2.Strings.pg()) || raw.Contains(Resources2.Strings.pH()) || raw.Contains(Resources2.Strings.ph()) || raw.Contains(Resources2.Strings.pI()) || raw.Contains(Resources2.Strings.pi()) || raw.Contains(Resources2.Strings.pJ()) || raw.Contains(Resources2.Strings.pj()) || raw.Contains(Resources2.Strings.pK()) || raw.Contains(Resources2.Strings.pk()) || raw.Contains(Resources2.Strings.pL()) || raw.Contains(Resources2.Strings.pl()) || raw.Contains(Resources2.Strings.pM()) || raw.Contains(Resources2.Strings.pm()) || raw.Contains(Resources2.Strings.pN()) || raw.Contains(Resources2.Strings.pn()) || raw.Contains(Resources2.Strings.pO()) || raw.Contains(Resources2.Strings.po()) || raw.Contains(Resources2.Strings.pP()) || raw.Contains(Resources2.Strings.pp()) || raw.Contains(Resources2.Strings.pQ()) || raw.Contains(Resources2.Strings.pq()))
            {
                return Resources2.Strings.pR();
            }
            if (raw.Contains(Resources2.Strings.pr()) || raw.Contains(Resources2.Strings.pS()) || raw.Contains(Resources2.Strings.ps()) || raw.Contains(Resources2.Strings.pT()) || raw.Contains(Resources2.Strings.pt()) || raw.Contains(Resources2.Strings.pU()) || raw.Contains(Resources2.Strings.pu()) || raw.Contains(Resources2.Strings.pV()) || raw.Contains(Resources2.Strings.pv()) || raw.Contains(Resources2.Strings.pW()))
            {
                return Resources2.Strings.pw();
            }
            if (raw.Contains(Resources2.Strings.pX()) || raw.Contains(Resources2.Strings.px()) || raw.Contains(Resources2.Strings.pY()) || raw.Contains(Resources2.Strings.py()) || raw.Contains(Resources2.Strings.pZ()) || raw.Contains(Resources2.Strings.pz()) || raw.Contains(Resources2.Strings.QA()) || raw.Contains(Resources2.Strings.Qa()) || raw.Contains(Resources2.Strings.QB()) || raw.Contains(Resources2.Strings.Qb()) || raw.Contains(Resources2.Strings.QC()) || raw.Contains(Resources2.Strings.Qc()) || raw.Contains(Resources2.Strings.QD()) || raw.Contains(Resources2.Strings.Qd()) || raw.Contains(Resources2.Strings.QE()) || raw.Contains(Resources2.Strings.Qe()))
            {
                return Resources2.Strings.QF();
            }
            if (raw.Contains(Resources2.Strings.Qf()) || raw.Contains(Resources2.Strings.QG()) || raw.Contains(Resources2.Strings.Qg()) || raw.Contains(Resources2.Strings.QH()) || raw.Contains(Resources2.Strings.Qh()) || raw.Contains(Resources2.Strings.QI()) || raw.Contains(Resources2.Strings.Qi()) || raw.Contains(Resources2.Strings.QJ()) || raw.Contains(Resources2.Strings.Qj()) || raw.Contains(Resources2.Strings.QK()) || raw.Contains(Resources2.Strings.Qk()) || raw.Contains(Resources2.Strings.QL()) || raw.Contains(Resources2.Strings.Ql()) || raw.Contains(Resources2.Strings.QM()) || raw.Contains(Resources2.Strings.Qm()) || raw.Contains(Resources2.Strings.QN()) || raw.Contains(Resources2.Strings.Qn()) || raw.Contains(Resources2.Strings.QO()) || raw.Contains(Resources2.Strings.Qo()) || raw.Contains(Resources2.Strings.QP()) || raw.Contains(Resources2.Strings.Qp()) || raw.Contains(Resources2.Strings.QQ()))
            {
                return Resources2.Strings.Qq();
            }
            if (raw.Contains(Resources2.Strings.QR()) || raw.Contains(Resources2.Strings.Qr()) || raw.Contains(Resources2.Strings.QS()) || raw.Contains(Resources2.Strings.Qs()) || raw.Contains(Resources2.Strings.QT()) || raw.Contains(Resources2.Strings.Qt()) || raw.Contains(Resources2.Strings.QU()) || raw.Contains(Resources2.Strings.Qu()) || raw.Contains(Resources2.Strings.QV()) || raw.Contains(Resources2.Strings.Qv()) || raw.Contains(Resources2.Strings.QW()) || raw.Contains(Resources2.Strings.Qw()) || raw.Contains(Resources2.Strings.QX()))
            {
                return Resources2.Strings.Qx();
            }
            if (raw.Contains(Resources2.Strings.QY()) || raw.Contains(Resources2.Strings.Qy()) || raw.Contains(Resources2.Strings.QZ()) || raw.Contains(Resources2.Strings.Qz()) || raw.Contains(Resources2.Strings.qA()) || raw.Contains(Resources2.Strings.qa()) || raw.Contains(Resources2.Strings.qB()) || raw.Contains(Resources2.Strings.qb()) || raw.Contains(Resources2.Strings.qC()) || raw.Contains(Resources2.Strings.qc()) || raw.Contains(Resources2.Strings.qD()) || raw.Contains(Resources2.Strings.qd()) || raw.Contains(Resources2.Strings.qE()) || raw.Contains(Resources2.Strings.qe()) || raw.Contains(Resources2.Strings.qF()) || raw.Contains(Resources2.Strings.qf()) || raw.Contains(Resources2.Strings.qG()) || raw.Contains(Resources2.Strings.qg()) || raw.Contains(Resources2.Strings.qH()) || raw.Contains(Resources2.Strings.qh()) || raw.Contains(Resources2.Strings.qI()) || raw.Contains(Resources2.Strings.qi()) || raw.Contains(Resources2.Strings.qJ()) || raw.Contains(Resources2.Strings.qj()) || raw.Contains(Resources2.Strings.qK()) || raw.Contains(Resources2.Strings.qk()) || raw.Contains(Resources2.Strings.qL()) || raw.Contains(Resources2.Strings.ql()))
            {
                return Resources2.Strings.qM();
            }
            if (raw.Contains(Resources2.Strings.qm()) || raw.Contains(Resources2.Strings.qN()) || raw.Contains(Resources2.Strings.qn()) || raw.Contains(Resources2.Strings.qO()) || raw.Contains(Resources2.Strings.qo()) || raw.Contains(Resources2.Strings.qP()) || raw.Contains(Resources2.Strings.qp()) || raw.Contains(Resources2.Strings.qQ()) || raw.Contains(Resources2.Strings.qq()) || raw.Contains(Resources2.Strings.qR()) || raw.Contains(Resources2.Strings.qr()) || raw.Contains(Resources2.Strings.qS()) || raw.Contains(Resources2.Strings.qs()) || raw.Contains(Resources2.Strings.qT()) || raw.Contains(Resources2.Strings.qt()) || raw.Contains(Resources2.Strings.qU()) || raw.Contains(Resources2.Strings.qu()) || raw.Contains(Resources2.Strings.qV()))
            {
                return Resources2.Strings.qv();
            }
            // Same category as for blank input, so callers cannot tell the two cases apart.
            return Resources2.Strings.jD();
        }

        /// <summary>
        /// Builds a regex from LC(), the raw key and qW(), so characters in key act as regex
        /// syntax. A missing match yields DefaultText(). The first capture is passed through
        /// Regex.Unescape, and if that throws on an escape it rejects, only the Lb() to LB()
        /// replacement is applied instead.
        /// </summary>
        private static string ReadJsonValue(string json, string key)
        {
            Match match = Regex.Match(json, Resources2.Strings.LC() + key + Resources2.Strings.qW());
            if (!match.Success)
            {
                return Resources2.Strings.DefaultText();
            }
            try
            {
                return Regex.Unescape(match.Groups[1].Value);
            }
            catch
            {
                return match.Groups[1].Value.Replace(Resources2.Strings.Lb(), Resources2.Strings.LB());
            }
        }

        /// <summary>
        /// Returns null for a missing folder or when no file survives the keyword filter. Otherwise
        /// the largest file whose name ends with qz() wins, then the largest file of any name, e.g.
        /// a 40 MB qz() match beats a 90 MB file without it, and a 60 MB match beats a 40 MB one.
        /// </summary>
        private static string FindMainExecutable(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return null;
            }
            List<FileInfo> files = new List<FileInfo>();
            CollectExecutables(new DirectoryInfo(folder), 0, files);
            // Keyword filtering runs on lower-cased file names only, so folder names in the path
            // play no part here.
            List<FileInfo> candidates = files.Where((FileInfo e) => !excludedKeywords.Any((string keyword) => e.Name.ToLowerInvariant().Contains(keyword))).ToList();
            FileInfo shippingExe = candidates.Where((FileInfo e) => e.Name.EndsWith(Resources2.Strings.qz(), StringComparison.OrdinalIgnoreCase)).OrderByDescending((FileInfo e) => e.Length)
                .FirstOrDefault();
            if (shippingExe != null)
            {
                return shippingExe.FullName;
            }
            return candidates.OrderByDescending((FileInfo e) => e.Length).FirstOrDefault()?.FullName;
        }

        /// <summary>
        /// Recursion covers depths 0 to 4, and the 400-file cap is checked only on entry, so one
        /// directory's GetFiles can push the list well past 400. An exception such as denied access
        /// stops this directory and its remaining subfolders but keeps files already added.
        /// </summary>
        private static void CollectExecutables(DirectoryInfo directory, int depth, List<FileInfo> list)
        {
            if (depth > 4 || list.Count > 400)
            {
                return;
            }
            try
            {
                list.AddRange(directory.GetFiles(Resources2.Strings.qw()));
                foreach (DirectoryInfo subfolder in directory.GetDirectories())
                {
                    string name = subfolder.Name.ToLowerInvariant();
                    // Three subfolder names are skipped at every level; qy() is entered only from
                    // the starting folder itself, where depth is 0.
                    if (name != Resources2.Strings.qX() && name != Resources2.Strings.qx() && name != Resources2.Strings.qY() && (!(name == Resources2.Strings.qy()) || depth <= 0))
                    {
                        CollectExecutables(subfolder, depth + 1, list);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each line is split on '|' and only lines with exactly two parts become entries, so blank
        /// lines and lines with extra separators are dropped. Any read failure returns the entries
        /// collected so far, an empty list when the file cannot be read at all.
        /// </summary>
        public static List<ScanResult> LoadCustomEntries()
        {
            List<ScanResult> entries = new List<ScanResult>();
            try
            {
                if (File.Exists(CustomFile))
                {
                    string[] lines = File.ReadAllLines(CustomFile);
                    foreach (string line in lines)
                    {
                        string[] parts = line.Split('|');
                        if (parts.Length == 2)
                        {
                            entries.Add(new ScanResult
                            {
                                DisplayName = parts[0],
                                FilePath = parts[1],
                                IsCustom = true,
                                Source = Resources2.Strings.Pq()
                            });
                        }
                    }
                }
            }
            catch
            {
            }
            return entries;
        }

        /// <summary>
        /// Appends name plus hS() plus path, where name is the file name without extension, e.g.
        /// "D:\G\Foo.exe" gives "Foo". A line already ending in hS() plus the same path
        /// case-insensitively is not added twice. The file is rewritten even when nothing changed,
        /// and IO errors reach the caller.
        /// </summary>
        public static void AddCustomEntry(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            List<string> lines = (File.Exists(CustomFile) ? File.ReadAllLines(CustomFile).ToList() : new List<string>());
            if (!lines.Any((string line) => line.EndsWith(Resources2.Strings.hS() + path, StringComparison.OrdinalIgnoreCase)))
            {
                lines.Add(name + Resources2.Strings.hS() + path);
            }
            File.WriteAllLines(CustomFile, lines.ToArray());
        }

        /// <summary>
        /// Matches process names against file names without extension case-insensitively, e.g.
        /// "C:\X\Game.exe" matches any process named "game" whatever folder it runs from; no
        /// entries means false.
        /// </summary>
        public static bool IsAnyProcessRunning(IEnumerable<ScanResult> entries)
        {
            HashSet<string> roots = new HashSet<string>(from e in entries
                                                        select Path.GetFileNameWithoutExtension(e.FilePath), StringComparer.OrdinalIgnoreCase);
            return Process.GetProcesses().Any((Process process) => roots.Contains(process.ProcessName));
        }

        /// <summary>
        /// Appends the fixed file name qZ() to folder; callers check that the file exists.
        /// </summary>
        private static string GetInnerExecutable(string folder)
        {
            return Path.Combine(folder, Resources2.Strings.qZ());
        }
    }

    /// <summary>
    /// One item with detection and readiness delegates; Refresh must run for IsDetected and IsReady
    /// to reflect the delegates rather than their defaults.
    /// </summary>
    public class ComponentStatus
    {
        public string Name;

        public string Description;

        public string Category;

        public string Explanation;

        public RowKind Risk;

        public bool IsVisible = true;

        public bool IsDetected = true;

        public bool IsRecommended;

        public bool NeedsRestart;

        public bool IsFlagged;

        public bool IsAction;

        public string Note;

        public bool IsReady;

        /// <summary>
        /// Called only when IsDetected is true; if it is null at that point, the resulting
        /// exception is caught in Refresh and IsReady becomes false.
        /// </summary>
        public Func<bool> readyCheck;

        /// <summary>
        /// Null means the item always counts as detected.
        /// </summary>
        public Func<bool> availabilityCheck;

        public Action onInstall;

        public Action onRemove;

        /// <summary>
        /// Three states read from the fields: not detected gives RQ(), detected but not ready gives
        /// Rp(), both gives aG().
        /// </summary>
        public string Status
        {
            get
            {
                if (IsDetected)
                {
                    if (!IsReady)
                    {
                        return Resources2.Strings.Rp();
                    }
                    return Resources2.Strings.aG();
                }
                return Resources2.Strings.RQ();
            }
        }

        /// <summary>
        /// Detection must be computed first because readiness depends on the fresh IsDetected; a
        /// throwing availabilityCheck counts as not detected.
        /// </summary>
        public void Refresh()
        {
            try
            {
                IsDetected = availabilityCheck == null || availabilityCheck();
            }
            catch
            {
                IsDetected = false;
            }
            try
            {
                // Short-circuit evaluation keeps readyCheck from running for an undetected item.
                IsReady = IsDetected && readyCheck();
            }
            catch
            {
                IsReady = false;
            }
        }
    }
}
