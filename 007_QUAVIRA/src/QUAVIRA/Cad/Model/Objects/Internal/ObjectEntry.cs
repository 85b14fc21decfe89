/*
 * Stores one entry's flags, offset, width, owner and a list of CellExtensionData segments, loaded
 * from either a DWG bit stream or DXF group codes. The owner is kept as a DxfObjectReference
 * rather than an object, so both readers can register a callback that fills it in when the handle
 * is resolved. Cloning copies the scalar fields, keeps or remaps the owner depending on whether
 * the target model differs, and appends cloned segments.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects.Internal {
    internal class ObjectEntry {
        private int flags;
        private double offset;
        private double width;
        /// <summary>
        /// Starts as DxfObjectReference.Null until a setter, CopyFrom or one of the owner callbacks
        /// replaces it.
        /// </summary>
        private DxfObjectReference owner = DxfObjectReference.Null;
        private List<CellExtensionData> segments = new List<CellExtensionData>();

        public int Flags {
            get {
                return flags;
            }
            set {
                flags = value;
            }
        }

        public double Offset {
            get {
                return offset;
            }
            set {
                offset = value;
            }
        }

        public double Width {
            get {
                return width;
            }
            set {
                width = value;
            }
        }

        /// <summary>
        /// The getter casts the reference's current Value, and the setter wraps the object back
        /// into a reference through GetReference.
        /// </summary>
        public DxfHandledObject Owner {
            get {
                return (DxfHandledObject)owner.Value;
            }
            set {
                owner = DxfObjectReference.GetReference(value);
            }
        }

        public IList<CellExtensionData> Segments => segments;

        public ObjectEntry Clone(CloneContext context) {
            ObjectEntry clone = new ObjectEntry();
            clone.CopyFrom(context, this);
            return clone;
        }

        public void CopyFrom(CloneContext context, ObjectEntry source) {
            flags = source.flags;
            offset = source.offset;
            width = source.width;
            // Within one model the owner object is reused; across models the context supplies its
            // counterpart in the target model.
            if (context.SourceModel == context.TargetModel) {
                Owner = source.Owner;
            } else {
                Owner = (DxfHandledObject)context.Clone(source.Owner);
            }
            // Segments are appended after any this entry already holds, since CopyFrom never
            // clears the list.
            foreach (CellExtensionData segment in source.segments) {
                segments.Add(segment.Clone());
            }
        }

        /// <summary>
        /// Fields are read in a fixed order (flags, offset, width, owner, segment count, then the
        /// segments), so it must match the stream layout.
        /// </summary>
        internal void ReadFromDwg(DwgEntityReader reader) {
            DwgBitReader stream = reader.CurrentStream;
            flags = stream.ReadBitLong();
            offset = stream.ReadBitDouble();
            width = stream.ReadBitDouble();
            // The owner arrives through a callback, so it may be assigned only after this method
            // returns.
            reader.ReadObjectReference(SetOwnerFromDwg);
            int count = stream.ReadBitLong();
            for (int i = 0; i < count; i++) {
                CellExtensionData segment = new CellExtensionData();
                segments.Add(segment);
                segment.ReadDwg(reader);
            }
        }

        private void SetOwnerFromDwg(DxfObjectReference reference) {
            owner = reference;
        }

        internal void ReadFromDxf(DxfReader reader) {
            // Stops when the reader matches the looked-up string, or earlier once the segment
            // block has been read.
            while (!reader.TryMatchString(StringLookup.GetString(24128))) {
                if (!ReadGroup(reader, out var done)) {
                    reader.AdvanceToken();
                }
                if (done) {
                    break;
                }
            }
        }

        private bool ReadGroup(DxfReader reader, out bool done) {
            done = false;
            // Group codes: 93 flags, 40 offset, 41 width, 330 owner handle and 94 segment count;
            // any other code is skipped by the trailing AdvanceToken.
            switch (reader.CurrentToken.GroupCode) {
                case 93:
                    flags = (int)reader.CurrentToken.Value;
                    break;
                case 40:
                    offset = (double)reader.CurrentToken.Value;
                    break;
                case 41:
                    width = (double)reader.CurrentToken.Value;
                    break;
                case 330:
                    // The handle is resolved later by the builder, which then calls
                    // SetOwnerFromDxf.
                    reader.Builder.AddReferenceResolution((ulong)reader.CurrentToken.Value, SetOwnerFromDxf);
                    break;
                // For example, a count of 2 consumes the count token, then reads two segments in
                // turn. Returning early skips the trailing AdvanceToken and ends the enclosing
                // loop, so no groups after the segments are read here.
                case 94: {
                    int count = (int)reader.CurrentToken.Value;
                    reader.AdvanceToken();
                    for (int i = 0; i < count; i++) {
                        CellExtensionData segment = new CellExtensionData();
                        segments.Add(segment);
                        segment.ReadDxf(reader);
                    }
                    done = true;
                    return true;
                }
            }
            reader.AdvanceToken();
            return true;
        }

        private void SetOwnerFromDxf(DxfObjectReference reference) {
            owner = reference;
        }
    }
}
