/*
 * Gives each kind of OpenGL argument its own enum type, so a value of one kind cannot be passed
 * where another is expected without a cast. The numbers are the ones GL itself compares against,
 * so they must not be renumbered. Enums without members still accept any int by an explicit cast,
 * as every C# enum does.
 */
namespace QUAVIRA.OpenGL
{
    // The enumerations that GL's entry points take, with OpenGL 1.1's values (gl.h) for the
    // members that the library and its programs use.

    public enum AccumulationOperation { }

    /// <summary>
    /// Having no members, it takes values only by cast, such as (AlphaFunction)n; the other empty
    /// enums here work the same way.
    /// </summary>
    public enum AlphaFunction { }

    public enum ArrayPointerType { }

    public enum AttributeFlags { }

    public enum BlendingFactorDestination { }

    public enum BlendingFactorSource { }

    public enum Capability
    {
        CULL_FACE = 0x0B44,
        COLOR_MATERIAL = 0x0B57,
        DEPTH_TEST = 0x0B71
    }

    /// <summary>
    /// Flags lets bits combine: DEPTH_BUFFER_BIT | COLOR_BUFFER_BIT gives the mask 0x4100, naming
    /// both buffers at once.
    /// </summary>
    [System.Flags]
    public enum ClearBufferFlags
    {
        DEPTH_BUFFER_BIT = 0x0100,
        COLOR_BUFFER_BIT = 0x4000
    }

    public enum ClientArrayType { }

    public enum ClientAttributeFlags { }

    public enum ClipPlaneName { }

    /// <summary>
    /// As a pair, FRONT_AND_BACK and AMBIENT_AND_DIFFUSE choose which faces and which material
    /// colours track the current colour while COLOR_MATERIAL is enabled.
    /// </summary>
    public enum ColorMaterialFace
    {
        FRONT_AND_BACK = 0x0408
    }

    public enum ColorMaterialParameter
    {
        AMBIENT_AND_DIFFUSE = 0x1602
    }

    public enum ColorTableParameterName { }

    public enum ColorTableParameterTarget { }

    public enum ComparisonFunction
    {
        LEQUAL = 0x0203
    }

    public enum CullFaceMode { }

    public enum DataType { }

    public enum DepthTextureMode { }

    public enum DrawBufferMode { }

    public enum FeedBackMode { }

    public enum FogMode { }

    public enum FogParameter { }

    public enum GetTarget { }

    public enum GetTextureLevelParameter { }

    public enum HintMode
    {
        NICEST = 0x1102
    }

    public enum HintTarget
    {
        PERSPECTIVE_CORRECTION_HINT = 0x0C50
    }

    public enum InterleavedArrayFormat { }

    public enum LightModelParameter
    {
        LIGHT_MODEL_TWO_SIDE = 0x0B52,
        LIGHT_MODEL_AMBIENT = 0x0B53
    }

    public enum LightName
    {
        /// <summary>
        /// LIGHT0 has the same value as COLOR_BUFFER_BIT, 0x4000; only the enum types keep the two
        /// apart.
        /// </summary>
        LIGHT0 = 0x4000
    }

    public enum LightParameter
    {
        DIFFUSE = 0x1201,
        SPECULAR = 0x1202,
        POSITION = 0x1203
    }

    /// <summary>
    /// COMPILE records a display list's commands without running them.
    /// </summary>
    public enum ListMode
    {
        COMPILE = 0x1300
    }

    public enum LogicalOperation { }

    public enum MapTarget { }

    public enum MapTargetParameter { }

    public enum MaterialFace { }

    public enum MaterialParameter { }

    public enum MatrixMode
    {
        MODELVIEW = 0x1700,
        PROJECTION = 0x1701
    }

    public enum MeshMode1 { }

    public enum MeshMode2 { }

    /// <summary>
    /// The values skip 0x0001, so members cannot be reached by counting up from POINTS.
    /// </summary>
    public enum Mode
    {
        POINTS = 0x0000,
        LINE_LOOP = 0x0002,
        LINE_STRIP = 0x0003,
        TRIANGLES = 0x0004
    }

    public enum PixelCopyType { }

    public enum PixelFormat { }

    public enum PixelFormatInternal { }

    public enum PixelMapName { }

    public enum PixelStore { }

    public enum PixelTransfer { }

    public enum PolygonMode { }

    public enum PolygonOffset { }

    public enum ReadBufferMode { }

    public enum RenderingMode { }

    public enum RotationalDirection { }

    public enum ShadingModel
    {
        SMOOTH = 0x1D01
    }

    public enum StencilFunction { }

    public enum StencilOperation { }

    public enum StringName { }

    public enum TextureCompareMode { }

    public enum TextureCoordName { }

    public enum TextureEnvironmentMode { }

    public enum TextureEnvironmentParameterName { }

    public enum TextureEnvironmentTarget { }

    public enum TextureGenMode { }

    public enum TextureGenParameter { }

    public enum TextureMagFilter { }

    public enum TextureMinFilter { }

    public enum TextureParameterName { }

    public enum TextureTarget { }

    public enum TextureWrapMode { }
}
