using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// The flow behind the pairing screen for the device that is asking for pairing.
/// Asks the CMS for a code, counts the expiry down locally - no per-second call to the
/// CMS, so a lost network cannot freeze the clock - polls the CMS until the device is
/// paired, and reports the result. Holds nothing to render: every screen draws from
/// <see cref="Changed"/> and the state properties.
/// </summary>
public sealed partial class PairingCodeFlow : IDisposable
{
    /// <summary>
    /// How often the flow polls the CMS for pairing, unless the host passes its own.
    /// </summary>
    public static readonly TimeSpan DefaultPollInterval = TimeSpan.FromSeconds(5);

    //Once a second: the live digits, the progress bar, the MM:SS readout, and the moment
    //of expiry itself.
    private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(1);

    private readonly IServiceScopeFactory _scopes;
    private readonly ILogger _logger;
    private readonly TimeProvider _clock;
    private readonly NetworkChangeSource _network;
    private readonly TimeSpan _pollInterval;
    /// <summary>
    /// Dispose cancels this token. Every request and every timer callback checks it before touching
    /// state.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();
    /// <summary>
    /// Continuations run asynchronously, so a host awaiting Paired does not run its own code inside
    /// OnPaired on the poll thread.
    /// </summary>
    private readonly TaskCompletionSource _paired =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    //Guards _polling and _pollAgain: only one status check is in flight at a time, so a
    //slow CMS cannot stack requests up.
    private readonly object _pollLock = new();
    //The network-change watch - attached only while a failed request's retry is
    //standing, and only then when the host opts in.
    private readonly object _networkWatchLock = new();
    /// <summary>
    /// All four timers come from _clock, so a test clock drives them. StopTimers disposes every one
    /// of them.
    /// </summary>
    private ITimer? _poller;
    private ITimer? _ticker;
    private ITimer? _retry;
    private ITimer? _renewal;
    /// <summary>
    /// Counts failed requests in a row, and a success resets it to 0. It picks the rung of the
    /// backoff, so 3 failures wait 20 s.
    /// </summary>
    private int _failedAttempts;
    //0/1: one registration at a time across starts, retries and network wakes.
    private int _registering;
    //1 once something asked for a fresh round of retries - a gesture or a network change.
    //Drains on the next failed request, so that one backs off from the first rung, not
    //wherever an earlier outage had climbed the ladder to.
    private int _backoffReset;
    //1 once Paired has fired.
    private volatile int _completed;
    /// <summary>
    /// These are read and written only under _pollLock. _pollAgain asks the running check for one
    /// more pass, not for a parallel request.
    /// </summary>
    private bool _polling;
    private bool _pollAgain;
    private bool _networkWatchAttached;
    /// <summary>
    /// Once a subscribe or unsubscribe has thrown, the watch is never tried again for the life of
    /// the flow.
    /// </summary>
    private bool _networkWatchUnavailable;
    private PairingInfo? _code;
    //The one time the screen counts down to. Set with every new code and cleared when
    //the code is past expiry, so the expiry is handled only once.
    private DateTime? _expiresAtUtc;
    /// <summary>
    /// Local time the current code arrived. OnTick uses it to keep two code requests at least one
    /// poll interval apart.
    /// </summary>
    private DateTime _codeReceivedAt;

    /// <param name="clock">
    /// The clock the expiry is counted on, defaulting to <see cref="TimeProvider.System"/>.
    /// Injectable so a test can move time as it chooses.
    /// </param>
    /// <param name="network">
    /// The network-change source, defaulting to <see cref="NetworkChangeSource.System"/>.
    /// Injectable so a test can raise the change directly.
    /// </param>
    public PairingCodeFlow(
        IServiceScopeFactory scopes,
        ILogger logger,
        TimeProvider? clock = null,
        NetworkChangeSource? network = null,
        TimeSpan? pollInterval = null)
    {
        _scopes = scopes;
        _logger = logger;
        _clock = clock ?? TimeProvider.System;
        _network = network ?? NetworkChangeSource.System;
        // This also spaces renewals, so it is the shortest gap between two code requests caused by
        // expiry.
        _pollInterval = pollInterval ?? DefaultPollInterval;
    }

    /// <summary>
    /// Raised for every change of <see cref="Stage"/>, <see cref="Code"/> or
    /// <see cref="Remaining"/> - on a background thread, so a subscriber that draws
    /// must marshal itself. Every raise comes after the state it announces has been set.
    /// </summary>
    public event Action<PairingCodeChange>? Changed;

    /// <summary>
    /// Completes once the CMS reports the device as paired - the host moves on from the
    /// pairing screen. Cancels if the flow is disposed first, which a caller awaiting it
    /// must be ready for.
    /// </summary>
    public Task Paired => _paired.Task;

    /// <summary>
    /// Holds the enum's default value until the first attempt sets a stage.
    /// </summary>
    public PairingCodeStage Stage { get; private set; }

    /// <summary>The code on screen, or null while there is nothing to show.</summary>
    public PairingInfo? Code => _code;

    /// <summary>
    /// How long the code has left, or null while there is none to count. Not clamped:
    /// a code past expiry reads negative.
    /// </summary>
    public TimeSpan? Remaining => _expiresAtUtc is { } expiry
        ? expiry - _clock.GetUtcNow().UtcDateTime
        : null;

    /// <summary>
    /// A registration request to the CMS is in flight right now - the first one, a
    /// renewal or a retry.
    /// </summary>
    public bool IsRequesting { get; private set; }

    /// <summary>
    /// The last request failed and the flow is waiting out a backoff before it tries
    /// again - the code screen says so, instead of showing nothing at all.
    /// </summary>
    public bool IsRetrying { get; private set; }

    /// <summary>
    /// The flow has completed - the CMS reported pairing, so no code is showing any
    /// more.
    /// </summary>
    public bool IsCompleted => _completed == 1;

    /// <summary>
    /// Past expiry, the flow waits for the operator to ask for a new code (manual
    /// renewal) instead of asking the CMS for the next one itself (the default).
    /// Set before <see cref="Start"/>.
    /// </summary>
    public bool ManualRenewOnExpiry { get; set; }

    /// <summary>
    /// A network change wakes a failed-request retry at once instead of running out its
    /// backoff - a device that came back online is tried within seconds, not at the next
    /// rung of the ladder. Only applied while a retry is standing. Set before
    /// <see cref="Start"/>.
    /// </summary>
    public bool WakeRetryOnNetworkChange { get; set; }

    /// <summary>Starts the flow. Call at most once.</summary>
    public void Start() => _ = StartAsync();

    /// <summary>
    /// Asks the CMS for a fresh code now and restarts the retry backoff from its first
    /// rung. Turned away while a request is already in flight rather than running two.
    /// </summary>
    public Task RequestNewCodeAsync() => StartAsync(resetBackoff: true);
}
