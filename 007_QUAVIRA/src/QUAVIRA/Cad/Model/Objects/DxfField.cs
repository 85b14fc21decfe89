using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A field: text in a table cell or a text entity that is evaluated from its field code, with
	/// its cached value and the objects it refers to.
	/// </summary>
	public class DxfField : DxfObject
	{
		private string evaluatorId_;
		private string fieldCode_;
		private string formatString_;
		private FieldEvaluationOptionFlags evalutationOptionFlags_;
		private FilingOptionFlags filingOptionFlags_;
		private FieldStateFlags fieldStateFlags_;
		private EvaluationStatusFlags evaluationStatusFlags_ = EvaluationStatusFlags.NotEvaluated;
		private int evaluationErrorCode_;
		private string evaluationErrorMessage_;
		private string key_;
		private readonly DxfValue value_ = new DxfValue();
		private string valueString_ = string.Empty;
		private readonly ValueCollection values_ = new ValueCollection();
		private readonly List<DxfField> childFields_ = new List<DxfField>();
		private readonly List<DxfHandledObject> fieldObjects_ = new List<DxfHandledObject>();

		/// <summary>
		/// Initializes an empty field.
		/// </summary>
		public DxfField()
		{
		}

		/// <summary>
		/// Gets or sets the id of the evaluator (DXF group code 1).
		/// </summary>
		public string EvaluatorId
		{
			get { return evaluatorId_; }
			set { evaluatorId_ = value; }
		}

		/// <summary>
		/// Gets or sets the field code (DXF group codes 2 and 3).
		/// </summary>
		public string FieldCode
		{
			get { return fieldCode_; }
			set { fieldCode_ = value; }
		}

		/// <summary>
		/// Gets or sets the format string (DXF group code 4).
		/// </summary>
		public string FormatString
		{
			get { return formatString_; }
			set { formatString_ = value; }
		}

		/// <summary>
		/// Gets or sets when the field is evaluated (DXF group code 91).
		/// </summary>
		public FieldEvaluationOptionFlags EvalutationOptionFlags
		{
			get { return evalutationOptionFlags_; }
			set { evalutationOptionFlags_ = value; }
		}

		/// <summary>
		/// Gets or sets how the field is filed (DXF group code 92).
		/// </summary>
		public FilingOptionFlags FilingOptionFlags
		{
			get { return filingOptionFlags_; }
			set { filingOptionFlags_ = value; }
		}

		/// <summary>
		/// Gets or sets the state of the field (DXF group code 94).
		/// </summary>
		public FieldStateFlags FieldStateFlags
		{
			get { return fieldStateFlags_; }
			set { fieldStateFlags_ = value; }
		}

		/// <summary>
		/// Gets or sets the result of the last evaluation (DXF group code 95).
		/// </summary>
		public EvaluationStatusFlags EvaluationStatusFlags
		{
			get { return evaluationStatusFlags_; }
			set { evaluationStatusFlags_ = value; }
		}

		/// <summary>
		/// Gets or sets the error code of the last evaluation (DXF group code 96).
		/// </summary>
		public int EvaluationErrorCode
		{
			get { return evaluationErrorCode_; }
			set { evaluationErrorCode_ = value; }
		}

		/// <summary>
		/// Gets or sets the error message of the last evaluation (DXF group code 300).
		/// </summary>
		public string EvaluationErrorMessage
		{
			get { return evaluationErrorMessage_; }
			set { evaluationErrorMessage_ = value; }
		}

		/// <summary>
		/// Gets or sets the key of the field's own value (DXF group code 7).
		/// </summary>
		public string Key
		{
			get { return key_; }
			set { key_ = value; }
		}

		/// <summary>
		/// Gets the field's own value.
		/// </summary>
		public DxfValue Value
		{
			get { return value_; }
		}

		/// <summary>
		/// Gets or sets the evaluated text (DXF group codes 301 and 9).
		/// </summary>
		public string ValueString
		{
			get { return valueString_; }
			set { valueString_ = value; }
		}

		/// <summary>
		/// Gets the named values of the field (DXF group code 6), in their order.
		/// </summary>
		public ValueCollection Values
		{
			get { return values_; }
		}

		/// <summary>
		/// Gets the fields this field is made of.
		/// </summary>
		public List<DxfField> ChildFields
		{
			get { return childFields_; }
		}

		/// <summary>
		/// Gets the objects the field code refers to.
		/// </summary>
		public List<DxfHandledObject> FieldObjects
		{
			get { return fieldObjects_; }
		}

		/// <summary>Returns "FIELD".</summary>
		public override string ObjectType
		{
			get { return "FIELD"; }
		}

		/// <summary>Returns "AcDbField".</summary>
		public override string AcClass
		{
			get { return "AcDbField"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this object in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfField clone = (DxfField)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfField();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/>; the child fields are cloned, the objects
/// referred to resolved in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfField source = (DxfField)from;
			evaluatorId_ = source.evaluatorId_;
			fieldCode_ = source.fieldCode_;
			formatString_ = source.formatString_;
			evalutationOptionFlags_ = source.evalutationOptionFlags_;
			filingOptionFlags_ = source.filingOptionFlags_;
			fieldStateFlags_ = source.fieldStateFlags_;
			evaluationStatusFlags_ = source.evaluationStatusFlags_;
			evaluationErrorCode_ = source.evaluationErrorCode_;
			evaluationErrorMessage_ = source.evaluationErrorMessage_;
			key_ = source.key_;
			value_.CopyFromShallow( source.value_.Clone( cloneContext ) );
			valueString_ = source.valueString_;
			values_.Clear();
			foreach ( KeyValuePair<string, DxfValue> value in source.values_ )
				values_.Add( new KeyValuePair<string, DxfValue>( value.Key, value.Value.Clone( cloneContext ) ) );
			childFields_.Clear();
			foreach ( DxfField childField in source.childFields_ )
				childFields_.Add( (DxfField)cloneContext.Clone( childField ) );
			fieldObjects_.Clear();
			foreach ( DxfHandledObject fieldObject in source.fieldObjects_ )
			{
				DxfHandledObject clone = cloneContext.CloneReference( fieldObject );
				if ( clone != null )
					fieldObjects_.Add( clone );
			}
		}

		/// <summary>
		/// The named values of a field, in their order; a name may stand more than once.
		/// </summary>
		public class ValueCollection : List<KeyValuePair<string, DxfValue>>
		{
			/// <summary>
			/// Adds a value under the name.
			/// </summary>
			public void Add( string key, DxfValue value )
			{
				Add( new KeyValuePair<string, DxfValue>( key, value ) );
			}
		}
	}
}
