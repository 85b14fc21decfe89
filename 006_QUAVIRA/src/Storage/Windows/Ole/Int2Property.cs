/*
 * Wraps a property read from the stream under set id 1 and requires its type to be Int2, throwing
 * IOException otherwise; Value3 returns the stored value cast to short.
 */
using System ;
using System.IO ;

namespace Storage.Windows.Ole {
  internal class Int2Property : PropertyItem {
    public const uint PropertySetId = 1 ;

    internal Int2Property ( BinaryReader r , IHashEncoder p ) : base(PropertySetId,new PropertyValue(r,p)) {

      if ( this.Type != PropertyType.Int2 ) throw new IOException(StringTable.GetString(11832) + this.Type.ToString() + StringTable.GetString(11814) + PropertyType.Int2.ToString() + StringTable.GetString(12231)) ;

    }

    public short Value3 { get { return (short)this.Value2 ; } }
  }
}
