using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The extended data (XDATA) that one registered application attaches to a handled object:
	/// the application id and a list of typed values (DXF group codes 1000 to 1071).
	/// </summary>
	public class DxfExtendedData
	{
		private DxfAppId appId_;
		private ValueCollection values_;

		/// <summary>
		/// Initializes empty extended data of the given application.
		/// </summary>
		public DxfExtendedData( DxfAppId appId )
			: this( appId, new ValueCollection() )
		{
		}

		/// <summary>
		/// Initializes extended data of the given application with the given values.
		/// </summary>
		public DxfExtendedData( DxfAppId appId, ValueCollection values )
		{
			appId_ = appId;
			values_ = values ?? new ValueCollection();
		}

		/// <summary>
		/// Gets or sets the registered application this data belongs to.
		/// </summary>
		public DxfAppId AppId
		{
			get { return appId_; }
			set { appId_ = value; }
		}

		/// <summary>
		/// Gets the values, in their order in the file.
		/// </summary>
		public ValueCollection Values
		{
			get { return values_; }
		}

		/// <summary>
		/// Returns a deep copy; the application id is resolved in the target model.
		/// </summary>
		public DxfExtendedData Clone( CloneContext cloneContext )
		{
			return new DxfExtendedData( CloneResolver.ResolveAppId( cloneContext, appId_ ), (ValueCollection)values_.Clone( cloneContext ) );
		}

		/// <summary>
		/// A list of values; as a value itself it stands for the values between an opening and a
		/// closing bracket (group code 1002).
		/// </summary>
		public class ValueCollection : IExtendedDataValue, IEnumerable<IExtendedDataValue>
		{
			private readonly List<IExtendedDataValue> values_ = new List<IExtendedDataValue>();

			/// <summary>Gets or sets the value at the given index.</summary>
			public IExtendedDataValue this[int index]
			{
				get { return values_[index]; }
				set { values_[index] = value; }
			}

			/// <summary>Gets the number of values.</summary>
			public int Count
			{
				get { return values_.Count; }
			}

			/// <summary>Returns this list.</summary>
			public object ValueObject
			{
				get { return this; }
			}

			/// <summary>Adds a value at the end.</summary>
			public void Add( IExtendedDataValue value )
			{
				values_.Add( value );
			}

			/// <summary>Removes all values.</summary>
			public void Clear()
			{
				values_.Clear();
			}

			/// <summary>
			/// Moves the values from <paramref name="position"/> on into <paramref name="target"/>
			/// until the bracket that closes the list, turning each bracketed run into a nested
			/// list. The brackets themselves are not moved; <paramref name="position"/> ends after
			/// the closing bracket, or at the end.
			/// </summary>
			public void MoveBalancedValueSubsetTo( ValueCollection target, ref int position )
			{
				while ( position < values_.Count )
				{
					IExtendedDataValue value = values_[position++];
					Bracket bracket = value as Bracket;
					if ( bracket == null )
					{
						target.Add( value );
					}
					else if ( bracket.IsClosingBracket )
					{
						return;
					}
					else
					{
						ValueCollection nested = new ValueCollection();
						MoveBalancedValueSubsetTo( nested, ref position );
						target.Add( nested );
					}
				}
			}

			/// <summary>
			/// Reads the values of one application from a DXF file. The reader stands on the 1001
			/// group of the application name; it is left on the first group that is no value of
			/// it. Handles (1005) are resolved through <paramref name="builder"/> once the whole
			/// file is read.
			/// </summary>
			internal static ValueCollection Read( HandledObjectBuilder builder, DxfReader reader )
			{
				Stack<ValueCollection> open = new Stack<ValueCollection>();
				ValueCollection result = new ValueCollection();
				ValueCollection current = result;
				reader.AdvanceToken();
				while ( reader.CurrentToken.GroupCode > 1001 && reader.CurrentToken.GroupCode <= 1071 )
				{
					int code = reader.CurrentToken.GroupCode;
					object raw = reader.CurrentToken.Value;
					switch ( code )
					{
						case 1000:
							current.Add( new String( (string)raw ) );
							break;
						case 1002:
							if ( (string)raw == "}" && open.Count > 0 )
							{
								current = open.Pop();
							}
							else if ( (string)raw != "}" )
							{
								ValueCollection nested = new ValueCollection();
								current.Add( nested );
								open.Push( current );
								current = nested;
							}
							break;
						case 1003:
						{
							LayerReference layerReference = new LayerReference();
							DxfLayer layer;
							if ( reader.Model.Layers.TryGetValue( (string)raw, out layer ) )
							{
								layerReference.Value = layer;
							}
							current.Add( layerReference );
							break;
						}
						case 1004:
							current.Add( new BinaryData( (byte[])raw ) );
							break;
						case 1005:
						{
							DatabaseHandle databaseHandle = new DatabaseHandle();
							DatabaseHandleReference handleReference = new DatabaseHandleReference( databaseHandle );
							handleReference.TargetHandle = Convert.ToUInt64( raw, CultureInfo.InvariantCulture );
							builder.Children.Add( handleReference );
							current.Add( databaseHandle );
							break;
						}
						case 1010:
						case 1011:
						case 1012:
						case 1013:
						{
							// The X, Y and Z come as three groups: 10x0, 10x1+10 and 10x2+20.
							double x = Convert.ToDouble( raw, CultureInfo.InvariantCulture );
							double y = 0;
							double z = 0;
							reader.AdvanceToken();
							if ( reader.CurrentToken.GroupCode == code + 10 )
							{
								y = Convert.ToDouble( reader.CurrentToken.Value, CultureInfo.InvariantCulture );
								reader.AdvanceToken();
								if ( reader.CurrentToken.GroupCode == code + 20 )
								{
									z = Convert.ToDouble( reader.CurrentToken.Value, CultureInfo.InvariantCulture );
									reader.AdvanceToken();
								}
							}
							current.Add( CreatePoint( code, x, y, z ) );
							continue;
						}
						case 1040:
							current.Add( new Double( Convert.ToDouble( raw, CultureInfo.InvariantCulture ) ) );
							break;
						case 1041:
							current.Add( new Distance( Convert.ToDouble( raw, CultureInfo.InvariantCulture ) ) );
							break;
						case 1042:
							current.Add( new ScaleFactor( Convert.ToDouble( raw, CultureInfo.InvariantCulture ) ) );
							break;
						case 1070:
							current.Add( new Int16( Convert.ToInt16( raw, CultureInfo.InvariantCulture ) ) );
							break;
						case 1071:
							current.Add( new Int32( Convert.ToInt32( raw, CultureInfo.InvariantCulture ) ) );
							break;
					}
					reader.AdvanceToken();
				}
				return result;
			}

			private static IExtendedDataValue CreatePoint( int code, double x, double y, double z )
			{
				switch ( code )
				{
					case 1011:
						return new WorldSpacePosition( x, y, z );
					case 1012:
						return new WorldSpaceDisplacement( x, y, z );
					case 1013:
						return new WorldDirection( x, y, z );
					default:
						return new PointOrVector( x, y, z );
				}
			}

			/// <summary>Calls visitor.Visit(this).</summary>
			public void Accept( IExtendedDataValueVisitor visitor )
			{
				visitor.Visit( this );
			}

			/// <summary>Returns a deep copy.</summary>
			public IExtendedDataValue Clone( CloneContext cloneContext )
			{
				ValueCollection clone = new ValueCollection();
				foreach ( IExtendedDataValue value in values_ )
					clone.Add( value.Clone( cloneContext ) );
				return clone;
			}

			/// <summary>Enumerates the values.</summary>
			public IEnumerator<IExtendedDataValue> GetEnumerator()
			{
				return values_.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return values_.GetEnumerator();
			}
		}

		/// <summary>
		/// Base of the values that hold one plain value of type <typeparamref name="T"/>.
		/// </summary>
		public abstract class TypedValue<T> : IExtendedDataValue
		{
			private T value_;

			/// <summary>Initializes the value.</summary>
			protected TypedValue( T value )
			{
				value_ = value;
			}

			/// <summary>Gets or sets the value.</summary>
			public T Value
			{
				get { return value_; }
				set { value_ = value; }
			}

			/// <summary>Gets the value as an object.</summary>
			public object ValueObject
			{
				get { return value_; }
			}

			/// <summary>Visits this value.</summary>
			public abstract void Accept( IExtendedDataValueVisitor visitor );

			/// <summary>Returns a copy.</summary>
			public virtual IExtendedDataValue Clone( CloneContext cloneContext )
			{
				return (IExtendedDataValue)MemberwiseClone();
			}

			/// <summary>Returns the value as text.</summary>
			public override string ToString()
			{
				return Convert.ToString( value_, CultureInfo.InvariantCulture );
			}
		}

		/// <summary>A string (group code 1000).</summary>
		public class String : TypedValue<string>
		{
			/// <summary>Initializes the string.</summary>
			public String( string value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A single opening or closing bracket (group code 1002).</summary>
		public class Bracket : IExtendedDataValue
		{
			private readonly bool isClosingBracket_;

			/// <summary>Initializes an opening or a closing bracket.</summary>
			public Bracket( bool isClosingBracket )
			{
				isClosingBracket_ = isClosingBracket;
			}

			/// <summary>Gets whether this is the closing bracket "}".</summary>
			public bool IsClosingBracket
			{
				get { return isClosingBracket_; }
			}

			/// <summary>Gets "{" or "}".</summary>
			public object ValueObject
			{
				get { return isClosingBracket_ ? "}" : "{"; }
			}

			/// <summary>Calls visitor.Visit(this).</summary>
			public void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }

			/// <summary>Returns a copy.</summary>
			public IExtendedDataValue Clone( CloneContext cloneContext ) { return new Bracket( isClosingBracket_ ); }
		}

		/// <summary>A reference to a layer (group code 1003, the layer's name in DXF).</summary>
		public class LayerReference : TypedValue<DxfLayer>
		{
			/// <summary>Initializes a reference to no layer.</summary>
			public LayerReference() : base( null ) { }
			/// <summary>Initializes a reference to the layer.</summary>
			public LayerReference( DxfLayer layer ) : base( layer ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
			/// <summary>Returns a copy referring to the layer of the target model.</summary>
			public override IExtendedDataValue Clone( CloneContext cloneContext )
			{
				return new LayerReference( CloneResolver.ResolveLayer( cloneContext, Value ) );
			}
		}

		/// <summary>Binary data (group code 1004).</summary>
		public class BinaryData : TypedValue<byte[]>
		{
			/// <summary>Initializes the data.</summary>
			public BinaryData( byte[] value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
			/// <summary>Returns a copy with its own bytes.</summary>
			public override IExtendedDataValue Clone( CloneContext cloneContext )
			{
				return new BinaryData( Value == null ? null : (byte[])Value.Clone() );
			}
		}

		/// <summary>A reference to a handled object (group code 1005).</summary>
		public class DatabaseHandle : TypedValue<DxfHandledObject>
		{
			/// <summary>Initializes a reference to no object.</summary>
			public DatabaseHandle() : base( null ) { }
			/// <summary>Initializes a reference to the object.</summary>
			public DatabaseHandle( DxfHandledObject value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
			/// <summary>Returns a copy referring to the clone of the object, if it is cloned.</summary>
			public override IExtendedDataValue Clone( CloneContext cloneContext )
			{
				DxfHandledObject clone = Value == null ? null : (DxfHandledObject)cloneContext.GetExistingClone( Value );
				return new DatabaseHandle( clone ?? Value );
			}
		}

		/// <summary>
		/// Base of the values that hold three coordinates.
		/// </summary>
		public abstract class Coordinates : TypedValue<Vector3D>
		{
			/// <summary>Initializes the coordinates.</summary>
			protected Coordinates( double x, double y, double z ) : base( new Vector3D( x, y, z ) ) { }
			/// <summary>Gets the X coordinate.</summary>
			public double X { get { return Value.X; } }
			/// <summary>Gets the Y coordinate.</summary>
			public double Y { get { return Value.Y; } }
			/// <summary>Gets the Z coordinate.</summary>
			public double Z { get { return Value.Z; } }
		}

		/// <summary>A point or vector (group code 1010).</summary>
		public class PointOrVector : Coordinates
		{
			/// <summary>Initializes the coordinates.</summary>
			public PointOrVector( double x, double y, double z ) : base( x, y, z ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A position in world space, moved with the object (group code 1011).</summary>
		public class WorldSpacePosition : Coordinates
		{
			/// <summary>Initializes the coordinates.</summary>
			public WorldSpacePosition( double x, double y, double z ) : base( x, y, z ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A displacement in world space, scaled and rotated with the object (group code 1012).</summary>
		public class WorldSpaceDisplacement : Coordinates
		{
			/// <summary>Initializes the coordinates.</summary>
			public WorldSpaceDisplacement( double x, double y, double z ) : base( x, y, z ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A direction in world space, rotated with the object (group code 1013).</summary>
		public class WorldDirection : Coordinates
		{
			/// <summary>Initializes the coordinates.</summary>
			public WorldDirection( double x, double y, double z ) : base( x, y, z ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A real number (group code 1040).</summary>
		public class Double : TypedValue<double>
		{
			/// <summary>Initializes the number.</summary>
			public Double( double value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A distance, scaled with the object (group code 1041).</summary>
		public class Distance : TypedValue<double>
		{
			/// <summary>Initializes the distance.</summary>
			public Distance( double value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A scale factor, scaled with the object (group code 1042).</summary>
		public class ScaleFactor : TypedValue<double>
		{
			/// <summary>Initializes the factor.</summary>
			public ScaleFactor( double value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A 16-bit integer (group code 1070).</summary>
		public class Int16 : TypedValue<short>
		{
			/// <summary>Initializes the integer.</summary>
			public Int16( short value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}

		/// <summary>A 32-bit integer (group code 1071).</summary>
		public class Int32 : TypedValue<int>
		{
			/// <summary>Initializes the integer.</summary>
			public Int32( int value ) : base( value ) { }
			/// <summary>Calls visitor.Visit(this).</summary>
			public override void Accept( IExtendedDataValueVisitor visitor ) { visitor.Visit( this ); }
		}
	}
}
