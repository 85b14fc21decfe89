using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// One value of an xrecord: a DXF group code and the value of the type the code stands for
	/// (a handled object for the handle codes).
	/// </summary>
	public class DxfXRecordValue
	{
		private short code_;
		private object value_;

		/// <summary>
		/// Initializes a value with its group code.
		/// </summary>
		public DxfXRecordValue( short code, object value )
		{
			code_ = code;
			value_ = value;
		}

		/// <summary>
		/// Gets or sets the group code.
		/// </summary>
		public short Code
		{
			get { return code_; }
			set { code_ = value; }
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public object Value
		{
			get { return value_; }
			set { value_ = value; }
		}

		/// <summary>
		/// Returns the value as the groups of a DXF file: a point gives three groups (code, code +
		/// 10, code + 20), a handled object its handle.
		/// </summary>
		internal IEnumerable<GroupValue> ToGroupValues()
		{
			if ( value_ is Point3D )
			{
				Point3D point = (Point3D)value_;
				return new[] { new GroupValue( code_, point.X ), new GroupValue( code_ + 10, point.Y ), new GroupValue( code_ + 20, point.Z ) };
			}
			DxfHandledObject handledObject = value_ as DxfHandledObject;
			return new[] { new GroupValue( code_, handledObject != null ? handledObject.Handle : value_ ) };
		}

		/// <summary>
		/// Returns a copy; a handled object value is resolved in the target model.
		/// </summary>
		public DxfXRecordValue Clone( CloneContext cloneContext )
		{
			DxfHandledObject handledObject = value_ as DxfHandledObject;
			return new DxfXRecordValue( code_, handledObject != null ? cloneContext.CloneReference( handledObject ) : value_ );
		}

		/// <summary>
		/// Returns the code and the value.
		/// </summary>
		public override string ToString()
		{
			return code_ + ": " + value_;
		}
	}
}
