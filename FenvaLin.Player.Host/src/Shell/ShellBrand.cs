namespace FenvaLin.Player.Host.Shell;

/// <summary>
/// The navigation bar's brand text, decided here so the decision is testable.
/// Shows the organization name as written - never uppercased, stripped, or abbreviated - and
/// never a placeholder such as <c>—</c>.
/// A blank name gives no organization text; the device identification is separate and independent.
/// </summary>
public static class ShellBrand
{
    /// <summary>
    /// The widest the brand line gets. Shorter names take less room, longer ones stop here.
    /// </summary>
    public const double MaxLineWidth = 196;

    /// <summary>
    /// The floor LineWidth never goes below, and the room DensityFor always reserves for the line.
    /// </summary>
    public const double MinLineWidth = 90;

    /// <summary>
    /// Everything in the row's middle cell that is not the line: the 28 px logo column plus two
    /// 9 px column gaps.
    /// </summary>
    private const double LogoAndGaps = 28 + 2 * 9;

    // The gap between the tabs and the right-side controls.
    private const double TabsToActionsGap = 12;

    // What a density step saves per tab.
    private const double TightSaving = 16;
    /// <summary>
    /// Saved on top of the tight step: a bare tab is 16 + 22 = 38 px narrower than a full one.
    /// </summary>
    private const double BareSaving = 22;

    private const string Separator = " · ";

    /// <summary>
    /// For example, ("Shop", "Lobby") gives ("Shop", " · Lobby"). A blank or whitespace name gives
    /// ("", "Lobby") with no separator.
    /// </summary>
    public static (string Host, string Device) For(string organization, string device)
    {
        if (!string.IsNullOrWhiteSpace(organization))
        {
            return (organization, Separator + device);
        }

        return ("", device);
    }

    /// <summary>
    /// The line's width for a row this wide: what remains once the logo, the tabs
    /// (<paramref name="tabsWidth"/>), the right-side controls (<paramref name="actionsWidth"/>),
    /// and the gaps between them take their share, clamped to the band.
    /// </summary>
    public static double LineWidth(double rowWidth, double tabsWidth, double actionsWidth)
        => Math.Clamp(rowWidth - tabsWidth - actionsWidth - LogoAndGaps - TabsToActionsGap, MinLineWidth, MaxLineWidth);

    /// <summary>
    /// The part of the line's width the device reference takes: <paramref name="lineWidth"/> × 0.56.
    /// </summary>
    public static double DeviceShare(double lineWidth) => lineWidth * 0.56;

    /// <summary>
    /// How much of each tab's own text the bar keeps.
    /// <para><see cref="NavDensity.Full"/> - the texts as written, when the full tabs fit in the
    /// room the line, the logo, the controls and the gaps leave.</para>
    /// <para><see cref="NavDensity.Tight"/> - when the tabs fit once each saves its tight step.</para>
    /// <para><see cref="NavDensity.Bare"/> - otherwise.</para>
    /// An unmeasured row keeps the full layout.
    /// </summary>
    public static NavDensity DensityFor(double rowWidth, double fullTabsWidth, int tabCount, double actionsWidth)
    {
        // Zero or negative both count as not yet measured.
        if (rowWidth <= 0)
        {
            return NavDensity.Full; // unmeasured (first render): the optimistic layout.
        }

        // For example, a row of 800 with 200 of controls leaves 800 − 200 − 90 − 46 − 12 = 452 for
        // the tabs.
        double roomForTabs = rowWidth - actionsWidth - MinLineWidth - LogoAndGaps - TabsToActionsGap;
        if (fullTabsWidth <= roomForTabs)
        {
            return NavDensity.Full;
        }

        // With 4 tabs measuring 500 full, tight takes 500 − 64 = 436 ≤ 452, which gives Tight.
        // Bare is chosen without checking that it fits.
        return fullTabsWidth - tabCount * TightSaving <= roomForTabs ? NavDensity.Tight : NavDensity.Bare;
    }

    /// <summary>
    /// Recovers the full-texts tab width from a render made at <paramref name="current"/> density, so the
    /// switch keeps comparing a constant instead of oscillating against its own measurements - each
    /// width arrives with its state's known per-tab saving added back.
    /// </summary>
    public static double FullTabsWidth(double measuredTabsWidth, int tabCount, NavDensity current) => current switch
    {
        NavDensity.Tight => measuredTabsWidth + tabCount * TightSaving,
        NavDensity.Bare => measuredTabsWidth + tabCount * (TightSaving + BareSaving),
        _ => measuredTabsWidth,
    };
}
