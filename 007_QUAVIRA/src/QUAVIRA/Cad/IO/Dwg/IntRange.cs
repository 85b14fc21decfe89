/*
 * Holds an index together with a half-open span of ints, given by a start and a length.
 */
namespace QUAVIRA.Cad.IO.Dwg;

internal class IntRange {
    private int index;
    private int start;
    private int length;

    /// <summary>
    /// Index, start and length all stay zero here, which gives an empty range.
    /// </summary>
    public IntRange() {
    }

    public IntRange(int index, int start, int length) {
        this.index = index;
        this.start = start;
        this.length = length;
    }

    public int Index {
        get {
            return this.index;
        }
        set {
            this.index = value;
        }
    }

    public int Start {
        get {
            return this.start;
        }
        set {
            this.start = value;
        }
    }

    public int Length {
        get {
            return this.length;
        }
        set {
            this.length = value;
        }
    }

    /// <summary>
    /// The end is excluded: start 10 with length 5 contains 10 through 14 but not 15. A length of
    /// zero or less contains nothing, and Index plays no part in the test.
    /// </summary>
    public bool Contains(int value) {
        return value >= this.start && value < this.start + this.length;
    }

    public override string ToString() {
        return string.Format(StringLookup.GetString(91616), this.index, this.start, this.length);
    }
}
