/*
 * Drives a pairing screen from a PairingCodeFlow by turning the flow's change notifications into
 * bindable text, code and state flags. The constructor subscribes to the flow's Changed event and
 * the localization service's LanguageChanged event, fills every localized string, and only then
 * starts the flow. OnFlowChanged maps each change to a code, a set of state flags, status text and
 * an expiry countdown. A language switch rebuilds all text from the current state instead of
 * replaying events. Dispose detaches both handlers and disposes the flow, and PairingCompleted is
 * raised when the flow reports Paired.
 */
using System;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Pairing;
using System.Threading.Tasks;
using FenvaLin.Player.Localization;
using static FenvaLin.Player.Localization.PlayerScope;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

public sealed class PairingViewModel : ObservableObject, IDisposable
{
    private readonly ILocalizationService _loc;
    private readonly ILogger<PairingViewModel> _logger;
    private readonly PairingCodeFlow _flow;

    /// <summary>
    /// Optional source of the gateway mark. When it is null, _gatewayMark stays null and the
    /// gateway line stays hidden.
    /// </summary>
    private readonly GatewayMarker? _gatewayMarker;
    private GatewayMark? _gatewayMark;

    /// <summary>
    /// Set by the first AttemptStarted, so only the first attempt shows the waiting hint. Later
    /// attempts change the status only while retrying.
    /// </summary>
    private bool _attempted;
    private bool _hasGatewayMark;
    private bool _hasCode;
    private bool _isRetrying;
    private bool _isRequesting;
    /// <summary>
    /// Set by Renewing and cleared when a code arrives. ApplyLocalizedStrings reads it so that a
    /// language switch during renewal keeps the requesting text.
    /// </summary>
    private bool _autoRenewing;

    private string _title = "";
    private string _subtitle = "";
    private string _hint = "";
    private string _statusMessage = "";
    private string _codeHeader = "";
    private string _expiredTitle = "";
    private string _renewButtonText = "";
    private string _retryButtonText = "";
    private string _expiredNote = "";
    private string _verifyingLabel = "";
    private string _verifyingCardText = "";
    private string _verifyingNote = "";
    private string _panelStep1 = "";
    private string _panelStep2 = "";
    private string _panelStep3 = "";
    private string _gatewayLine = "";
    private string _expiryClock = "";
    /// <summary>
    /// Six-dash placeholder shown while no code is held. CodePart1 and CodePart2 split it into
    /// "---" and "---".
    /// </summary>
    private string _code = "------";

    public event Action? PairingCompleted;

    public PairingViewModel(IServiceScopeFactory scopes, ILocalizationService loc, ILogger<PairingViewModel> logger, TimeProvider? clock = null, NetworkChangeSource? network = null, GatewayMarker? gatewayMarker = null, IOptions<PlayerConfig>? config = null)
    {
        _loc = loc;
        _logger = logger;
        _gatewayMarker = gatewayMarker;
        // Falls back to a default PlayerConfig when no options are injected. The host is fixed for
        // the lifetime and is only inserted into PanelStep1.
        PanelHost = (config?.Value ?? new PlayerConfig()).PanelHost;
        _gatewayMark = gatewayMarker?.Read();

        _flow = new PairingCodeFlow(scopes, logger, clock, network);
        _flow.Changed += OnFlowChanged;
        _loc.LanguageChanged += OnLanguageChanged;

        ApplyLocalizedStrings();

        ExpiryClock = "";
        Code = "------";

        // The Changed handler is attached before Start, so no change raised while the flow starts
        // is lost.
        _flow.Start();
    }

    private void ApplyLocalizedStrings()
    {
        var p = _loc.Current.Player.Pairing.Pairing;
        Title = p.Setup;
        Subtitle = p.EnterCodePrompt;
        Hint = p.GoToPlayersHint;
        // Uppercasing goes through the localization helper rather than a plain ToUpper.
        CodeHeader = LocalizedUppercase.ToUpperLocalized(_loc, p.PairingCodeLabel);
        // The status follows a fixed priority: completed, expired, retrying, has code, auto-renewing, waiting.
        // This matches what OnFlowChanged last set, so a language switch keeps the same state.
        StatusMessage = _flow.IsCompleted ? p.Success : IsExpired ? p.Expired : IsRetrying ? RetryingStatus(IsRequesting) : HasCode ? p.EnterCodePrompt : _autoRenewing ? p.CodeExpiredRequesting : p.WaitingForCodeHint;
        ExpiredTitle = p.Expired;
        RenewButtonText = p.RequestNewCode;
        RetryButtonText = p.Retry;
        ExpiredNote = p.ExpiredNote;
        VerifyingLabel = p.Verifying;
        VerifyingCardText = p.VerifyingCard;
        VerifyingNote = p.VerifyingNote;
        // The first step text is a format string whose placeholder {0} receives PanelHost.
        PanelStep1 = string.Format(p.PanelStep1, PanelHost);
        PanelStep2 = p.PanelStep2;
        PanelStep3 = p.PanelStep3;
        RenderGatewayLine();
    }

    private void RefreshGatewayMark()
    {
        if (_gatewayMarker is null)
        {
            return;
        }

        _gatewayMark = _gatewayMarker.Read();
        RenderGatewayLine();
    }

    private void RenderGatewayLine()
    {
        // No mark means the gateway line is cleared and its visibility flag is turned off.
        if (_gatewayMark is not GatewayMark mark)
        {
            HasGatewayMark = false;
            GatewayLine = "";
            return;
        }

        var sys = _loc.Current.Player.Pairing.System;
        // The mark's source picks the detail text: a registered-device latch gives the bound text,
        // a corrupt-latch fallback gives the corrupt text, and any other source gives the target
        // text.
        var detail = mark.Source switch
        {
            GatewayAddressSource.RegisteredDeviceLatch => sys.GatewayBound,
            GatewayAddressSource.CorruptLatchFallback => sys.GatewayCorrupt,
            _ => sys.GatewayTarget,
        };
        // Placeholder {0} takes the host and {1} takes the chosen detail text.
        GatewayLine = string.Format(_loc.Current.Player.Pairing.Pairing.GatewayLineFormat, mark.Host, detail);
        HasGatewayMark = true;
    }

    /// <summary>
    /// Rebuilds text and the countdown in the new language. Exceptions are logged at Debug level
    /// and swallowed, so they do not reach the code that raised LanguageChanged.
    /// </summary>
    private void OnLanguageChanged(object? sender, LanguageChangedEventArgs e)
    {
        try
        {
            ApplyLocalizedStrings();
            RefreshExpiryClock();
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "PairingViewModel re-localize failed");
        }
    }

    public string Title { get => _title; set => SetField(ref _title, value); }
    public string Subtitle { get => _subtitle; set => SetField(ref _subtitle, value); }
    public string Hint { get => _hint; set => SetField(ref _hint, value); }
    public string StatusMessage { get => _statusMessage; set => SetField(ref _statusMessage, value); }
    public string CodeHeader { get => _codeHeader; set => SetField(ref _codeHeader, value); }
    public string ExpiredTitle { get => _expiredTitle; set => SetField(ref _expiredTitle, value); }
    public string RenewButtonText { get => _renewButtonText; set => SetField(ref _renewButtonText, value); }
    public string RetryButtonText { get => _retryButtonText; set => SetField(ref _retryButtonText, value); }
    public string ExpiredNote { get => _expiredNote; set => SetField(ref _expiredNote, value); }
    public string VerifyingLabel { get => _verifyingLabel; set => SetField(ref _verifyingLabel, value); }
    public string VerifyingCardText { get => _verifyingCardText; set => SetField(ref _verifyingCardText, value); }
    public string VerifyingNote { get => _verifyingNote; set => SetField(ref _verifyingNote, value); }

    public string PanelHost { get; }
    public string PanelStep1 { get => _panelStep1; set => SetField(ref _panelStep1, value); }
    public string PanelStep2 { get => _panelStep2; set => SetField(ref _panelStep2, value); }
    public string PanelStep3 { get => _panelStep3; set => SetField(ref _panelStep3, value); }

    public string GatewayLine { get => _gatewayLine; set => SetField(ref _gatewayLine, value); }
    public bool HasGatewayMark { get => _hasGatewayMark; set => SetField(ref _hasGatewayMark, value); }

    public string ExpiryClock { get => _expiryClock; set => SetField(ref _expiryClock, value); }

    public string Code
    {
        get => _code;
        set
        {
            // The two code halves are announced only when SetField reports that Code changed.
            if (SetField(ref _code, value))
            {
                RaisePropertyChanged(nameof(CodePart1));
                RaisePropertyChanged(nameof(CodePart2));
            }
        }
    }

    /// <summary>
    /// For example, "123456" gives "123" and "456". "12345" gives "123" and an empty second part,
    /// "12" is shown whole, and characters after the sixth are not shown.
    /// </summary>
    public string CodePart1 => Code.Length >= 3 ? Code[..3] : Code;
    public string CodePart2 => Code.Length >= 6 ? Code[3..6] : "";

    public bool HasCode
    {
        get => _hasCode;
        set
        {
            // CanShowRenew depends on this value, so its change is announced here.
            if (SetField(ref _hasCode, value))
            {
                RaisePropertyChanged(nameof(CanShowRenew));
            }
        }
    }

    public bool IsRetrying
    {
        get => _isRetrying;
        set
        {
            if (SetField(ref _isRetrying, value))
            {
                RaisePropertyChanged(nameof(CanShowRenew));
            }
        }
    }
    public bool IsRequesting { get => _isRequesting; set => SetField(ref _isRequesting, value); }
    /// <summary>
    /// The renew action is offered while a code is held or while retrying after a failure. It stays
    /// available after Expired, because expiry does not clear HasCode.
    /// </summary>
    public bool CanShowRenew => HasCode || IsRetrying;

    public bool IsReady { get => _isReady; set => SetField(ref _isReady, value); }
    public bool IsExpired { get => _isExpired; set => SetField(ref _isExpired, value); }
    public bool IsVerifying { get => _isVerifying; set => SetField(ref _isVerifying, value); }
    public bool IsFailed { get => _isFailed; set => SetField(ref _isFailed, value); }

    /// <summary>
    /// Passes straight through to the flow, which also makes RetryingStatus choose its text from
    /// it.
    /// </summary>
    public bool ManualRenewOnExpiry { get => _flow.ManualRenewOnExpiry; set => _flow.ManualRenewOnExpiry = value; }

    public bool WakeRetryOnNetworkChange { get => _flow.WakeRetryOnNetworkChange; set => _flow.WakeRetryOnNetworkChange = value; }

    public Task RequestNewCodeAsync() => _flow.RequestNewCodeAsync();

    private bool _isReady;
    private bool _isExpired;
    private bool _isVerifying;
    private bool _isFailed;

    /// <summary>
    /// Writes all four flags together. Each call in this class sets at most one of them, so the
    /// view sees a single screen state.
    /// </summary>
    private void SetState(bool ready, bool expired, bool verifying, bool failed = false)
    {
        IsReady = ready;
        IsExpired = expired;
        IsVerifying = verifying;
        IsFailed = failed;
    }

    private string RetryingStatus(bool inFlight)
    {
        var pairing = _loc.Current.Player.Pairing.Pairing;
        // NetworkError is shown only when manual renewal is on and no request is in flight. For
        // example, manual renewal with a request running still shows the retrying text.
        return ManualRenewOnExpiry && !inFlight ? pairing.NetworkError : pairing.CodeUnavailableRetrying;
    }

    /// <summary>
    /// Restores the placeholder code, empties the clock and clears every state flag.
    /// </summary>
    private void ClearCode()
    {
        ExpiryClock = "";
        Code = "------";
        HasCode = false;
        SetState(false, false, false);
    }

    private void OnFlowChanged(PairingCodeChange change)
    {
        var p = _loc.Current.Player.Pairing.Pairing;
        switch (change)
        {
            case PairingCodeChange.AttemptStarted:
                IsRequesting = true;
                if (!_attempted)
                {
                    _attempted = true;
                    StatusMessage = p.WaitingForCodeHint;
                }
                else if (IsRetrying)
                {
                    StatusMessage = RetryingStatus(inFlight: true);
                }
                break;
            case PairingCodeChange.AttemptEnded:
                IsRequesting = false;
                break;
            case PairingCodeChange.CodeArrived:
                // A CodeArrived event with no code leaves the screen unchanged.
                if (_flow.Code is not { } info)
                {
                    break;
                }
                // The gateway mark is re-read before the new code is shown, so the line matches
                // the current gateway.
                RefreshGatewayMark();
                IsRetrying = false;
                _autoRenewing = false;
                Code = info.Code;
                HasCode = true;
                SetState(true, false, false);
                StatusMessage = p.EnterCodePrompt;
                RefreshExpiryClock();
                break;
            // ClearCode resets all flags first, then the failed flag and IsRetrying are set.
            // Reversing this order would wipe the failed state.
            case PairingCodeChange.RequestFailed:
                RefreshGatewayMark();
                ClearCode();
                IsRetrying = true;
                SetState(false, false, false, failed: true);
                StatusMessage = RetryingStatus(inFlight: false);
                break;
            case PairingCodeChange.Tick:
                RefreshExpiryClock();
                break;
            // Only the clock and the flags change here. The expired code and HasCode are kept, so
            // the renew action stays visible.
            case PairingCodeChange.Expired:
                ExpiryClock = "";
                SetState(false, true, false);
                StatusMessage = p.Expired;
                break;
            // IsRetrying is dropped before ClearCode, so CanShowRenew turns false once the code is
            // cleared.
            case PairingCodeChange.Renewing:
                RefreshGatewayMark();
                IsRetrying = false;
                ClearCode();
                _autoRenewing = true;
                StatusMessage = p.CodeExpiredRequesting;
                break;
            // The event is raised last, so its handlers see the verifying state and the success
            // text already applied.
            case PairingCodeChange.Paired:
                _logger.LogInformation("Pairing completed via poll");
                StatusMessage = p.Success;
                SetState(false, false, true);
                IsRetrying = false;
                PairingCompleted?.Invoke();
                break;
        }
    }

    private void RefreshExpiryClock()
    {
        // A missing or non-positive remaining time empties the clock instead of showing zero or a
        // negative value.
        if (_flow.Remaining is not { } remaining || remaining <= TimeSpan.Zero)
        {
            ExpiryClock = "";
            return;
        }

        // Minutes come from the truncated total, not the minutes component. For example, 125 s
        // gives 2 and "05", and 75 minutes shows as 75 rather than wrapping at an hour.
        int minutes = (int)remaining.TotalMinutes;
        int seconds = remaining.Seconds;
        ExpiryClock = string.Format(_loc.Current.Player.Pairing.Pairing.ExpiresInClock, minutes, seconds.ToString("00"));
    }

    /// <summary>
    /// Detaches both handlers before disposing the flow, so a late change cannot reach this
    /// instance.
    /// </summary>
    public void Dispose()
    {
        _loc.LanguageChanged -= OnLanguageChanged;
        _flow.Changed -= OnFlowChanged;
        _flow.Dispose();
    }
}
