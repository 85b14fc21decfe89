/*
 * Models a section entity: a named cutting plane with state and flag values, a vertical direction,
 * top and bottom heights, an indicator colour and transparency, two point lists, and an owned
 * section-settings object. The same fields travel four ways: DXF tags are read through ReadDxf,
 * ReadSectionSubclass and ReadSectionGroup, DXF is written by WriteDxf, and DWG uses ReadDwg and
 * WriteDwg, whose read and write orders must stay mirrored. The settings object is held as a
 * DxfObjectReference, so loaders can fill it in by handle once it resolves. Cloning, deep
 * traversal and reference collection all carry that settings object along with the entity.
 */
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public class DxfSection : DxfEntity
	{
		private SectionState sectionState = SectionState.Plane;
		private SectionFlags sectionFlags = SectionFlags.IsLiveSectionEnabled | SectionFlags.ViewDirectionInverted;
		private string name = string.Empty;
		private Vector3D verticalDirection = Vector3D.ZAxis;
		private double topHeight;
		private double bottomHeight;
		private short indicatorTransparency = 70;
		private Color indicatorColor = QUAVIRA.Cad.Model.Color.CreateFromColorIndex((short)9);
		/// <summary>
		/// The two point lists are exposed only through getters, so callers and readers change them
		/// in place; the list instances themselves are never replaced.
		/// </summary>
		private System.Collections.Generic.List<Point3D> vertices = new System.Collections.Generic.List<Point3D>();
		private System.Collections.Generic.List<Point3D> backLineVertices = new System.Collections.Generic.List<Point3D>();
		/// <summary>
		/// Holding a reference rather than the object lets the DXF and DWG readers store it later,
		/// in the resolution callbacks.
		/// </summary>
		private DxfObjectReference sectionSettingsReference = DxfObjectReference.Null;

		public DxfSection()
		{
		}

		public SectionState SectionState
		{
			get => this.sectionState;
			set => this.sectionState = value;
		}

		public SectionFlags SectionFlags
		{
			get => this.sectionFlags;
			set => this.sectionFlags = value;
		}

		public string Name
		{
			get => this.name;
			set => this.name = value;
		}

		public Vector3D VerticalDirection
		{
			get => this.verticalDirection;
			set => this.verticalDirection = value;
		}

		public double TopHeight
		{
			get => this.topHeight;
			set => this.topHeight = value;
		}

		public double BottomHeight
		{
			get => this.bottomHeight;
			set => this.bottomHeight = value;
		}

		public short IndicatorTransparency
		{
			get => this.indicatorTransparency;
			set => this.indicatorTransparency = value;
		}

		public Color IndicatorColor
		{
			get => this.indicatorColor;
			set => this.indicatorColor = value;
		}

		public System.Collections.Generic.List<Point3D> Vertices
		{
			get => this.vertices;
		}

		public System.Collections.Generic.List<Point3D> BackLineVertices
		{
			get => this.backLineVertices;
		}

		/// <summary>
		/// Gets or sets the section settings.
		/// </summary>
		/// <value>
		/// The section settings.
		/// </value>
		public QUAVIRA.Cad.Model.Objects.DxfSectionSettings SectionSettings
		{
			get
			{
				// The stored reference's value is cast back to the settings type on every read.
				return (QUAVIRA.Cad.Model.Objects.DxfSectionSettings)this.sectionSettingsReference.Value;
			}
			
			// The assigned object is wrapped by DxfObjectReference.GetReference before it is kept.
			set { this.sectionSettingsReference = DxfObjectReference.GetReference(value); }
		}

		public override string EntityType
		{
			get { return "SECTION"; }
		}

		public override string AcClass
		{
			get { return "AcDbSection"; }
		}

		public override void Accept(IEntityVisitor visitor)
		{
			visitor.Visit(this);
		}

		protected internal override void ExecuteDeepHelper(System.Action<IGraphNode> action,
			ExecutionContext context)
		{
			// Walks the base graph first, then continues into the owned settings object so deep
			// actions reach it too.
			base.ExecuteDeepHelper(action, context);
			if (SectionSettings != null)
				SectionSettings.ExecuteDeep(action, context);
		}

		internal override void CollectReferences(QUAVIRA.Cad.IO.DxfWriter2 a)
		{
			base.CollectReferences(a);
			// Settings objects are collected along with the entity so they receive handles when
			// the model is written.
			if (SectionSettings != null)
				SectionSettings.CollectReferences(a);
		}

		public override void DrawInternal(QUAVIRA.Cad.Drawing.DrawContext.Wireframe context,
			QUAVIRA.Cad.Drawing.IWireframeGraphicsFactory graphicsFactory)
		{
		}

		public override void
			DrawInternal(QUAVIRA.Cad.Drawing.DrawContext.Wireframe context,
				QUAVIRA.Cad.Drawing.IWireframeGraphicsFactory2 graphicsFactory)
		{
		}

		public override IGraphCloneable Clone(CloneContext cloneContext)
		{
			DxfSection clone = new DxfSection();
			// All copying lives in CopyFrom, so Clone only supplies a fresh instance of the right
			// type.
			clone.CopyFrom(this, cloneContext);
			return clone;
		}

		public override void CopyFrom(DxfHandledObject from, CloneContext cloneContext)
		{
			base.CopyFrom(from, cloneContext);
			// The cast assumes the source is a DxfSection; any other type throws
			// InvalidCastException.
			DxfSection from_section = (DxfSection)from;
			this.SectionState = from_section.SectionState;
			this.SectionFlags = from_section.SectionFlags;
			this.Name = from_section.Name;
			this.VerticalDirection = from_section.VerticalDirection;
			this.TopHeight = from_section.TopHeight;
			this.BottomHeight = from_section.BottomHeight;
			this.IndicatorTransparency = from_section.IndicatorTransparency;
			this.IndicatorColor = from_section.IndicatorColor;
			// The lists are cleared and refilled rather than assigned, so the clone keeps its own
			// list instances and never shares them with the source.
			this.Vertices.Clear();
			this.Vertices.AddRange(from_section.Vertices);
			this.BackLineVertices.Clear();
			this.BackLineVertices.AddRange(from_section.BackLineVertices);
			if (from_section.SectionSettings == null)
			{
				this.SectionSettings = null;
			}
			else
			{
				// The settings object is cloned through the same cloneContext instead of being
				// shared, so each section ends up owning its own copy.
				this.SectionSettings =
					((QUAVIRA.Cad.Model.Objects.DxfSectionSettings)from_section.SectionSettings.Clone(
						cloneContext));
			}
		}

		internal override bool IsAvailableIn(DxfModel a)
		{
			// The entity counts as available only when the numeric value of the header's
			// AcadVersion is at least 21.
			return (short)a.Header.AcadVersion >= (short)21;
		}

		internal override DxfClass GetOrCreateClass(DxfModel a)
		{
			// An existing class registered under the DXF name SECTION is reused; a new one is
			// added only when that lookup returns null.
			return a.Classes.GetClassWithDxfName("SECTION")
			       ?? a.Classes.AddClass("ACDBSECTION", "SECTION",
				       DwgVersion.Dwg1021Beta, 0,
				       ProxyFlags.EraseAllowed | ProxyFlags.DisablesProxyWarningDialog);
		}

		internal override void ReadDxf(QUAVIRA.Cad.IO.DxfReader a,
			QUAVIRA.Cad.IO.Builders.HandledObjectBuilder b)
		{
			// Reads tags until group code 0, which begins the next record; group 100 subclass
			// markers choose the parser for the tags that follow.
			while (a.CurrentToken.GroupCode != 0)
			{
				if (a.CurrentToken.GroupCode == 100)
				{
					switch ((string)a.CurrentToken.Value)
					{
						case "AcDbSection":
							ReadSectionSubclass(a, b);

							break;
						case "AcDbEntity":
							a.ReadSubEntity((QUAVIRA.Cad.IO.Builders.EntityBuilder)b);

							break;
						default:
							a.AdvanceToken();

							break;
					}
				}
				else if (!ReadCommonGroup(a, b))
				{
					// Tags that neither the subclass readers nor ReadCommonGroup recognise are
					// skipped, so unknown data cannot stall the loop.
					a.AdvanceToken();
				}
			}
		}

		private void ReadSectionSubclass(QUAVIRA.Cad.IO.DxfReader a, QUAVIRA.Cad.IO.Builders.HandledObjectBuilder b)
		{
			a.ExpectString(this.AcClass);
			a.AdvanceToken();
			// Consumes groups until TryMatchString reports a match; any group ReadSectionGroup
			// rejects is skipped.
			while (!a.TryMatchString(this.AcClass))
			{
				if (!ReadSectionGroup(a, b))
				{
					a.AdvanceToken();
				}
			}
		}

		private bool ReadSectionGroup(QUAVIRA.Cad.IO.DxfReader a, QUAVIRA.Cad.IO.Builders.HandledObjectBuilder b)
		{
			// Returns true once a group has been consumed and the token advanced; in the default
			// case the result of ReadCommonGroup is passed back, and the caller skips the token
			// when that result is false.
			switch (a.CurrentToken.GroupCode)
			{
				case 90:
					SectionState = (SectionState)((int)a.CurrentToken.Value);

					break;
				case 91:
					SectionFlags = (SectionFlags)((int)a.CurrentToken.Value);

					break;
				case 1:
					this.Name = (string)a.CurrentToken.Value;

					break;
				case 10:
					// The components are written straight into the field, so the direction is
					// built one group at a time.
					verticalDirection.X = (double)a.CurrentToken.Value;

					break;
				case 20:
					verticalDirection.Y = (double)a.CurrentToken.Value;

					break;
				case 30:
					verticalDirection.Z = (double)a.CurrentToken.Value;

					break;
				case 40:
					topHeight = (double)a.CurrentToken.Value;

					break;
				case 41:
					bottomHeight = (double)a.CurrentToken.Value;

					break;
				case 70:
					IndicatorTransparency = (short)a.CurrentToken.Value;

					break;
				case 62:
					// Both 62 and 420 set the same property, so whichever comes later in the
					// stream wins.
					IndicatorColor = QUAVIRA.Cad.Model.Color.CreateFromColorIndex((short)a.CurrentToken.Value);

					break;
				case 420:
					int rgb = (int)a.CurrentToken.Value;
					IndicatorColor = QUAVIRA.Cad.Model.Color.CreateFromRgb(rgb);

					break;
				case 11:
					// An 11 group starts a new point holding only X; the following 21 and 31
					// groups fill Y and Z of the most recently added point. For example, 11=1,
					// 21=2, 31=3 yields (1,2,3).
					Vertices.Add(new Point3D((double)a.CurrentToken.Value, 0, 0));

					break;
				case 21:
					a.ExpectGroupCode((short)11);
					// The last element is read, changed and stored back into the list; with an
					// empty list this index would be -1.
					QUAVIRA.Math.Point3D v1 = Vertices[Vertices.Count - 1];
					v1.Y = (double)a.CurrentToken.Value;
					Vertices[Vertices.Count - 1] = v1;

					break;
				case 31:
					a.ExpectGroupCode((short)21);
					QUAVIRA.Math.Point3D v2 = Vertices[Vertices.Count - 1];
					v2.Z = (double)a.CurrentToken.Value;
					Vertices[Vertices.Count - 1] = v2;

					break;
				case 12:
					this.BackLineVertices.Add(new Point3D((double)a.CurrentToken.Value, 0, 0));

					break;
				case 22:
					a.ExpectGroupCode((short)12);
					QUAVIRA.Math.Point3D v3 = BackLineVertices[BackLineVertices.Count - 1];
					v3.Y = (double)a.CurrentToken.Value;
					BackLineVertices[BackLineVertices.Count - 1] = v3;

					break;
				case 32:
					a.ExpectGroupCode((short)22);
					QUAVIRA.Math.Point3D v4 = BackLineVertices[BackLineVertices.Count - 1];
					v4.Z = (double)a.CurrentToken.Value;
					BackLineVertices[BackLineVertices.Count - 1] = v4;

					break;
				case 360:
					// Only the handle is known here; the settings object is stored later by
					// OnDxfSectionSettingsResolved, once the builder resolves the handle.
					a.Builder.AddReferenceResolution((ulong)a.CurrentToken.Value, OnDxfSectionSettingsResolved);

					break;
				default:
					return ReadCommonGroup(a, b);
				case 92:
				// The count groups are ignored on reading; each list's length comes from how many
				// 11 or 12 groups arrive.
				case 93:
					break;
			}

			a.AdvanceToken();
			return true;
		}

		private void OnDxfSectionSettingsResolved(DxfObjectReference a)
		{
			this.sectionSettingsReference = a;
		}

		internal override void WriteDxf(QUAVIRA.Cad.IO.DxfWriter a)
		{
			base.WriteDxf(a);
			// Tags are written in the order ReadSectionGroup expects, with each list preceded by
			// its count (92 or 93).
			a.WriteValue(100, this.AcClass);
			a.WriteValue(90, (int)this.SectionState);
			a.WriteValue(91, (int)this.SectionFlags);
			a.WriteValue(1, this.Name);
			a.WriteVector3D(10, this.VerticalDirection);
			a.WriteValue(40, this.TopHeight);
			a.WriteValue(41, this.BottomHeight);
			a.WriteValue(70, this.IndicatorTransparency);
			a.WriteColor(62, this.IndicatorColor);
			a.WriteValue(92, this.Vertices.Count);
			foreach (Point3D vertex in this.Vertices)
			{
				a.WritePoint3D(11, vertex);
			}

			a.WriteValue(93, this.BackLineVertices.Count);
			foreach (Point3D back_line_vertex in this.BackLineVertices)
			{
				a.WritePoint3D(12, back_line_vertex);
			}

			if (this.SectionSettings != null)
			{
				a.WriteValue(360, this.SectionSettings.Handle);
				// Writes the owning handle, then queues the settings object so it is written to
				// the file too.
				a.QueueObject(this.SectionSettings);
			}
		}

		internal override void ReadDwg(QUAVIRA.Cad.IO.Dwg.DwgEntityReader a,
			QUAVIRA.Cad.IO.Builders.HandledObjectBuilder b)
		{
			base.ReadDwg(a, b);
			// Fields are read in exactly the order WriteDwg writes them; any change must be made
			// on both sides.
			QUAVIRA.Cad.IO.Dwg.DwgBitReader reader = a.CurrentStream;
			this.SectionState = (SectionState)reader.ReadBitLong();
			this.SectionFlags = (SectionFlags)reader.ReadBitLong();
			this.Name = reader.ReadString();
			this.VerticalDirection = reader.ReadVector3D();
			TopHeight = reader.ReadDouble();
			BottomHeight = reader.ReadDouble();
			IndicatorTransparency = reader.ReadBitShort();
			IndicatorColor = reader.ReadColor();
			int num_vertices = reader.ReadBitLong();
			for (int i = 0; i < num_vertices; i++)
			{
				// Points are appended to whatever the lists already hold, so callers expect them
				// to start empty.
				Vertices.Add(reader.ReadPoint3D());
			}

			int num_back_line_vertices = reader.ReadBitLong();
			for (int i = 0; i < num_back_line_vertices; i++)
			{
				this.BackLineVertices.Add(reader.ReadPoint3D());
			}

			// The handle is read as a hard-owner reference (true), and the settings object is
			// stored once the context resolves it.
			a.Context.AddReferenceResolution(reader.ReadHandleReference(true), OnDwgSectionSettingsResolved);
		}

		private void OnDwgSectionSettingsResolved(DxfObjectReference a)
		{
			this.sectionSettingsReference = a;
		}

		internal override void WriteDwg(QUAVIRA.Cad.IO.Dwg.DwgEntityWriter a,
			bool b)
		{
			base.WriteDwg(a, b);
			QUAVIRA.Cad.IO.Dwg.DwgBitWriter writer = a.RecordWriter;
			writer.WriteBitLong((int)SectionState);
			writer.WriteBitLong((int)SectionFlags);
			writer.WriteString(Name);
			writer.WriteVector3D(VerticalDirection);
			writer.WriteBitDouble(TopHeight);
			writer.WriteBitDouble(BottomHeight);
			writer.WriteBitShort(IndicatorTransparency);
			writer.WriteColor(IndicatorColor);
			writer.WriteBitLong(Vertices.Count);
			foreach (QUAVIRA.Math.Point3D vertex in Vertices)
			{
				writer.WriteBitPoint3D(vertex);
			}

			writer.WriteBitLong(BackLineVertices.Count);
			foreach (QUAVIRA.Math.Point3D back_line_vertex in BackLineVertices)
			{
				writer.WriteBitPoint3D(back_line_vertex);
			}

			// The settings object is written as a hard-ownership reference and queued, matching
			// the owner reference that ReadDwg expects.
			writer.WriteHardOwnershipReference(SectionSettings);
			a.EnqueueObject(SectionSettings);
		}
	}
}
