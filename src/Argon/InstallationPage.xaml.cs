/*
 * Starts the current session's install when the page appears and feeds its text progress reports
 * through OnProgress, which picks a setter by marker text. Visible changes are posted to the main
 * thread. The last clamped fraction is kept in a field so the fill bar can be resized again
 * whenever the track's size changes.
 */
using System;
using FendaLor.Engine;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Argon;

public partial class InstallationPage : ContentPage
{
    private readonly ILogger<InstallationPage> _logger;
    /// <summary>
    /// Last reported fraction, clamped to 0..1, reused when the track is resized.
    /// </summary>
    private double _total;
    private string _downloadedBytes = string.Empty;
    private string _speedText = string.Empty;

    public InstallationPage(ILogger<InstallationPage> logger)
    {
        InitializeComponent();
        _logger = logger;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Track.SizeChanged += OnTrackSizeChanged;
        // Not awaited; InstallAsync catches its own exceptions.
        _ = InstallAsync();
    }

    private async Task InstallAsync()
    {
        try
        {
            // Current is dereferenced without a check; InitPage only navigates here when a session
            // exists.
            await Argon.Galralor.GalralorSession.Current!.InstallAsync(new Progress<UpdateProgress>(OnProgress));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Install failed");
            ErrorThrow.Throw(e);
        }
    }

    private void OnTrackSizeChanged(object? sender, EventArgs e)
    {
        DriveFill(_total);
    }

    public string InstallingTitleText
    {
        set => MainThread.BeginInvokeOnMainThread(() => Shimmer.Text = value);
    }

    public double TotalProgress
    {
        set
        {
            // Clamps out-of-range input, e.g. 1.25 becomes 1 and -0.1 becomes 0.
            _total = Math.Max(0, Math.Min(1, value));
            MainThread.BeginInvokeOnMainThread(() => DriveFill(_total));
            // Math.Round rounds halves to even, so 0.425 shows "42%" and 0.456 shows "46%".
            MainThread.BeginInvokeOnMainThread(() => PercentLabel.Text = $"{Math.Round(_total * 100):0}%");
        }
    }

    private void DriveFill(double fraction)
    {
        // Before layout the width is not positive, so nothing is set until OnTrackSizeChanged
        // reapplies _total.
        if (Track.Width <= 0) return;
        ProgressFill.WidthRequest = fraction <= 0 ? 0 : Track.Width * fraction;
    }

    public string DownloadedBytes
    {
        set => _downloadedBytes = value;
    }

    public string SpeedText
    {
        set => _speedText = value;
    }

    public string PhaseText
    {
        set => MainThread.BeginInvokeOnMainThread(() => PhaseLabel.Text = value.ToUpperInvariant());
    }

    private void OnProgress(UpdateProgress p)
    {
        if (string.IsNullOrEmpty(p.Progress))
            return;

        // Markers are found with Contains and checked in order, so the first match wins; "Percent:
        // 42.5" gives 0.425, and text that fails to parse is ignored.
        if (p.Progress.Contains("Percent:"))
        {
            var normalized = p.Progress.Replace("Percent:", "").Trim();
            if (double.TryParse(normalized, out var percent))
                TotalProgress = percent / 100.0;
            return;
        }

        if (p.Progress.Contains("Downloaded:"))
        {
            DownloadedBytes = p.Progress.Replace("Downloaded:", "").Trim();
            return;
        }

        if (p.Progress.Contains("Speed:"))
        {
            SpeedText = p.Progress.Replace("Speed:", "").Trim();
            return;
        }

        // Any unmarked text counts as a phase name; PhaseText upper-cases it again for display.
        PhaseText = p.Progress.ToLowerInvariant();
    }
}
