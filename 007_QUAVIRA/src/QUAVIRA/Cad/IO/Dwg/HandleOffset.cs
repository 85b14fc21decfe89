/*
 * Pairs an object handle with a long offset, and these pairs sort in ascending handle order.
 */
namespace QUAVIRA.Cad.IO.Dwg;

using System;

internal class HandleOffset : IComparable<HandleOffset> {
    private ulong handle;
    private long offset;

    public HandleOffset(ulong handle, long offset) {
        this.handle = handle;
        this.offset = offset;
    }

    public ulong Handle {
        get {
            return this.handle;
        }
        set {
            this.handle = value;
        }
    }

    public long Offset {
        get {
            return this.offset;
        }
        set {
            this.offset = value;
        }
    }

    public override string ToString() {
        // The separator between the handle and the offset comes from StringLookup.
        return this.handle.ToString() + StringLookup.GetString(91619) + this.offset.ToString();
    }

    /// <summary>
    /// Only handles are compared, so two entries with equal handles and different offsets compare
    /// as 0. A null other throws NullReferenceException when other.Handle is read.
    /// </summary>
    public int CompareTo(HandleOffset other) {
        if (this.handle < other.Handle) {
            return -1;
        }
        return this.handle > other.Handle ? 1 : 0;
    }
}
