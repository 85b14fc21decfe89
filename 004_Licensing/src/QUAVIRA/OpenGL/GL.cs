/*
 * Binds the OpenGL 1.1 entry points exported by opengl32 to static C# methods through P/Invoke.
 * Each import is resolved on its first call and acts on whichever GL context is current on the
 * calling thread. Most members are bare declarations whose C# parameter types decide the
 * marshaling: enum overloads pass the constant as an integer GLenum, array overloads pass the
 * array's address for the length of one call, and ref struct overloads pass the struct's address.
 * Two wrappers widen GLboolean bytes into uint arrays. Three wrappers keep a managed array pinned
 * in a static GCHandle after they return, because GL reads or writes that memory during later
 * calls. Each new call to one of these wrappers frees its previous pin. Convenience overloads at
 * the end unpack math types into separate component arguments.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace QUAVIRA.OpenGL
{
    /// <summary>
    /// Provides access to GL: an implementation of OpenGL v1.1.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    public static class GL
    {
        /// <summary>
        /// Name of DLL providing the OpenGL implementation.
        /// </summary>
        public const string GLDll = "opengl32";

        /// <summary>
        /// Adds or moves color-buffer values into or out of the accumulation buffer, scaled by
        /// value. An accumulating operation with 0.25, repeated over four rendered frames, leaves
        /// their average, which a return operation with value 1 copies back to the color buffer.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glAccum")]
        public extern static void Accum(AccumulationOperation op, float value);
        /// <summary>
        /// refx is clamped to [0,1]. A fragment survives when the comparison of its alpha against
        /// refx holds, and only while the alpha test capability is enabled.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glAlphaFunc")]
        public extern static void AlphaFunc(AlphaFunction func, float refx);
        /// <summary>
        /// GL writes one GLboolean byte per texture, so this private import takes a byte[]. The
        /// public wrapper below copies the result into the uint[] its callers use.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glAreTexturesResident")]
        private extern static uint AreTexturesResidentNative(int n, [In] uint[] textures, [Out] byte[] residences);
        /// <summary>
        /// Sizes a scratch byte array to n, calls GL, and copies the flags into residences only
        /// when GL reports that some texture is not resident. Example: for textures {5,7,9}, a
        /// result of 0 with flags {1,0,1} gives residences {1,0,1}. A nonzero result leaves
        /// residences untouched. textures must hold at least n names, and residences at least n
        /// slots once the copy runs.
        /// </summary>
        public static uint AreTexturesResident(int n, [In] uint[] textures, [Out] uint[] residences)
        {
            // A negative n is clamped to zero so the allocation does not throw. GL still receives
            // the negative n and records an invalid-value error; the loop then copies nothing.
            byte[] flags = new byte[n > 0 ? n : 0];
            uint result = AreTexturesResidentNative(n, textures, flags);
            // GL fills its array only when it returns false. After a true result the scratch bytes
            // are still the zeros from allocation, and copying them would wrongly report every
            // texture as non-resident.
            if (result == 0)
                for (int i = 0; i < flags.Length; i++)
                    residences[i] = flags[i];
            // Returns GL's result unchanged: nonzero means every listed texture is resident.
            return result;
        }
        /// <summary>
        /// Sends element i of every enabled client array as one vertex. It is normally called
        /// between Begin and End.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glArrayElement")]
        public extern static void ArrayElement(int i);
        /// <summary>
        /// Opens a primitive that must be closed by End. Between the two, only vertex-attribute
        /// calls such as Vertex, Color, Normal, TexCoord, EvalCoord, ArrayElement and CallList are
        /// allowed; most other calls record an invalid-operation error.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glBegin")]
        public extern static void Begin(Mode mode);
        /// <summary>
        /// texture is a name from GenTextures. Binding an unused name creates a texture object for
        /// that target, and 0 selects the default texture.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glBindTexture")]
        public extern static void BindTexture(TextureTarget target, uint texture);
        /// <summary>
        /// Each row of bitmap is width bits packed from the most significant bit, padded to the
        /// unpack alignment. Example: width 10 with the default alignment of 4 uses 2 bytes padded
        /// to 4 per row, so height 3 needs 12 bytes. After drawing, the raster position advances by
        /// xmove and ymove.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glBitmap")]
        public extern static void Bitmap(int width, int height, float xorigin, float yorigin,
            float xmove, float ymove, [In] byte[] bitmap);
        /// <summary>
        /// Only takes effect while blending is enabled. The written color is source × sourceFactor
        /// + destination × destinationFactor.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glBlendFunc")]
        public extern static void BlendFunc(BlendingFactorSource sourceFactor,
            BlendingFactorDestination destinationFactor);
        [DllImport(GLDll, EntryPoint = "glCallList")]
        public extern static void CallList(uint list);
        /// <summary>
        /// Reads n list names of type dataType from memory and adds the value set by ListBase to
        /// each one. Example: after ListBase(100), unsigned bytes {1,2} execute lists 101 and 102.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glCallLists")]
        public extern static void CallLists(int n, DataType dataType, [In] IntPtr lists);
        /// <summary>
        /// GL decodes the memory by dataType, not by the array's type, so this uint[] overload has
        /// to name 32-bit unsigned integers.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glCallLists")]
        public extern static void CallLists(int n, DataType dataType, uint[] lists);
        /// <summary>
        /// The byte[] overload has to name unsigned bytes, and the array must hold at least n
        /// elements.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glCallLists")]
        public extern static void CallLists(int n, DataType dataType, byte[] lists);
        /// <summary>
        /// Clears each buffer named in the OR-ed mask to the value set by ClearColor, ClearDepth,
        /// ClearStencil, ClearAccum or ClearIndex. The clear respects the scissor box and the write
        /// masks such as ColorMask and DepthMask.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glClear")]
        public extern static void Clear(ClearBufferFlags mask);
        [DllImport(GLDll, EntryPoint = "glClearAccum")]
        public extern static void ClearAccum(float red, float green, float blue, float alpha);
        /// <summary>
        /// Components are clamped to [0,1] and are used by later Clear calls on the color buffer.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glClearColor")]
        public extern static void ClearColor(float red, float green, float blue, float alpha);
        /// <summary>
        /// depth is clamped to [0,1]; GL starts with 1, the far plane.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glClearDepth")]
        public extern static void ClearDepth(double depth);
        [DllImport(GLDll, EntryPoint = "glClearIndex")]
        public extern static void ClearIndex(float c);
        [DllImport(GLDll, EntryPoint = "glClearStencil")]
        public extern static void ClearStencil(int s);
        /// <summary>
        /// equation holds four doubles (a,b,c,d). GL transforms them by the inverse of the
        /// modelview matrix current at this call, then keeps points where a·x + b·y + c·z + d·w ≥
        /// 0. Example: {0,-1,0,5} keeps y ≤ 5. The plane acts only after the matching
        /// Enable(ClipPlaneName) call.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glClipPlane")]
        public extern static void ClipPlane(ClipPlaneName plane, [In] double[] equation);
        /// <summary>
        /// Integer forms map linearly onto color range. For signed bytes, 127 becomes 1.0 and -128
        /// becomes -1.0. For unsigned bytes (Color3ub), 255 becomes 1.0 and 128 becomes about
        /// 0.502. Float and double forms are used unchanged.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glColor3b")]
        public extern static void Color3b(sbyte red, sbyte green, sbyte blue);
        /// <summary>
        /// The v forms read exactly three elements from the start of the array, so it must hold at
        /// least three; any extra elements are ignored.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glColor3bv")]
        public extern static void Color3bv([In] sbyte[] v);
        [DllImport(GLDll, EntryPoint = "glColor3d")]
        public extern static void Color3d(double red, double green, double blue);
        [DllImport(GLDll, EntryPoint = "glColor3dv")]
        public extern static void Color3dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glColor3f")]
        public extern static void Color3f(float red, float green, float blue);
        [DllImport(GLDll, EntryPoint = "glColor3fv")]
        public extern static void Color3fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glColor3i")]
        public extern static void Color3i(int red, int green, int blue);
        [DllImport(GLDll, EntryPoint = "glColor3iv")]
        public extern static void Color3iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glColor3s")]
        public extern static void Color3s(short red, short green, short blue);
        [DllImport(GLDll, EntryPoint = "glColor3sv")]
        public extern static void Color3sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glColor3ub")]
        public extern static void Color3ub(byte red, byte green, byte blue);
        [DllImport(GLDll, EntryPoint = "glColor3ubv")]
        public extern static void Color3ubv([In] byte[] v);
        [DllImport(GLDll, EntryPoint = "glColor3ui")]
        public extern static void Color3ui(uint red, uint green, uint blue);
        [DllImport(GLDll, EntryPoint = "glColor3uiv")]
        public extern static void Color3uiv([In] uint[] v);
        [DllImport(GLDll, EntryPoint = "glColor3us")]
        public extern static void Color3us(ushort red, ushort green, ushort blue);
        [DllImport(GLDll, EntryPoint = "glColor3usv")]
        public extern static void Color3usv([In] ushort[] v);
        /// <summary>
        /// The four-component forms also set alpha, and their v variants read four elements.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glColor4b")]
        public extern static void Color4b(sbyte red, sbyte green, sbyte blue, sbyte alpha);
        [DllImport(GLDll, EntryPoint = "glColor4bv")]
        public extern static void Color4bv([In] sbyte[] v);
        [DllImport(GLDll, EntryPoint = "glColor4d")]
        public extern static void Color4d(double red, double green, double blue, double alpha);
        [DllImport(GLDll, EntryPoint = "glColor4dv")]
        public extern static void Color4dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glColor4f")]
        public extern static void Color4f(float red, float green, float blue, float alpha);
        [DllImport(GLDll, EntryPoint = "glColor4fv")]
        public extern static void Color4fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glColor4i")]
        public extern static void Color4i(int red, int green, int blue, int alpha);
        [DllImport(GLDll, EntryPoint = "glColor4iv")]
        public extern static void Color4iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glColor4s")]
        public extern static void Color4s(short red, short green, short blue, short alpha);
        [DllImport(GLDll, EntryPoint = "glColor4sv")]
        public extern static void Color4sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glColor4ub")]
        public extern static void Color4ub(byte red, byte green, byte blue, byte alpha);
        [DllImport(GLDll, EntryPoint = "glColor4ubv")]
        public extern static void Color4ubv([In] byte[] v);
        [DllImport(GLDll, EntryPoint = "glColor4ui")]
        public extern static void Color4ui(uint red, uint green, uint blue, uint alpha);
        [DllImport(GLDll, EntryPoint = "glColor4uiv")]
        public extern static void Color4uiv([In] uint[] v);
        [DllImport(GLDll, EntryPoint = "glColor4us")]
        public extern static void Color4us(ushort red, ushort green, ushort blue, ushort alpha);
        [DllImport(GLDll, EntryPoint = "glColor4usv")]
        public extern static void Color4usv([In] ushort[] v);
        /// <summary>
        /// Each byte enables writes to one channel when nonzero and blocks them when zero. Clear
        /// obeys this mask too.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glColorMask")]
        public extern static void ColorMask(byte red, byte green, byte blue, byte alpha);
        /// <summary>
        /// Makes the current color track the chosen material parameter for face. This happens only
        /// while the color-material capability is enabled.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glColorMaterial")]
        public extern static void ColorMaterial(ColorMaterialFace face, ColorMaterialParameter mode);
        /// <summary>
        /// GL keeps this pointer and reads through it at draw time (DrawArrays, DrawElements,
        /// ArrayElement). The memory must stay valid and unmoved until then, and the color array
        /// must be enabled with EnableClientState. A stride of 0 means packed: size 4 with floats
        /// gives 16 bytes per element.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glColorPointer")]
        public extern static void ColorPointer(int size, DataType dataType, int stride, [In] IntPtr pointer);
        /// <summary>
        /// Copies a width × height block from the current read buffer to the current raster
        /// position.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glCopyPixels")]
        public extern static void CopyPixels(int x, int y, int width, int height, PixelCopyType dataType);
        /// <summary>
        /// Defines a texture level from the read buffer. GL 1.1 needs width to be a power of two
        /// plus 2 × border, so 64 with border 0 is accepted and 100 is not.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glCopyTexImage1D")]
        public extern static void CopyTexImage1D(TextureTarget target, int level, PixelFormatInternal internalFormat,
            int x, int y, int width, int border);
        [DllImport(GLDll, EntryPoint = "glCopyTexImage2D")]
        public extern static void CopyTexImage2D(TextureTarget target, int level, PixelFormatInternal internalFormat,
            int x, int y, int width, int height, int border);
        /// <summary>
        /// The sub-image forms overwrite part of a level that must already exist, for example one
        /// made by TexImage2D or CopyTexImage2D.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glCopyTexSubImage1D")]
        public extern static void CopyTexSubImage1D(TextureTarget target, int level, int xoffset,
            int x, int y, int width);
        [DllImport(GLDll, EntryPoint = "glCopyTexSubImage2D")]
        public extern static void CopyTexSubImage2D(TextureTarget target, int level, int xoffset, int yoffset,
            int x, int y, int width, int height);
        /// <summary>
        /// Discards front, back or both faces while culling is enabled. Which winding counts as
        /// front comes from FrontFace.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glCullFace")]
        public extern static void CullFace(CullFaceMode mode);
        /// <summary>
        /// Deletes range consecutive names starting at list: list 10 with range 3 frees 10, 11 and
        /// 12. Names with no list are ignored.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDeleteLists")]
        public extern static void DeleteLists(uint list, int range);
        /// <summary>
        /// Deletes the first n names in textures and ignores 0 and unused names. Deleting the bound
        /// texture reverts that binding to 0.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDeleteTextures")]
        public extern static void DeleteTextures(int n, [In] uint[] textures);
        [DllImport(GLDll, EntryPoint = "glDepthFunc")]
        public extern static void DepthFunc(ComparisonFunction func);
        /// <summary>
        /// A zero byte stops depth writes, including those made by Clear, and a nonzero byte allows
        /// them.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDepthMask")]
        public extern static void DepthMask(byte flag);
        /// <summary>
        /// Both values are clamped to [0,1] and map normalized device z onto window depth.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDepthRange")]
        public extern static void DepthRange(double zNear, double zFar);
        /// <summary>
        /// Every Disable overload reaches the same glDisable. The enum types only split the
        /// constants into groups, and each passes its value as the GLenum. Enable and IsEnabled use
        /// the same scheme.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDisable")]
        public extern static void Disable(Capability cap);
        [DllImport(GLDll, EntryPoint = "glDisable")]
        public extern static void Disable(LightName cap);
        [DllImport(GLDll, EntryPoint = "glDisable")]
        public extern static void Disable(ClipPlaneName cap);
        [DllImport(GLDll, EntryPoint = "glDisable")]
        public extern static void Disable(MapTarget cap);
        [DllImport(GLDll, EntryPoint = "glDisableClientState")]
        public extern static void DisableClientState(ClientArrayType array);
        /// <summary>
        /// Draws count consecutive elements from each enabled array, starting at index first.
        /// Example: with triangles, first 2 and count 3 draw one triangle from elements 2, 3 and 4.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDrawArrays")]
        public extern static void DrawArrays(Mode mode, int first, int count);
        [DllImport(GLDll, EntryPoint = "glDrawBuffer")]
        public extern static void DrawBuffer(DrawBufferMode mode);
        /// <summary>
        /// indices must hold at least count entries, and dataType must name 32-bit unsigned
        /// integers to match the uint[]. Example: triangles with count 6 and {0,1,2,2,3,0} draw two
        /// triangles that share edge 0–2, forming a quad.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDrawElements")]
        public extern static void DrawElements(Mode mode, int count, DataType dataType, [In] uint[] indices);
        /// <summary>
        /// Reads width × height pixels from the pointer, sized and padded as for ReadPixels, and
        /// draws them at the current raster position.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glDrawPixels")]
        public extern static void DrawPixels(int width, int height, PixelFormat format, DataType dataType,
            [In] IntPtr pixels);
        /// <summary>
        /// U1 marshals the bool as the one-byte GLboolean. Without it, bool would be passed as a
        /// four-byte value.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEdgeFlag")]
        public extern static void EdgeFlag([MarshalAs(UnmanagedType.U1)] bool flag);
        /// <summary>
        /// With stride 0, edge flags are packed one byte per vertex.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEdgeFlagPointer")]
        public extern static void EdgeFlagPointer(int stride, [In] IntPtr pointer);
        [DllImport(GLDll, EntryPoint = "glEdgeFlagv")]
        public extern static void EdgeFlagv([In] uint[] flag);
        [DllImport(GLDll, EntryPoint = "glEnable")]
        public extern static void Enable(Capability cap);
        [DllImport(GLDll, EntryPoint = "glEnable")]
        public extern static void Enable(LightName cap);
        [DllImport(GLDll, EntryPoint = "glEnable")]
        public extern static void Enable(ClipPlaneName cap);
        [DllImport(GLDll, EntryPoint = "glEnable")]
        public extern static void Enable(MapTarget cap);
        /// <summary>
        /// Turns on polygon offset mode; the amounts themselves come from the PolygonOffset(factor,
        /// units) method.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEnable")]
        public extern static void Enable(PolygonOffset cap);
        /// <summary>
        /// A pointer set by one of the *Pointer methods is read during drawing only while its array
        /// is enabled here.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEnableClientState")]
        public extern static void EnableClientState(ClientArrayType array);
        [DllImport(GLDll, EntryPoint = "glEnd")]
        public extern static void End();
        /// <summary>
        /// Closes the list opened by NewList. Commands issued between the two calls were compiled
        /// into that list.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEndList")]
        public extern static void EndList();
        /// <summary>
        /// Evaluates every enabled one-dimensional map, defined by Map1d or Map1f, at parameter u,
        /// and emits the resulting vertex or attribute.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEvalCoord1d")]
        public extern static void EvalCoord1d(double u);
        [DllImport(GLDll, EntryPoint = "glEvalCoord1dv")]
        public extern static void EvalCoord1dv([In] double[] u);
        [DllImport(GLDll, EntryPoint = "glEvalCoord1f")]
        public extern static void EvalCoord1f(float u);
        [DllImport(GLDll, EntryPoint = "glEvalCoord1fv")]
        public extern static void EvalCoord1fv([In] float[] u);
        /// <summary>
        /// Two-dimensional maps from Map2d or Map2f are evaluated at (u, v).
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEvalCoord2d")]
        public extern static void EvalCoord2d(double u, double v);
        [DllImport(GLDll, EntryPoint = "glEvalCoord2dv")]
        public extern static void EvalCoord2dv([In] double[] u);
        [DllImport(GLDll, EntryPoint = "glEvalCoord2f")]
        public extern static void EvalCoord2f(float u, float v);
        [DllImport(GLDll, EntryPoint = "glEvalCoord2fv")]
        public extern static void EvalCoord2fv([In] float[] u);
        /// <summary>
        /// Evaluates grid points i1 through i2 of the grid set by MapGrid1. Point i sits at u = u1
        /// + i·(u2 − u1)/un, so after MapGrid1f(10, 0, 1), i1 0 and i2 10 give u = 0, 0.1, …, 1.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEvalMesh1")]
        public extern static void EvalMesh1(MeshMode1 mode, int i1, int i2);
        /// <summary>
        /// Same idea on the two-dimensional grid from MapGrid2: i steps along u and j along v.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glEvalMesh2")]
        public extern static void EvalMesh2(MeshMode2 mode, int i1, int i2, int j1, int j2);
        [DllImport(GLDll, EntryPoint = "glEvalPoint1")]
        public extern static void EvalPoint1(int i);
        [DllImport(GLDll, EntryPoint = "glEvalPoint2")]
        public extern static void EvalPoint2(int i, int j);
        /// <summary>
        /// Takes a raw pointer because GL keeps the address and writes into it during later
        /// drawing, not only during this call.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glFeedbackBuffer")]
        private extern static void FeedbackBufferNative(int size, FeedBackMode mode, IntPtr buffer);
        /// <summary>
        /// The pin for the current feedback array. Being static, it is shared by all callers and
        /// stays allocated between calls, so the garbage collector neither moves nor collects the
        /// array while GL may still write into it.
        /// </summary>
        private static GCHandle feedbackBufferHandle;
        /// <summary>
        /// Usage order: FeedbackBuffer, then RenderMode with feedback mode, then draw, then
        /// RenderMode with render mode, which returns the number of floats written. size counts
        /// floats and must not exceed buffer.Length. The array stays pinned after this method
        /// returns, until the next FeedbackBuffer call.
        /// </summary>
        public static void FeedbackBuffer(int size, FeedBackMode mode, [Out] float[] buffer)
        {
            // Drops the previous pin first. Otherwise each call would leave one more array pinned
            // for as long as the process runs.
            if (feedbackBufferHandle.IsAllocated)
                feedbackBufferHandle.Free();
            // A pinned handle keeps AddrOfPinnedObject valid after return. Passing the array as an
            // ordinary argument would pin it only for the length of the call.
            feedbackBufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            FeedbackBufferNative(size, mode, feedbackBufferHandle.AddrOfPinnedObject());
        }
        /// <summary>
        /// Finish blocks until every earlier command has completed, while Flush only submits the
        /// commands and returns at once.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glFinish")]
        public extern static void Finish();
        [DllImport(GLDll, EntryPoint = "glFlush")]
        public extern static void Flush();
        [DllImport(GLDll, EntryPoint = "glFogCoordPointer")]
        public extern static void FogCoordPointer(DataType type, int stride, [In] IntPtr pointer);
        /// <summary>
        /// Routes to glFogi so that the FogMode enum reaches GL as its integer constant rather than
        /// being converted to a float.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glFogi")]
        public extern static void Fogf(FogParameter fogParameter, FogMode param);
        /// <summary>
        /// Used for scalar parameters such as density, start and end.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glFogf")]
        public extern static void Fogf(FogParameter fogParameter, float param);
        /// <summary>
        /// The color parameter reads four floats from parameters.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glFogfv")]
        public extern static void Fogfv(FogParameter fogParameter, [In] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glFogi")]
        public extern static void Fogi(FogParameter fogParameter, FogMode param);
        [DllImport(GLDll, EntryPoint = "glFogi")]
        public extern static void Fogi(FogParameter fogParameter, int param);
        [DllImport(GLDll, EntryPoint = "glFogiv")]
        public extern static void Fogiv(FogParameter fogParameter, [In] int[] parameters);
        [DllImport(GLDll, EntryPoint = "glFrontFace")]
        public extern static void FrontFace(RotationalDirection rotationalDirection);
        /// <summary>
        /// Multiplies the current matrix by a perspective projection; zNear and zFar must both be
        /// positive. Example: left −1, right 1, bottom −1, top 1 and zNear 1 give a 90° field of
        /// view, since the half-angle tangent is 1/1.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glFrustum")]
        public extern static void Frustum(double left, double right, double bottom, double top,
            double zNear, double zFar);
        /// <summary>
        /// Reserves range consecutive unused list names and returns the first one: a return of 7
        /// from GenLists(3) reserves 7, 8 and 9. It returns 0 when range is 0 or no block is free.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGenLists")]
        public extern static uint GenLists(int range);
        /// <summary>
        /// Writes n new names into textures, which must have room for at least n.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGenTextures")]
        public extern static void GenTextures(int n, [Out] uint[] textures);
        /// <summary>
        /// GL returns GLboolean values one byte each, so the private import takes a byte[].
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetBooleanv")]
        private extern static void GetBooleanvNative(GetTarget target, [Out] byte[] parameters);
        /// <summary>
        /// Fills parameters with the booleans for target, widening each byte to a uint (0 → 0, 1 →
        /// 1). parameters must be non-null and hold every value the target yields.
        /// </summary>
        public static void GetBooleanv(GetTarget target, [Out] uint[] parameters)
        {
            // flags mirrors parameters' length, so the caller's array decides the room GL gets.
            // The color write mask yields four values and so needs a length of at least 4.
            byte[] flags = new byte[parameters.Length];
            GetBooleanvNative(target, flags);
            for (int i = 0; i < flags.Length; i++)
                parameters[i] = flags[i];
        }
        [DllImport(GLDll, EntryPoint = "glGetColorTableParameterfvEXT")]
        public extern static void GetColorTableParameterfvEXT(ColorTableParameterTarget target,
            ColorTableParameterName pname, [Out] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetColorTableParameterivEXT")]
        public extern static void GetColorTableParameterivEXT(ColorTableParameterTarget target,
            ColorTableParameterName pname, [Out] int[] parameters);
        /// <summary>
        /// Returns the plane's four coefficients in eye coordinates, as transformed when ClipPlane
        /// was called.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetClipPlane")]
        public extern static void GetClipPlane(ClipPlaneName plane, [Out] double[] equation);
        [DllImport(GLDll, EntryPoint = "glGetDoublev")]
        public extern static void GetDoublev(GetTarget target, [Out] double[] parameters);
        /// <summary>
        /// GL writes 16 doubles starting at the struct's address. Use this overload only with
        /// targets that yield 16 values, such as the matrix targets, and only if the struct's
        /// fields are 16 consecutive doubles in GL's column-major order.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetDoublev")]
        public extern static void GetDoublev(GetTarget target, out QUAVIRA.Math.Matrix4D parameters);
        /// <summary>
        /// Returns one recorded error code and clears it; 0 means no error. Several flags can be
        /// pending, so callers loop until 0 comes back.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetError")]
        public extern static uint GetError();
        [DllImport(GLDll, EntryPoint = "glGetFloatv")]
        public extern static void GetFloatv(GetTarget target, [Out] float[] parameters);
        /// <summary>
        /// The float counterpart of the Matrix4D overload, with the same 16-value layout rule.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetFloatv")]
        public extern static void GetFloatv(GetTarget target, out QUAVIRA.Math.Matrix4F m);
        [DllImport(GLDll, EntryPoint = "glGetIntegerv")]
        public extern static void GetIntegerv(GetTarget target, [Out] int[] parameters);
        /// <summary>
        /// The position parameter returns four floats in eye coordinates, as transformed when it
        /// was set.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetLightfv")]
        public extern static void GetLightfv(LightName light, LightParameter parameter, [Out] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetLightiv")]
        public extern static void GetLightiv(LightName light, LightParameter parameter, [Out] int[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetMapdv")]
        public extern static void GetMapdv(MapTarget target, MapTargetParameter query, [Out] double[] v);
        [DllImport(GLDll, EntryPoint = "glGetMapfv")]
        public extern static void GetMapfv(MapTarget target, MapTargetParameter query, [Out] float[] v);
        [DllImport(GLDll, EntryPoint = "glGetMapiv")]
        public extern static void GetMapiv(MapTarget target, MapTargetParameter query, [Out] int[] v);
        [DllImport(GLDll, EntryPoint = "glGetMaterialfv")]
        public extern static void GetMaterialfv(MaterialFace face, MaterialParameter pname, [Out] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetMaterialiv")]
        public extern static void GetMaterialiv(MaterialFace face, MaterialParameter pname, [Out] int[] parameters);
        /// <summary>
        /// values must hold the map's current size, which GetIntegerv reports through the matching
        /// size target.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetPixelMapfv")]
        public extern static void GetPixelMapfv(PixelMapName map, [Out] float[] values);
        [DllImport(GLDll, EntryPoint = "glGetPixelMapuiv")]
        public extern static void GetPixelMapuiv(PixelMapName map, [Out] uint[] values);
        [DllImport(GLDll, EntryPoint = "glGetPixelMapusv")]
        public extern static void GetPixelMapusv(PixelMapName map, [Out] ushort[] values);
        [DllImport(GLDll, EntryPoint = "glGetPointerv")]
        public extern static void GetPointerv(ArrayPointerType pname, [Out] IntPtr parameters);
        /// <summary>
        /// The stipple is 32 × 32 bits, so mask needs 128 bytes.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetPolygonStipple")]
        public extern static void GetPolygonStipple([Out] byte[] mask);
        /// <summary>
        /// Returns a pointer to a string owned by GL. The caller must not free it; GetString below
        /// copies it.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetString")]
        public extern static IntPtr GetStringIntPtr(StringName name);
        [DllImport(GLDll, EntryPoint = "glGetTexEnvfv")]
        public extern static void GetTexEnvfv(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            [Out] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetTexEnviv")]
        public extern static void GetTexEnviv(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            [Out] int[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetTexGendv")]
        public extern static void GetTexGendv(TextureCoordName coord, TextureGenParameter pname,
            [Out] double[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetTexGenfv")]
        public extern static void GetTexGenfv(TextureCoordName coord, TextureGenParameter pname,
            [Out] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetTexGeniv")]
        public extern static void GetTexGeniv(TextureCoordName coord, TextureGenParameter pname,
            [Out] int[] parameters);
        /// <summary>
        /// pixels must have room for the level's width × height in the requested format, with rows
        /// padded as for ReadPixels. The sizes can be read with GetTexLevelParameteriv.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glGetTexImage")]
        public extern static void GetTexImage(TextureTarget target, int level, PixelFormat format,
            DataType dataType, [Out] IntPtr pixels);
        [DllImport(GLDll, EntryPoint = "glGetTexLevelParameterfv")]
        public extern static void GetTexLevelParameterfv(TextureTarget target, int level, GetTextureLevelParameter pname,
            [Out] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetTexLevelParameteriv")]
        public extern static void GetTexLevelParameteriv(TextureTarget target, int level, GetTextureLevelParameter pname,
            [Out] int[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetTexParameterfv")]
        public extern static void GetTexParameterfv(TextureTarget target, TextureParameterName pname,
            [Out] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glGetTexParameteriv")]
        public extern static void GetTexParameteriv(TextureTarget target, TextureParameterName pname,
            [Out] int[] parameters);
        /// <summary>
        /// Only suggests a speed-or-quality preference, which an implementation may ignore.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glHint")]
        public extern static void Hint(HintTarget target, HintMode mode);
        [DllImport(GLDll, EntryPoint = "glIndexMask")]
        public extern static void IndexMask(uint mask);
        [DllImport(GLDll, EntryPoint = "glIndexPointer")]
        public extern static void IndexPointer(DataType dataType, int stride, [In] IntPtr pointer);
        [DllImport(GLDll, EntryPoint = "glIndexd")]
        public extern static void Indexd(double c);
        [DllImport(GLDll, EntryPoint = "glIndexdv")]
        public extern static void Indexdv([In] double[] c);
        [DllImport(GLDll, EntryPoint = "glIndexf")]
        public extern static void Indexf(float c);
        [DllImport(GLDll, EntryPoint = "glIndexfv")]
        public extern static void Indexfv([In] float[] c);
        [DllImport(GLDll, EntryPoint = "glIndexi")]
        public extern static void Indexi(int c);
        [DllImport(GLDll, EntryPoint = "glIndexiv")]
        public extern static void Indexiv([In] int[] c);
        [DllImport(GLDll, EntryPoint = "glIndexs")]
        public extern static void Indexs(short c);
        [DllImport(GLDll, EntryPoint = "glIndexsv")]
        public extern static void Indexsv([In] short[] c);
        [DllImport(GLDll, EntryPoint = "glIndexub")]
        public extern static void Indexub(byte c);
        [DllImport(GLDll, EntryPoint = "glIndexubv")]
        public extern static void Indexubv([In] byte[] c);
        /// <summary>
        /// Empties the name stack used in selection mode. It is called after RenderMode switches to
        /// select and before PushName.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glInitNames")]
        public extern static void InitNames();
        /// <summary>
        /// Sets up and enables several client arrays at once from a single block laid out as format
        /// names. A stride of 0 means the records are packed.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glInterleavedArrays")]
        public extern static void InterleavedArrays(InterleavedArrayFormat format, int stride, [In] IntPtr pointer);
        /// <summary>
        /// Returns nonzero when the capability is enabled and 0 otherwise.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glIsEnabled")]
        public extern static uint IsEnabled(Capability cap);
        [DllImport(GLDll, EntryPoint = "glIsEnabled")]
        public extern static uint IsEnabled(LightName cap);
        [DllImport(GLDll, EntryPoint = "glIsEnabled")]
        public extern static uint IsEnabled(ClipPlaneName cap);
        [DllImport(GLDll, EntryPoint = "glIsEnabled")]
        public extern static uint IsEnabled(MapTarget cap);
        /// <summary>
        /// Returns nonzero only for a name that currently holds a list.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glIsList")]
        public extern static uint IsList(uint list);
        [DllImport(GLDll, EntryPoint = "glIsTexture")]
        public extern static uint IsTexture(uint texture);
        [DllImport(GLDll, EntryPoint = "glLightModelf")]
        public extern static void LightModelf(LightModelParameter pname, float param);
        [DllImport(GLDll, EntryPoint = "glLightModelfv")]
        public extern static void LightModelfv(LightModelParameter pname, [In] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glLightModeli")]
        public extern static void LightModeli(LightModelParameter pname, int param);
        /// <summary>
        /// UnmanagedType.Bool passes the bool as a four-byte 1 or 0, which GL reads as the integer
        /// argument of glLightModeli.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLightModeli")]
        public extern static void LightModeli(LightModelParameter pname, [MarshalAs(UnmanagedType.Bool)] bool param);
        [DllImport(GLDll, EntryPoint = "glLightModeliv")]
        public extern static void LightModeliv(LightModelParameter pname, [In] int[] parameters);
        /// <summary>
        /// A scalar example is the spot cutoff, which must lie in [0,90] or be 180.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLightf")]
        public extern static void Lightf(LightName light, LightParameter parameter, float param);
        /// <summary>
        /// params lets callers write values inline, such as Lightfv(light, parameter, 0f, 0f, 1f,
        /// 0f). A position is transformed by the modelview matrix current at this call, and w = 0
        /// makes the light directional.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLightfv")]
        public extern static void Lightfv(LightName light, LightParameter parameter, [In] params float[] parameters);
        [DllImport(GLDll, EntryPoint = "glLighti")]
        public extern static void Lighti(LightName light, LightParameter parameter, int param);
        [DllImport(GLDll, EntryPoint = "glLightiv")]
        public extern static void Lightiv(LightName light, LightParameter parameter, [In] params int[] parameters);
        /// <summary>
        /// Uses the 16-bit pattern starting from its low bit, repeating each bit factor times;
        /// factor is clamped to [1,256]. Example: 0x00FF with factor 2 draws 16 pixels on, then 16
        /// off. It applies only while line stippling is enabled.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLineStipple")]
        public extern static void LineStipple(int factor, ushort pattern);
        [DllImport(GLDll, EntryPoint = "glLineWidth")]
        public extern static void LineWidth(float width);
        /// <summary>
        /// This value is added to every name passed to CallLists.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glListBase")]
        public extern static void ListBase(uint basex);
        /// <summary>
        /// Resets the top of the stack chosen by MatrixMode.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLoadIdentity")]
        public extern static void LoadIdentity();
        /// <summary>
        /// m must hold 16 elements in column-major order, so the translation sits in elements 12,
        /// 13 and 14.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLoadMatrixd")]
        public extern static void LoadMatrixd([In] double[] m);
        /// <summary>
        /// GL reads 16 doubles from the struct's address, so the same layout rule as the GetDoublev
        /// matrix overload applies.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLoadMatrixd")]
        public extern static void LoadMatrixd([In] ref QUAVIRA.Math.Matrix4D m);
        [DllImport(GLDll, EntryPoint = "glLoadMatrixf")]
        public extern static void LoadMatrixf([In] float[] m);
        [DllImport(GLDll, EntryPoint = "glLoadMatrixf")]
        public extern static void LoadMatrixf([In] ref QUAVIRA.Math.Matrix4F m);
        /// <summary>
        /// Replaces the top of the name stack, so the stack must be non-empty, for example after
        /// PushName.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glLoadName")]
        public extern static void LoadName(uint name);
        [DllImport(GLDll, EntryPoint = "glLogicOp")]
        public extern static void LogicOp(LogicalOperation opcode);
        /// <summary>
        /// Reads order control points spaced stride doubles apart. Example: a 3-D cubic curve has
        /// order 4 and stride 3, so points holds 12 doubles. Evaluation needs the matching
        /// Enable(MapTarget) call.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glMap1d")]
        public extern static void Map1d(MapTarget target, double u1, double u2, int stride, int order,
            [In] double[] points);
        [DllImport(GLDll, EntryPoint = "glMap1f")]
        public extern static void Map1f(MapTarget target, float u1, float u2, int stride, int order,
            [In] float[] points);
        /// <summary>
        /// Example: a bicubic 3-D patch uses uorder 4 and vorder 4 with ustride 3 and vstride 12,
        /// which is 48 doubles in all.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glMap2d")]
        public extern static void Map2d(MapTarget target, double u1, double u2, int ustride, int uorder,
            double v1, double v2, int vstride, int vorder, [In] double[] points);
        [DllImport(GLDll, EntryPoint = "glMap2f")]
        public extern static void Map2f(MapTarget target, float u1, float u2, int ustride, int uorder,
            float v1, float v2, int vstride, int vorder, [In] float[] points);
        /// <summary>
        /// Defines the un evenly spaced steps from u1 to u2 that EvalMesh1 and EvalPoint1 index.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glMapGrid1d")]
        public extern static void MapGrid1d(int un, double u1, double u2);
        [DllImport(GLDll, EntryPoint = "glMapGrid1f")]
        public extern static void MapGrid1f(int un, float u1, float u2);
        [DllImport(GLDll, EntryPoint = "glMapGrid2d")]
        public extern static void MapGrid2d(int un, double u1, double u2, int vn, double v1, double v2);
        [DllImport(GLDll, EntryPoint = "glMapGrid2f")]
        public extern static void MapGrid2f(int un, float u1, float u2, int vn, float v1, float v2);
        [DllImport(GLDll, EntryPoint = "glMaterialf")]
        public extern static void Materialf(MaterialFace face, MaterialParameter parameter, float param);
        /// <summary>
        /// Color parameters read four floats; shininess is a single value in [0,128].
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glMaterialfv")]
        public extern static void Materialfv(MaterialFace face, MaterialParameter parameter, [In] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glMateriali")]
        public extern static void Materiali(MaterialFace face, MaterialParameter parameter, int param);
        [DllImport(GLDll, EntryPoint = "glMaterialiv")]
        public extern static void Materialiv(MaterialFace face, MaterialParameter parameter, [In] int[] parameters);
        /// <summary>
        /// Chooses which matrix stack later calls act on, such as LoadIdentity, MultMatrix, Rotate,
        /// Translate, PushMatrix and PopMatrix.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glMatrixMode")]
        public extern static void MatrixMode(MatrixMode mode);
        /// <summary>
        /// Sets current = current × m, so the transform given last is the first one applied to
        /// vertices.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glMultMatrixd")]
        public extern static void MultMatrixd([In] double[] m);
        [DllImport(GLDll, EntryPoint = "glMultMatrixd")]
        public extern static void MultMatrixd([In] ref QUAVIRA.Math.Matrix4D m);
        [DllImport(GLDll, EntryPoint = "glMultMatrixf")]
        public extern static void MultMatrixf([In] float[] m);
        [DllImport(GLDll, EntryPoint = "glMultMatrixf")]
        public extern static void MultMatrixf([In] ref QUAVIRA.Math.Matrix4F m);
        /// <summary>
        /// Opens list for recording until EndList. Lists cannot be nested, and a name from GenLists
        /// avoids overwriting an existing list.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glNewList")]
        public extern static void NewList(uint list, ListMode mode);
        /// <summary>
        /// Byte components scale like signed color bytes, with 127 becoming 1.0. A scaling
        /// modelview matrix changes the normal's length unless normalization is enabled.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glNormal3b")]
        public extern static void Normal3b(sbyte nx, sbyte ny, sbyte nz);
        [DllImport(GLDll, EntryPoint = "glNormal3bv")]
        public extern static void Normal3bv([In] sbyte[] v);
        [DllImport(GLDll, EntryPoint = "glNormal3d")]
        public extern static void Normal3d(double nx, double ny, double nz);
        [DllImport(GLDll, EntryPoint = "glNormal3dv")]
        public extern static void Normal3dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glNormal3f")]
        public extern static void Normal3f(float nx, float ny, float nz);
        [DllImport(GLDll, EntryPoint = "glNormal3fv")]
        public extern static void Normal3fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glNormal3i")]
        public extern static void Normal3i(int nx, int ny, int nz);
        [DllImport(GLDll, EntryPoint = "glNormal3iv")]
        public extern static void Normal3iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glNormal3s")]
        public extern static void Normal3s(short nx, short ny, short nz);
        [DllImport(GLDll, EntryPoint = "glNormal3sv")]
        public extern static void Normal3sv([In] short[] v);
        /// <summary>
        /// Every normal has three components, so stride 0 with floats means 12 bytes per normal.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glNormalPointer")]
        public extern static void NormalPointer(DataType dataType, int stride, [In] IntPtr pointer);
        /// <summary>
        /// Example: Ortho(0, 640, 0, 480, −1, 1) with a 640 × 480 viewport gives one unit per
        /// pixel, with the origin at the bottom left.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glOrtho")]
        public extern static void Ortho(double left, double right, double bottom,
            double top, double zNear, double zFar);
        /// <summary>
        /// Puts token into the feedback buffer as a marker. Outside feedback mode it is ignored.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPassThrough")]
        public extern static void PassThrough(float token);
        [DllImport(GLDll, EntryPoint = "glPixelMapfv")]
        public extern static void PixelMapfv(PixelMapName map, int mapsize, [In] float[] values);
        [DllImport(GLDll, EntryPoint = "glPixelMapuiv")]
        public extern static void PixelMapuiv(PixelMapName map, int mapsize, [In] uint[] values);
        [DllImport(GLDll, EntryPoint = "glPixelMapusv")]
        public extern static void PixelMapusv(PixelMapName map, int mapsize, [In] ushort[] values);
        /// <summary>
        /// Pack settings govern ReadPixels and GetTexImage; unpack settings govern TexImage,
        /// DrawPixels, Bitmap and PolygonStipple. An unpack alignment of 1 removes row padding.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPixelStoref")]
        public extern static void PixelStoref(PixelStore pname, float param);
        [DllImport(GLDll, EntryPoint = "glPixelStorei")]
        public extern static void PixelStorei(PixelStore pname, int param);
        [DllImport(GLDll, EntryPoint = "glPixelTransferf")]
        public extern static void PixelTransferf(PixelTransfer pname, float param);
        [DllImport(GLDll, EntryPoint = "glPixelTransferi")]
        public extern static void PixelTransferi(PixelTransfer pname, int param);
        /// <summary>
        /// Scales the pixels drawn by DrawPixels and CopyPixels; negative factors mirror the image.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPixelZoom")]
        public extern static void PixelZoom(float xfactor, float yfactor);
        [DllImport(GLDll, EntryPoint = "glPointSize")]
        public extern static void PointSize(float size);
        [DllImport(GLDll, EntryPoint = "glPolygonMode")]
        public extern static void PolygonMode(CullFaceMode face, PolygonMode mode);
        /// <summary>
        /// The depth offset is factor × the polygon's depth slope + units × the smallest resolvable
        /// depth step. It applies only after Enable with the PolygonOffset capability.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPolygonOffset")]
        public extern static void PolygonOffset(float factor, float units);
        /// <summary>
        /// mask holds 32 × 32 bits, which is 128 bytes, and applies only while polygon stippling is
        /// enabled.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPolygonStipple")]
        public extern static void PolygonStipple([In] byte[] mask);
        /// <summary>
        /// Restores the groups saved by the most recent PushAttrib. Popping an empty stack records
        /// a stack-underflow error.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPopAttrib")]
        public extern static void PopAttrib();
        [DllImport(GLDll, EntryPoint = "glPopClientAttrib")]
        public extern static void PopClientAttrib();
        [DllImport(GLDll, EntryPoint = "glPopMatrix")]
        public extern static void PopMatrix();
        [DllImport(GLDll, EntryPoint = "glPopName")]
        public extern static void PopName();
        /// <summary>
        /// Both arrays must hold at least n entries; each priority is clamped to [0,1].
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPrioritizeTextures")]
        public extern static void PrioritizeTextures(int n, [In] uint[] textures, [In] float[] priorities);
        [DllImport(GLDll, EntryPoint = "glPushAttrib")]
        public extern static void PushAttrib(AttributeFlags mask);
        [DllImport(GLDll, EntryPoint = "glPushClientAttrib")]
        public extern static void PushClientAttrib(ClientAttributeFlags mask);
        /// <summary>
        /// Duplicates the top of the current stack. It must be balanced by PopMatrix while the same
        /// MatrixMode is selected.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glPushMatrix")]
        public extern static void PushMatrix();
        [DllImport(GLDll, EntryPoint = "glPushName")]
        public extern static void PushName(uint name);
        /// <summary>
        /// The position is transformed like a vertex. If it falls outside the view volume the
        /// raster position becomes invalid, and Bitmap and DrawPixels then draw nothing until it is
        /// set again.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glRasterPos2d")]
        public extern static void RasterPos2d(double x, double y);
        [DllImport(GLDll, EntryPoint = "glRasterPos2dv")]
        public extern static void RasterPos2dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos2f")]
        public extern static void RasterPos2f(float x, float y);
        [DllImport(GLDll, EntryPoint = "glRasterPos2fv")]
        public extern static void RasterPos2fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos2i")]
        public extern static void RasterPos2i(int x, int y);
        [DllImport(GLDll, EntryPoint = "glRasterPos2iv")]
        public extern static void RasterPos2iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos2s")]
        public extern static void RasterPos2s(short x, short y);
        [DllImport(GLDll, EntryPoint = "glRasterPos2sv")]
        public extern static void RasterPos2sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos3d")]
        public extern static void RasterPos3d(double x, double y, double z);
        [DllImport(GLDll, EntryPoint = "glRasterPos3dv")]
        public extern static void RasterPos3dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos3f")]
        public extern static void RasterPos3f(float x, float y, float z);
        [DllImport(GLDll, EntryPoint = "glRasterPos3fv")]
        public extern static void RasterPos3fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos3i")]
        public extern static void RasterPos3i(int x, int y, int z);
        [DllImport(GLDll, EntryPoint = "glRasterPos3iv")]
        public extern static void RasterPos3iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos3s")]
        public extern static void RasterPos3s(short x, short y, short z);
        [DllImport(GLDll, EntryPoint = "glRasterPos3sv")]
        public extern static void RasterPos3sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos4d")]
        public extern static void RasterPos4d(double x, double y, double z, double w);
        [DllImport(GLDll, EntryPoint = "glRasterPos4dv")]
        public extern static void RasterPos4dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos4f")]
        public extern static void RasterPos4f(float x, float y, float z, float w);
        [DllImport(GLDll, EntryPoint = "glRasterPos4fv")]
        public extern static void RasterPos4fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos4i")]
        public extern static void RasterPos4i(int x, int y, int z, int w);
        [DllImport(GLDll, EntryPoint = "glRasterPos4iv")]
        public extern static void RasterPos4iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glRasterPos4s")]
        public extern static void RasterPos4s(short x, short y, short z, short w);
        [DllImport(GLDll, EntryPoint = "glRasterPos4sv")]
        public extern static void RasterPos4sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glReadBuffer")]
        public extern static void ReadBuffer(ReadBufferMode mode);
        /// <summary>
        /// The memory must hold every row, each padded to the pack alignment. Example: 3 × 2 RGB
        /// unsigned bytes at alignment 4 gives 9-byte rows padded to 12, so 24 bytes. The first row
        /// returned is the bottom one.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glReadPixels")]
        public extern static void ReadPixels(int x, int y, int width, int height, PixelFormat format,
            DataType dataType, [Out] IntPtr pixels);
        /// <summary>
        /// GL writes all pixels before returning, so pinning the array only for the call is enough.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glReadPixels")]
        public extern static void ReadPixels(int x, int y, int width, int height, PixelFormat format,
            DataType dataType, [Out] byte[] pixels);
        /// <summary>
        /// dataType has to name floats so that each component fills one float; 4 × 2 RGBA then
        /// needs 32 floats.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glReadPixels")]
        public extern static void ReadPixels(int x, int y, int width, int height, PixelFormat format,
            DataType dataType, [Out] float[] pixels);
        /// <summary>
        /// Draws an axis-aligned rectangle at z = 0 with corners (x1,y1) and (x2,y2). Its winding,
        /// and so whether culling treats it as front facing, depends on the order of the corners.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glRectd")]
        public extern static void Rectd(double x1, double y1, double x2, double y2);
        [DllImport(GLDll, EntryPoint = "glRectdv")]
        public extern static void Rectdv([In] double[] v1, [In] double[] v2);
        [DllImport(GLDll, EntryPoint = "glRectf")]
        public extern static void Rectf(float x1, float y1, float x2, float y2);
        [DllImport(GLDll, EntryPoint = "glRectfv")]
        public extern static void Rectfv([In] float[] v1, [In] float[] v2);
        [DllImport(GLDll, EntryPoint = "glRecti")]
        public extern static void Recti(int x1, int y1, int x2, int y2);
        [DllImport(GLDll, EntryPoint = "glRectiv")]
        public extern static void Rectiv([In] int[] v1, [In] int[] v2);
        [DllImport(GLDll, EntryPoint = "glRects")]
        public extern static void Rects(short x1, short y1, short x2, short y2);
        [DllImport(GLDll, EntryPoint = "glRectsv")]
        public extern static void Rectsv([In] short[] v1, [In] short[] v2);
        /// <summary>
        /// Switches among render, select and feedback modes. On leaving select or feedback mode it
        /// returns the number of hit records or floats written; on leaving render mode it returns
        /// 0. SelectBuffer or FeedbackBuffer must be called before entering the matching mode.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glRenderMode")]
        public extern static uint RenderMode(RenderingMode mode);
        /// <summary>
        /// angle is in degrees, counterclockwise about (x,y,z). Example: Rotated(90, 0, 0, 1) maps
        /// (1,0,0) to (0,1,0).
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glRotated")]
        public extern static void Rotated(double angle, double x, double y, double z);
        [DllImport(GLDll, EntryPoint = "glRotatef")]
        public extern static void Rotatef(float angle, float x, float y, float z);
        [DllImport(GLDll, EntryPoint = "glScaled")]
        public extern static void Scaled(double x, double y, double z);
        [DllImport(GLDll, EntryPoint = "glScalef")]
        public extern static void Scalef(float x, float y, float z);
        /// <summary>
        /// Limits drawing and Clear to the box, measured from the window's bottom-left corner,
        /// while the scissor test is enabled.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glScissor")]
        public extern static void Scissor(int x, int y, int width, int height);
        [DllImport(GLDll, EntryPoint = "glSecondaryColorPointer")]
        public extern static void SecondaryColorPointer(int size, DataType dataType, int stride,
            [In] IntPtr pointer);
        /// <summary>
        /// Takes a raw pointer because GL keeps the address and fills it with hit records during
        /// later drawing.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glSelectBuffer")]
        private extern static void SelectBufferNative(int size, IntPtr buffer);
        /// <summary>
        /// The pin for the current selection array, held between calls for the same reason as the
        /// feedback handle.
        /// </summary>
        private static GCHandle selectBufferHandle;
        /// <summary>
        /// Usage order: SelectBuffer, RenderMode with select mode, InitNames, PushName, draw, then
        /// RenderMode with render mode, which returns the hit count. Each record holds a name
        /// count, minimum depth, maximum depth and then the names, so one hit with one name takes 4
        /// uints. size must not exceed buffer.Length.
        /// </summary>
        public static void SelectBuffer(int size, [Out] uint[] buffer)
        {
            // Releases the earlier selection array so that only the newest one stays pinned.
            if (selectBufferHandle.IsAllocated)
                selectBufferHandle.Free();
            // The pin outlives this call, which is what GL's later writes into the array depend
            // on.
            selectBufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            SelectBufferNative(size, selectBufferHandle.AddrOfPinnedObject());
        }
        [DllImport(GLDll, EntryPoint = "glShadeModel")]
        public extern static void ShadeModel(ShadingModel mode);
        /// <summary>
        /// A fragment passes when (refx &amp; mask) compares true against (stored stencil &amp;
        /// mask). Example: an equal test with ref 1 and mask 0xFF passes only where the stencil
        /// holds 1.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glStencilFunc")]
        public extern static void StencilFunc(StencilFunction func, int refx, uint mask);
        [DllImport(GLDll, EntryPoint = "glStencilMask")]
        public extern static void StencilMask(uint mask);
        /// <summary>
        /// The three actions apply, in order, when the stencil test fails, when the stencil test
        /// passes but the depth test fails, and when both pass.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glStencilOp")]
        public extern static void StencilOp(StencilOperation fail, StencilOperation zfail, StencilOperation zpass);
        [DllImport(GLDll, EntryPoint = "glTexCoord1d")]
        public extern static void TexCoord1d(double s);
        [DllImport(GLDll, EntryPoint = "glTexCoord1dv")]
        public extern static void TexCoord1dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord1f")]
        public extern static void TexCoord1f(float s);
        [DllImport(GLDll, EntryPoint = "glTexCoord1fv")]
        public extern static void TexCoord1fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord1i")]
        public extern static void TexCoord1i(int s);
        [DllImport(GLDll, EntryPoint = "glTexCoord1iv")]
        public extern static void TexCoord1iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord1s")]
        public extern static void TexCoord1s(short s);
        [DllImport(GLDll, EntryPoint = "glTexCoord1sv")]
        public extern static void TexCoord1sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord2d")]
        public extern static void TexCoord2d(double s, double t);
        [DllImport(GLDll, EntryPoint = "glTexCoord2dv")]
        public extern static void TexCoord2dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord2f")]
        public extern static void TexCoord2f(float s, float t);
        [DllImport(GLDll, EntryPoint = "glTexCoord2f")]
        public extern static void TexCoord2f(QUAVIRA.Math.Point2F p);
        [DllImport(GLDll, EntryPoint = "glTexCoord2fv")]
        public extern static void TexCoord2fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord2i")]
        public extern static void TexCoord2i(int s, int t);
        [DllImport(GLDll, EntryPoint = "glTexCoord2iv")]
        public extern static void TexCoord2iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord2s")]
        public extern static void TexCoord2s(short s, short t);
        [DllImport(GLDll, EntryPoint = "glTexCoord2sv")]
        public extern static void TexCoord2sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord3d")]
        public extern static void TexCoord3d(double s, double t, double r);
        [DllImport(GLDll, EntryPoint = "glTexCoord3dv")]
        public extern static void TexCoord3dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord3f")]
        public extern static void TexCoord3f(float s, float t, float r);
        [DllImport(GLDll, EntryPoint = "glTexCoord3fv")]
        public extern static void TexCoord3fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord3i")]
        public extern static void TexCoord3i(int s, int t, int r);
        [DllImport(GLDll, EntryPoint = "glTexCoord3iv")]
        public extern static void TexCoord3iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord3s")]
        public extern static void TexCoord3s(short s, short t, short r);
        [DllImport(GLDll, EntryPoint = "glTexCoord3sv")]
        public extern static void TexCoord3sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord4d")]
        public extern static void TexCoord4d(double s, double t, double r, double q);
        [DllImport(GLDll, EntryPoint = "glTexCoord4dv")]
        public extern static void TexCoord4dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord4f")]
        public extern static void TexCoord4f(float s, float t, float r, float q);
        [DllImport(GLDll, EntryPoint = "glTexCoord4fv")]
        public extern static void TexCoord4fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord4i")]
        public extern static void TexCoord4i(int s, int t, int r, int q);
        [DllImport(GLDll, EntryPoint = "glTexCoord4iv")]
        public extern static void TexCoord4iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoord4s")]
        public extern static void TexCoord4s(short s, short t, short r, short q);
        [DllImport(GLDll, EntryPoint = "glTexCoord4sv")]
        public extern static void TexCoord4sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glTexCoordPointer")]
        public extern static void TexCoordPointer(int size, DataType dataType, int stride, [In] IntPtr pointer);
        /// <summary>
        /// Routes to glTexEnvf for scalar float parameters.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexEnvf")]
        public extern static void TexEnvf(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            float param);
        /// <summary>
        /// Routes to glTexEnvi so that the mode enum reaches GL as its integer constant; the
        /// TexEnvi overload below does the same.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexEnvi")]
        public extern static void TexEnvf(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            TextureEnvironmentMode param);
        [DllImport(GLDll, EntryPoint = "glTexEnvfv")]
        public extern static void TexEnvfv(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            [In] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glTexEnvi")]
        public extern static void TexEnvi(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            int param);
        [DllImport(GLDll, EntryPoint = "glTexEnvi")]
        public extern static void TexEnvi(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            TextureEnvironmentMode param);
        [DllImport(GLDll, EntryPoint = "glTexEnviv")]
        public extern static void TexEnviv(TextureEnvironmentTarget target, TextureEnvironmentParameterName pname,
            [In] int[] parameters);
        /// <summary>
        /// All three mode-taking overloads route to glTexGeni so that the enum arrives as an
        /// integer whatever the suffix. Generation acts only while it is enabled for that
        /// coordinate.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexGeni")]
        public extern static void TexGend(TextureCoordName coord, TextureGenParameter pname, TextureGenMode param);
        [DllImport(GLDll, EntryPoint = "glTexGeni")]
        public extern static void TexGenf(TextureCoordName coord, TextureGenParameter pname, TextureGenMode param);
        [DllImport(GLDll, EntryPoint = "glTexGeni")]
        public extern static void TexGeni(TextureCoordName coord, TextureGenParameter pname, TextureGenMode param);
        [DllImport(GLDll, EntryPoint = "glTexGend")]
        public extern static void TexGend(TextureCoordName coord, TextureGenParameter pname, double param);
        /// <summary>
        /// Plane parameters read four doubles. An eye plane is transformed by the modelview matrix
        /// current at this call.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexGendv")]
        public extern static void TexGendv(TextureCoordName coord, TextureGenParameter pname,
            [In] double[] parameters);
        [DllImport(GLDll, EntryPoint = "glTexGenf")]
        public extern static void TexGenf(TextureCoordName coord, TextureGenParameter pname, float param);
        [DllImport(GLDll, EntryPoint = "glTexGenfv")]
        public extern static void TexGenfv(TextureCoordName coord, TextureGenParameter pname,
            [In] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glTexGeni")]
        public extern static void TexGeni(TextureCoordName coord, TextureGenParameter pname, int param);
        [DllImport(GLDll, EntryPoint = "glTexGeniv")]
        public extern static void TexGeniv(TextureCoordName coord, TextureGenParameter pname,
            [In] int[] parameters);
        [DllImport(GLDll, EntryPoint = "glTexImage1D")]
        public extern static void TexImage1D(TextureTarget target, int level, PixelFormatInternal internalFormat,
            int width, int border, PixelFormat format, DataType dataType, [In] IntPtr pixels);
        /// <summary>
        /// A pixels value of IntPtr.Zero allocates the level without filling it, for example so
        /// that CopyTexSubImage2D or TexSubImage2D can fill it later.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexImage2D")]
        public extern static void TexImage2D(TextureTarget target, int level, PixelFormatInternal internalFormat,
            int width, int height, int border, PixelFormat format, DataType dataType, IntPtr pixels);
        /// <summary>
        /// GL reads the array before returning. Example: a 4 × 4 RGBA unsigned-byte image needs 64
        /// bytes, and rows are padded to the unpack alignment.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexImage2D")]
        public extern static void TexImage2D(TextureTarget target, int level, PixelFormatInternal internalFormat,
            int width, int height, int border, PixelFormat format, DataType dataType, [In] byte[] pixels);
        /// <summary>
        /// These enum overloads call glTexParameteri so that the filter, wrap and compare constants
        /// arrive as integers, despite the f in the method name.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname,
            TextureWrapMode param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname,
            TextureMagFilter param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname,
            TextureMinFilter param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname,
            ComparisonFunction param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname,
            TextureCompareMode param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname,
            DepthTextureMode param);
        /// <summary>
        /// Without MarshalAs, the bool is marshaled as a four-byte 1 or 0, which glTexParameteri
        /// reads as its integer parameter.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname, bool param);
        [DllImport(GLDll, EntryPoint = "glTexParameterf")]
        public extern static void TexParameterf(TextureTarget target, TextureParameterName pname, float param);
        /// <summary>
        /// The border color reads four floats from parameters.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexParameterfv")]
        public extern static void TexParameterfv(TextureTarget target, TextureParameterName pname,
            [In] float[] parameters);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname,
            TextureWrapMode param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname,
            TextureMagFilter param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname,
            TextureMinFilter param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname,
            ComparisonFunction param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname,
            TextureCompareMode param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname,
            DepthTextureMode param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname, bool param);
        [DllImport(GLDll, EntryPoint = "glTexParameteri")]
        public extern static void TexParameteri(TextureTarget target, TextureParameterName pname, int param);
        [DllImport(GLDll, EntryPoint = "glTexParameteriv")]
        public extern static void TexParameteriv(TextureTarget target, TextureParameterName pname,
            [In] int[] parameters);
        /// <summary>
        /// Replaces part of an existing level; xoffset + width must stay within that level's width.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glTexSubImage1D")]
        public extern static void TexSubImage1D(TextureTarget target, int level, int xoffset, int width,
            PixelFormat format, DataType dataType, [In] IntPtr pixels);
        [DllImport(GLDll, EntryPoint = "glTexSubImage2D")]
        public extern static void TexSubImage2D(TextureTarget target, int level, int xoffset, int yoffset,
            int width, int height, PixelFormat format, DataType dataType, [In] IntPtr pixels);
        [DllImport(GLDll, EntryPoint = "glTranslated")]
        public extern static void Translated(double x, double y, double z);
        [DllImport(GLDll, EntryPoint = "glTranslatef")]
        public extern static void Translatef(float x, float y, float z);
        /// <summary>
        /// Two-component forms set z to 0, and forms without w set w to 1.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glVertex2d")]
        public extern static void Vertex2d(double x, double y);
        [DllImport(GLDll, EntryPoint = "glVertex2dv")]
        public extern static void Vertex2dv([In] double[] v);
        [DllImport(GLDll, EntryPoint = "glVertex2f")]
        public extern static void Vertex2f(float x, float y);
        [DllImport(GLDll, EntryPoint = "glVertex2fv")]
        public extern static void Vertex2fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glVertex2i")]
        public extern static void Vertex2i(int x, int y);
        [DllImport(GLDll, EntryPoint = "glVertex2iv")]
        public extern static void Vertex2iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glVertex2s")]
        public extern static void Vertex2s(short x, short y);
        [DllImport(GLDll, EntryPoint = "glVertex2sv")]
        public extern static void Vertex2sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glVertex3d")]
        public static extern void Vertex3d(double x, double y, double z);
        [DllImport(GLDll, EntryPoint = "glVertex3dv")]
        public static extern void Vertex3dv([In] double[] v);
        /// <summary>
        /// GL reads three doubles from the struct's address, so X, Y and Z must be its first three
        /// fields, stored as consecutive doubles.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glVertex3dv")]
        public static extern void Vertex3dv([In] ref QUAVIRA.Math.Point3D p);
        [DllImport(GLDll, EntryPoint = "glVertex3f")]
        public static extern void Vertex3f(float x, float y, float z);
        [DllImport(GLDll, EntryPoint = "glVertex3fv")]
        public static extern void Vertex3fv([In] float[] v);
        /// <summary>
        /// The same layout rule with three consecutive floats.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glVertex3fv")]
        public static extern void Vertex3fv([In] ref QUAVIRA.Math.Vector3F v);
        [DllImport(GLDll, EntryPoint = "glVertex3i")]
        public static extern void Vertex3i(int x, int y, int z);
        [DllImport(GLDll, EntryPoint = "glVertex3iv")]
        public static extern void Vertex3iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glVertex3s")]
        public static extern void Vertex3s(short x, short y, short z);
        [DllImport(GLDll, EntryPoint = "glVertex3sv")]
        public static extern void Vertex3sv([In] short[] v);
        [DllImport(GLDll, EntryPoint = "glVertex4d")]
        public static extern void Vertex4d(double x, double y, double z, double w);
        [DllImport(GLDll, EntryPoint = "glVertex4dv")]
        public static extern void Vertex4dv([In] double[] v);
        /// <summary>
        /// GL reads four consecutive doubles (X, Y, Z, W) from the struct's address.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glVertex4dv")]
        public static extern void Vertex4dv([In] ref QUAVIRA.Math.Vector4D v);
        [DllImport(GLDll, EntryPoint = "glVertex4f")]
        public static extern void Vertex4f(float x, float y, float z, float w);
        [DllImport(GLDll, EntryPoint = "glVertex4fv")]
        public static extern void Vertex4fv([In] float[] v);
        [DllImport(GLDll, EntryPoint = "glVertex4fv")]
        public static extern void Vertex4fv([In] ref QUAVIRA.Math.Vector4F v);
        [DllImport(GLDll, EntryPoint = "glVertex4i")]
        public static extern void Vertex4i(int x, int y, int z, int w);
        [DllImport(GLDll, EntryPoint = "glVertex4iv")]
        public static extern void Vertex4iv([In] int[] v);
        [DllImport(GLDll, EntryPoint = "glVertex4s")]
        public static extern void Vertex4s(short x, short y, short z, short w);
        [DllImport(GLDll, EntryPoint = "glVertex4sv")]
        public static extern void Vertex4sv([In] short[] v);
        /// <summary>
        /// GL keeps this address for later draw calls, so the memory must stay valid and unmoved
        /// until drawing is done. The vertex array must also be enabled.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glVertexPointer")]
        public static extern void VertexPointer(int size, DataType dataType, int stride, IntPtr pointer);
        /// <summary>
        /// The pin for the last double[] passed to the VertexPointer wrapper. Calls to the IntPtr
        /// overload do not touch it, so that array stays pinned.
        /// </summary>
        private static GCHandle vertexPointerHandle;
        /// <summary>
        /// Pins vertices and hands its address to GL until the next call to this overload. dataType
        /// is passed on unchanged, so it has to name doubles. Example: size 3 with stride 0 gives
        /// 24 bytes per vertex, so drawing count vertices needs at least 3 × count elements.
        /// </summary>
        public static void VertexPointer(int size, DataType dataType, int stride, double[] vertices)
        {
            // Unpins the array from the previous call before pinning the new one.
            if (vertexPointerHandle.IsAllocated)
                vertexPointerHandle.Free();
            // The pin must outlive this call because GL reads the vertices only when DrawArrays,
            // DrawElements or ArrayElement runs.
            vertexPointerHandle = GCHandle.Alloc(vertices, GCHandleType.Pinned);
            VertexPointer(size, dataType, stride, vertexPointerHandle.AddrOfPinnedObject());
        }
        /// <summary>
        /// Maps normalized x to window x + (x_nd + 1) × width / 2, and y the same way with height.
        /// Example: x 0 and width 640 put x_nd 0 at pixel 320.
        /// </summary>
        [DllImport(GLDll, EntryPoint = "glViewport")]
        public static extern void Viewport(int x, int y, int width, int height);

        /// <summary>
        /// Return the current value of the specified state variable in the
        /// currently selected context as a string.
        /// </summary>
        /// <param name="name">Name of state variable to get the value of.</param>
        /// <returns>Current value of the specified state variable.</returns>
        public static string GetString(StringName name)
        {
            // So that internal string copy doesn't occur.
            IntPtr sptr = GetStringIntPtr(name);
            // Copies bytes up to the first NUL into a managed string. If GL returns a null
            // pointer, as it does on error, the result is null.
            return Marshal.PtrToStringAnsi(sptr);
        }

        // Convenience methods:
        public static void Normal3d(QUAVIRA.Math.Vector3D n)
        {
            // Forwards the components to the three-double import, so no particular memory layout
            // of the vector type is needed.
            Normal3d(n.X, n.Y, n.Z);
        }

        /// <summary>
        /// Passes the three float components separately to the float import.
        /// </summary>
        public static void Normal3f(QUAVIRA.Math.Vector3F n)
        {
            Normal3f(n.X, n.Y, n.Z);
        }

        /// <summary>
        /// Sends only X and Y as the s and t coordinates.
        /// </summary>
        public static void TexCoord2d(QUAVIRA.Math.Point2D p)
        {
            TexCoord2d(p.X, p.Y);
        }

        /// <summary>
        /// Unlike Vertex3dv with a ref argument, this reads the named properties, so it does not
        /// depend on field order.
        /// </summary>
        public static void Vertex3d(QUAVIRA.Math.Point3D p)
        {
            Vertex3d(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Forwards three floats to the float import; w defaults to 1.
        /// </summary>
        public static void Vertex3f(QUAVIRA.Math.Point3F p)
        {
            Vertex3f(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Forwards all four components to the four-double import.
        /// </summary>
        public static void Vertex4d(QUAVIRA.Math.Vector4D v)
        {
            Vertex4d(v.X, v.Y, v.Z, v.W);
        }

        /// <summary>
        /// Forwards all four float components, W included, which the Vertex3 forms would fix at 1.
        /// </summary>
        public static void Vertex4f(QUAVIRA.Math.Vector4F v)
        {
            Vertex4f(v.X, v.Y, v.Z, v.W);
        }
    }
}
