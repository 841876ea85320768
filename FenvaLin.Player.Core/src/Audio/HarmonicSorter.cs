using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Audio;

///<summary>
/// Harmonic sort for a zone's track list, backed by <see cref="FenvaLin.SharedKernel.Catalog.HarmonicOrder"/> -
/// the mix-compatibility score (Camelot key + BPM), applied to order a radio zone's loop so consecutive tracks
/// transition well. Thin typed wrappers over the shared primitive for CachedTrack.
///</summary>
public static class HarmonicSorter
{
    ///<summary>Greedy walk over the tracks: start anywhere, always advance to the most compatible
    /// unplayed track. Mutates the list in place.</summary>
    public static void SortHarmonically(List<CachedTrack> tracks)
        => FenvaLin.SharedKernel.Catalog.HarmonicOrder.Sort(tracks, t => t.CamelotKey, t => t.Bpm);

    ///<summary>Same walk but continues from the previous track, ordering the rest in compatibility order
    /// after it. Mutates the list in place.</summary>
    public static void SortHarmonicallyAfter(List<CachedTrack> tracks, CachedTrack previous)
        => FenvaLin.SharedKernel.Catalog.HarmonicOrder.SortAfter(tracks, previous, t => t.CamelotKey, t => t.Bpm);
}
