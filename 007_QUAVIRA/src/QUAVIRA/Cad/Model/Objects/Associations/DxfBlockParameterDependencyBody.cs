using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A dxf block parameter dependency body. </summary>

	public class DxfBlockParameterDependencyBody : DxfImpAssocDimDependencyBodyBase
	{
		///<summary>   The object type name. </summary>
		internal const string ObjectTypeName = "BLOCKPARAMDEPENDENCYBODY";

		///<summary>   The acclass. </summary>
		internal new const string AcClassName = "AcDbBlockParameterDependencyBody";

		/// <summary>   Unknown value. </summary>
		private int unknown;

		///<inheritdoc/>
		public override string ObjectType
		{
			get { return "BLOCKPARAMDEPENDENCYBODY"; }
		}

		///<inheritdoc/>
		public override System.String AcClass
		{
			get { return "AcDbBlockParameterDependencyBody"; }
		}

		///<inheritdoc/>
		internal override void ReadDxfSections(DxfReader r, ObjectBuilder b)
		{
			// Loops until group code 0, which starts the next object; every group in between must
			// belong to a subclass section opened by a 100 marker.
			while (r.CurrentToken.GroupCode != 0)
			{
				if (r.CurrentToken.GroupCode == 100)
				{
					String subclassMarker = (String)r.CurrentToken.Value;
					switch (subclassMarker)
					{
						// Base subclass sections are handled here too, so one override reads the
						// whole chain whichever order the markers come in.
						case DxfAssocDependencyBody.AcClassName:
							this.ReadAssocDependencyBodyData(r, b);
							break;
						case DxfImpAssocDimDependencyBodyBase.AcClassName:
							this.ReadImpAssocDimDependencyBodyBaseData(r, b);
							break;
						case DxfBlockParameterDependencyBody.AcClassName:
							ReadBlockParameterDependencyBodyData(r, b);
							break;
						// Unrecognised subclass sections are skipped instead of rejected, so extra
						// data does not stop the read.
						default:
							r.AdvanceToken();
							break;
					}
				}
				else
				{
					// A group other than 100 at this point means the previous section reader left
					// the stream in an unexpected place.
					throw new DxfException(DxfStatus.InvalidDxfFile);
				}
			}
		}

		///<summary>   Reads the blockparameterdependencybody data. </summary>
		/// 
		/// <param name="r">    The DxfReader to process. </param>
		/// <param name="b">    The ObjectBuilder to process. </param>

		internal void ReadBlockParameterDependencyBodyData(DxfReader r, ObjectBuilder b)
		{
			r.ExpectString(AcClassName);
			// Group 90 must come first after the marker; the rest of the section is skipped, so
			// further groups are dropped and not written back.
			this.unknown = r.ReadInt(90);
			r.AdvanceToken();
		}

		///<inheritdoc/>
		internal override void WriteDxfSections(DxfWriter w)
		{
			// Base sections are written first so the subclass markers come out from least to most
			// derived.
			base.WriteDxfSections(w);
			w.WriteValue(100, AcClassName);
			w.WriteValue(90, this.unknown);
		}
	}
}
