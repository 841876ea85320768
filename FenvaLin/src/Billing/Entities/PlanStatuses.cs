namespace FenvaLin.Billing.Entities;

/// <summary>Paket konumları — tetikleyicinin bilmek zorunda olduğu ölçüde tek hakikat (env/phase eşliğinin parçası).</summary>
public static class PlanStatuses
{
    /// <summary>
    /// Lowercase literals; renaming one changes what every stored status must match.
    /// </summary>
    public const string Draft = "draft";
    public const string Active = "active";
    public const string Archived = "archived";
}
