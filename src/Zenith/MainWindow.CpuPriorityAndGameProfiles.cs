/*
 * Builds the WPF card lists for three parts of the main window at runtime: per-process CPU
 * priority rules, game profiles, and pro game config files. It also shows driver backup status and
 * starts driver backups and restores. Each builder clears its panel and rebuilds it from window
 * fields such as cpuPrioItems, gameProfiles, proGameConfigs and latestDriverBackup. Every button
 * or checkbox is wired to a small context object that carries the entry and the window, so one
 * shared handler knows which entry was clicked. Slow work is queued on the thread pool. The
 * updateBusy and isBusy flags block driver actions while another operation runs. ApplyGameProfile
 * saves the user's HUD, boost and background settings before a profile changes them and puts them
 * back when no profile matches.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using Acceleration;
using App.Data;
using Strings = Resources2.Strings;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        // ── CPU Priority ────────────────────────────────────────────────────
        private void RebuildCpuPriorityList()
        {
            // If the panel is not available, nothing is built. Clearing it first means each call
            // fully replaces the cards, so calling this again after a priority change never
            // duplicates rows.
            if (CpuPrioListPanel == null) return;
            CpuPrioListPanel.Children.Clear();

            // With a null or empty list, only the summary text is set and the method returns
            // early. The badge keeps whatever text it already had.
            if (cpuPrioItems == null || cpuPrioItems.Count == 0)
            {
                if (CpuPrioSummaryTxt != null) CpuPrioSummaryTxt.Text = Strings.CP();
                return;
            }

            // The badge counts only entries set to Low. For example, three Low entries give "3"
            // followed by the suffix text; zero Low entries switch the badge to a fixed text.
            int lowered = cpuPrioItems.Count(i => i.Priority == CpuPriorityLevel.Low);
            if (CpuPrioBadgeTxt != null)
                CpuPrioBadgeTxt.Text = lowered > 0 ? $"{lowered}{Strings.CQ()}" : Strings.Cp();
            if (CpuPrioSummaryTxt != null)
            {
                // The summary prefix depends on whether the CPU is flagged as low-core. If
                // systemInfo is null, the default prefix is used.
                string rec = systemInfo != null && systemInfo.IsLowCoreCpu ? Strings.Cq() : Strings.DefaultText();
                CpuPrioSummaryTxt.Text = rec + Strings.CR();
            }

            // Each tuple pairs a priority level with its button label, in left-to-right button
            // order. The loop below reads only Item1 (the level) and Item2 (the label).
            var priOptions = new[]
            {
                Tuple.Create(CpuPriorityLevel.Low,    Strings.Cr(), Strings.CS(), Strings.Cs()),
                Tuple.Create(CpuPriorityLevel.BelowNormal,    Strings.CT(), Strings.Ct(), Strings.CU()),
                Tuple.Create(CpuPriorityLevel.NoInfluence,  Strings.Cu(), Strings.CV(), Strings.bk()),
                Tuple.Create(CpuPriorityLevel.AboveNormal,  Strings.Cv(), Strings.CW(), Strings.Cw()),
                Tuple.Create(CpuPriorityLevel.High, Strings.CX(), Strings.Cx(), Strings.CY()),
            };

            // At most 22 entries get a card; any entries after the 22nd are not shown.
            foreach (var entry in cpuPrioItems.Take(22))
            {
                // The context object holds this row's entry so that every priority button in the
                // row reaches the same entry through its Holder.
                var itemContext = new CpuItemContext();
                itemContext.Entry = entry;
                var item = itemContext.Entry;

                // Entries whose priority is anything other than NoInfluence get a different border
                // colour, so rows with an active rule stand out.
                var card = new Border
                {
                    Background       = CreateBrush(Strings.Cy()),
                    BorderBrush      = CreateBrush(item.Priority != CpuPriorityLevel.NoInfluence ? Strings.Cz() : Strings.CZ()),
                    BorderThickness  = new Thickness(1),
                    CornerRadius     = new CornerRadius(9),
                    Padding          = new Thickness(12, 8, 12, 8),
                    Margin           = new Thickness(0, 5, 0, 0)
                };

                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Left: process info
                var left = new StackPanel { Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
                var nameRow = new StackPanel { Orientation = Orientation.Horizontal };
                nameRow.Children.Add(new TextBlock { Text = item.DisplayName, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(Strings.Cb()), VerticalAlignment = VerticalAlignment.Center });
                // The source badge colours come from one comparison of item.Source against a
                // single value; every other source gets the second colour pair.
                string sourceBackground = item.Source == Strings.cA() ? Strings.CS() : Strings.CV();
                string sourceForeground = item.Source == Strings.cA() ? Strings.Cw() : Strings.bk();
                nameRow.Children.Add(CreateBadge(item.Source, sourceBackground, sourceForeground, 7));
                // A second, smaller badge is added only for processes that are running now.
                if (item.IsRunning)
                    nameRow.Children.Add(CreateBadge(Strings.ca(), Strings.cB(), Strings.cb(), 5));
                left.Children.Add(nameRow);
                left.Children.Add(new TextBlock { Text = item.FileName, FontSize = 10, Foreground = CreateBrush(Strings.cC()), Margin = new Thickness(0, 2, 0, 0) });

                // Right: priority buttons
                var right = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

                foreach (var option in priOptions)
                {
                    // Each button gets its own context holding the row, the window and the level
                    // it stands for. Its click handler therefore needs no lookup to know which
                    // entry and which level were picked.
                    var buttonContext = new CpuLevelButtonContext();
                    buttonContext.Holder = itemContext;
                    buttonContext.Owner = this;
                    buttonContext.Level = option.Item1;
                    var pri = buttonContext.Level;
                    // There is no Normal button, so an entry at Normal shows the NoInfluence
                    // button as selected. For example, Priority == Normal makes pri == NoInfluence
                    // true here and that button is drawn bold.
                    bool selected = item.Priority == pri || (pri == CpuPriorityLevel.NoInfluence && item.Priority == CpuPriorityLevel.Normal);
                    // When selected, High, AboveNormal and Low each get their own background,
                    // while BelowNormal and NoInfluence share one. NoInfluence and BelowNormal
                    // also switch to a different foreground so their text stays readable on that
                    // background.
                    var btn = new Button
                    {
                        Content           = option.Item2,
                        Padding           = new Thickness(8, 4, 8, 4),
                        Margin            = new Thickness(3, 0, 0, 0),
                        FontSize          = 10.5,
                        FontWeight        = selected ? FontWeights.Bold : FontWeights.Normal,
                        Background        = CreateBrush(selected
                            ? (pri == CpuPriorityLevel.High ? Strings.CA()
                             : pri == CpuPriorityLevel.AboveNormal  ? Strings.cd()
                             : pri == CpuPriorityLevel.Low    ? Strings.cD() : Strings.Cb())
                            : Strings.cc()),
                        Foreground        = CreateBrush(selected
                            ? (pri == CpuPriorityLevel.NoInfluence || pri == CpuPriorityLevel.BelowNormal ? Strings.ce() : Strings.Cb())
                            : Strings.cE()),
                        BorderBrush       = CreateBrush(selected ? Strings.Cb() : Strings.cF()),
                        BorderThickness   = new Thickness(1),
                        Cursor            = System.Windows.Input.Cursors.Hand,
                    };
                    // The handler lives on the context object, not in a lambda, so it carries the
                    // entry and level this button was built with.
                    btn.Click += buttonContext.OnClick;
                    right.Children.Add(btn);
                }

                // The left column is star-sized and the right column is Auto, so the priority
                // buttons keep their natural width and the process text takes the remaining space.
                Grid.SetColumn(left, 0);
                Grid.SetColumn(right, 1);
                grid.Children.Add(left);
                grid.Children.Add(right);
                card.Child = grid;
                CpuPrioListPanel.Children.Add(card);
            }
        }

        /// <summary>
        /// Applying defaults needs a Pro license and runs on a thread-pool thread so the window
        /// stays responsive. Resetting rules has no license check.
        /// </summary>
        private void OnApplyCpuPrioritiesClick(object s, RoutedEventArgs e)  { if (!RequireProLicense(Strings.cf())) return; ThreadPool.QueueUserWorkItem(ApplyDefaultCpuPriorities); }
        private void OnResetCpuPrioritiesClick(object s, RoutedEventArgs e)  { ThreadPool.QueueUserWorkItem(ClearCpuPriorityRules); }
        private void OnAddCpuPriorityAppClick(object s, RoutedEventArgs e)
        {
            // The license is checked before the file dialog opens, so unlicensed users never get
            // to pick a file.
            if (!RequireProLicense(Strings.cf())) return;
            try
            {
                var handler = new CpuPriorityAddAppHandler();
                handler.Owner = this;
                var dlg = new OpenFileDialog { Title = Strings.cG(), Filter = Strings.cg() };
                if (dlg.ShowDialog() != true) return;
                // Only the file name is kept, so the rule is keyed by executable name. For
                // example, picking C:\Games\x.exe stores "x.exe".
                handler.Path = Path.GetFileName(dlg.FileName);
                // Excluded executables show a toast and stop here, before any work is queued.
                if (PriorityManager.IsExcluded(handler.Path)) { ShowToast(handler.Path + Strings.cH(), true); return; }
                // Adding the rule runs on the thread pool through the handler, which already holds
                // the window and the file name.
                ThreadPool.QueueUserWorkItem(handler.AddApp);
            }
            catch { }
        }

        // ── Game Profiles ───────────────────────────────────────────────────
        private void RebuildGameProfileList()
        {
            // The empty-state message is added inside the panel itself. The summary text is left
            // as it was.
            if (GameProfilesPanel == null) return;
            GameProfilesPanel.Children.Clear();

            if (gameProfiles == null || gameProfiles.Count == 0)
            {
                GameProfilesPanel.Children.Add(new TextBlock { Text = Strings.ch(), FontSize = 11.5, Foreground = CreateBrush(Strings.cC()) });
                return;
            }

            // The summary reads as auto-apply count over total. For example, five profiles with
            // two set to AutoApply give "2", the joining text, "5", then the suffix.
            int autoActive = gameProfiles.Count(p => p.AutoApply);
            if (GameProfilesSummaryTxt != null)
                GameProfilesSummaryTxt.Text = $"{autoActive}{Strings.aw()}{gameProfiles.Count}{Strings.cI()}";

            // Only the first 8 profiles are shown as cards.
            foreach (var profile in gameProfiles.Take(8))
            {
                var ctx = new GameProfileCardContext();
                ctx.Owner = this;
                ctx.Option = profile;
                var p = ctx.Option;

                // A profile counts as active when its name matches activeProfileGameName, ignoring
                // case, which is the same comparison ApplyGameProfile uses.
                bool isActive = !string.IsNullOrEmpty(activeProfileGameName)
                             && activeProfileGameName.Equals(p.GameName, StringComparison.OrdinalIgnoreCase);

                // Border colour follows a fixed order: an active profile wins over AutoApply, and
                // AutoApply wins over the plain default.
                var card = new Border
                {
                    Background      = CreateBrush(Strings.bX()),
                    BorderBrush     = isActive ? CreateBrush(Strings.cJ()) : p.AutoApply ? CreateBrush(Strings.ci()) : CreateBrush(Strings.bx()),
                    BorderThickness = new Thickness(1),
                    CornerRadius    = new CornerRadius(9),
                    Padding         = new Thickness(12, 9, 12, 9),
                    Margin          = new Thickness(0, 0, 0, 7)
                };

                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var left = new StackPanel { Margin = new Thickness(0, 0, 12, 0) };
                var nameRow = new WrapPanel { Orientation = Orientation.Horizontal };
                nameRow.Children.Add(new TextBlock { Text = p.GameName, FontSize = 13, FontWeight = FontWeights.Bold, Foreground = p.AutoApply ? CreateBrush(Strings.Cb()) : CreateBrush(Strings.bk()), VerticalAlignment = VerticalAlignment.Center });
                // A profile shows only one badge: the active badge if it is active, otherwise the
                // auto badge if AutoApply is set.
                if (isActive) nameRow.Children.Add(CreateBadge(Strings.cj(), Strings.cJ(), Strings.ce(), 8));
                else if (p.AutoApply) nameRow.Children.Add(CreateBadge(Strings.cK(), Strings.Cb(), Strings.ce(), 8));
                left.Children.Add(nameRow);

                var opts = new WrapPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };
                // Each option checkbox gets a label, the profile's current value and a setter on
                // the card context. Toggling a box writes back to this profile through ctx.
                Func<string, bool, Action<bool>, CheckBox> optChk = CreateCheckBox;
                opts.Children.Add(optChk(Strings.ck(), p.ShowHud, ctx.SetShowHud));
                opts.Children.Add(optChk(Strings.cL(), p.Boost, ctx.SetBoost));
                opts.Children.Add(optChk(Strings.cl(), p.FreeRam, ctx.SetFreeRam));
                opts.Children.Add(optChk(Strings.cM(), p.LimitBackgroundApps, ctx.SetLimitBackgroundApps));
                left.Children.Add(opts);

                // The auto-apply toggle sits alone in the right column. FindResource throws if the
                // style key cannot be resolved.
                ctx.CheckBox = new CheckBox { Style = (Style)FindResource(Strings.cm()), IsChecked = p.AutoApply, VerticalAlignment = VerticalAlignment.Center };
                // Click is used rather than Checked or Unchecked, so only user clicks reach the
                // handler; setting IsChecked from code does not.
                ctx.CheckBox.Click += ctx.OnCheckChanged;

                Grid.SetColumn(ctx.CheckBox, 1);
                grid.Children.Add(left);
                grid.Children.Add(ctx.CheckBox);
                card.Child = grid;
                GameProfilesPanel.Children.Add(card);
            }
        }

        private void ApplyGameProfile(string gameName)
        {
            // In capture mode, profile switching is skipped entirely.
            if (isCaptureMode) return;
            // When no profile matches gameName, resolved takes the default text instead of a game
            // name.
            var profile = EntryStore.FindEntry(gameProfiles, gameName);
            string resolved = profile != null ? profile.GameName : Strings.DefaultText();

            // A request for the profile that is already active, matched ignoring case, returns at
            // once, so repeated calls for the same game do nothing.
            if (string.Equals(resolved, activeProfileGameName, StringComparison.OrdinalIgnoreCase)) return;

            // Restore previous profile if applicable
            if (!string.IsNullOrEmpty(activeProfileGameName) && string.IsNullOrEmpty(resolved))
            {
                // Restore path: runs when a profile is active and no name was resolved. It clears
                // the active name and puts back the HUD, boost and background settings saved when
                // the first profile was applied.
                var last = activeProfileGameName;
                activeProfileGameName  = Strings.DefaultText();
                hudEnabled             = preProfileHud;
                UpdateHudState();
                boost.ManualBoost          = preProfileBoost;
                boost.LimitBackgroundHogs  = preProfileBg;
                // Throttled processes are released only if background limiting was off before the
                // profile. If the user had it on, the throttling stays.
                if (!preProfileBg) boost.RestoreThrottled();
                // The timer lock is recomputed from the restored boost state, not simply turned
                // off.
                boost.SetTimerLock(boost.IsBoostActive && boost.LockTimer);
                Logger.Write(Strings.cN() + last + Strings.cn());
                // The list is rebuilt so the active badge and border are removed from the previous
                // profile's card.
                RebuildGameProfileList();
                return;
            }
            // Apply new profile
            if (profile != null)
            {
                // The snapshot is taken only when no profile is active. Switching straight from
                // game A to game B therefore keeps the user's original settings, not the values A
                // had set.
                if (string.IsNullOrEmpty(activeProfileGameName))
                {
                    preProfileHud   = hudEnabled;
                    preProfileBoost = boost.ManualBoost;
                    preProfileBg    = boost.LimitBackgroundHogs;
                }
                activeProfileGameName = profile.GameName;
                // A profile only turns features on and never turns them off. For example, moving
                // from a boost profile to one without boost leaves boost on until the restore path
                // runs.
                if (profile.ShowHud && !hudEnabled) { hudEnabled = true; UpdateHudState(); }
                // Turning on boost also locks the timer, both through LockTimer and SetTimerLock.
                if (profile.Boost) { boost.ManualBoost = true; boost.LockTimer = true; boost.SetTimerLock(true); }
                if (profile.LimitBackgroundApps) boost.LimitBackgroundHogs = true;
                // Standby memory purging runs on the thread pool so profile activation does not
                // wait for it.
                if (profile.FreeRam) ThreadPool.QueueUserWorkItem(PurgeStandbyQuietly);
                Logger.Write(Strings.cO() + profile.GameName);
                RebuildGameProfileList();
            }
        }

        // ── Driver Backup ───────────────────────────────────────────────────
        private void RefreshDriverBackupStatus()
        {
            // The status line shows the backup name, file count and formatted size. The restore
            // button is visible only while a backup exists.
            if (DriverBackupStatusTxt == null) return;
            if (latestDriverBackup != null)
            {
                DriverBackupStatusTxt.Text = Strings.co() + latestDriverBackup.Name + Strings.cP() + latestDriverBackup.FileCount + Strings.cp() + StartupScanner.FormatBytes(latestDriverBackup.TotalBytes) + Strings.cQ();
                if (BtnRestoreDrivers != null) BtnRestoreDrivers.Visibility = Visibility.Visible;
            }
            else
            {
                DriverBackupStatusTxt.Text = Strings.cq();
                if (BtnRestoreDrivers != null) BtnRestoreDrivers.Visibility = Visibility.Collapsed;
            }
        }

        private void OnBackupDriversClick(object s, RoutedEventArgs e)
        {
            // The guard ignores the click while either busy flag is set. updateBusy is set here,
            // before the work is queued, so a second click is blocked right away.
            if (updateBusy || isBusy) return;
            updateBusy = true;
            if (BtnBackupDrivers != null) BtnBackupDrivers.IsEnabled = false;
            UpdateProgressPanel.Visibility = Visibility.Visible;
            // The bar starts at 15 to show the backup has begun; the queued work takes it from
            // there.
            UpdateProgressBar.Value = 15;
            UpdateProgressText.Text = Strings.cR();
            ThreadPool.QueueUserWorkItem(CreateDriverBackup);
        }

        private void OnRestoreDriversClick(object s, RoutedEventArgs e)
        {
            // Restoring needs a known backup and a Yes in the confirmation dialog. The dialog text
            // includes the backup's file count and name.
            if (updateBusy || isBusy || latestDriverBackup == null) return;
            var r = MessageBox.Show($"{Strings.cr()}{latestDriverBackup.FileCount}{Strings.cS()}{latestDriverBackup.Name}{Strings.cs()}",
                Strings.cT(), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (r != MessageBoxResult.Yes) return;
            updateBusy = true;
            if (BtnRestoreDrivers != null) BtnRestoreDrivers.IsEnabled = false;
            UpdateProgressPanel.Visibility = Visibility.Visible;
            // Restore starts the progress bar at 20, not 15 as backup does.
            UpdateProgressBar.Value = 20;
            UpdateProgressText.Text = Strings.ct();
            ThreadPool.QueueUserWorkItem(RestoreDriverBackup);
        }

        // ── Pro Game Configs ────────────────────────────────────────────────
        private Border BuildProConfigCard()
        {
            // One handler is shared by the whole card. Its Configs list is the set that the
            // apply-all button acts on.
            var configHandler = new ProGameConfigHandler();
            configHandler.Owner = this;

            var card = new Border
            {
                Background      = CreateBrush(Strings.cU()),
                BorderBrush     = CreateBrush(Strings.cu()),
                BorderThickness = new Thickness(1),
                CornerRadius    = new CornerRadius(12),
                Padding         = new Thickness(18, 15, 18, 15),
                Margin          = new Thickness(0, 0, 0, 14)
            };

            var panel = new StackPanel();
            // Configs are split by two predicates: those passing IsOptionActive get full cards,
            // and those passing IsOptionDisabled are only listed by name at the end.
            configHandler.Configs = proGameConfigs.Where(IsOptionActive).ToList();
            var autoConfigs   = configHandler.Configs;
            var manualConfigs = proGameConfigs.Where(IsOptionDisabled).ToList();

            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var headerLeft = new StackPanel();
            var titleRow = new StackPanel { Orientation = Orientation.Horizontal };
            titleRow.Children.Add(new TextBlock { Text = Strings.cV(), FontSize = 15, FontWeight = FontWeights.Bold, Foreground = CreateBrush(Strings.Cb()), VerticalAlignment = VerticalAlignment.Center });
            // The count badge uses highlighted colours only when at least one config gets a card;
            // with zero it falls back to muted colours.
            titleRow.Children.Add(CreateBadge(autoConfigs.Count + Strings.cv(), autoConfigs.Count > 0 ? Strings.Cb() : Strings.cW(), autoConfigs.Count > 0 ? Strings.ce() : Strings.bk(), 9));
            titleRow.Children.Add(CreateBadge(Strings.cw(), Strings.cW(), Strings.ah(), 7));
            headerLeft.Children.Add(titleRow);
            headerLeft.Children.Add(new TextBlock { Text = Strings.cX(), FontSize = 11.5, Foreground = CreateBrush(Strings.bu()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 14, 0) });
            headerGrid.Children.Add(headerLeft);

            // The apply-all button appears only when at least one config still needs applying. Its
            // label includes the count from IsNotAppliedEntry.
            if (autoConfigs.Any(IsNotAppliedOption))
            {
                var toggleBtn = new Button { Content = Strings.cx() + autoConfigs.Count(IsNotAppliedEntry) + Strings.aY(), Style = (Style)FindResource(Strings.aZ()), Padding = new Thickness(13, 7, 13, 7), FontSize = 11.5, VerticalAlignment = VerticalAlignment.Center };
                // Apply-all is wired to the shared handler, so it works on configHandler.Configs.
                toggleBtn.Click += configHandler.OnApplyAllClick;
                Grid.SetColumn(toggleBtn, 1);
                headerGrid.Children.Add(toggleBtn);
            }
            panel.Children.Add(headerGrid);

            if (autoConfigs.Count > 0)
            {
                var cardList = new StackPanel { Margin = new Thickness(0, 12, 0, 0) };
                foreach (var config in autoConfigs)
                {
                    // Each card's context links back to the shared handler through Parent and
                    // holds its own config for the restore and apply handlers.
                    var cardContext = new ProConfigCardContext();
                    cardContext.Parent = configHandler;
                    cardContext.Config = config;
                    var p = cardContext.Config;

                    var cardBorder = new Border
                    {
                        Background      = CreateBrush(Strings.bX()),
                        BorderBrush     = p.IsApplied ? CreateBrush(Strings.ci()) : CreateBrush(Strings.bx()),
                        BorderThickness = new Thickness(1),
                        CornerRadius    = new CornerRadius(9),
                        Padding         = new Thickness(13, 9, 13, 9),
                        Margin          = new Thickness(0, 0, 0, 7)
                    };

                    var cardGrid = new Grid();
                    cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                    var cardLeft = new StackPanel { Margin = new Thickness(0, 0, 12, 0) };
                    var cardTitleRow = new WrapPanel { Orientation = Orientation.Horizontal };
                    cardTitleRow.Children.Add(new TextBlock { Text = p.Game, FontSize = 13, FontWeight = FontWeights.Bold, Foreground = CreateBrush(Strings.Cb()), VerticalAlignment = VerticalAlignment.Center });
                    cardTitleRow.Children.Add(CreateBadge(p.ConfigFileName, Strings.bZ(), Strings.bk(), 8));
                    if (p.IsApplied)
                        cardTitleRow.Children.Add(CreateBadge(Strings.cY(), Strings.Cb(), Strings.ce(), 6));
                    cardLeft.Children.Add(cardTitleRow);
                    cardLeft.Children.Add(new TextBlock { Text = p.Changes, FontSize = 11, Foreground = CreateBrush(Strings.cy()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });

                    var actionPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                    // The restore button is added only for configs that have a backup.
                    if (p.HasBackup)
                    {
                        var dlBtn = new Button { Content = Strings.BP(), Style = (Style)FindResource(Strings.az()), Padding = new Thickness(10, 5, 10, 5), FontSize = 11, Margin = new Thickness(0, 0, 7, 0) };
                        dlBtn.Click += cardContext.OnRestoreClick;
                        actionPanel.Children.Add(dlBtn);
                    }
                    // The main button's label and style both depend on IsApplied, so one button
                    // serves both the applied and not-applied states.
                    var enableBtn = new Button { Content = p.IsApplied ? Strings.cz() : Strings.cZ(), Style = (Style)FindResource(p.IsApplied ? Strings.az() : Strings.aZ()), Padding = new Thickness(12, 5, 12, 5), FontSize = 11.5 };
                    enableBtn.Click += cardContext.OnApplyClick;
                    actionPanel.Children.Add(enableBtn);

                    Grid.SetColumn(actionPanel, 1);
                    cardGrid.Children.Add(cardLeft);
                    cardGrid.Children.Add(actionPanel);
                    cardBorder.Child = cardGrid;
                    cardList.Children.Add(cardBorder);
                }
                panel.Children.Add(cardList);
            }
            else
            {
                // With no auto configs, a message replaces the card list.
                panel.Children.Add(new TextBlock { Text = Strings.DA(), FontSize = 11.5, Foreground = CreateBrush(Strings.cC()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 0) });
            }

            // The manual-config line appears only when both lists are non-empty. Names from
            // GetOptionMessage are joined with a separator after a lead-in text.
            if (manualConfigs.Count > 0 && autoConfigs.Count > 0)
            {
                panel.Children.Add(new TextBlock { Text = Strings.Da() + string.Join(Strings.aF(), manualConfigs.Select(GetOptionMessage).ToArray()), FontSize = 10.5, Foreground = CreateBrush(Strings.DB()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2, 4, 0, 0) });
            }

            // The card is returned, not added to any panel; the caller decides where it goes.
            card.Child = panel;
            return card;
        }
    }
}
