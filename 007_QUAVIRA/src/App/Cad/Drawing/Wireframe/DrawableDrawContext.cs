using System.Collections.Generic;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Collections.Generic;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
  /// <summary>
  /// An extension of <see cref="DrawContext"/> for the drawables that extend <see cref="Drawable"/>.
  /// </summary>
  public class DrawableDrawContext : DrawContext
  {
    public DrawableDrawContext(DxfModel model, DxfLayout layout, GraphicsConfig graphicsConfig)
      : base(model, layout, graphicsConfig)
    {
    }

    internal DrawableDrawContext(DxfModel model, DxfLayout layout, GraphicsConfig graphicsConfig, ILineWeightScaler lineWeightScaler, float fixedTextPenWidth, float fixedNoneTextPenWidth) : this(model, layout, graphicsConfig)
    {
      // The chained constructor runs first, so these values replace the field defaults.
      // FixedPenWidth starts out at the non-text width.
      m_lineWeightScaler = lineWeightScaler;
      m_fixedTextPenWidth = fixedTextPenWidth;
      m_fixedNonTextPenWidth = fixedNoneTextPenWidth;
      m_fixedPenWidth = fixedNoneTextPenWidth;
    }

    /// <summary>
    /// Shortcut to the current clip coordinate system.
    /// </summary>
    public Matrix4D LcsToViewClipCs = Matrix4D.Identity;

    /// <summary>
    /// Shortcut to the current clip coordinate system.
    /// </summary>
    public Matrix4D ViewClipCsToDcs = Matrix4D.Identity;

    /// <summary>
    /// Scratch arrays shared by everything drawing with this context; contents are only valid until
    /// the next user writes them. GetRefinedShape passes pointBuffer2D to the renderer.
    /// </summary>
    internal Point2D[] pointBuffer2D = new Point2D[3];

    internal Point3D[] pointBuffer3D = new Point3D[2];

    internal double[] valueBuffer = new double[1];

    internal ITransform4D transform = MatrixTransform.Identity;

    /// <summary>
    /// True while entities are drawn for a selection brush: line type patterns are then walked in
    /// 2D device coordinates.
    /// </summary>
    internal bool BrushingEntities { get; set; }

    /// <summary>
    /// True to measure line type patterns with the 2D maths of earlier versions.
    /// </summary>
    internal bool UseLegacyMath2D { get; set; }

    /// <summary>
    /// The clip scope whose state is saved and restored along with the coordinate systems.
    /// </summary>
    internal ClipScope ContextState
    {
      get { return m_contextState; }
      set { m_contextState = value; }
    }

    /// <summary>
    /// The current viewport the entity is being drawn at.
    /// </summary>
    internal override DxfViewport Viewport
    {
      get { return m_entityViewport; }
    }

    internal bool ViewportLinetypeUnscaled
    {
      get { return m_entityViewport != null && !Layout.PaperSpaceLinetypeScalingEnabled; }
    }

    internal bool LinetypeScalingRequired
    {
      get
      {
        // && binds tighter than ||. Scaling is required either in paper space without a viewport
        // and with paper space scaling enabled, or in any viewport whose line type is not drawn in
        // perspective mode.
        return Layout.PaperSpace && m_entityViewport == null && Layout.PaperSpaceLinetypeScalingEnabled ||
          m_entityViewport != null && !m_lineType.IsDrawWithPerspectiveMode(Model, false);
      }
    }

    internal bool IsPaperSpaceLinetypeScaled
    {
      get { return Layout.PaperSpace && Layout.PaperSpaceLinetypeScalingEnabled; }
    }

    internal bool UsesDefaultLinetypeScaling
    {
      get { return m_entityViewport == null || Layout.PaperSpaceLinetypeScalingEnabled; }
    }

    /// <summary>
    /// The combination of <see cref="ViewClipCsToDcs"/> and <see cref="LcsToViewClipCs"/>.
    /// </summary>
    public Matrix4D LcsToDcs
    {
      get { return ViewClipCsToDcs * LcsToViewClipCs; }
    }

    /// <summary>
    /// The combination of <see cref="LcsToDcs"/> and the current transform.
    /// </summary>
    public Matrix4D WcsToDcs
    {
      get { return LcsToDcs * transform.Matrix; }
    }

    /// <summary>
    /// Returns the clip geometry.
    /// </summary>
    public ClipSquare ClipSquare
    {
      get { return m_clipSquare; }
      set { m_clipSquare = value; }
    }

    private ClipSquare m_clipSquare;

    /// <summary>
    /// Returns the line weight scale factor that is typically (but not always) equal to 
    /// the (to DCS mapped) length of the x-axis.
    /// </summary>
    public double LineWidthScaleFactor
    {
      get { return m_lineWidthScaleFactor; }
      set { m_lineWidthScaleFactor = value; }
    }

    /// <summary>
    /// Gets or sets the pen width calculated by the <see cref="LineWeightScaler"/> when a fixed pen width is used.
    /// </summary>
    /// <value>
    /// The fixed pen width.
    /// </value>
    public float FixedPenWidth
    {
      get { return m_fixedPenWidth; }
      set { m_fixedPenWidth = value; }
    }
    /// <summary>
    /// Gets or sets the pen width calculated by the <see cref="LineWeightScaler"/> when a fixed pen width is used
    /// when drawing texts or marked as being in text context (see <see cref="DrawContext.InTextContext"/>).
    /// </summary>
    public float FixedTextPenWidth
    {
      get { return m_fixedTextPenWidth; }
      set { m_fixedTextPenWidth = value; }
    }

    /// <summary>
    /// Gets or sets the pen width calculated by the <see cref="LineWeightScaler"/> when a fixed pen width is used when
    /// not drawing texts or marked as being in text context (see <see cref="DrawContext.InTextContext"/>).
    /// </summary>
    public float FixedNonTextPenWidth
    {
      get { return m_fixedNonTextPenWidth; }
      set { m_fixedNonTextPenWidth = value; }
    }

    /// <summary>
    /// Gets or sets the <see cref="ILineWeightScaler"/> used to determine line widths.
    /// </summary>
    /// <value>The line width scaler.</value>
    public ILineWeightScaler LineWeightScaler
    {
      get { return m_lineWeightScaler; }
      set { m_lineWeightScaler = value; }
    }

    /// <summary>
    /// <para>If this is true, OBBs (or other "enclosing structures") are drawn around the bounds drawables as returned by
    /// <see cref="IDrawable.Bounds"/>. This is currently only applicable to certain drawables.</para>
    /// </summary>
    public bool ShowDrawableBounds
    {
      get { return m_showBounds; }
      set { m_showBounds = value; }
    }

    /// <summary>
    /// Returns the entity that is currently drawn.
    /// </summary>
    public DxfEntity CurrentEntity
    {
      get { return m_currentEntity; }
      set { m_currentEntity = value; }
    }

    /// <summary>
    /// Returns the current line type that e.g. an entity that is being drawn is using.
    /// </summary>
    public DxfLineType LineType
    {
      get { return m_lineType; }
      set { m_lineType = value; }
    }

    /// <summary>
    /// Returns true if continuous line type should be used.
    /// </summary>
    public bool DrawContinuousLineType
    {
      // A null line type counts as continuous.
      get { return m_lineType == null || m_lineType.IsContinuous || !Config.DisplayLineType; }
    }

    internal WireframeLineTypeRenderer PendingState
    {
      get { return m_pendingState; }
    }

    /// <summary>
    /// True if the viewport uses perspective mode and the current line type is to be drawn in it.
    /// </summary>
    internal bool IsPerspectiveLinetype
    {
      // LineType must be non-null whenever a viewport is set, since it is dereferenced without a
      // check.
      get { return Viewport != null && Viewport.PerspectiveMode && m_lineType.IsDrawWithPerspectiveMode(Model, false); }
    }

    /// <summary>
    /// The current complete coordinate system (depth and all) the context is in as returned by <see cref="CoordSystem.Depth"/>.
    /// </summary>
    public int CurrentCsDepth
    {
      get { return m_currentCoordSystem.Depth; }
    }

    /// <summary>
    /// The current complete coordinate system beyond the current clip coordinate system. This is set by
    /// <see cref="SetTransforms"/>, possibly updated by <see cref="SetPreTransform(in Matrix4D,bool)"/>, and restored by
    /// <see cref="RestoreTransforms"/>.
    /// </summary>
    public CoordSystem CurrentCoordSystem
    {
      get { return m_currentCoordSystem; }
      set { m_currentCoordSystem = value; }
    }

    /// <summary>
    /// List of the saved <see cref="CoordSystem"/> instances that precede <see cref="CurrentCoordSystem"/>.
    /// </summary>
    internal List<CoordSystem> CsStack
    {
      get { return m_transformStack; }
    }

    /// <summary>
    /// Cache of shapes and their flattened counterparts.
    /// </summary>
    public Dictionary<FillableShape2D, FillableShape2D> ShapeToRefinedShape
    {
      get { return m_shapeToRefinedShape; }
    }

    /// <summary>
    /// Set the current viewport. The draw context will then consider e.g. all frozen layers, frozen in the specified
    /// viewport.
    /// </summary>
    public void SetViewport(DxfViewport viewport)
    {
      m_entityViewport = viewport;
      UpdateViewportRelatedFields();
    }

    /// <summary>
    /// Sets the entity that is the "cause" for the currently drawn entities. Use this when drawing something visual
    /// that is considered a part of e.g. an entity.
    /// </summary>
    /// <returns>The previous current entity.</returns>
    public DxfEntity SetCurrentEntity(DxfEntity entity)
    {
      DxfEntity oldCurrentEntity = m_currentEntity;
      m_currentEntity = entity;
      return oldCurrentEntity;
    }

    /// <summary>
    /// Sets the local to DCS transform as a combination of <paramref name="lcsToViewClipCs"/> and
    /// <paramref name="viewClipCsToDcs"/>.
    /// 
    /// <para>If <paramref name="enableClipping"/> is true, the <see cref="ClipSquare"/> is reset.</para>
    /// 
    /// </summary>
    public void SetTransforms(Matrix4D lcsToViewClipCs, Matrix4D viewClipCsToDcs, bool enableClipping = false)
    {
      LcsToViewClipCs = lcsToViewClipCs;
      ViewClipCsToDcs = viewClipCsToDcs;
      m_currentCoordSystem = new CoordSystem
      {
        OcsToDcs = viewClipCsToDcs * lcsToViewClipCs,
        OcsToWcs = MatrixTransform.Identity,
        OcsToLcs = MatrixTransform.Identity,
        OcsToViewClipCs = new MatrixTransform(lcsToViewClipCs)
      };
      // This runs after m_currentCoordSystem is replaced because in paper space the factor reads
      // its OcsToDcs.
      ComputeLineWidthScaleFactor();
      // Starts a new stack: systems saved before this call are discarded and the depth becomes 0,
      // so later RestoreTransforms calls only pop saves made after it.
      m_transformStack.Clear();
      m_csDepth = 0;
      // Without enableClipping the existing ClipSquare is kept.
      if (enableClipping)
        m_clipSquare = new ClipSquare();
    }

    /// <summary>
    /// Set the pre-transform to be taken into account when drawing successively drawables. The current coordinate
    /// system is saved and replaced by a child created with <paramref name="preTransform"/>. The saved state is
    /// restored by <see cref="RestoreTransforms"/>.
    /// </summary>
    public void SetPreTransform(in Matrix4D preTransform, bool isIdentity = false)
    {
      // Saving must come before CreateChild so the stack holds the parent and the current system
      // becomes its child.
      SaveCsAndCreateChild(m_currentCoordSystem);
      m_currentCoordSystem = m_currentCoordSystem.CreateChild(in preTransform, isIdentity);
      if (m_contextState != null)
        m_contextState.SetPreTransform(in preTransform, isIdentity);
      m_csDepth++;
    }

    /// <summary>
    /// Similar to <see cref="SetPreTransform(in Matrix4D,bool)"/>, but also replaces the current transform by the
    /// pre-transform parameter and sets the OCS to WCS transform to the identity. The previous transform is
    /// returned (and can be restored with <see cref="RestoreTransformFrom"/>).
    /// </summary>
    internal ITransform4D ReplaceTransform(Matrix4D preTransform)
    {
      SaveCsAndCreateChild(m_currentCoordSystem);
      ITransform4D oldTransform = transform;
      transform = new MatrixTransform(preTransform);
      m_currentCoordSystem = m_currentCoordSystem.CreateChild(in preTransform, false);
      // The transform now carries preTransform, so the child's OcsToWcs is reset to the identity.
      // RestoreTransformFrom puts back the returned transform before popping.
      m_currentCoordSystem.OcsToWcs = MatrixTransform.Identity;
      if (m_contextState != null)
        m_contextState.SetPreTransform(in preTransform, false);
      m_csDepth++;
      return oldTransform;
    }

    private void SaveCsAndCreateChild(CoordSystem currentCoordSystem)
    {
      // The clip scope state is snapshotted into the system being pushed, before it is replaced,
      // so RestoreTransforms can roll the scope back to this point.
      currentCoordSystem.CoordSystemContextState = CoordSystemContext.State.Create(m_contextState);
      m_transformStack.Add(currentCoordSystem);
    }

    /// <summary>
    /// Restores the transform to the provided value and resets the current coordinate system using
    /// <see cref="RestoreTransforms"/>.
    /// </summary>
    internal void RestoreTransformFrom(ITransform4D oldTransform)
    {
      transform = oldTransform;
      RestoreTransforms();
    }

    /// <summary>
    /// <para>Restores the state from previous calls to <see cref="SetTransforms"/> &amp;
    /// <see cref="SetPreTransform(in Matrix4D,bool)"/>, e.g. switch back from insert or pre-LCS coordinate system.</para>
    /// <para>Specifically this function pops the last entry from the <see cref="CsStack"/> into
    /// <see cref="CurrentCoordSystem"/>.
    /// </para>
    /// </summary>
    public void RestoreTransforms()
    {
      // Each call must pair with an earlier SetPreTransform or ReplaceTransform made since the
      // last SetTransforms. The depth always equals the stack count, so decrementing first gives
      // the index of the most recent save. With nothing saved that index is -1 and the list
      // indexer throws.
      --m_csDepth;
      m_currentCoordSystem = m_transformStack[m_csDepth];
      m_transformStack.RemoveAt(m_csDepth);
      // The clip scope is restored from the snapshot taken when this system was pushed, which
      // undoes the matching SetPreTransform on the scope.
      if (m_contextState != null)
        m_currentCoordSystem.CoordSystemContextState.RestoreState(m_contextState);
    }

    /// <summary>
    /// The viewport decides visibility and line type scaling; what was derived before it changed
    /// is dropped.
    /// </summary>
    private void UpdateViewportRelatedFields()
    {
      ResetCachedState();
    }

    /// <summary>
    /// Undoes what an entity's TransformationApplied set up: the pre-transform it pushed with
    /// <see cref="SetPreTransform(in Matrix4D,bool)"/> and the settings saved in
    /// <paramref name="state"/>.
    /// </summary>
    internal void ReleaseTransformScopeState(SavedEntityState state)
    {
      RestoreTransforms();
      RestoreEntitySettings(state);
    }

    internal override void ResetCachedState()
    {
      base.ResetCachedState();
    }

    internal IList<Point2D> GetPoints2DBuffer()
    {
      // There is one shared list per element type, cleared on every call. The caller must be done
      // with the previous contents before asking again and must not hold on to the list.
      m_temp2DList.Clear();
      return m_temp2DList;
    }

    internal IList<Point3D> GetPoints3DBuffer()
    {
      m_temp3DList.Clear();
      return m_temp3DList;
    }

    internal IList<Vector4D> GetVectors4DBuffer()
    {
      m_temp4DList.Clear();
      return m_temp4DList;
    }

    internal CoordSystem GetRelativeCoordSystem(int offset)
    {
      // Offset 0 is the current system and offset n is the system saved n levels up. Example: at
      // depth 3, offset 1 reads stack index 2, the most recent save. Valid offsets run from 0 to
      // the depth.
      return offset == 0 ? m_currentCoordSystem : m_transformStack[m_csDepth - offset];
    }

    internal CoordSystem GetCoordSystemAt(int index)
    {
      // The index runs from 0, the outermost save, up to the depth, which returns the current
      // system.
      return index == m_csDepth ? m_currentCoordSystem : m_transformStack[index];
    }

    internal int GetRelativeDepth(int offset)
    {
      return m_csDepth - offset;
    }

    internal FillableShape2D GetRefinedShape(FillableShape2D shape2D)
    {
      // Entries are never removed here, so each shape is flattened once with the epsilon in effect
      // at that time, and that result is reused afterwards.
      if (!m_shapeToRefinedShape.TryGetValue(shape2D, out FillableShape2D refinedShape2D))
      {
        GeneralShape2D refinedShape = new GeneralShape2D();
        if (shape2D.Shape is GeneralShape2D generalShape)
          refinedShape.FillMode = generalShape.FillMode;
        ShapeTool.Render2D(shape2D, Config.RelativeShapeFlattenEpsilon, pt => refinedShape.MoveTo(pt), refinedShape.Close, pt => refinedShape.LineTo(pt), pointBuffer2D);
        refinedShape2D = new FillableShape2D(refinedShape, shape2D.Filled);
        m_shapeToRefinedShape.Add(shape2D, refinedShape2D);
      }
      return refinedShape2D;
    }

    /// <inheritdoc/>
    public override bool IsVisible(DxfEntity entity)
    {
      // With no viewport, an entity is visible only when its paper-space membership matches the
      // layout's.
      return m_entityViewport == null
        ? entity.InPaperSpace(RootBlockContext) == Layout.PaperSpace
        : m_entityViewport.IsVisible(this, entity);
    }

    private void ComputeLineWidthScaleFactor()
    {
      if (Layout != null && Layout.PaperSpace)
      {
        // The line width is basically adjusted based on the scale of drawing, defined in the viewport scale.
        Vector3D scaleVector = m_currentCoordSystem.OcsToDcs.Transform(Vector3D.XAxis);
        // In paper space the factor is the length of the unit x axis mapped to DCS, times line
        // weight units per layout unit. Example: x axis mapped to length 4 with a conversion of
        // 0.01 gives 0.04.
        m_lineWidthScaleFactor = scaleVector.GetLength() * Layout.GetLineWeightUnitsToLayoutUnits();
      }
      else
        m_lineWidthScaleFactor = Config.DotsPerHundredthMm;

      // The scaler is rebuilt on every SetTransforms, replacing any scaler passed to the
      // constructor or set through LineWeightScaler.
      m_lineWeightScaler = !Config.DisplayLineWeight ? new LineWeightScalers.FixedLineWeightScaler(m_fixedPenWidth) : new LineWeightScalers.ScaledLineWeightScaler(m_lineWidthScaleFactor);
    }

    private DxfViewport m_entityViewport;
    private bool m_showBounds;
    private DxfEntity m_currentEntity;
    private DxfLineType m_lineType;
    private ClipScope m_contextState;
    private CoordSystem m_currentCoordSystem;
    private ILineWeightScaler m_lineWeightScaler;
    /// <summary>
    /// This is -1 until the first SetTransforms sets it to 0; afterwards it always equals the stack
    /// count.
    /// </summary>
    private int m_csDepth = -1;
    private List<CoordSystem> m_transformStack = new List<CoordSystem>();
    private double m_lineWidthScaleFactor = 1d;
    private WireframeLineTypeRenderer m_pendingState = new WireframeLineTypeRenderer();
    private float m_fixedPenWidth = 1f;
    private float m_fixedTextPenWidth = 1f;
    private float m_fixedNonTextPenWidth = 1f;
    private IList<Point2D> m_temp2DList = new QuickList<Point2D>();
    private IList<Point3D> m_temp3DList = new QuickList<Point3D>();
    private IList<Vector4D> m_temp4DList = new QuickList<Vector4D>();
    private Dictionary<FillableShape2D, FillableShape2D> m_shapeToRefinedShape = new Dictionary<FillableShape2D, FillableShape2D>();
  }
}
