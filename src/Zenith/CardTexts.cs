namespace Zenith
{
    /// <summary>The texts of the network card, the "fewer processes" panel, the bloatware list and the app uninstaller
    /// (MainWindow.NetworkCardAndAppLists.cs). Placeholders in braces are replaced by the caller.</summary>
    public static class CardTexts
    {
        // Network test
        public static readonly string NetTestTitle = Resources2.Strings.aNY();
        public static readonly string Networking = Resources2.Strings.NetworkCategory();
        public static readonly string NetTestInitial = "Run network test";
        public static readonly string NetTestBusy = "Testing …";
        public static readonly string NetTestLatest = "Test again";
        public static readonly string NetTestConfirmation = "Zenith will ping the target host, the first hops of the route and your DNS server for about 10 seconds, then grade the connection and recommend network tweaks. Nothing is changed. Start the test?";
        public static readonly string NetTestProbingTargets = "Probing the target host …";
        public static readonly string NetTestCompletedLog = "Network test completed";
        public static readonly string NetRecommendationsApplied = "Network recommendations updated";
        public static readonly string NetRecommendationsBatch = "Apply ";
        public static readonly string NetRecommendationsBatchSuffix = " recommended tweaks";
        public static readonly string NetNoValidTweaksForConfiguration = "None of the recommended tweaks is pending on this PC.";
        public static readonly string NetTweaksConfirmation = "Apply {n} recommended network tweaks? If one fails, the batch is undone; you can also undo it afterwards.";
        public static readonly string NetApplyingBatch = "Applying {n} network tweaks …";
        public static readonly string NetApplyingTweak = "Applied {i} of {n}: {nm}";
        public static readonly string NetTweakBatchFailed = "Batch undone: this tweak could not be applied: ";
        public static readonly string NetApplied = "{n} network tweaks applied";
        public static readonly string NetAppliedPartial = "{done} network tweaks applied, {fail} failed";

        // Fewer processes and services
        public static readonly string LowProcessesTweak = "Fewer processes and services";

        // Bloatware (the kind BloatRemover gives its bloatware rows)
        public static readonly string Bloatware = "Bloatware";
        public static readonly string NoPendingApps = "No bloatware left to remove";
        public static readonly string QuickNoAppxChecked = "No removable Store app was found on this PC.";
        public static readonly string AppsAvailableForRemoval = "{0} apps can be removed";
        public static readonly string LabelPackage = "  ·  ";

        // App uninstaller
        public static readonly string AppNoListLoaded = "The list of installed apps is not loaded yet.";
        public static readonly string AppPipelineIdentified = "{0} selected for removal · {1} to review by hand";
        public static readonly string AppPipelineCount = "Uninstall {0} selected";
        public static readonly string AppPublisherDot = "· ";
        public static readonly string AppVendorUninstallerAvailable = "Vendor uninstaller available";
        public static readonly string AppManualReviewNoAction = "Review by hand: Zenith will not remove it";
        public static readonly string ReviewBadge = "REVIEW";
    }
}
