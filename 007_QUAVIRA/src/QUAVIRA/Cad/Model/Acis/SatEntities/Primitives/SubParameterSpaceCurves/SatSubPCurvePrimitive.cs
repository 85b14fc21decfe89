/*
 * Serves as the base class for parameter space curve primitives and provides the static entry
 * points that read and write them. ReadPrimitive works inside a subtype block. A record is either
 * a reference (a reserved tag plus the index of a sub-entity already seen) or a full entry whose
 * tag selects a factory in a static table. Reading and writing both register a new sub-entity
 * before its data. Subclasses override ReadData and WriteData, whose base versions do nothing.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubParameterSpaceCurves;

/// <summary>
/// Base class of all primitives that describe (explicit or implicit) parameter space curves.
/// </summary>
public abstract class SatSubPCurvePrimitive : SatSubEntity
{
    internal static SatSubPCurvePrimitive ReadPrimitive(SatReaderBase reader)
    {
        reader.ReadSubtypeStart();
        string tag;
        SatSubPCurvePrimitive satSubPCurvePrimitive;
        // One reserved tag marks a reference to an earlier sub-entity; if SubEntity returns null
        // for the index, an exception naming that index is thrown.
        if ((tag = reader.ReadString()) == StringLookup.GetString(63908))
        {
            int index = reader.ReadInt();
            satSubPCurvePrimitive = (SatSubPCurvePrimitive)reader.SubEntity(index);
            if (satSubPCurvePrimitive == null)
            {
                throw new SatFormatException(StringLookup.GetString(63904) + index);
            }
        }
        else
        {
            // A tag missing from the factory table stops reading with an exception that includes
            // the tag.
            if (!factories.TryGetValue(tag, out var value))
            {
                throw new SatFormatException(StringLookup.GetString(63899) + tag);
            }

            satSubPCurvePrimitive = value();
            // Registration happens before ReadData, matching WritePrimitive, which registers
            // before WriteData.
            reader.RegisterNextSubEntity(satSubPCurvePrimitive);
            satSubPCurvePrimitive.ReadData(reader);
        }

        reader.ReadSubtypeEnd();
        return satSubPCurvePrimitive;
    }

    internal static void WritePrimitive(SatWriterBase writer, SatSubPCurvePrimitive subPC)
    {
        writer.WriteTrue();
        int index = writer.SubEntityIndex(subPC);
        // An index of -1 means this primitive has not been written yet, so it is written in full;
        // otherwise only a reference with its index is written.
        if (index == -1)
        {
            writer.RegisterNextSubEntity(subPC);
            // The tag comes from GetTag for the writer's version, not from the tag the object was
            // read with.
            string value = subPC.GetTag(writer.Version);
            writer.WriteString(value);
            subPC.WriteData(writer);
            writer.WriteNewLine();
        }
        else
        {
            writer.WriteString(StringLookup.GetString(63866));
            writer.WriteInt(index);
        }

        writer.WriteFalse();
    }

    internal virtual void ReadData(SatReaderBase reader)
    {
    }

    internal virtual void WriteData(SatWriterBase writer)
    {
    }

    protected SatSubPCurvePrimitive()
    {
    }

    static SatSubPCurvePrimitive()
    {
        factories = new Dictionary<string, PrimitiveFactory>();
        // Six tags map to three types, two tags each, so a file using either tag of a pair yields
        // the same class.
        factories.Add(StringLookup.GetString(63978), new PrimitiveFactory(PrimitiveFactories.Instance.CreateExplicit));
        factories.Add(StringLookup.GetString(63966), new PrimitiveFactory(PrimitiveFactories.Instance.CreateExplicitSecond));
        factories.Add(StringLookup.GetString(63960), new PrimitiveFactory(PrimitiveFactories.Instance.CreateImplicit));
        factories.Add(StringLookup.GetString(63948), new PrimitiveFactory(PrimitiveFactories.Instance.CreateImplicitSecond));
        factories.Add(StringLookup.GetString(63926), new PrimitiveFactory(PrimitiveFactories.Instance.CreateLaw));
        factories.Add(StringLookup.GetString(63930), new PrimitiveFactory(PrimitiveFactories.Instance.CreateLawSecond));
    }

    private static readonly Dictionary<string, PrimitiveFactory> factories;

    [Serializable]
    private sealed class PrimitiveFactories
    {
        public static readonly PrimitiveFactories Instance = new PrimitiveFactories();

        internal SatSubPCurvePrimitive CreateExplicit()
        {
            return new SatExplicitSubPCurvePrimitive();
        }

        internal SatSubPCurvePrimitive CreateExplicitSecond()
        {
            return new SatExplicitSubPCurvePrimitive();
        }

        internal SatSubPCurvePrimitive CreateImplicit()
        {
            return new SatImplicitSubPCurvePrimitive();
        }

        internal SatSubPCurvePrimitive CreateImplicitSecond()
        {
            return new SatImplicitSubPCurvePrimitive();
        }

        internal SatSubPCurvePrimitive CreateLaw()
        {
            return new SatLawSubPCurvePrimitive();
        }

        internal SatSubPCurvePrimitive CreateLawSecond()
        {
            return new SatLawSubPCurvePrimitive();
        }
    }

    private delegate SatSubPCurvePrimitive PrimitiveFactory();
}
