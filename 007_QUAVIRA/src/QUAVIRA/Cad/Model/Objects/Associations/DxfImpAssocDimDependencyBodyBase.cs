using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A dxf imp assoc dim dependency body base. </summary>

	public class DxfImpAssocDimDependencyBodyBase : DxfAssocDependencyBody
	{
		///<summary>   The acclass. </summary>
		internal new const string AcClassName = "AcDbImpAssocDimDependencyBodyBase";

		///<inheritdoc/>
		public override System.String AcClass
		{
			get { return "AcDbImpAssocDimDependencyBodyBase"; }
		}


		///<inheritdoc/>
		internal override void ReadDxfSections(DxfReader r, ObjectBuilder b)
		{
			// Same loop as the derived body: it runs to group code 0 and accepts only subclass
			// markers at each step.
			while (r.CurrentToken.GroupCode != 0)
			{
				if (r.CurrentToken.GroupCode == 100)
				{
					String subclassMarker = (String)r.CurrentToken.Value;
					switch (subclassMarker)
					{
						case DxfAssocDependencyBody.AcClassName:
							this.ReadAssocDependencyBodyData(r, b);
							break;
						case DxfImpAssocDimDependencyBodyBase.AcClassName:
							ReadImpAssocDimDependencyBodyBaseData(r, b);
							break;

						default:
							r.AdvanceToken();
							break;
					}
				}
				else
				{
					throw new DxfException(DxfStatus.InvalidDxfFile);
				}
			}
		}

		///<summary>   Reads the impassocdimdependencybodybase data. </summary>
		/// 
		/// <param name="r">    The DxfReader to process. </param>
		/// <param name="b">    The ObjectBuilder to process. </param>

		internal void ReadImpAssocDimDependencyBodyBaseData(DxfReader r, ObjectBuilder b)
		{
			r.ExpectString(AcClassName);
			// Reads group 90 then group 1 in that order; the writer emits them in the same order
			// so a round trip keeps them.
			this.unknown1 = r.ReadInt(90);
			this.unknown2 = r.ReadString(1);
			// Anything after these two groups in the section is discarded.
			r.AdvanceToken();
		}

		///<inheritdoc/>
		internal override void WriteDxfSections(DxfWriter w)
		{
			base.WriteDxfSections(w);
			w.WriteValue(100, AcClassName);
			w.WriteValue(90, this.unknown1);
			w.WriteValue(1, this.unknown2);
		}

		/// <summary>   Unknown value 1. </summary>
		private int unknown1 = 1;
		/// <summary>   Unknown value 2. </summary>
		private string unknown2 = string.Empty;
	}
}
