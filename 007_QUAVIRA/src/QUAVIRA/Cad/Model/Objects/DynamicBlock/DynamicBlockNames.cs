namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	public partial class DxfBlockAlignedConstraintParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKALIGNEDCONSTRAINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockAlignedConstraintParameter";
	}

	public partial class DxfBlockAlignmentGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKALIGNMENTGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockAlignmentGrip";
	}

	public partial class DxfBlockAlignmentParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKALIGNMENTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockAlignmentParameter";
	}

	public partial class DxfBlockAngularConstraintParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKANGULARCONSTRAINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockAngularConstraintParameter";
	}

	public partial class DxfBlockArrayAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKARRAYACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockArrayAction";
	}

	public partial class DxfBlockBasePointAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKBASEPOINTACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockBasePointAction";
	}

	public partial class DxfBlockBasePointParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKBASEPOINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockBasePointParameter";
	}

	public partial class DxfBlockDiametricConstraintParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKDIAMETRICCONSTRAINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockDiametricConstraintParameter";
	}

	public partial class DxfBlockFlipAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKFLIPACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockFlipAction";
	}

	public partial class DxfBlockFlipGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKFLIPGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockFlipGrip";
	}

	public partial class DxfBlockFlipParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKFLIPPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockFlipParameter";
	}

	public partial class DxfBlockGripExpression
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKGRIPLOCATIONCOMPONENT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockGripExpr";
	}

	public partial class DxfBlockHorizontalConstraintParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKHORIZONTALCONSTRAINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockHorizontalConstraintParameter";
	}

	public partial class DxfBlockLinearConstraintParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKLINEARCONSTRAINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockLinearConstraintParameter";
	}

	public partial class DxfBlockLinearGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKLINEARGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockLinearGrip";
	}

	public partial class DxfBlockLinearParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKLINEARPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockLinearParameter";
	}

	public partial class DxfBlockLookUpParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKLOOKUPPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockLookUpParameter";
	}

	public partial class DxfBlockLookupAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKLOOKUPACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockLookupAction";
	}

	public partial class DxfBlockLookupGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKLOOKUPGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockLookupGrip";
	}

	public partial class DxfBlockMoveAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKMOVEACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockMoveAction";
	}

	public partial class DxfBlockPointParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKPOINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockPointParameter";
	}

	public partial class DxfBlockPolarGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKPOLARGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockPolarGrip";
	}

	public partial class DxfBlockPolarParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKPOLARPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockPolarParameter";
	}

	public partial class DxfBlockPolarStretchAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKPOLARSTRETCHACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockPolarStretchAction";
	}

	public partial class DxfBlockPropertiesTable
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKPROPERTIESTABLE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockPropertiesTable";
	}

	public partial class DxfBlockPropertiesTableGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKPROPERTIESTABLEGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockPropertiesTableGrip";
	}

	public partial class DxfBlockPurgePreventer
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_DYNAMICBLOCKPURGEPREVENTER_VERSION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbDynamicBlockPurgePreventer";
	}

	public partial class DxfBlockRadialConstraintParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKRADIALCONSTRAINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockRadialConstraintParameter";
	}

	public partial class DxfBlockRepresentationData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_BLOCKREPRESENTATION_DATA";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockRepresentationData";
	}

	public partial class DxfBlockRotateAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKROTATEACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockRotateAction";
	}

	public partial class DxfBlockRotationGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKROTATIONGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockRotationGrip";
	}

	public partial class DxfBlockRotationParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKROTATIONPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockRotationParameter";
	}

	public partial class DxfBlockScaleAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKSCALEACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockScaleAction";
	}

	public partial class DxfBlockStretchAction
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKSTRETCHACTION";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockStretchAction";
	}

	public partial class DxfBlockUserParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKUSERPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockUserParameter";
	}

	public partial class DxfBlockVerticalConstraintParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKVERTICALCONSTRAINTPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockVerticalConstraintParameter";
	}

	public partial class DxfBlockVisibilityGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKVISIBILITYGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockVisibilityGrip";
	}

	public partial class DxfBlockVisibilityParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKVISIBILITYPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockVisibilityParameter";
	}

	public partial class DxfBlockXYGrip
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKXYGRIP";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockXYGrip";
	}

	public partial class DxfBlockXYParameter
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "BLOCKXYPARAMETER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbBlockXYParameter";
	}

	public partial class DxfDynamicBlockProxyNode
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACAD_DYNAMICBLOCKPROXYNODE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbDynamicBlockProxyNode";
	}

	public partial class DxfEvalGraph
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACAD_EVALUATION_GRAPH";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbEvalGraph";
	}
}
