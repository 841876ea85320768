using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// What the player may do locally, as last pushed from the cloud.
///
/// <para>Single source of truth for the policy and for pending
/// acknowledged writes.</para>
///
/// <para>Persisted to <see cref="FileName"/> because a pending acknowledged
/// write has to survive a restart.</para>
/// </summary>
public sealed class ControlPolicyState
{
    /// <summary>
    /// The constructor takes a full path and does not combine it with this name.
    /// </summary>
    public const string FileName = "control-policy.json";

    private readonly string? _storePath;
    private readonly ILogger<ControlPolicyState> _logger;
    /// <summary>
    /// Guards every field below; Changed is invoked after it is released, so handlers never run
    /// while it is held.
    /// </summary>
    private readonly object _lock = new();

    private ControlPolicy _server = ControlPolicy.Default;
    private readonly List<PendingPolicyOp> _pending = [];
    /// <summary>
    /// Always equals Overlay(_server, _pending): it is recomputed on each accepted mutation and on
    /// load.
    /// </summary>
    private ControlPolicy _effective = ControlPolicy.Default;
    /// <summary>
    /// Publish time of the newest accepted push. It is null until one arrives and again after
    /// Clear, and not persisted, so after a restart any push is accepted.
    /// </summary>
    private DateTimeOffset? _lastPushedAt;
    private long _pinRevision;

    public ControlPolicyState(string? storePath, ILogger<ControlPolicyState> logger)
    {
        _storePath = storePath;
        _logger = logger;
        // Runs before any caller can see the instance, so it touches the fields without the lock.
        Load();
    }

    /// <summary>
    /// Increments whenever the effective PIN changes by a change this instance
    /// did not make itself, and never on in-memory policy refreshes that leave the
    /// PIN alone. Not persisted: it counts changes since this start.
    /// </summary>
    public long PinRevision
    {
        get { lock (_lock) return _pinRevision; }
    }

    /// <summary>
    /// What the player may do <em>now</em>: the server policy with every
    /// pending local write layered on top.
    /// </summary>
    public ControlPolicy Policy
    {
        get { lock (_lock) return _effective; }
    }

    /// <summary>
    /// The policy version this player has actually settled on, or null while a
    /// pending local write would put something else on screen.
    /// </summary>
    public string? AppliedVersion
    {
        // Null while anything is queued, even an op that leaves the effective policy unchanged.
        get { lock (_lock) return _pending.Count == 0 ? _server.Version : null; }
    }

    /// <summary>What the server believes, without the overlay.</summary>
    public string? ServerVersion
    {
        get { lock (_lock) return _server.Version; }
    }

    public bool HasPending
    {
        get { lock (_lock) return _pending.Count > 0; }
    }

    // -----------------------------------------------------------------------
    // Input side
    // -----------------------------------------------------------------------

    /// <summary>Server state from a heartbeat response or a pull. Takes no
    /// version check - a pull is deliberately unconditional.</summary>
    public bool ApplyServer(ControlPolicy server)
        => Update(() => _server = server);

    /// <summary>
    /// Server state pushed over MQTT, rejected when a later push has already
    /// been applied - delivery is at-least-once and may arrive out of order.
    /// Named <c>TryApply</c> to keep it apart from
    /// <see cref="ApplyServer"/>, which a pull MUST call unconditionally.
    /// </summary>
    public bool TryApplyPushed(ControlPolicy server, DateTimeOffset publishedAt, out bool changed)
        => Mutate(() =>
        {
            // Only a strictly older push is refused; an equal timestamp, such as a redelivery, is
            // applied again. A refusal skips recompute and save.
            if (_lastPushedAt is { } last && publishedAt < last) return false;
            _lastPushedAt = publishedAt;
            _server = server;
            return true;
        }, out changed);

    // -----------------------------------------------------------------------
    // Pending acknowledged writes
    // -----------------------------------------------------------------------

    /// <summary>
    /// Queues a PUT the server hasn't acknowledged. Stored as the operation,
    /// replayed through the ordinary PUT on reconnect.
    /// </summary>
    public void Enqueue(PendingPolicyOp op)
        => Update(() => _pending.Add(op), ownPin: true);

    /// <summary>
    /// The server has the op: drop it and adopt the authoritative state the
    /// PUT response carried.
    /// </summary>
    public void Complete(PendingPolicyOp op, ControlPolicy server)
        => Update(() =>
        {
            // Record equality: this removes the first queued op equal in value, not necessarily
            // this instance.
            _pending.Remove(op);
            // The server state is adopted even if the op was no longer queued. After a
            // LowerModeOp, a PIN change carried in this response bumps PinRevision.
            _server = server;
        }, ownPin: op is SetPinOp or RemovePinOp);

    /// <summary>
    /// Acknowledged loss: the server rejected the op for good (stale,
    /// superseded, wrong PIN). Nothing local is retracted, but it stops
    /// being retried.
    /// </summary>
    public void Drop(PendingPolicyOp op)
        => Update(() => _pending.Remove(op));

    /// <summary>Reset, e.g. unpair: the next server must not inherit this one's
    /// policy or its unacknowledged writes.</summary>
    public void Clear()
        => Update(() =>
        {
            _server = ControlPolicy.Default;
            _pending.Clear();
            // Reset so the next server's pushes aren't refused as older than this one's.
            _lastPushedAt = null;
        });

    /// <summary>The oldest unacknowledged op - the one a reconnect replays.</summary>
    public PendingPolicyOp? NextPending
    {
        // Index 0 is the oldest because Enqueue only appends.
        get { lock (_lock) return _pending.Count > 0 ? _pending[0] : null; }
    }

    // -----------------------------------------------------------------------

    private bool Update(Action mutate, bool ownPin = false)
    {
        // Update never rejects, so Mutate always recomputes and saves. Drop and Clear pass ownPin
        // false, so dropping a SetPinOp that reverts the PIN bumps PinRevision.
        Mutate(() => { mutate(); return true; }, out var changed, ownPin);
        return changed;
    }

    /// <summary>
    /// Applies a mutation under the lock, recomputes the effective policy,
    /// persists, and fires <see cref="Changed"/> when the effective policy
    /// differs. <paramref name="changed"/> reports that transition to the caller.
    /// </summary>
    private bool Mutate(Func<bool> mutate, out bool changed, bool ownPin = false)
    {
        lock (_lock)
        {
            var before = _effective;

            // A rejected mutation exits before recompute and save, leaving the revision untouched.
            if (!mutate())
            {
                changed = false;
                return false;
            }

            _effective = Overlay(_server, _pending);
            // Record equality compares mode, flag, hash and version by value.
            changed = _effective != before;
            // A PIN of our own making doesn't count: the instance that made it
            // already holds the PIN being stored.
            if (!ownPin && _effective.PinHash != before.PinHash) _pinRevision++;
            // Saves on every accepted mutation, even when the effective policy is unchanged,
            // because the server policy or the queue may still differ.
            Save();
        }

        if (changed) Changed?.Invoke();
        return true;
    }

    /// <summary>Raised outside the lock, after a change committed.</summary>
    public event Action? Changed;

    /// <summary>
    /// Current server policy with every pending local write layered on top in
    /// order.
    /// </summary>
    private static ControlPolicy Overlay(ControlPolicy server, IEnumerable<PendingPolicyOp> pending)
    {
        // Ops apply in queue order, so later ones win. SetPin then RemovePin ends with no PIN,
        // while RemovePin then SetPin ends with that set's LocalHash.
        var effective = server;
        foreach (var op in pending)
            effective = op switch
            {
                LowerModeOp => effective with { Mode = "central" },
                // Until the server has stored the new PIN the local hash is authoritative.
                SetPinOp set => effective with { PinHash = set.LocalHash },
                RemovePinOp => effective with { PinHash = null },
                _ => effective,
            };

        return effective;
    }

    // -----------------------------------------------------------------------
    // Persistence
    // -----------------------------------------------------------------------

    /// <summary>
    /// Both sides are read back, not just <c>Pending</c>: restoring only the
    /// queue while keeping the default server would re-push a lowered mode as
    /// if it were the server's own answer.
    /// </summary>
    private void Load()
    {
        // Without a path, state stays in memory; a missing file leaves the defaults.
        if (_storePath is null || !File.Exists(_storePath)) return;

        try
        {
            // A missing or unknown "op" discriminator makes deserialization throw, so the whole
            // file falls to the catch.
            var stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(_storePath));
            // A file without a server policy is ignored whole, pending ops included.
            if (stored?.Server is null) return;

            _server = stored.Server;
            // A missing Pending list loads as an empty queue.
            _pending.AddRange(stored.Pending ?? []);
            _effective = Overlay(_server, _pending);

            _logger.LogInformation(
                "Control policy restored from disk: mode {Mode}, version {Version}, {Pending} pending write(s)",
                _effective.Mode, _server.Version ?? "(none)", _pending.Count);
        }
        catch (Exception ex)
        {
            // Corrupt or partial file: fail safe to pure central-mode and let
            // the next server answer rebuild it.
            _logger.LogWarning(ex, "Control policy file {Path} could not be read - central mode until the server answers", _storePath);
        }
    }

    private void Save()
    {
        if (_storePath is null) return;

        try
        {
            // Write-then-rename, so a crash mid-write can't leave half a file.
            var tmp = _storePath + ".tmp";
            // Only server and queue are written; push timestamp and PIN revision start fresh after
            // a restart.
            File.WriteAllText(tmp, JsonSerializer.Serialize(new Stored(_server, _pending)));
            // If the move fails the .tmp file stays behind, and the next Save overwrites it.
            File.Move(tmp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            // In-memory state is still right and the next change retries the write.
            _logger.LogWarning(ex, "Control policy file {Path} could not be written", _storePath);
        }
    }

    /// <summary>
    /// The list is typed by the polymorphic base, so each op is written with its "op"
    /// discriminator.
    /// </summary>
    private sealed record Stored(ControlPolicy Server, List<PendingPolicyOp> Pending);
}
