using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIRA.Math;
using QUAVIRA.OpenGL;
using QUAVIRA.OpenGL.Win;
using OpenGL = QUAVIRA.OpenGL.GL;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Drawing.OpenGL;

namespace DxfViewExample
{
    public class EntityEventArgs : EventArgs
    {
        public EntityEventArgs(DxfEntity entity)
        {
            this.entity = entity;
        }

        public DxfEntity Entity { get { return entity; } }

        private DxfEntity entity;
    }

    public class ViewControl : System.Windows.Forms.UserControl
    {
        // Display
        private Matrix4D modelTransform = Matrix4D.Identity;

        private Vector3D translation = Vector3D.Zero;
        private double scaleFactor = 1;

        public ViewControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // We create the OpenGL graphics class here, but we'll initialize it
            // when we get a WM_CREATE message.
            this.glGraphics = new GLGraphics3D();
            this.bounds = new Bounds3D();

            // Four segments is often more than sufficient for text.
            this.glGraphics.GraphicsConfig.NoOfTextBezierLineSegments = 4;
        }

        /// <summary>
        /// Provide access to the current model.
        /// </summary>
        public DxfModel Model
        {
            get
            {
                return this.model;
            }

            set
            {
                this.model = value;

                if (this.model != null)
                {
                    BoundsCalculator boundsCalc = new BoundsCalculator(this.bounds);

                    // Bounds are reset before accumulating, otherwise extents from a previous
                    // model would be kept.
                    this.bounds.Reset();
                    boundsCalc.GetBounds(this.model, Matrix4D.Identity);

                    // Before the handle exists there is no rendering context, and only the
                    // projection is computed here.
                    UpdateProjectionTransform();

                    if (this.IsHandleCreated && this.glGraphics != null)
                    {
                        SetupModelGraphics();
                    }

                    this.Invalidate();
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Initialize to GL graphics class to provide it with an OpenGL rendering
            // context.
            PixelFormatDescriptor pfd = PixelFormatDescriptor.RGBA;

            // Include an accumulator buffer.
            pfd.Flags |= PFD.Flags.DRAW_TO_WINDOW | PFD.Flags.DOUBLEBUFFER;
            // An accumulation buffer is requested even though nothing shown here uses it.
            pfd.AccumBits = 64;
            glGraphics.Initialize(RenderingContext.FromWindowHandle(this.Handle, pfd));

            SetupModelGraphics();
        }

        private void SetupModelGraphics()
        {
            if (this.model != null)
            {
                // OpenGL initialization.
                OpenGL.ClearColor(0, 0, 0, 0);
                OpenGL.ClearAccum(0, 0, 0, 0);

                OpenGL.Enable(Capability.DEPTH_TEST);
                OpenGL.DepthFunc(ComparisonFunction.LEQUAL);

                OpenGL.Disable(Capability.CULL_FACE);

                OpenGL.Enable(Capability.COLOR_MATERIAL);
                OpenGL.ColorMaterial(ColorMaterialFace.FRONT_AND_BACK, ColorMaterialParameter.AMBIENT_AND_DIFFUSE);
                OpenGL.LightModeli(LightModelParameter.LIGHT_MODEL_AMBIENT, true);

                OpenGL.Hint(HintTarget.PERSPECTIVE_CORRECTION_HINT, HintMode.NICEST);
                OpenGL.ShadeModel(ShadingModel.SMOOTH);

                SetModelViewTransform();

                OpenGL.LightModelfv(LightModelParameter.LIGHT_MODEL_AMBIENT, new float[] { 0.5f, 0.5f, 0.5f, 1.0f });
                OpenGL.LightModeli(LightModelParameter.LIGHT_MODEL_TWO_SIDE, true);

                OpenGL.Lightfv(LightName.LIGHT0, LightParameter.DIFFUSE, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
                OpenGL.Lightfv(LightName.LIGHT0, LightParameter.SPECULAR, new float[4]);

                // The light sits on +Z at one diagonal length, in eye coordinates because the
                // model-view matrix was loaded just before.
                Point3D pos = new Point3D(0, 0, this.bounds.Delta.GetLength());
                OpenGL.Lightfv(LightName.LIGHT0, LightParameter.POSITION,
                    new float[] { (float)pos.X, (float)pos.Y, (float)pos.Z, 1.0f });
                OpenGL.Enable(LightName.LIGHT0);

                OpenGL.Hint(HintTarget.PERSPECTIVE_CORRECTION_HINT, HintMode.NICEST);

                // Drawables are built only once the rendering context exists, so a model set
                // before the handle was created is drawn from here.
                this.glGraphics.CreateDrawables(this.model, Matrix4D.Identity);
                this.glGraphics.EndDrawableCreation();

                UpdateProjectionTransform();

                glGraphics.Resize(ClientSize.Width, ClientSize.Height);

                Invalidate();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (this.glGraphics != null)
            {
                // The GL resources are released together with the window handle they were created
                // for, and the field is set to null so OnResize skips them afterwards.
                this.glGraphics.Dispose();
                this.glGraphics = null;
            }

            base.OnHandleDestroyed(e);
        }

        private void SetModelViewTransform()
        {
            Matrix4D modelViewTransform = GetModelViewTransform();
            OpenGL.LoadMatrixd(ref modelViewTransform);
        }

        private Matrix4D GetModelViewTransform()
        {
            double cameraDistance, frontClip, backClip;
            return GetModelViewTransform(out cameraDistance, out frontClip, out backClip);
        }

        private Matrix4D GetModelViewTransform(out double cameraDistance, out double frontClip,
            out double backClip)
        {
            Vector3D delta = this.bounds.Delta;
            double maxDimension = delta.GetLength();

            // Place the camera at twice the maximum dimension of the displayed dataset. If you place
            // it closer, then some sides of the dataset may be outside the viewing frustum. You can
            // also make this value depend on the field of view parameter.
            cameraDistance = 2 * maxDimension;

            // Initially have the full depth of the dataset in view. You'll also want to adjust these values such
            // that you don't get frontclipping while navigating, or more specifically, after you've zoomed out
            // some.
            frontClip = 0.4 * cameraDistance;
            // Clip planes lie at 0.4 and 1.6 times the camera distance; with distance twice the
            // diagonal this keeps the whole bounds, which span one diagonal around the center,
            // inside the depth range.
            backClip = 1.6 * cameraDistance;

            OpenGL.MatrixMode(MatrixMode.MODELVIEW);
            // The bounds center is moved to the origin first, then pushed back along -Z by the
            // camera distance.
            Matrix4D modelViewTransform =
                Transformation4D.Translation(0, 0, -cameraDistance) *
                Transformation4D.Translation(-(Vector3D)this.bounds.Center);

            return modelViewTransform;
        }

        private Matrix4D UpdateProjectionTransform()
        {
            Matrix4D result = GetProjectionTransform();
            // The GL matrix can be loaded only when a context exists and has been made current.
            if (glGraphics.RenderingContext != null)
            {
                glGraphics.RenderingContext.MakeCurrent();
                OpenGL.MatrixMode(MatrixMode.PROJECTION);
                OpenGL.LoadMatrixd(ref result);
            }

            return result;
        }

        Matrix4D GetProjectionTransform()
        {
            // It looks bad if the width-height ratio is different. The shape is not preserved. As if you're looking
            // at the object under an angle. We want to show the whole scene always, and in case the scene's width-
            // height ratio is different from that of the client area, we need to add some border, either horizontally
            // or vertically. This gives the impression that we're looking perpendicular to the screen. 
            // 
            // We determine the width and height of the "window", where the window is centered at the origin and has
            // the size corresponding to the width/height ratio of the client area; then scaled such that the 
            // scene always fits.
            double cameraDistance, frontClip, backClip;
            Matrix4D modelViewTransform = GetModelViewTransform(out cameraDistance, out frontClip, out backClip);

            Vector3D delta = this.bounds.Delta;
            double maxDimension = delta.GetLength();

            double width = maxDimension, height = maxDimension;
            // The projection window starts as a square of the bounds diagonal and is widened on
            // one axis only, so its aspect ratio matches the client area; e.g. a 400x200 client
            // with diagonal 10 gives a 20x10 window.
            if (ClientSize.Width / (double)ClientSize.Height > width / height)
                width *= (ClientSize.Width / (double)ClientSize.Height) / (width / height);
            else
                height *= (width / height) / (ClientSize.Width / (double)ClientSize.Height);

            // Translation and scale act after the orthographic projection, in normalized device
            // space, so panning and zooming never alter the camera or clip planes.
            Matrix4D result =
                Transformation4D.Translation(translation) *
                Transformation4D.Scaling(scaleFactor, scaleFactor, 1) *
                Transformation4D.GetOrthographicProjectionTransform(
                -0.5 * width, 0.5 * width, -0.5 * height, 0.5 * height,
                frontClip, backClip);

            return result;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (this.glGraphics != null)
            {
                UpdateProjectionTransform();

                glGraphics.Resize(ClientSize.Width, ClientSize.Height);

                Invalidate();
            }
        }

        /// <summary>
        /// OpenGL paints every pixel, so erasing the background first would only cause flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Overriden to avoid unnecessary blanking only to have it painted over anyway.
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.glGraphics.Paint(ClientSize.Width, ClientSize.Height);
        }

        // Navigate
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.lastMouseLocation = e.Location;
            this.mouseClickLocation = e.Location;
            this.mouseDown = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (mouseDown)
            {
                // Bounded -1, -1 at the lower left and 1, 1 at the upper right.
                double width = ClientSize.Width, height = ClientSize.Height;
                int deltaX = e.X - lastMouseLocation.X;
                int deltaY = e.Y - lastMouseLocation.Y;
                // Pixels are converted to normalized device units, where the full client width
                // spans 2; e.g. a 100 pixel drag in a 400 pixel wide client moves 0.5. Y is
                // negated because screen Y grows downward.
                this.translation += new Vector3D(deltaX / width * 2, -1.0 * deltaY / height * 2, 0);
                UpdateProjectionTransform();

                Invalidate();
            }

            this.lastMouseLocation = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.mouseDown = false;
            double distanceFromZeroZ = 0;

            // A press and release at the same pixel counts as a click; any drag in between
            // suppresses selection.
            if (this.mouseClickLocation == e.Location)
            {
                // Mouse was clicked. Determine which entity it hits.
                // First convert the mouse location's x, y to a point that's between [-1, -1] and
                // [1, 1].
                double width = ClientSize.Width, height = ClientSize.Height;
                // The mapping makes the lower left corner (-1, -1) and the upper right (1, 1),
                // matching the space the combined transform projects into.
                Point2D normalizedPoint = new Point2D(e.X / width * 2 - 1, -1.0 * e.Y / height * 2 + 1);

                Matrix4D modelViewTransform = GetModelViewTransform();
                Matrix4D projectionTransform = GetProjectionTransform();

                // Picking uses the same model-view and projection matrices as drawing, so the hit
                // test matches what is shown on screen.
                IList<IList<DxfEntity>> closestEntities = EntitySelector.GetClosestEntities(
                    this.model, GraphicsConfig.BlackBackground,
                    projectionTransform * modelViewTransform,
                    normalizedPoint, ref distanceFromZeroZ);

                if (closestEntities.Count > 0)
                {
                    // Report the first of the closest entities.
                    DxfEntity selectedEntity = closestEntities[0][0];
                    OnEntitySelected(new EntityEventArgs(selectedEntity));
                }
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            Matrix4D projectionTransform = GetProjectionTransform();

            // Scale up and scale down using fixed factors. This way zooming in, then out,
            // gives the same result. 
            int sign = Math.Sign(e.Delta);
            // A zero wheel delta leaves the scale unchanged.
            if (sign > 0)
            {
                // Zoom steps are a fixed factor of 1.1, so one step in and one step out return to
                // the same scale.
                scaleFactor *= 1.1;
            }
            else if (sign < 0)
            {
                scaleFactor /= 1.1;
            }

            double width = ClientSize.Width, height = ClientSize.Height;
            Point3D invPoint = new Point3D(e.X / width * 2.0 - 1, -1.0 * e.Y / height * 2.0 + 1, 0);

            // The model point under the cursor is found with the old projection and mapped back
            // with the new one; the difference shifts the translation so that point stays under
            // the cursor while zooming.
            Point3D point = projectionTransform.GetInverse().Transform(invPoint);
            Matrix4D modifiedProjection = GetProjectionTransform();
            var newPoint = modifiedProjection.Transform(point);
            translation += invPoint - newPoint;

            UpdateProjectionTransform();

            Invalidate();
        }

        public event EventHandler<EntityEventArgs> EntitySelected;

        protected virtual void OnEntitySelected(EntityEventArgs e)
        {
            // The handler is invoked only when something is subscribed.
            if (this.EntitySelected != null)
                this.EntitySelected(this, e);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "ViewControl";
            this.ResumeLayout(false);

        }
        #endregion

        private DxfModel model;
        private GLGraphics3D glGraphics;
        private Bounds3D bounds;

        // mouse handling
        private Point lastMouseLocation;

        private Point mouseClickLocation;
        private bool mouseDown;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
    }
}
