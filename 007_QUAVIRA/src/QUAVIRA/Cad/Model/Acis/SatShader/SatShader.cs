/*
 * Reads and writes the shader of a rendering material: a shader name, then keyed entries, each
 * made of a key string, an integer, and either one double or three doubles forming a colour or
 * vector. ReadShader reads the name, looks it up in a table of constructors, builds that shader
 * and lets it read its own entries; WriteShaderTo writes the tag and then the entries. Readers
 * loop a fixed number of times and match each key, so entries may come in any order, while writers
 * emit them in one fixed order. A shader round-trips because each GetTag returns the same text as
 * its table key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;
using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis.SatShader
{
    /// <summary>
    /// Phong shader with five entries: four single doubles and one body colour.
    /// </summary>
    public class SatPhongShader : SatShader
    {
        public const string TagName = "phong";

        private double differentiation;
        private double reflection;
        private double transparency;
        private double refraction;
        /// <summary>
        /// Filled from the body_color entry, three doubles in X, Y, Z order.
        /// </summary>
        private Point3D bodyColor;

        public override string GetTag(int version)
        {
            return "phong";
        }

        internal override void ReadContent(SatReaderBase reader)
        {
            // Runs once per expected entry, and the key decides which field the next value goes
            // into. A key seen twice overwrites its earlier value and leaves another field at its
            // default, because the pass count is fixed.
            for (int index = 0; index < 5; ++index)
            {
                string key = reader.ReadString();
                // The integer after each key is read and discarded; it plays no part in which
                // field is filled.
                reader.ReadInt();
                if (!(key == "differentiation"))
                {
                    // Example: keys in the order reflection, differentiation, refraction,
                    // transparency, body_color still fill all five fields, consuming 1+1+1+1+3 = 7
                    // doubles.
                    if (key == "reflection")
                        this.reflection = reader.ReadDouble();
                    else if (key == "refraction")
                        this.refraction = reader.ReadDouble();
                    else if (key == "transparency")
                        this.transparency = reader.ReadDouble();
                    else if (key == "body_color")
                    {
                        // body_color is the only Phong entry that carries three doubles instead of
                        // one.
                        this.bodyColor.X = reader.ReadDouble();
                        this.bodyColor.Y = reader.ReadDouble();
                        this.bodyColor.Z = reader.ReadDouble();
                    }
                }
                else
                    this.differentiation = reader.ReadDouble();
            }
        }

        internal override void WriteContent(SatWriterBase writer)
        {
            // Entries are written in a fixed order; since ReadContent matches by key, reading back
            // does not depend on this order.
            writer.WriteString("differentiation");
            writer.WriteInt(-2);
            writer.WriteDouble(this.differentiation);
            writer.WriteString("reflection");
            writer.WriteInt(-2);
            writer.WriteDouble(this.reflection);
            writer.WriteString("refraction");
            writer.WriteInt(-2);
            writer.WriteDouble(this.refraction);
            writer.WriteString("transparency");
            writer.WriteInt(-2);
            writer.WriteDouble(this.transparency);
            writer.WriteString("body_color");
            writer.WriteInt(-4);
            writer.WriteDouble(this.bodyColor.X);
            writer.WriteDouble(this.bodyColor.Y);
            writer.WriteDouble(this.bodyColor.Z);
        }
    }

    /// <summary>
    /// Shader with a single body colour entry.
    /// </summary>
    public class SatPlainShader : SatShader
    {
        public const string TagName = "plain";

        private Point3D bodyColor;

        public override string GetTag(int version)
        {
            return "plain";
        }

        internal override void ReadContent(SatReaderBase reader)
        {
            // The key is read but not checked, so whatever key appears, the three doubles that
            // follow are taken as the body colour.
            reader.ReadString();
            reader.ReadInt();
            this.bodyColor.X = reader.ReadDouble();
            this.bodyColor.Y = reader.ReadDouble();
            this.bodyColor.Z = reader.ReadDouble();
        }

        internal override void WriteContent(SatWriterBase writer)
        {
            // Writes the one entry ReadContent expects: key, integer, then the three colour
            // doubles.
            writer.WriteString("body_color");
            writer.WriteInt(-4);
            writer.WriteDouble(this.bodyColor.X);
            writer.WriteDouble(this.bodyColor.Y);
            writer.WriteDouble(this.bodyColor.Z);
        }
    }

    /// <summary>
    /// Wood-grain shader whose six entries are two single doubles (frequency, phase) and four
    /// triples (three colours and an amplitude).
    /// </summary>
    public class SatSimpleWoodShader : SatShader
    {
        public const string TagName = "simple wood";

        private double frequency;
        private Point3D color1;
        private Point3D color2;
        private Point3D color3;
        private Point3D amplitude;
        private double phase;

        public override string GetTag(int version)
        {
            return "simple wood";
        }

        internal override void ReadContent(SatReaderBase reader)
        {
            // Six passes, one per entry: frequency and phase read one double each and the four
            // other keys three each, so a full read consumes 2 + 4×3 = 14 doubles.
            for (int index1 = 0; index1 < 6; ++index1)
            {
                string key = reader.ReadString();
                reader.ReadInt();
                if (!(key == "frequency"))
                {
                    if (key == "color1")
                    {
                        this.color1.X = reader.ReadDouble();
                        this.color1.Y = reader.ReadDouble();
                        this.color1.Z = reader.ReadDouble();
                    }
                    else if (key == "color2")
                    {
                        this.color2.X = reader.ReadDouble();
                        this.color2.Y = reader.ReadDouble();
                        this.color2.Z = reader.ReadDouble();
                    }
                    else if (key == "color3")
                    {
                        this.color3.X = reader.ReadDouble();
                        this.color3.Y = reader.ReadDouble();
                        this.color3.Z = reader.ReadDouble();
                    }
                    else if (key == "amplitude")
                    {
                        this.amplitude.X = reader.ReadDouble();
                        this.amplitude.Y = reader.ReadDouble();
                        this.amplitude.Z = reader.ReadDouble();
                    }
                    else if (key == "phase")
                        this.phase = reader.ReadDouble();
                }
                else
                    this.frequency = reader.ReadDouble();
            }
        }

        /// <summary>
        /// Writes frequency, color1, color2, color3, amplitude and phase in that order; each triple
        /// is written as X, Y, Z, the order ReadContent fills them.
        /// </summary>
        internal override void WriteContent(SatWriterBase writer)
        {
            writer.WriteString("frequency");
            writer.WriteInt(-2);
            writer.WriteDouble(this.frequency);
            writer.WriteString("color1");
            writer.WriteInt(-4);
            writer.WriteDouble(this.color1.X);
            writer.WriteDouble(this.color1.Y);
            writer.WriteDouble(this.color1.Z);
            writer.WriteString("color2");
            writer.WriteInt(-4);
            writer.WriteDouble(this.color2.X);
            writer.WriteDouble(this.color2.Y);
            writer.WriteDouble(this.color2.Z);
            writer.WriteString("color3");
            writer.WriteInt(-5);
            writer.WriteDouble(this.color3.X);
            writer.WriteDouble(this.color3.Y);
            writer.WriteDouble(this.color3.Z);
            writer.WriteString("amplitude");
            writer.WriteInt(-5);
            writer.WriteDouble(this.amplitude.X);
            writer.WriteDouble(this.amplitude.Y);
            writer.WriteDouble(this.amplitude.Z);
            writer.WriteString("phase");
            writer.WriteInt(-2);
            writer.WriteDouble(this.phase);
        }
    }

    /// <summary>
    /// Checker shader with a frequency and two colours.
    /// </summary>
    public class SatWrappedCheckerShader : SatShader
    {
        public const string TagName = "wrapped checker";

        private double frequency;
        private Point3D color1;
        private Point3D color2;

        public override string GetTag(int version)
        {
            return "wrapped checker";
        }

        internal override void ReadContent(SatReaderBase reader)
        {
            // Three passes for frequency, color1 and color2, which consume 1 + 3 + 3 = 7 doubles
            // in all.
            for (int index1 = 0; index1 < 3; ++index1)
            {
                string key = reader.ReadString();
                reader.ReadInt();
                if (key == "frequency")
                    this.frequency = reader.ReadDouble();
                else if (key == "color1")
                {
                    this.color1.X = reader.ReadDouble();
                    this.color1.Y = reader.ReadDouble();
                    this.color1.Z = reader.ReadDouble();
                }
                else if (key == "color2")
                {
                    this.color2.X = reader.ReadDouble();
                    this.color2.Y = reader.ReadDouble();
                    this.color2.Z = reader.ReadDouble();
                }
            }
        }

        /// <summary>
        /// Same layout as the entries read: frequency as one double, then each colour as three.
        /// </summary>
        internal override void WriteContent(SatWriterBase writer)
        {
            writer.WriteString("frequency");
            writer.WriteInt(-2);
            writer.WriteDouble(this.frequency);
            writer.WriteString("color1");
            writer.WriteInt(-4);
            writer.WriteDouble(this.color1.X);
            writer.WriteDouble(this.color1.Y);
            writer.WriteDouble(this.color1.Z);
            writer.WriteString("color2");
            writer.WriteInt(-4);
            writer.WriteDouble(this.color2.X);
            writer.WriteDouble(this.color2.Y);
            writer.WriteDouble(this.color2.Z);
        }
    }
}

namespace QUAVIRA.Cad.Model.Acis.SatShader
{
    /// <summary>
    /// A shader of a rendering material, stored as its name followed by its keyed entries.
    /// </summary>
    public abstract class SatShader : SatSubEntity
    {
        /// <summary>
        /// Maps each shader name to a constructor for its subclass. The keys are the TagName
        /// constants and the lookup uses the default case-sensitive ordinal comparison, so a name
        /// that differs only in case counts as unknown.
        /// </summary>
        private static readonly Dictionary<string, Func<SatShader>> creators =
            new Dictionary<string, Func<SatShader>>
            {
                { SatPhongShader.TagName, () => new SatPhongShader() },
                { SatPlainShader.TagName, () => new SatPlainShader() },
                { SatSimpleWoodShader.TagName, () => new SatSimpleWoodShader() },
                { SatWrappedCheckerShader.TagName, () => new SatWrappedCheckerShader() },
            };

        /// <summary>
        /// Reads the name and then the entries of the shader it names; an unknown name throws.
        /// </summary>
        internal static SatShader ReadShader(SatReaderBase reader)
        {
            // The name comes first in the stream; it selects the subclass and so fixes how many
            // entries follow and how each is read.
            string name = reader.ReadString();
            Func<SatShader> create;
            if (!creators.TryGetValue(name, out create))
            {
                // The entries after the name cannot be parsed without knowing the shader, so an
                // unknown name ends reading with SatFormatException.
                throw new SatFormatException("Unknown shader: " + name);
            }
            // Each call builds a new instance, so shaders read for different materials hold
            // separate field values.
            SatShader shader = create();
            // The subclass reads its own entries from the same reader, directly after the name.
            shader.ReadContent(reader);
            return shader;
        }

        internal static void WriteShaderTo(SatWriterBase writer, SatShader shader)
        {
            // The tag is requested for the writer's version, but each shader here returns the same
            // name for any version, and ReadShader uses that name as its lookup key.
            writer.WriteString(shader.GetTag(writer.Version));
            shader.WriteContent(writer);
        }
    }
}
