using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// Reader over the player's <c>PlayLogs</c> table. Owns its own DI scope
/// per call so callers do not share a DbContext instance.
/// </summary>
public sealed class RecentPlayReader
{
    private readonly IServiceScopeFactory _scopeFactory;

    /// <summary>
    /// Wires the reader to its <see cref="IServiceScopeFactory"/>.
    /// </summary>
    /// <param name="scopeFactory">Per-call service scope factory.</param>
    public RecentPlayReader(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    /// <summary>
    /// Returns the most recent <paramref name="limit"/> non-skipped
    /// <see cref="PlayLog"/> rows, newest first.
    /// </summary>
    /// <param name="limit">Maximum rows to return.</param>
    /// <param name="ct">Cancellation token.</param>
    public async Task<List<PlayLog>> ReadAsync(int limit, CancellationToken ct = default)
    {
        // A fresh scope per call gives each read its own DbContext; disposing it after the await
        // releases that context.
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        // No tracking leaves the rows usable after the scope ends. Skipped rows are filtered
        // before Take, so they never use up the limit; a limit of zero returns an empty list.
        return await db.PlayLogs
            .AsNoTracking()
            .Where(p => !p.Skipped)
            .OrderByDescending(p => p.PlayedAt)
            .Take(limit)
            .ToListAsync(ct);
    }
}
