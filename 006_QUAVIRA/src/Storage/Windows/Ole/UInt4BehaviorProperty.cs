/*
 * Wraps a property under a fixed set id and accepts it only if its type is UInt4 and its value is
 * a defined Behavior, throwing IOException otherwise; Behavior unboxes that value as uint before
 * casting it.
 */
using System ;
using System.IO ;

namespace Storage.Windows.Ole {
  internal class UInt4BehaviorProperty : PropertyItem {
    public const uint PropertySetId = 2147483651 ;

    public UInt4BehaviorProperty ( BinaryReader r , IHashEncoder p ) : base(PropertySetId,new PropertyValue(r,p)) {

      if ( this.propertyValue.valueType != PropertyType.UInt4 ) throw new IOException(StringTable.GetString(11942) + this.propertyValue.valueType.ToString() + StringTable.GetString(11860) + PropertyType.UInt4.ToString() + StringTable.GetString(11893)) ;

      if ( Enum.IsDefined(typeof(Behavior),this.Value2) == false ) throw new IOException(StringTable.GetString(11895) + (this.Value2==null ? null : this.Value2.ToString())) ;

    }

    public Behavior Behavior { get { return (Behavior)(uint)this.Value2 ; } }
  }
}
