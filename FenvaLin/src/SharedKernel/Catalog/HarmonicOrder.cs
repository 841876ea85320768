namespace FenvaLin.SharedKernel.Catalog;

/// <summary>
/// Mix-compatibility ordering by Camelot key ("8A", "12B") and BPM. Each step takes the unplayed item
/// that mixes best out of the one before it; ties keep the list's own order, so the same list always
/// comes out the same way.
/// </summary>
public static class HarmonicOrder
{
    /// <summary>Greedy walk from the list's first item. Sorts in place.</summary>
    public static void Sort<T>(List<T> items, Func<T, string?> camelotKey, Func<T, int?> bpm)
    {
        if (items.Count < 3)
        {
            return;
        }

        var rest = items.GetRange(1, items.Count - 1);
        Walk(items, 1, items[0], rest, camelotKey, bpm);
    }

    /// <summary>The same walk, continuing from <paramref name="previous"/> (which is not in the list). Sorts in place.</summary>
    public static void SortAfter<T>(List<T> items, T previous, Func<T, string?> camelotKey, Func<T, int?> bpm)
    {
        if (items.Count < 2)
        {
            return;
        }

        var rest = new List<T>(items);
        Walk(items, 0, previous, rest, camelotKey, bpm);
    }

    /// <summary>How well <paramref name="b"/> follows <paramref name="a"/>: key first, tempo second. Higher is better.</summary>
    private static int Score(string? keyA, int? bpmA, string? keyB, int? bpmB)
        => KeyScore(keyA, keyB) * 10 + BpmScore(bpmA, bpmB);

    private static void Walk<T>(List<T> items, int from, T last, List<T> rest, Func<T, string?> camelotKey, Func<T, int?> bpm)
    {
        for (var i = from; rest.Count > 0; i++)
        {
            var lastKey = camelotKey(last);
            var lastBpm = bpm(last);
            var best = 0;
            var bestScore = int.MinValue;
            for (var j = 0; j < rest.Count; j++)
            {
                var score = Score(lastKey, lastBpm, camelotKey(rest[j]), bpm(rest[j]));
                if (score > bestScore)
                {
                    best = j;
                    bestScore = score;
                }
            }

            last = rest[best];
            rest.RemoveAt(best);
            items[i] = last;
        }
    }

    // Same key 3; one step round the wheel or the relative major/minor 2; one step plus the
    // letter change 1; anything else, or a key that can't be read, 0.
    private static int KeyScore(string? a, string? b)
    {
        if (!TryParse(a, out var numA, out var letterA) || !TryParse(b, out var numB, out var letterB))
        {
            return 0;
        }

        var steps = Math.Abs(numA - numB);
        steps = Math.Min(steps, 12 - steps);
        return (steps, letterA == letterB) switch
        {
            (0, true) => 3,
            (1, true) or (0, false) => 2,
            (1, false) => 1,
            _ => 0,
        };
    }

    // Within 3% 3, 6% 2, 10% 1; further apart or unknown 0.
    private static int BpmScore(int? a, int? b)
    {
        if (a is not > 0 || b is not > 0)
        {
            return 0;
        }

        var diff = Math.Abs(a.Value - b.Value) / (double)Math.Max(a.Value, b.Value);
        return diff <= 0.03 ? 3 : diff <= 0.06 ? 2 : diff <= 0.10 ? 1 : 0;
    }

    private static bool TryParse(string? key, out int number, out char letter)
    {
        number = 0;
        letter = '\0';
        var text = key?.Trim();
        if (string.IsNullOrEmpty(text) || text.Length < 2)
        {
            return false;
        }

        letter = char.ToUpperInvariant(text[^1]);
        return letter is 'A' or 'B'
            && int.TryParse(text.AsSpan(0, text.Length - 1), out number)
            && number is >= 1 and <= 12;
    }
}
