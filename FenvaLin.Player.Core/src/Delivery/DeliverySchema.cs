using FenvaLin.Player.Core.Data;
using Microsoft.EntityFrameworkCore;

namespace FenvaLin.Player.Core.Delivery;

/// Creates the delivery tables on a database that predates them. EnsureCreated never adds
/// tables to an existing file, so the inbox, the report queue and the revision ledger are
/// created here, each statement a no-op once its table or index exists. The shapes follow
/// PlayerDbContext's model for InboxMessage, DeliveryReport and AppliedRevision, including the
/// unique index on the inbox's CommandId that admission relies on.
internal static class DeliverySchema
{
    private static readonly string[] Statements =
    [
        """
        CREATE TABLE IF NOT EXISTS "InboxMessages" (
            "Id" INTEGER NOT NULL CONSTRAINT "PK_InboxMessages" PRIMARY KEY AUTOINCREMENT,
            "PlayerId" TEXT NOT NULL, "Retained" INTEGER NOT NULL, "Topic" TEXT NOT NULL,
            "Payload" TEXT NOT NULL, "CommandId" TEXT NULL, "Kind" TEXT NULL, "ScopeId" TEXT NULL,
            "ReceivedAt" TEXT NOT NULL, "ProcessedAt" TEXT NULL)
        """,
        """CREATE UNIQUE INDEX IF NOT EXISTS "IX_InboxMessages_CommandId" ON "InboxMessages" ("CommandId")""",
        """CREATE INDEX IF NOT EXISTS "IX_InboxMessages_ProcessedAt" ON "InboxMessages" ("ProcessedAt")""",
        """
        CREATE TABLE IF NOT EXISTS "DeliveryReports" (
            "Id" INTEGER NOT NULL CONSTRAINT "PK_DeliveryReports" PRIMARY KEY AUTOINCREMENT,
            "PlayerId" TEXT NOT NULL, "CommandId" TEXT NULL, "Kind" TEXT NULL, "ScopeId" TEXT NOT NULL,
            "Revision" INTEGER NOT NULL, "Stage" TEXT NOT NULL, "Reason" TEXT NULL, "CreatedAt" TEXT NOT NULL)
        """,
        """
        CREATE TABLE IF NOT EXISTS "AppliedRevisions" (
            "PlayerId" TEXT NOT NULL, "Kind" TEXT NOT NULL, "ScopeId" TEXT NOT NULL,
            "Revision" INTEGER NOT NULL, "UpdatedAt" TEXT NOT NULL, "FailedRevision" INTEGER NULL,
            CONSTRAINT "PK_AppliedRevisions" PRIMARY KEY ("PlayerId", "Kind", "ScopeId"))
        """,
    ];

    public static async Task EnsureAsync(PlayerDbContext db, CancellationToken ct)
    {
        foreach (var sql in Statements)
        {
            await db.Database.ExecuteSqlRawAsync(sql, ct);
        }
    }
}
