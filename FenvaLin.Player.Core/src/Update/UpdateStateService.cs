using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Update;

/// <summary>
/// Update surec durumunu tutar. Host ViewModel bunu okur, tetiklemez;
/// durum <see cref="Set"/> ve <see cref="MarkChecked"/> ile degisir.
/// </summary>
public sealed class UpdateStateService(Microsoft.Extensions.Logging.ILogger<UpdateStateService> logger)
{
    /// <summary>
    /// Tamamlanan son kontrolden sonra set edilir; bos (null) ise henuz
    /// kontrol yapilmadi.
    /// </summary>
    public System.DateTimeOffset? LastCheckedAt
    {
        get
        {
            long ticks = System.Threading.Volatile.Read(in _lastCheckedTicks);
            // Ticks are stored as UTC, so the value comes back with a zero offset. For example,
            // 10:00+03:00 is returned as 07:00+00:00.
            return ticks == 0 ? null : new System.DateTimeOffset(ticks, System.TimeSpan.Zero);
        }
    }

    /// <summary>
    /// State veya son kontrol zamani degisince senkron tetiklenir.
    /// Subscriber hatalari loglanir ve yutulur.
    /// </summary>
    public event System.Action? Changed;

    private readonly Microsoft.Extensions.Logging.ILogger<UpdateStateService> _logger = logger;
    /// <summary>
    /// The time is kept as raw ticks so it can be read and written with Volatile without a lock. 0
    /// is reserved for "never checked".
    /// </summary>
    private long _lastCheckedTicks;

    public UpdateState Current => _state;
    private volatile UpdateState _state = new UpdateState.Idle();

    /// <summary>
    /// Host tarafindan baglanan provider. Donus: (true) aktif oynatma var;
    /// (false) oynatma yok; (null) bilinmiyor.
    /// </summary>
    public System.Func<bool?>? IsPlaybackActiveProvider { get; set; }
    /// <summary>
    /// A missing provider and a provider that throws both read as unknown (null).
    /// </summary>
    public bool? IsPlaybackActive => IsPlaybackActiveProvider is null ? null : Resolve(IsPlaybackActiveProvider);

    private bool? Resolve(System.Func<bool?> provider)
    {
        try { return provider?.Invoke(); }
        catch (System.Exception ex)
        {
            _logger.LogDebug(ex, "IsPlaybackActiveProvider firlatti - bilinmiyor sayildi");
            return null;
        }
    }

    internal void MarkChecked(System.DateTimeOffset at)
    {
        // 0 "henuz kontrol yok" anlamina geldigi icin saklanmaz.
        System.Threading.Volatile.Write(ref _lastCheckedTicks, at.UtcTicks == 0 ? 1 : at.UtcTicks);
        PublishChange();
    }

    /// <summary>
    /// State'i ilerletir, loglar ve <see cref="Changed"/>'i tetikler.
    /// </summary>
    internal void Set(UpdateState next)
    {
        // There is no equality check, so setting an equal state still logs and raises Changed.
        _state = next;
        _logger.LogInformation("Update state -> {State}", next);
        PublishChange();
    }

    /// <summary>
    /// Handlers run synchronously on the caller's thread. If one throws, the handlers after it are
    /// skipped for this change.
    /// </summary>
    private void PublishChange()
    {
        // subscriber hatasi UpdateStateService state'ini bozmasin.
        try { Changed?.Invoke(); }
        catch (System.Exception ex)
        {
            _logger.LogWarning(ex, "Update state Changed subscriber firlatti");
        }
    }
}
