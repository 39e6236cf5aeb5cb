/*
 * Draws a fixed 1080 by 560 PNG comparing a baseline score card and a current one, and returns the
 * path it saved. RenderReport lays out a header, the game name, a hardware line, three metric
 * panels and a footer box with frame count, time, frame time and stutters. DrawPanel draws each
 * metric panel: it shows the current value if positive, else the baseline, and adds a delta box
 * only when both are positive. RenderReport creates every pen, brush and font once, passes them
 * down and disposes them when drawing ends.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using App.Data;
using Strings = Resources2.Strings;
namespace Benchmarking {
    public static class ReportRenderer {
        public static String RenderReport(SystemProfile profile, ScoreCard baseline, ScoreCard current, String outputPath = null) {
            // Without a path the image goes to the desktop, or to the data folder if the desktop
            // is missing, under a name built from a prefix, the current time and a suffix.
            if (String.IsNullOrEmpty(outputPath)) {
                String folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                if (!Directory.Exists(folder)) folder = StorageLocation.DataFolder;
                outputPath = Path.Combine(folder, Strings.BDW() + DateTime.Now.ToString(Strings.BDw()) + Strings.BDX()); }
            // Every coordinate below is an absolute pixel position for this size, so changing it
            // means moving the layout.
            using (Bitmap bitmap = new Bitmap(1080, 560, PixelFormat.Format32bppArgb))
            using (Graphics graphics = Graphics.FromImage(bitmap)) {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                graphics.Clear(Color.FromArgb(9, 9, 11));
                using (Pen borderPen = new Pen(Color.FromArgb(38, 38, 46), 1.5F))
                using (SolidBrush panelBrush = new SolidBrush(Color.FromArgb(17, 17, 20)))
                using (SolidBrush innerBrush = new SolidBrush(Color.FromArgb(12, 12, 15)))
                using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(250, 250, 250)))
                using (SolidBrush mutedBrush = new SolidBrush(Color.FromArgb(138, 138, 150)))
                using (SolidBrush dimBrush = new SolidBrush(Color.FromArgb(100, 100, 112)))
                using (SolidBrush accentBrush = new SolidBrush(Color.FromArgb(250, 250, 250)))
                using (Font titleFont = new Font(Strings.aIu(), 12, FontStyle.Bold))
                using (Font gameFont = new Font(Strings.aIu(), 22, FontStyle.Bold))
                using (Font specFont = new Font(Strings.bL(), 10.5F))
                using (Font labelFont = new Font(Strings.aIu(), 10, FontStyle.Bold))
                using (Font valueFont = new Font(Strings.bL(), 30, FontStyle.Bold))
                using (Font deltaFont = new Font(Strings.bL(), 14, FontStyle.Bold))
                using (Font smallFont = new Font(Strings.bL(), 10)) {
                    // Inset 16 px on each side: 16 + 1048 = 1064 leaves 16 of 1080, and 16 + 528 =
                    // 544 leaves 16 of 560.
                    graphics.DrawRectangle(borderPen, 16, 16, 1048, 528);
                    graphics.DrawString(Strings.BDx(), titleFont, textBrush, 42, 36);
                    String dateText = Strings.BDY() + DateTime.Now.ToString(Strings.dY());
                    SizeF dateSize = graphics.MeasureString(dateText, smallFont);
                    // Right-aligned to x 1038 by subtracting the measured text width.
                    graphics.DrawString(dateText, smallFont, mutedBrush, 1038 - dateSize.Width, 40);
                    // The name comes from the current card, then the baseline, then a placeholder.
                    String gameName = current != null && !String.IsNullOrEmpty(current.GameName) ? current.GameName : baseline != null && !String.IsNullOrEmpty(baseline.GameName) ? baseline.GameName : Strings.BDy();
                    graphics.DrawString(gameName + Strings.BDZ(), gameFont, textBrush, 40, 68);
                    String specText = profile != null ? profile.CpuName + Strings.BdA() + profile.MainGpu.Name + Strings.BdA() + profile.RamGB + Strings.BAL() + profile.RamConfiguredMhz + Strings.gp() : Strings.BDz();
                    graphics.DrawString(specText, specFont, mutedBrush, 42, 110);
                    graphics.DrawLine(borderPen, 40, 142, 1040, 142);
                    // The panels sit at x 40, 382 and 724, each 316 wide with 26 px gaps, so the
                    // last ends at 1040 like the divider line. A missing card passes 0, which
                    // DrawPanel treats as no value.
                    DrawPanel(graphics, 40, 164, 316, 258, Strings.Bda(), baseline != null ? baseline.AverageFps : 0, current != null ? current.AverageFps : 0, Strings.BdB(), true, panelBrush, innerBrush, borderPen, textBrush, mutedBrush, dimBrush, accentBrush, labelFont, valueFont, deltaFont, smallFont);
                    DrawPanel(graphics, 382, 164, 316, 258, Strings.Bdb(), baseline != null ? baseline.OnePercentLowFps : 0, current != null ? current.OnePercentLowFps : 0, Strings.BdB(), true, panelBrush, innerBrush, borderPen, textBrush, mutedBrush, dimBrush, accentBrush, labelFont, valueFont, deltaFont, smallFont);
                    DrawPanel(graphics, 724, 164, 316, 258, Strings.BdC(), baseline != null ? baseline.PointOnePercentLowFps : 0, current != null ? current.PointOnePercentLowFps : 0, Strings.BdB(), true, panelBrush, innerBrush, borderPen, textBrush, mutedBrush, dimBrush, accentBrush, labelFont, valueFont, deltaFont, smallFont);
                    graphics.FillRectangle(panelBrush, 40, 444, 1000, 74);
                    graphics.DrawRectangle(borderPen, 40, 444, 1000, 74);
                    // Unlike the panels, the footer also requires IsValid, so a present but
                    // invalid card shows placeholder text here.
                    String baselineText = baseline != null && baseline.IsValid ? Strings.BdD() + baseline.FrameCount + Strings.iq() + baseline.Seconds + Strings.Bdd() + baseline.AverageFrameMs.ToString(Strings.FF()) + Strings.BdE() + baseline.StutterCount : Strings.Bdc();
                    String currentText = current != null && current.IsValid ? Strings.BdF() + current.FrameCount + Strings.iq() + current.Seconds + Strings.Bdd() + current.AverageFrameMs.ToString(Strings.FF()) + Strings.BdE() + current.StutterCount : Strings.Bde();
                    graphics.DrawString(baselineText, smallFont, mutedBrush, 58, 459);
                    graphics.DrawString(currentText, smallFont, textBrush, 58, 483);
                    String footerTop = Strings.Bdf();
                    String footerBottom = Strings.BdG();
                    SizeF footerTopSize = graphics.MeasureString(footerTop, smallFont);
                    SizeF footerBottomSize = graphics.MeasureString(footerBottom, smallFont);
                    // Right-aligned to x 1022, 18 px inside the box's right edge at 1040.
                    graphics.DrawString(footerTop, smallFont, mutedBrush, 1022 - footerTopSize.Width, 459);
                    graphics.DrawString(footerBottom, smallFont, dimBrush, 1022 - footerBottomSize.Width, 483); }
                // Always saved as PNG, whatever extension outputPath has.
                bitmap.Save(outputPath, ImageFormat.Png); }
            Logger.Write(Strings.Bdg() + outputPath);
            return outputPath; }
        private static void DrawPanel(Graphics graphics, Int32 left, Int32 top, Int32 width, Int32 height, String title, Double baseline, Double current, String unit, Boolean highlight, Brush panelBrush, Brush innerBrush, Pen borderPen, Brush textBrush, Brush mutedBrush, Brush dimBrush, Brush accentBrush, Font labelFont, Font valueFont, Font deltaFont, Font smallFont) {
            graphics.FillRectangle(panelBrush, left, top, width, height);
            graphics.DrawRectangle(borderPen, left, top, width, height);
            graphics.DrawString(title, labelFont, mutedBrush, left + 18, top + 18);
            // Prefers the current value and falls back to the baseline, so one panel can show
            // either run.
            String mainValue = current > 0 ? current.ToString(Strings.aB()) : baseline > 0 ? baseline.ToString(Strings.aB()) : Strings.BdH();
            graphics.DrawString(mainValue + Strings.go() + unit, valueFont, textBrush, left + 16, top + 54);
            if (baseline > 0 && current > 0) {
                // Relative to the baseline. Baseline 100 and current 120 give +20 and +20%;
                // baseline 80 and current 60 give -20 and -25%. Requiring both values to be
                // positive rules out division by zero.
                Double percentChange = (current - baseline) / baseline * 100;
                Double difference = current - baseline;
                // A sign is prefixed only for non-negative values, because ToString already writes
                // the minus for negative ones.
                String sign = difference >= 0 ? Strings.Dm() : Strings.DefaultText();
                String deltaText = sign + difference.ToString(Strings.Z()) + Strings.go() + unit + Strings.cP() + sign + percentChange.ToString(Strings.Z()) + Strings.agh();
                graphics.FillRectangle(innerBrush, left + 18, top + 120, width - 36, 34);
                graphics.DrawRectangle(borderPen, left + 18, top + 120, width - 36, 34);
                graphics.DrawString(deltaText, deltaFont, accentBrush, left + 28, top + 126); }
            else graphics.DrawString(Strings.Bdh(), smallFont, dimBrush, left + 18, top + 128);
            graphics.DrawLine(borderPen, left + 18, top + 178, left + width - 18, top + 178);
            graphics.DrawString(Strings.BdI(), smallFont, dimBrush, left + 18, top + 194);
            // The baseline and current rows each show their value or a placeholder on their own,
            // independently of the delta above.
            graphics.DrawString(baseline > 0 ? baseline.ToString(Strings.Z()) + Strings.go() + unit : Strings.BdH(), smallFont, mutedBrush, left + 110, top + 194);
            graphics.DrawString(Strings.Bdi(), smallFont, dimBrush, left + 18, top + 220);
            graphics.DrawString(current > 0 ? current.ToString(Strings.Z()) + Strings.go() + unit : Strings.BdH(), smallFont, textBrush, left + 110, top + 220); } } }
