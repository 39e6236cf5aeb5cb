namespace Zenith
{
    /// <summary>Colours of the cards drawn in code (MainWindow.NetworkCardAndAppLists.cs), for CreateBrush: the raised card surface and its border.</summary>
    public static class CardColors
    {
        public const string Elev1 = "#0D1511";
        public const string Strk = "#1E2B23";
    }
}
