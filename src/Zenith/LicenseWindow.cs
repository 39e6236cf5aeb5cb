using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Acceleration;
using App.Data;

namespace Zenith
{
	public partial class LicenseWindow : Window, IComponentConnector
	{
		private const string DiscordInviteUrl = "https://support-chat.example/invite";

		public bool ActivatedOk
		{
			get;
			private set;
		}

		public LicenseWindow(string preset = null)
		{
			base.SourceInitialized += delegate
			{
				NativeSystemInfo.ApplyWindowAttributes(new WindowInteropHelper(this).Handle);
			};
			AddHandler(ButtonBase.ClickEvent, (RoutedEventHandler)delegate
			{
				SoundPlayer.Play(LogLevel.Click);
			}, handledEventsToo: true);
			base.Loaded += delegate
			{
				SoundPlayer.Initialize();
				base.Opacity = 0.0;
				BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(200.0))
				{
					EasingFunction = new CubicEase
					{
						EasingMode = EasingMode.EaseOut
					}
				});
				ThreadPool.QueueUserWorkItem(delegate
				{
					string hwid = LicenseManager.ComputeMachineId();
					Dispatcher.BeginInvoke((Action)delegate
					{
						HwidText.Text = hwid;
					});
				});
				if (!string.IsNullOrEmpty(preset) && preset != "exit")
				{
					ShowStatus(preset, isError: true);
				}
				KeyInputBox.Focus();
			};
			InitializeComponent();
		}

		private void CopyHwid_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Windows.Clipboard.SetText(HwidText.Text);
				BtnCopyHwid.Content = "Copied OK";
				ShowStatus("HWID copied to clipboard: " + HwidText.Text);
			}
			catch
			{
			}
		}

		private void PasteFromClipboard_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (System.Windows.Clipboard.ContainsText())
				{
					KeyInputBox.Text = System.Windows.Clipboard.GetText().Trim();
					StatusBanner.Visibility = Visibility.Collapsed;
				}
			}
			catch
			{
			}
		}

		private void KeyInputBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				e.Handled = true;
				Activate_Click(sender, null);
			}
		}

		private void Activate_Click(object sender, RoutedEventArgs e)
		{
			Badge c = LicenseManager.ParseLicense(KeyInputBox.Text);
			if (!c.IsPinned)
			{
				SoundPlayer.Play(LogLevel.Error);
				ShowStatus(c.Description, isError: true);
				return;
			}
			LicenseCheckResult a = LicenseManager.RequestLicense(c.Subtitle, null, null, null, null, null, false);
			if (a.Responded && !a.Valid)
			{
				SoundPlayer.Play(LogLevel.Error);
				ShowStatus(string.IsNullOrEmpty(a.Message) ? "Access denied. Key mismatch or expired lifecycle." : a.Message, isError: true);
				return;
			}
			Badge c2 = LicenseManager.ActivateLicense(KeyInputBox.Text);
			if (!c2.IsPinned)
			{
				SoundPlayer.Play(LogLevel.Error);
				ShowStatus(c2.Description, isError: true);
			}
			else
			{
				SoundPlayer.Play(LogLevel.Success);
				ActivatedOk = true;
				ShowStatus(c2.BadgeText + " access activated successfully! Welcome.");
				base.DialogResult = true;
				Close();
			}
		}

		private void ShowStatus(string msg, bool isError = false)
		{
			StatusText.Text = msg;
			StatusBanner.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isError ? "#E8EBF0" : "#EEF2EF"));
			StatusBanner.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isError ? "#A45A5A" : "#4FA06A"));
			StatusText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isError ? "#C44848" : "#59A878"));
			StatusBanner.Visibility = Visibility.Visible;
		}

		private void DiscordLink_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(HwidText.Text) && HwidText.Text.StartsWith("ZEN-"))
				{
					System.Windows.Clipboard.SetText(HwidText.Text);
				}
				Process.Start("https://support-chat.example/invite");
				ShowStatus("Opened Discord invite. Hardware ID copied to clipboard. Open a ticket to get a license key and unlock the launcher.");
			}
			catch
			{
			}
		}

		private void CloseWindow_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = false;
			Close();
		}
	}
}
