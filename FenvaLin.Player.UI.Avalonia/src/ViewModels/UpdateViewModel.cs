using System.Globalization;
using Avalonia.Threading;
using FenvaLin.Player.Core.Update;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Models;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The update banner and its two dialogs (release notes, "may interrupt playback" confirm), over
/// <see cref="UpdateStateService"/>. The presses go to <see cref="UpdateCoordinator"/>, which moves the
/// state; every change of state re-reads the whole projection.
/// </summary>
public sealed class UpdateViewModel : ObservableObject, IDisposable
{
    private readonly UpdateStateService _state;
    private readonly UpdateCoordinator _coordinator;
    private readonly IUpdateProvider _provider;
    private readonly ILocalizationService _loc;
    private readonly ILogger<UpdateViewModel> _logger;
    private UpdateState _current;
    private string _version = "";
    private bool _isNotesOpen;
    private bool _isConfirmOpen;

    public UpdateViewModel(
        UpdateStateService state,
        UpdateCoordinator coordinator,
        IUpdateProvider provider,
        ILocalizationService loc,
        ILogger<UpdateViewModel> logger)
    {
        _state = state;
        _coordinator = coordinator;
        _provider = provider;
        _loc = loc;
        _logger = logger;
        _current = state.Current;
        Remember(_current);
        _state.Changed += OnStateChanged;
        _loc.LanguageChanged += OnLanguageChanged;
    }

    /// <summary>
    /// Asked at restart time: true comes back hidden in the tray (a player started with
    /// --background whose window was never shown).
    /// </summary>
    public Func<bool>? RestartInBackground { get; set; }

    private PlayerScope.Player_UpdateScope.Player_Update_UpdateScope Texts => _loc.Current.Player.Update.Update;

    public bool IsAvailable => _current is UpdateState.Available;

    public bool IsDownloading => _current is UpdateState.Downloading;

    /// <summary>Downloaded and restarting into the new version.</summary>
    public bool IsWorking => _current is UpdateState.ReadyToRestart or UpdateState.Applying;

    public bool IsError => _current is UpdateState.Failed;

    public bool IsBannerVisible => IsAvailable || IsDownloading || IsWorking || IsError;

    /// <summary>The version on offer (kept through the download and restart).</summary>
    public string Version => _version;

    public string Title => _current switch
    {
        UpdateState.Available a => string.Format(Texts.Banner.TitleFormat, a.Version),
        UpdateState.Downloading d => string.Format(Texts.Banner.DownloadingFormat, _version, d.PercentComplete),
        UpdateState.ReadyToRestart or UpdateState.Applying => Texts.Banner.Restarting,
        UpdateState.Failed => Texts.Banner.Error,
        _ => "",
    };

    public string Description => _current switch
    {
        UpdateState.Available { SizeBytes: { } size } => Texts.Banner.Desc + " " + string.Format(Texts.Banner.SizeFormat, DownloadsPresenter.FormatSize(size)),
        UpdateState.Available => Texts.Banner.Desc,
        UpdateState.ReadyToRestart or UpdateState.Applying => string.Format(Texts.Banner.RestartingDescFormat, _version),
        UpdateState.Failed => Texts.Banner.ErrorDesc,
        _ => "",
    };

    public bool HasDescription => Description.Length > 0;

    public double Progress => _current is UpdateState.Downloading d ? d.PercentComplete : 0d;

    public string ProgressText => _current is UpdateState.Downloading d
        ? d.PercentComplete.ToString(CultureInfo.InvariantCulture) + "%"
        : "";

    public bool ShowProgressText => IsDownloading;

    public bool ShowDownloadIcon => IsAvailable;

    /// <summary>"Update" where the provider replaces the player itself; "Download" where the installer is offered.</summary>
    public string PrimaryLabel => _provider.CanApplyInPlace ? Texts.Banner.Update : Texts.Download;

    public string PrimaryTooltip => Texts.Mac.Hint;

    public string LaterLabel => Texts.Banner.Later;

    public string LaterTooltip => Texts.Banner.LaterHint;

    public string CancelLabel => Texts.Banner.Cancel;

    public string RetryLabel => Texts.Banner.Retry;

    public string ViewNotesLabel => Texts.Banner.ViewNotes;

    // ── System row ──────────────────────────────────────────────────────────────────────────────
    /// <summary>"New: {v}" beside the running version while an update is on offer.</summary>
    public string SystemBadge => _current is UpdateState.Available a ? string.Format(Texts.System.BadgeFormat, a.Version) : "";

    public bool HasSystemBadge => SystemBadge.Length > 0;

    public string LastCheckedText => _state.LastCheckedAt is { } at
        ? string.Format(Texts.System.LastCheckedFormat, at.ToLocalTime().ToString("g", CultureInfo.CurrentCulture))
        : "";

    public bool HasLastChecked => LastCheckedText.Length > 0;

    /// <summary>A store-managed build takes its updates from the store and says so instead.</summary>
    public bool IsStoreManaged => _provider is StoreManagedUpdateProvider;

    public string StoreManagedText => Texts.System.StoreManaged;

    // ── Release notes dialog ────────────────────────────────────────────────────────────────────
    public bool IsNotesOpen
    {
        get => _isNotesOpen;
        private set => SetField(ref _isNotesOpen, value);
    }

    public string NotesTitle => string.Format(Texts.Notes.TitleFormat, _version);

    public IReadOnlyList<MarkdownLiteBlock> NotesBlocks { get; private set; } = [];

    public bool HasNotes => NotesBlocks.Count > 0;

    public string NotesEmpty => Texts.Notes.Empty;

    public string NotesCloseLabel => Texts.Notes.Close;

    // ── Interrupt-playback confirm ──────────────────────────────────────────────────────────────
    public bool IsConfirmOpen
    {
        get => _isConfirmOpen;
        private set => SetField(ref _isConfirmOpen, value);
    }

    public string ConfirmTitle => Texts.Confirm.Title;

    public string ConfirmBody => Texts.Confirm.Body;

    public string ConfirmCancelLabel => Texts.Confirm.Cancel;

    public string ConfirmProceedLabel => Texts.Confirm.Proceed;

    // ── Presses ─────────────────────────────────────────────────────────────────────────────────
    /// <summary>Opens the notes of the version on offer.</summary>
    public void ViewNotes()
    {
        if (IsAvailable) IsNotesOpen = true;
    }

    public void CloseNotes() => IsNotesOpen = false;

    /// <summary>
    /// "Update": while music plays the operator first confirms the short interruption; otherwise the
    /// update starts at once.
    /// </summary>
    public void RequestPrimary()
    {
        if (!IsAvailable) return;
        IsNotesOpen = false;
        if (_state.IsPlaybackActive == true)
            IsConfirmOpen = true;
        else
            Proceed();
    }

    public void CancelConfirm() => IsConfirmOpen = false;

    /// <summary>Confirmed: download, then restart into the new version.</summary>
    public void Proceed()
    {
        IsConfirmOpen = false;
        var background = RestartInBackground?.Invoke() ?? false;
        Run("Update install failed", () => _coordinator.DownloadAndApplyAsync(background));
    }

    /// <summary>Snoozes this version for a day.</summary>
    public void Later()
    {
        IsNotesOpen = false;
        Run("Update snooze failed", () => { _coordinator.Snooze(); return Task.CompletedTask; });
    }

    public void CancelDownload() =>
        Run("Update cancel failed", () => { _coordinator.CancelDownload(); return Task.CompletedTask; });

    public void Retry() => Run("Update retry failed", () => _coordinator.RetryAsync());

    private void Run(string failure, Func<Task> action) => _ = Task.Run(async () =>
    {
        try { await action().ConfigureAwait(false); }
        catch (Exception ex) { _logger.LogWarning(ex, "{Failure}", failure); }
    });

    private void OnStateChanged() => Dispatcher.UIThread.Post(() =>
    {
        _current = _state.Current;
        Remember(_current);
        // Dialogs about a version that is no longer on offer close.
        if (!IsAvailable)
        {
            IsNotesOpen = false;
            IsConfirmOpen = false;
        }
        RaiseAll();
    });

    private void OnLanguageChanged(object? sender, LanguageChangedEventArgs e) => Dispatcher.UIThread.Post(RaiseAll);

    private void Remember(UpdateState state)
    {
        if (state is UpdateState.Available a) _version = a.Version;
        else if (state is UpdateState.Snoozed s) _version = s.Version;
        // Parsed once a state, not on every read of the dialog's bindings.
        NotesBlocks = MarkdownLiteParser.Parse(state is UpdateState.Available available ? available.NotesMarkdown : "");
    }

    private void RaiseAll()
    {
        // An empty name tells bindings that every property may have changed.
        RaisePropertyChanged(string.Empty);
    }

    public void Dispose()
    {
        _state.Changed -= OnStateChanged;
        _loc.LanguageChanged -= OnLanguageChanged;
    }
}
