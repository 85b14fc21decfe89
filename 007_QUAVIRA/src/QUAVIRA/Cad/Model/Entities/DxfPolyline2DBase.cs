using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.Wireframe;
using QUAVIRA.Cad.IO;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Windows;
using QUAVIRA.Windows.Forms;

namespace QUAVIRA.Cad.Model.Entities;

/// <summary>
/// Abstract base class for 2D polylines such as <see cref="DxfPolyline2D"/>.
/// </summary>
public abstract class DxfPolyline2DBase : DxfPolylineBase, IClipBoundaryProvider
{
  #region inner classes

  /// <summary>
  /// Interactor for creating a polyline.
  /// </summary>
  public class CreateInteractor : DxfEntity.DefaultCreateInteractor
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CreateInteractor"/> class.
    /// </summary>
    /// <param name="entity">The entity to create.</param>
    /// <param name="transaction">The creation transaction that should be committed
    /// upon completion of creation.</param>
    public CreateInteractor(DxfEntity entity, ITransaction transaction)
      : base(entity, transaction)
    {
    }

    /// <summary>
    /// Gets the control point template used for the control points that
    /// describe the entity interactors.
    /// </summary>
    /// <value>The control point template.</value>
    public override IControlPoint ControlPointTemplate => DefaultControlPoint.Instance;

    /// <summary>
    /// This shared template only supplies a description and display type. Reading or writing a
    /// value through it throws.
    /// </summary>
    internal class DefaultControlPoint : IControlPoint
    {
      public static readonly DefaultControlPoint Instance = new DefaultControlPoint();

      private DefaultControlPoint()
      {
      }

      public void SetValue(object entity, Point3D value)
      {
        throw new NotSupportedException();
      }

      public Point3D GetValue(object entity)
      {
        throw new NotSupportedException();
      }

      public string Description => Strings.DefaultControlPointDescription;

      public PointDisplayType DisplayType => PointDisplayType.Default;
    }
  }

  /// <summary>
  /// Interactor for creating a polyline where the length of the current
  /// segment can be typed in.
  /// </summary>
  public class CreateWithLengthInteractor : CreateInteractor
  {
    private double? _length;

    /// <summary>
    /// Occurs when the typed length was applied or reset.
    /// </summary>
    public event EventHandler Changed;

    /// <summary>
    /// Occurs after a mouse move has been processed.
    /// </summary>
    public event EventHandler<InteractorMouseEventArgs> MouseMoveProcessed;

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateWithLengthInteractor"/> class.
    /// </summary>
    /// <param name="entity">The entity to create.</param>
    /// <param name="transaction">The creation transaction.</param>
    public CreateWithLengthInteractor(DxfEntity entity, ITransaction transaction)
      : base(entity, transaction)
    {
    }

    public override bool ProcessMouseMove(CanonicalMouseEventArgs e, InteractionContext context)
    {
      // Constraints adjust the event position before the base class moves the control point, so
      // the base sees the constrained point.
      ApplyConstraints(e, context);
      bool result = base.ProcessMouseMove(e, context);
      // This is raised after the base call, so handlers read the vertex that was just moved.
      OnMouseMoveProcessed(new InteractorMouseEventArgs(e, context));
      return result;
    }

    public override bool ProcessMouseButtonUp(CanonicalMouseEventArgs e, InteractionContext context)
    {
      ApplyConstraints(e, context);
      bool result = base.ProcessMouseButtonUp(e, context);
      // The typed length is cleared only after the base has placed the point with it. The next
      // segment then starts with no length.
      _length = null;
      OnChanged(EventArgs.Empty);
      return result;
    }

    protected override void OnDeactivated(EventArgs e)
    {
      // This keeps a typed length from carrying over into a later activation.
      _length = null;
      base.OnDeactivated(e);
    }

    protected virtual void OnChanged(EventArgs e)
    {
      Changed?.Invoke(this, e);
    }

    protected virtual void OnMouseMoveProcessed(InteractorMouseEventArgs e)
    {
      MouseMoveProcessed?.Invoke(this, e);
    }

    public override IInteractorWinFormsDrawable CreateWinFormsDrawable(InteractionContext context, Control hostControl)
    {
      return new LengthFieldDrawable(this, hostControl);
    }

    /// <summary>
    /// Snaps the mouse position so that the segment ending at the given control
    /// point is horizontal or vertical, depending on the shift key and the
    /// context's default.
    /// </summary>
    public static void SnapHorizontalOrVertical(
      Interactor interactor, CanonicalMouseEventArgs e, InteractionContext context, int controlPointIndex)
    {
      // Shift inverts the context default. With DefaultNonDiagonalLines true, holding Shift turns
      // snapping off. Outside a CadInteractionContext, only Shift counts.
      bool snap = InputUtil.IsShiftPressed();
      CadInteractionContext cadContext = context as CadInteractionContext;
      if (cadContext != null)
        snap ^= cadContext.DefaultNonDiagonalLines;
      // The first control point has no previous point, so it is never snapped.
      if (interactor.IsActive & snap && controlPointIndex > 0)
      {
        Point2D previous = context.ProjectionTransform.TransformTo2D(interactor.ControlPoints.Get(controlPointIndex - 1));
        Point3D position = e.GetWcsPosition(context);
        Point2D current = context.ProjectionTransform.TransformTo2D(position);
        Vector2D delta = current - previous;
        // The comparison is done in projected 2D. The larger delta axis wins, and ties go
        // horizontal. For example, previous (0,0) and mouse (3,5) give (0,5).
        if (System.Math.Abs(delta.X) < System.Math.Abs(delta.Y))
        {
          e.SetWcsPosition(context.InverseProjectionTransform.TransformTo3D(new Point2D(previous.X, current.Y)), true);
          return;
        }
        e.SetWcsPosition(context.InverseProjectionTransform.TransformTo3D(new Point2D(current.X, previous.Y)), true);
      }
    }

    /// <summary>
    /// Snapping runs before the length constraint, so a typed length is laid along the snapped
    /// direction.
    /// </summary>
    private void ApplyConstraints(CanonicalMouseEventArgs e, InteractionContext context)
    {
      if (!IsActive)
        return;
      SnapHorizontalOrVertical(this, e, context, ControlPointIndex);
      // Only a positive typed length is applied. A null, zero or negative length leaves the mouse
      // position as is.
      if (ControlPointIndex > 0 && _length.HasValue && _length.Value > 0)
      {
        // The entity must be a DxfPolyline2D, or the cast throws.
        DxfPolyline2D polyline = (DxfPolyline2D)Entity;
        Point3D position = e.GetWcsPosition(context);
        Point3D previous = (Point3D)polyline.Vertices[ControlPointIndex - 1].Position;
        // When the mouse is on the previous vertex there is no direction to scale, so the position
        // is left unchanged.
        if (position != previous)
        {
          Vector3D direction = (position - previous).GetUnit();
          // For example, previous (1,1,0), mouse (4,5,0) and length 10 give direction (0.6,0.8,0)
          // and position (7,9,0).
          e.SetWcsPosition(previous + direction * _length.Value, true);
          OnChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// The current vertex moves at once when a positive length is typed, keeping its direction
    /// from the previous vertex. Coincident vertices are left alone.
    /// </summary>
    private void ApplyLength()
    {
      if (!_length.HasValue || _length.Value <= 0)
        return;
      DxfPolyline2D polyline = (DxfPolyline2D)Entity;
      if (ControlPointIndex > 0)
      {
        Point3D previous = (Point3D)polyline.Vertices[ControlPointIndex - 1].Position;
        Point3D current = (Point3D)polyline.Vertices[ControlPointIndex].Position;
        if (!Point3D.AreApproxEqual(previous, current))
        {
          Vector3D direction = (current - previous).GetUnit();
          // The cast back to Point2D keeps only X and Y.
          polyline.Vertices[ControlPointIndex].Position = (Point2D)(previous + _length.Value * direction);
          OnEntityChanged(new EntityEventArgs(Entity));
        }
      }
    }

    internal class LengthFieldDrawable : DxfEntity.DefaultCreateInteractor.WinFormsDrawable
    {
      private CreateWithLengthInteractor interactor;
      private FieldEditControl lengthField;
      private Control hostControl;
      private bool updatingText;

      public LengthFieldDrawable(CreateWithLengthInteractor interactor, Control hostControl)
        : base(interactor)
      {
        this.interactor = interactor;
        this.hostControl = hostControl;
        lengthField = FieldEditControl.Create(Strings.LengthFieldLabel);
        lengthField.TextBox.KeyPress += TextBox_KeyPress;
        interactor.Activated += Interactor_Activated;
        interactor.Deactivated += Interactor_Deactivated;
        // If the interactor is already active, Activated will not fire for this drawable, so it
        // attaches here.
        if (interactor.IsActive)
          Attach();
      }

      private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
      {
        // Enter or Tab commits only after a length has been typed. Escape rolls back whether or
        // not a length was typed.
        if (interactor._length.HasValue && (e.KeyChar == '\r' || e.KeyChar == '\t'))
        {
          interactor.Transaction.Commit();
          return;
        }
        if (e.KeyChar == (char)27)
          interactor.Transaction.Rollback();
      }

      private void Interactor_MouseMoveProcessed(object sender, InteractorMouseEventArgs e)
      {
        // Text shows the live segment length only while nothing has been typed. Once a length is
        // set, the user's text is left untouched.
        if (!interactor._length.HasValue)
        {
          // This flag keeps TextChanged from treating the programmatic text as user input and
          // setting _length.
          updatingText = true;
          try
          {
            DxfPolyline2D polyline = (DxfPolyline2D)interactor.Entity;
            if (interactor.ControlPointIndex > 0)
            {
              Point3D previous = (Point3D)polyline.Vertices[interactor.ControlPointIndex - 1].Position;
              double length = ((Point3D)polyline.Vertices[interactor.ControlPointIndex].Position - previous).GetLength();
              lengthField.TextBox.Text = length.ToString(e.InteractionContext.LengthFormatString);
              // The text is selected so the next keystroke replaces it.
              lengthField.TextBox.SelectAll();
            }
          }
          finally
          {
            // The flag is reset in finally, so a failure while formatting cannot leave TextChanged
            // disabled.
            updatingText = false;
          }
        }
        // Focus is taken back on every move so that typed digits reach the length field.
        lengthField.TextBox.Focus();
      }

      private void Interactor_Activated(object sender, EventArgs e)
      {
        Attach();
      }

      private void Attach()
      {
        // Attach and Interactor_Deactivated must subscribe and unsubscribe the same handlers.
        // Otherwise repeated activation would stack handlers.
        interactor.MouseMoveProcessed += Interactor_MouseMoveProcessed;
        lengthField.Visible = true;
        // The initial text is set before TextChanged is subscribed, so it does not set a length.
        lengthField.TextBox.Text = StringLookup.GetString(36413);
        lengthField.TextBox.SelectAll();
        lengthField.TextBox.TextChanged += TextBox_TextChanged;
        lengthField.Show();
        lengthField.TextBox.Focus();
        hostControl.MouseMove += HostControl_MouseMove;
      }

      private void Interactor_Deactivated(object sender, EventArgs e)
      {
        lengthField.TextBox.TextChanged -= TextBox_TextChanged;
        interactor.MouseMoveProcessed -= Interactor_MouseMoveProcessed;
        lengthField.Hide();
        hostControl.MouseMove -= HostControl_MouseMove;
      }

      private void HostControl_MouseMove(object sender, MouseEventArgs e)
      {
        // The field sits 5 pixels right of the cursor, with its bottom edge 5 pixels above it. The
        // location is converted to screen coordinates.
        lengthField.Location = hostControl.PointToScreen(
          new System.Drawing.Point(e.Location.X + 5, e.Location.Y - 5 - lengthField.Height));
      }

      private void TextBox_TextChanged(object sender, EventArgs e)
      {
        if (updatingText)
          return;
        // Clearing the field removes the typed length.
        if (string.IsNullOrEmpty(lengthField.TextBox.Text))
        {
          interactor._length = null;
          return;
        }
        double length;
        // Text that cannot be parsed leaves the previous length in effect. Parsing uses the
        // current culture.
        if (double.TryParse(lengthField.TextBox.Text, out length))
        {
          interactor._length = length;
          interactor.ApplyLength();
        }
      }
    }
  }

  private sealed class OriginalState
  {
    public DxfPolyline2DBase polyline;
    public double elevation;
    public Vector3D zAxis;
    public double defaultStartWidth;
    public double defaultEndWidth;
    public double thickness;

    internal void RestoreState()
    {
      polyline._elevation = elevation;
      polyline._zAxis = zAxis;
      polyline._defaultStartWidth = defaultStartWidth;
      polyline._defaultEndWidth = defaultEndWidth;
      polyline._thickness = thickness;
    }
  }

  /// <summary>
  /// Values after a transformation, tied to the snapshot they replace. RestoreTransformed is the
  /// redo action, and it writes to the same polyline instance as the snapshot.
  /// </summary>
  private sealed class TransformedState
  {
    public double newElevation;
    public Vector3D newZAxis;
    public double newStartWidth;
    public double newEndWidth;
    public double newThickness;
    public OriginalState original;

    internal void RestoreTransformed()
    {
      original.polyline._elevation = newElevation;
      original.polyline._zAxis = newZAxis;
      original.polyline._defaultStartWidth = newStartWidth;
      original.polyline._defaultEndWidth = newEndWidth;
      original.polyline._thickness = newThickness;
    }
  }

  #endregion

  #region constructors and destructors

  /// <summary>
  /// Constructor.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
  protected DxfPolyline2DBase()
  {
  }

  #endregion

  #region methods

  /// <summary>
  /// Clone the entity.
  /// </summary>
  /// <param name="cloneContext">Clone context that contains possibly additional
  /// entities to clone.</param>
  /// <returns>The cloned entity.</returns>
  public override IGraphCloneable Clone(CloneContext cloneContext)
  {
    // Calling this implementation always throws.
    throw new DxfException(StringLookup.GetString(36502));
  }

  /// <summary>
  /// Copies the attributes of another <b>DxfEntity</b> to this one.
  /// </summary>
  /// <remarks>
  /// This is useful for copy constructors.
  /// </remarks>
  /// <param name="from">Entity from which attributes should be copied to this one.
  /// </param>
  /// <param name="cloneContext">Context for cloning entity graphs.</param>
  public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
  {
    base.CopyFrom(from, cloneContext);
    // from must be a DxfPolyline2DBase, or the cast throws. The base attributes are copied first.
    DxfPolyline2DBase from2 = (DxfPolyline2DBase)from;
    _elevation = from2._elevation;
    _zAxis = from2._zAxis;
    _defaultStartWidth = from2._defaultStartWidth;
    _defaultEndWidth = from2._defaultEndWidth;
    _thickness = from2._thickness;
  }

  #endregion

  #region properties

  /// <summary>
  /// Elevation of the polyline along its <see cref="ZAxis"/>. This applies to the
  /// vertices.
  /// </summary>
  /// <value>The elevation.</value>
  public double Elevation
  {
    get => _elevation;
    set => _elevation = value;
  }

  /// <summary>
  /// The normal vector of the plane in which the polyline is defined.
  /// </summary>
  public Vector3D ZAxis
  {
    get => _zAxis;
    set => _zAxis = value;
  }

  [NonSerialized]
  private double _elevation;
  [NonSerialized]
  private Vector3D _zAxis = Vector3D.ZAxis;

  /// <summary>
  /// Default end width of lines.
  /// </summary>
  /// <value>The default width.</value>
  public double DefaultEndWidth
  {
    get => _defaultEndWidth;
    set => _defaultEndWidth = value;
  }

  /// <summary>
  /// Default starting width of lines.
  /// </summary>
  /// <value>The default width.</value>
  public double DefaultStartWidth
  {
    get => _defaultStartWidth;
    set => _defaultStartWidth = value;
  }

  [NonSerialized]
  private double _defaultStartWidth;
  [NonSerialized]
  private double _defaultEndWidth;

  /// <summary>
  /// Thickness of the polyline.
  /// </summary>
  /// <remarks>The thickness is in the direction of the <see cref="ZAxis"/>.</remarks>
  public double Thickness
  {
    get => _thickness;
    set => _thickness = value;
  }

  [NonSerialized]
  private double _thickness;

  /// <summary>
  /// Gets or sets a value indicating whether this polyline is closed.
  /// </summary>
  /// <value><see langword="true"/> if this polyline is closed; otherwise,
  /// <see langword="false"/>.</value>
  public bool Closed
  {
    get => (Flags & PolylineFlags.Closed) != 0;
    set
    {
      if (value)
        Flags |= PolylineFlags.Closed;
      else
        Flags &= ~PolylineFlags.Closed;
    }
  }

  /// <summary>
  /// The AcClass associated with this type of entity.
  /// </summary>
  public override string AcClass => StringLookup.GetString(36517);

  /// <summary>
  /// Gets the transformation from the polyline's coordinate system to WCS,
  /// including the elevation.
  /// </summary>
  public override Matrix4D Transform =>
    DxfUtil.GetToWCSTransform(_zAxis) * Transformation4D.Translation(0, 0, _elevation);

  #endregion

  #region DxfEntity members

  /// <summary>
  /// Transforms this entity by the specified transformation.
  /// </summary>
  /// <param name="config">The transformation configuration.</param>
  /// <param name="matrix">The <see cref="Matrix4D"/> by which this instance is
  /// transformed.</param>
  public override void TransformMe(TransformConfig config, Matrix4D matrix)
  {
    TransformMe(config, matrix, null);
  }

  /// <summary>
  /// Transform this entity by the given transformation.
  /// </summary>
  /// <param name="config">Transformation configuration.</param>
  /// <param name="matrix">Transformation matrix.</param>
  /// <param name="undoGroup">The undo stack to which undoability of the transformation
  /// is added. Pass <see langword="null"/> to ignore undo.</param>
  public override void TransformMe(TransformConfig config, Matrix4D matrix, CommandGroup undoGroup)
  {
    TransformWithUndo(matrix, undoGroup, out _);
  }

  /// <summary>
  /// Draws the specified <paramref name="context"/> internal.
  /// </summary>
  /// <param name="context">Drawing context.</param>
  /// <param name="graphicsFactory">The graphics factory that allows drawing
  /// of primitive shapes.</param>
  public override void DrawInternal(
                       DrawContext.Wireframe context,
                       IWireframeGraphicsFactory graphicsFactory)
  {
    bool ext;
    GetBodies(
      context,
      context.GetTransformer(),
      out IList<IList<Polyline4D>> bodies,
      out IList<bool> isBDividing,
      out List<Polyline4D> extraBodies,
      out IList<IShape4D> flatShapes,
      out ext);
    context.GetPlotColor(this);
    // isBDividing holds one flag per entry in bodies, read in step. Extrusion lines are drawn only
    // when there is a thickness.
    if (bodies.Count > 0)
    {
      int i = 0;
      foreach (IList<Polyline4D> plines in bodies)
        DrawingHelpers.WritePaths(
          context, graphicsFactory, this, isBDividing[i++], true, plines);
      if (_thickness != 0)
        DrawingHelpers.WritePaths(
          context, graphicsFactory, this, false, true, extraBodies);
    }
    // A null flatShapes means there is nothing filled or shaped to draw.
    if (flatShapes != null)
    {
      IPathDrawer pathDrawer = new PlainWireframePathDrawer(this, context, true, graphicsFactory);
      foreach (FlatShape4D flatShape in flatShapes)
        pathDrawer.DrawPath(
          flatShape.FlatShape,
          flatShape.Transformation,
          EntityDrawingUtil.GetColor(this),
          flatShape.IsFilled,
          false,
          Thickness);
    }
  }

  /// <summary>
  /// Draws the specified <paramref name="context"/> internal.
  /// </summary>
  /// <param name="context">Drawing context.</param>
  /// <param name="graphicsFactory">The graphics device.</param>
  public override void DrawInternal(
                       DrawContext.Wireframe context,
                       IWireframeGraphicsFactory2 graphicsFactory)
  {
    bool ext;
    GetBodies(context, context.GetTransformer(), out IList<IList<Polyline4D>> bodies, out IList<bool> isBDividing, out List<Polyline4D> extraBodies, out IList<IShape4D> flatShapes, out ext);
    context.GetPlotColor(this);
    if (bodies.Count > 0)
    {
      int i = 0;
      foreach (IList<Polyline4D> plines in bodies)
        DrawingHelpers.WriteClosedAndOpenPolylines(context, graphicsFactory, this, isBDividing[i++], true, plines);
      if (_thickness != 0)
        DrawingHelpers.WriteClosedAndOpenPolylines(context, graphicsFactory, this, false, true, extraBodies);
    }
    if (flatShapes != null)
    {
      IPathDrawer pathDrawer = new WireframeGraphicsPathDrawer(this, context, true, graphicsFactory);
      foreach (FlatShape4D flatShape in flatShapes)
      {
        pathDrawer.DrawPath(flatShape.FlatShape, flatShape.Transformation,
                            EntityDrawingUtil.GetColor(this), flatShape.IsFilled, false, Thickness);
      }
    }
  }

  /// <summary>
  /// Draws the specified <paramref name="context"/> internal.
  /// </summary>
  /// <param name="context">Drawing context.</param>
  /// <param name="graphicsFactory">Factory for creating paths and setting their
  /// attributes.</param>
  public override void DrawInternal(
    DrawContext.Surface context, ISurfaceGraphicsFactory graphicsFactory)
  {
    IList<IList<Polyline2D2N>> bodies;
    IList<IList<Polyline2D2N>> extraBodies;
    IList<FlatShape4D> flatShapes;
    bool hasHoles;
    GetSegmentPolylines(context, context.GetSurfaceTransformer().LineTypeScaler, out bodies, out extraBodies, out flatShapes, out hasHoles);
    var color = context.GetPlotColor(this);
    graphicsFactory.SetColor(color);
    // extraBodies is indexed in step with bodies, so it must have at least as many entries.
    for (int i = bodies.Count, shape = 0; shape < i; shape++)
    {
      var body = bodies[shape];
      var extraBody = extraBodies[shape];
      bool wide = Thickness != 0;
      // Without an extra body, the outline is extruded by the thickness or drawn as plain 3D
      // lines. With one, the two outlines are lofted together.
      if (extraBody == null)
      {
        if (wide)
          DrawingHelpers.ExtrudeNormalPolylines(this, context, graphicsFactory, body, hasHoles, Transform, ZAxis, Thickness);
        else
        {
          IList<Polyline3D> polylines = new List<Polyline3D>();
          DxfUtil.GetPolylines3D(body, null, Transform, polylines, false);
          DrawingHelpers.CreatePolylines3D(this, context, graphicsFactory, polylines);
        }
      }
      else if (wide)
        DrawingHelpers.LoftNormalPolylines(this, context, graphicsFactory, body, extraBody, hasHoles, Transform, ZAxis, Thickness);
      else
        DrawingHelpers.LoftPolylinePairs(this, context, graphicsFactory, body, extraBody, Transform, ZAxis, hasHoles);
      if (flatShapes != null)
      {
        FactoryPathDrawer pathDrawer = new FactoryPathDrawer(this, context, true, graphicsFactory);
        foreach (FlatShape4D flatShape in flatShapes)
        {
          pathDrawer.DrawPath(flatShape.FlatShape, flatShape.Transformation,
                              EntityDrawingUtil.GetColor(this), flatShape.IsFilled, false, Thickness);
        }
      }
    }
  }

  /// <summary>
  /// Determines whether all widths are zero.
  /// </summary>
  /// <remarks>
  /// Note that this doesn't consider the overall thickness of the entity, so this
  /// method may return <see langword="true"/> if there is an overall thickness but
  /// all individual widths are zero.
  /// </remarks>
  /// <param name="vertices">The vertices.</param>
  /// <returns><see langword="true"/> if all widths are zero; otherwise, <see
  /// langword="false"/>.</returns>
  protected internal bool AreAllWidthsZero(DxfVertex2DCollection vertices)
  {
    // Per-vertex widths are checked only when both defaults are zero. Any nonzero default already
    // gives false.
    bool allZeroWidths = _defaultStartWidth == 0 && _defaultEndWidth == 0;
    if (allZeroWidths)
    {
      // An open polyline has one segment fewer than it has vertices: 4 vertices give 3 segments. A
      // closed one adds the closing segment. With no vertices and open, count is -1, the loop does
      // not run, and the result is true.
      int count = (Closed) ? vertices.Count : vertices.Count - 1;
      for (int i = 0; i < count; i++)
      {
        IVertex2D segment = vertices.GetIVertex2D(i);
        if (segment.StartWidth != 0 || segment.EndWidth != 0)
        {
          allZeroWidths = false;
          break;
        }
      }
    }
    return allZeroWidths;
  }

  /// <summary>
  /// Create an interactor for creating this entity.
  /// </summary>
  /// <param name="transaction">Transaction that should commit the entity.</param>
  /// <returns>Create interactor for this entity.</returns>
  public override Interactor CreateCreateInteractor(Transaction transaction)
  {
    return new CreateInteractor(this, transaction);
  }

  /// <summary>
  /// Create an interactor for editing this entity.
  /// </summary>
  /// <returns>Edit interactor to edit this entity.</returns>
  public override Interactor CreateEditInteractor()
  {
    return new DefaultEditInteractor(this);
  }

  #endregion

  #region DxfHandledObject members

  /// <summary>
  /// Transforms the normal vector, elevation, default widths and thickness of
  /// this entity.
  /// </summary>
  /// <param name="matrix"><see cref="Matrix4D"/> based on which this instance is
  /// transformed.</param>
  /// <param name="undoGroup">The undo stack to which the undo operation is pushed,
  /// or <see langword="null"/> to ignore undo.</param>
  /// <param name="transform">On output, it contains the transformation relative
  /// to the new coordinate system of the entity.
  /// </param>
  internal void TransformWithUndo(
    Matrix4D matrix, CommandGroup undoGroup, out Matrix4D transform)
  {
    OriginalState original = new OriginalState();
    original.polyline = this;
    Matrix4D oldTransform = Transform;
    original.elevation = _elevation;
    original.zAxis = _zAxis;
    original.defaultStartWidth = _defaultStartWidth;
    original.defaultEndWidth = _defaultEndWidth;
    original.thickness = _thickness;

    // The order of these steps matters. Transform depends on _zAxis and _elevation, so
    // oldTransform had to be read before either changes. The new axis is still unnormalised here,
    // so its length carries the scale along the normal.
    _zAxis = matrix.Transform(_zAxis);
    // Thickness runs along the normal, so it scales by that length. A uniform scale of 2 turns a
    // thickness of 3 into 6.
    _thickness *= _zAxis.GetLength();
    _zAxis.Normalize();
    Matrix4D wcsTransform = DxfUtil.GetToWCSTransform(_zAxis);
    // This maps the old ECS origin into the new ECS. Its Z is the new elevation.
    Matrix4D transform2 = wcsTransform.GetInverse() * matrix * oldTransform;
    Point3D newPosition = transform2.Transform(Point3D.Zero);
    _elevation = newPosition.Z;
    // This uses Transform after _zAxis and _elevation were updated. The out transform is therefore
    // relative to the entity's new coordinate system.
    Matrix4D invTransform = Transform.GetInverse();
    transform = invTransform * matrix * oldTransform;
    // A width is measured as the length of a transformed X-direction vector. With a uniform scale
    // of 2, a width of 0.5 becomes 1.0.
    _defaultStartWidth = transform.Transform(new Vector2D(_defaultStartWidth, 0)).GetLength();
    _defaultEndWidth = transform.Transform(new Vector2D(_defaultEndWidth, 0)).GetLength();

    // Undo is recorded only when a group is passed. The command redoes with the new values and
    // undoes with the snapshot.
    if (undoGroup != null)
    {
      TransformedState transformed = new TransformedState();
      transformed.original = original;
      transformed.newElevation = _elevation;
      transformed.newZAxis = _zAxis;
      transformed.newStartWidth = _defaultStartWidth;
      transformed.newEndWidth = _defaultEndWidth;
      transformed.newThickness = _thickness;
      undoGroup.UndoStack.Push(new Command(this, transformed.RestoreTransformed, original.RestoreState));
    }
  }

  #endregion

  #region DxfPolylineBase, IDxfPolyline interface implemenation

  /// <summary>
  /// This overload returns plain 2D outlines, used for wireframe drawing.
  /// </summary>
  internal abstract void GetSegmentPolylines(
    DrawContext context,
    ILineTypeScaler lineTypeScaler,
    out IList<IList<Polyline2D>> bodies,
    out IList<IList<Polyline2D>> isBDividing,
    out IList<FlatShape4D> flatShapes,
    out bool hasHoles);

  /// <summary>
  /// This overload returns outlines with normals, used for surface drawing.
  /// </summary>
  internal abstract void GetSegmentPolylines(
    DrawContext context,
    ILineTypeScaler lineTypeScaler,
    out IList<IList<Polyline2D2N>> bodies,
    out IList<IList<Polyline2D2N>> isBDividing,
    out IList<FlatShape4D> flatShapes,
    out bool hasHoles);

  #endregion

  #region IClipBoundaryProvider Members

  /// <summary>
  /// Gets the clip boundary in WCS coordinates.
  /// </summary>
  /// <param name="graphicsConfig">The graphics config.</param>
  /// <returns>
  /// The boundary of the entity, if it has one; otherwise <see langword="null"/>.
  /// </returns>
  public abstract IList<Polygon2D> GetClipBoundary(GraphicsConfig graphicsConfig);

  #endregion

  #region other members

  /// <summary>
  /// Updates the bounds of the specified path shape and transforms its path.
  /// </summary>
  /// <param name="context">Drawing context.</param>
  /// <param name="toDeviceTransform">The transformation to apply.</param>
  /// <param name="shape">The path shape.</param>
  internal void UpdateBounds(
    DrawContext context, Matrix4D toDeviceTransform, PathShape shape)
  {
    // A flat polyline gets an oriented rectangle. With a thickness, the rectangle becomes a box
    // whose height runs along Z.
    if (_thickness == 0)
      shape.ShapeBounds = new OrientedRectangle3D(shape.Path.GetBounds2D(-.2), toDeviceTransform);
    else
    {
      Bounds2D bounds = shape.Path.GetBounds2D(-.2);
      Point3D minPt = toDeviceTransform.TransformTo3D(bounds.Min);
      Vector2D delta = bounds.Delta;
      Vector3D dirU = toDeviceTransform.TransformTo3D(delta.X * Vector2D.XAxis);
      Vector3D dirV = toDeviceTransform.TransformTo3D(delta.Y * Vector2D.YAxis);
      Vector3D dirW = Thickness * Vector3D.ZAxis;
      shape.ShapeBounds = new OrientedBox3D(minPt, dirU, dirV, dirW);
    }
    // The bounds are computed from the untransformed path, so the path must be transformed only
    // afterwards.
    shape.Path.Transform(toDeviceTransform);
  }

  /// <summary>
  /// Gets the normal vector of the plane of the polyline.
  /// </summary>
  /// <returns>Normal vector.</returns>
  internal override Vector3D GetZAxis()
  {
    return _zAxis;
  }

  internal override short GetTypeCode(DxfWriter2 writer)
  {
    return 15;
  }

  private void GetBodies(
    DrawContext context,
    IClippingTransformer transformer,
    out IList<IList<Polyline4D>> bodies,
    out IList<bool> isBDividing,
    out List<Polyline4D> extraBodies,
    out IList<IShape4D> flatShapes,
    out bool hasHoles)
  {
    IList<Polyline3D> polylines;
    IList<bool> dividing;
    IList<FlatShape4D> shapes;
    GetWcsPolylines(context, transformer.LineTypeScaler, out polylines, out dividing, out shapes, out hasHoles);
    // Holes are kept only when the normal is parallel to the world Z axis.
    hasHoles = hasHoles && ZAxis.X == 0 && ZAxis.Y == 0;
    bool extruded = Thickness != 0;
    List<IList<Polyline3D>> polylineSets = new List<IList<Polyline3D>>();
    List<IList<bool>> dividingSets = new List<IList<bool>>();
    List<Polyline3D> extrusionLines = new List<Polyline3D>();
    if (extruded)
    {
      // Extrusion yields two polyline sets from the same input. The dividing flags are added twice
      // so dividingSets stays aligned with polylineSets.
      DxfUtil.Extrude(polylines, Thickness, ZAxis, polylineSets, extrusionLines);
      dividingSets.Add(dividing);
      dividingSets.Add(dividing);
    }
    else
    {
      polylineSets.Add(polylines);
      dividingSets.Add(dividing);
    }
    bodies = new List<IList<Polyline4D>>(polylineSets.Count);
    isBDividing = new List<bool>(polylineSets.Count);
    int setIndex = 0;
    foreach (IList<Polyline3D> polylineSet in polylineSets)
    {
      IList<bool> setDividing = dividingSets[setIndex++];
      int i = 0;
      foreach (Polyline3D polyline in polylineSet)
      {
        bool isDividing = setDividing[i++];
        // One 3D polyline may yield several 4D polylines. bodies and isBDividing still get one
        // entry per 3D polyline, so they stay index-aligned.
        bodies.Add(DxfUtil.GetTransformedPolylines4D(polyline, isDividing, transformer));
        isBDividing.Add(isDividing);
      }
    }
    extraBodies = new List<Polyline4D>();
    foreach (Polyline3D line in extrusionLines)
      extraBodies.AddRange(DxfUtil.GetTransformedPolylines4D(line, hasHoles, transformer));
    if (shapes == null)
    {
      flatShapes = null;
      return;
    }
    flatShapes = new List<IShape4D>(shapes.Count);
    foreach (IShape4D shape in shapes)
      flatShapes.Add(shape);
  }

  private void GetWcsPolylines(
    DrawContext context,
    ILineTypeScaler lineTypeScaler,
    out IList<Polyline3D> polylines,
    out IList<bool> isBDividing,
    out IList<FlatShape4D> flatShapes,
    out bool hasHoles)
  {
    IList<IList<Polyline2D>> segments;
    IList<IList<Polyline2D>> dividingSegments;
    GetSegmentPolylines(context, lineTypeScaler, out segments, out dividingSegments, out flatShapes, out hasHoles);
    polylines = new List<Polyline3D>();
    isBDividing = new List<bool>();
    int count = segments.Count;
    Matrix4D transform = Transform;
    // Without dividing segments, every polyline is non-dividing. Otherwise dividingSegments needs
    // an entry for each segment group.
    if (dividingSegments == null || dividingSegments.Count == 0)
    {
      for (int i = 0; i < count; i++)
      {
        IList<Polyline2D> group = segments[i];
        for (int j = 0; j < group.Count; j++)
        {
          polylines.Add(DxfUtil.TransformPolylineTo3D(group[j], transform));
          isBDividing.Add(false);
        }
      }
      return;
    }
    for (int i = 0; i < count; i++)
    {
      IList<Polyline2D> group = segments[i];
      IList<Polyline2D> dividingGroup = dividingSegments[i];
      DxfUtil.GetDividedPolylines3D(group, dividingGroup, transform, polylines, isBDividing, true);
    }
  }

  #endregion
}
