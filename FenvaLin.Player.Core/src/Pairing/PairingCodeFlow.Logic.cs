using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Pairing;

public sealed partial class PairingCodeFlow
{
    /// <summary>
    /// Attaches or detaches the network-change watch. A cancelled flow never wants one,
    /// whatever the caller asks - so a wake or a retry that landed after the host shut
    /// down attaches nothing. Runs under its own lock, since teardown and a wake may call
    /// it from different threads.
    /// </summary>
    private void SetNetworkWatch(bool wanted)
    {
        lock (_networkWatchLock)
        {
            //Read where the compare is: a cancel that landed after a caller's own check
            //could otherwise attach one nothing would ever detach.
            if (_cts.IsCancellationRequested)
                wanted = false;

            // Once the watch is unavailable, both attach and detach are skipped.
            if (_networkWatchUnavailable || wanted == _networkWatchAttached)
                return;

            try
            {
                if (wanted)
                    _network.Subscribe(OnNetworkAddressChanged);
                else
                    _network.Unsubscribe(OnNetworkAddressChanged);

                // Set only after the call succeeded, so a Subscribe that throws leaves the flag
                // false.
                _networkWatchAttached = wanted;
                _logger.LogInformation("Pairing network change watch {State}", wanted ? "attached" : "detached");
            }
            catch (Exception e)
            {
                _networkWatchUnavailable = true;
                _logger.LogWarning(
                    e, "Network change notifications unavailable - pairing retry relies on backoff alone");
            }
        }
    }

    private void OnNetworkAddressChanged(object? sender, EventArgs e)
    {
        if (_completed == 1 || _cts.IsCancellationRequested)
            return;

        _logger.LogInformation("Network address changed - retrying pairing registration now");
        _ = StartAsync(resetBackoff: true);
    }

    /// <param name="resetBackoff">
    /// Restart the ladder at its first rung - a gesture or a fresh network, never a retry's
    /// own schedule, which has to climb it.
    /// </param>
    private async Task StartAsync(bool resetBackoff = false)
    {
        if (_completed == 1 || _cts.IsCancellationRequested)
            return;

        //Before the busy gate, so a change that fired while a registration was in flight
        //still restarts the ladder for the next one.
        if (resetBackoff)
            Volatile.Write(ref _backoffReset, 1);

        //Busy counts attempts, not requests: a retry whose timer fires while the gesture's
        //request is still waiting must not run a second one alongside it.
        if (Interlocked.Exchange(ref _registering, 1) == 1)
            return;

        IsRequesting = true;

        try
        {
            await RegisterOnceAsync();
        }
        finally
        {
            IsRequesting = false;
            // Raised before _registering is cleared. A subscriber that asks for a new code from
            // this handler is turned away by the busy gate.
            Raise(PairingCodeChange.AttemptEnded);
            Volatile.Write(ref _registering, 0);
        }
    }

    //One registration attempt; StartAsync makes sure only one runs at a time.
    private async Task RegisterOnceAsync()
    {
        // This also disposes a standing retry or renewal. A gesture or a network wake replaces the
        // scheduled attempt rather than adding one beside it.
        StopTimers();

        Raise(PairingCodeChange.AttemptStarted);

        PairingInfo? info;

        try
        {
            // A null answer and an exception both take the failure path below.
            info = await WithPairingAsync(p => p.RegisterDeviceAsync(_cts.Token));
            if (info == null)
                _logger.LogWarning("Pairing code request returned nothing");
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Pairing code request failed");
            info = null;
        }

        //Disposed or Paired fired while the request was away - the screen is leaving and
        //nothing below may touch it.
        if (_completed == 1 || _cts.IsCancellationRequested)
            return;

        if (info == null)
        {
            OnRequestFailed();
            return;
        }

        // Success resets the ladder, so the next outage waits 5 s first again.
        _failedAttempts = 0;
        Volatile.Write(ref _backoffReset, 0);
        IsRetrying = false;
        // No retry is standing now, so nothing is left for a network change to wake.
        SetNetworkWatch(false);

        //Registration returns a code for an already-paired device too, so the status
        //endpoint is asked first - a paired player never shows a code at all.
        if (await IsPairedAlreadyAsync())
        {
            OnPaired();
            return;
        }

        //Disposed or Paired while the status check was away - the same guard the
        //registration result just passed.
        if (_completed == 1 || _cts.IsCancellationRequested)
            return;

        _codeReceivedAt = _clock.GetUtcNow().UtcDateTime;
        // ExpiresAt comes from the CMS and is compared with the device clock, so clock skew shifts
        // this value. For example, an expiry 300 s past the device's now gives 300 s.
        var remaining = info.ExpiresAt - _codeReceivedAt;
        if (remaining <= TimeSpan.Zero)
        {
            //Already expired - a clock far ahead on the device is the likely cause.
            _logger.LogWarning(
                "Pairing code arrived already expired ({ExpiresAt:O}) - is the device clock ahead?",
                info.ExpiresAt);

            _code = null;
            _expiresAtUtc = null;
            Stage = PairingCodeStage.Renewing;
            Raise(PairingCodeChange.Renewing);
            // Waiting a full poll interval means a skewed clock asks for a code at most once per
            // interval, never in a tight loop.
            ArmRenewal(_pollInterval);
            return;
        }

        _code = info;
        _expiresAtUtc = info.ExpiresAt;
        Stage = PairingCodeStage.Ready;

        _logger.LogInformation(
            "Pairing code received: {Code} (expires {Expires:O})", info.Code, info.ExpiresAt);

        Raise(PairingCodeChange.CodeArrived);

        //In auto mode a code that runs out before the first poll gets its renewal armed
        //right away, so it does not sit on screen dead.
        if (!ManualRenewOnExpiry && remaining < _pollInterval)
            ArmRenewal(_pollInterval);

        // Both timers fire first after one period, not at once. With the default interval, the
        // first poll comes 5 s after the code arrives.
        _poller = _clock.CreateTimer(_ => _ = PollOnceAsync(), null, _pollInterval, _pollInterval);
        _ticker = _clock.CreateTimer(_ => OnTick(), null, TickInterval, TickInterval);
    }

    private void OnRequestFailed()
    {
        //No code to show - subscribers paint from Code, so the stale one goes blank the
        //moment the retry starts.
        _code = null;
        // Remaining now reads null, so the countdown disappears together with the code.
        _expiresAtUtc = null;

        //A gesture or a network change asked for a fresh ladder: start again from the
        //first rung, and consume the request.
        if (Interlocked.Exchange(ref _backoffReset, 0) == 1)
            _failedAttempts = 0;

        //Retrying, not abandoning: try again after the backoff below. The marker tells
        //the screen a code is still coming.
        IsRetrying = true;
        Stage = PairingCodeStage.Unavailable;

        // The increment comes after any reset, so the first failure after a reset is attempt 1 and
        // waits 5 s.
        _failedAttempts++;
        var delay = PairingCodeRetry.Delay(_failedAttempts);
        _logger.LogInformation(
            "Pairing code unavailable, retry {Attempt} in {Delay}", _failedAttempts, delay);

        // This is a one-shot timer, and its StartAsync passes no reset, so repeated failures keep
        // climbing. The fourth failure in a row waits 40 s.
        _retry = _clock.CreateTimer(
            _ => _ = StartAsync(),
            null,
            delay,
            Timeout.InfiniteTimeSpan);

        //Only the standing retry is worth waking.
        if (WakeRetryOnNetworkChange)
            SetNetworkWatch(true);

        //The screen's one cue: without it the gap between this and the retry's own
        //CodeArrived is dead air.
        Raise(PairingCodeChange.RequestFailed);
    }

    private void OnTick()
    {
        if (_completed == 1 || _cts.IsCancellationRequested)
            return;

        if (_expiresAtUtc is not { } expiry)
        {
            //No expiry to count down; the screen still gets its tick.
            Raise(PairingCodeChange.Tick);
            return;
        }

        var now = _clock.GetUtcNow().UtcDateTime;

        // Only a strictly later expiry counts as live. At the exact instant of expiry the code is
        // handled as expired.
        if (expiry > now)
        {
            Raise(PairingCodeChange.Tick);
            return;
        }

        //Expired. Cleared before anything else fires, so the expiry is handled only once,
        //and the ticker stops here until the next code arrives.
        _expiresAtUtc = null;
        _ticker?.Dispose();
        _ticker = null;

        //Manual mode without a renewal already armed waits for the operator, so the
        //poll stops too. Otherwise the poll keeps running: an answer can still pair the
        //device while the next code is on its way.
        if (ManualRenewOnExpiry && _renewal == null)
        {
            _poller?.Dispose();
            _poller = null;

            Stage = PairingCodeStage.Expired;
            Raise(PairingCodeChange.Expired);
            return;
        }

        _logger.LogInformation("Pairing code expired. Requesting new code...");

        _code = null;
        Stage = PairingCodeStage.Renewing;
        Raise(PairingCodeChange.Renewing);

        //A renewal already armed keeps its own schedule.
        if (_renewal != null)
            return;

        // Example: the code arrived 3 s ago and the interval is 5 s, so the renewal is armed for 2
        // s from now.
        var elapsed = now - _codeReceivedAt;
        if (elapsed < _pollInterval)
            ArmRenewal(_pollInterval - elapsed);
        else
            _ = StartAsync();
    }

    private void ArmRenewal(TimeSpan wait)
    {
        // At most one renewal is ever armed. A new one replaces the old and does not add to it.
        _renewal?.Dispose();
        _renewal = _clock.CreateTimer(_ => _ = StartAsync(), null, wait, Timeout.InfiniteTimeSpan);
    }

    private async Task PollOnceAsync()
    {
        if (_completed == 1 || _cts.IsCancellationRequested)
            return;

        // Only the flag is taken under the lock, because an await cannot sit inside a lock.
        lock (_pollLock)
        {
            if (_polling)
            {
                _pollAgain = true;
                return;
            }

            _polling = true;
        }

        while (true)
        {
            try
            {
                var result = await WithPairingAsync(p => p.CheckPairingStatusAsync(_cts.Token));
                // OnPaired may also run from the registration path. Its own _completed check makes
                // a second report a no-op.
                if (result is { IsPaired: true })
                    OnPaired();
            }
            catch (Exception e)
            {
                //Transient - the next poll tries again. The screen never notices a blip.
                _logger.LogDebug(e, "Pairing status poll failed (transient)");
            }
            //A poll requested while this one was in flight gets one more pass.
            lock (_pollLock)
            {
                // Pairing or cancellation ends the loop even when another pass was asked for.
                if (!_pollAgain || _completed == 1 || _cts.IsCancellationRequested)
                {
                    _pollAgain = false;
                    _polling = false;
                    break;
                }

                _pollAgain = false;
            }
        }
    }

    /// <summary>
    /// The status check made after registration, before the code reaches the screen -
    /// taken under <see cref="_pollLock"/>, so the regular poller cannot be mid-check at
    /// the same moment. A failure, or a poll already in flight, answers false and the
    /// code is shown.
    /// </summary>
    private async Task<bool> IsPairedAlreadyAsync()
    {
        lock (_pollLock)
        {
            // The code is shown here. If the device is paired, the poll already in flight reports
            // it.
            if (_polling)
                return false;

            _polling = true;
        }

        try
        {
            var result = await WithPairingAsync(p => p.CheckPairingStatusAsync(_cts.Token));
            return result is { IsPaired: true };
        }
        catch (Exception e)
        {
            _logger.LogDebug(e, "Pairing status check after registration failed - showing the code");
            return false;
        }
        finally
        {
            lock (_pollLock)
            {
                // Clearing _pollAgain drops a tick that was turned away during this check. The
                // next poller tick checks again.
                _pollAgain = false;
                _polling = false;
            }
        }
    }

    private void OnPaired()
    {
        if (_completed == 1)
            return;

        // This is set before anything is raised, so every _completed check elsewhere sees it from
        // here on.
        _completed = 1;
        _logger.LogInformation("Pairing completed");

        Stage = PairingCodeStage.Paired;
        IsRetrying = false;
        StopTimers();
        SetNetworkWatch(false);
        Raise(PairingCodeChange.Paired);
        // TrySetResult makes a later Dispose's TrySetCanceled a no-op once pairing has been
        // reported.
        _paired.TrySetResult();
    }

    /// <remarks>
    /// Every call holds a scope of its own, disposed on the way out: the flow outlives
    /// the scoped <see cref="IPairingService"/> and must not hold one.
    /// </remarks>
    private async Task<T> WithPairingAsync<T>(Func<IPairingService, Task<T>> call)
    {
        // The using spans the await, so the scope is disposed only after the call has completed.
        using var scope = _scopes.CreateScope();
        return await call(scope.ServiceProvider.GetRequiredService<IPairingService>());
    }

    private void Raise(PairingCodeChange change) => Changed?.Invoke(change);

    private void StopTimers()
    {
        _poller?.Dispose();
        _poller = null;
        _ticker?.Dispose();
        _ticker = null;
        _retry?.Dispose();
        _retry = null;
        _renewal?.Dispose();
        _renewal = null;
    }

    public void Dispose()
    {
        // Cancelling comes first. Callbacks already running stop at their next check, and
        // SetNetworkWatch refuses to attach from here on.
        try
        {
            _cts.Cancel();
        }
        catch (ObjectDisposedException)
        {
            // Already torn down by an earlier Dispose; the rest below is safe to repeat.
        }
        StopTimers();
        SetNetworkWatch(false);

        //A host might never await this - nothing that needs it should depend on it
        //completing.
        _paired.TrySetCanceled();

        _cts.Dispose();
    }
}
