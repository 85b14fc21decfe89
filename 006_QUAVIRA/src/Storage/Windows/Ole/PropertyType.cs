namespace Storage.Windows.Ole
{
    /// <summary>
    /// Type of a property value in an OLE property set: the VARENUM numbers, VT_VECTOR and VT_ARRAY
    /// being flags that combine with a base type.
    /// </summary>
    public enum PropertyType : ushort
    {
        VT_EMPTY = 0,
        VT_NULL = 1,
        VT_I2 = 2,
        VT_I4 = 3,
        VT_R4 = 4,
        VT_R8 = 5,
        VT_CY = 6,
        VT_DATE = 7,
        VT_BSTR = 8,
        VT_ERROR = 10,
        VT_BOOL = 11,
        VT_VARIANT = 12,
        VT_DECIMAL = 14,
        VT_I1 = 16,
        VT_UI1 = 17,
        VT_UI2 = 18,
        VT_UI4 = 19,
        VT_I8 = 20,
        VT_UI8 = 21,
        VT_INT = 22,
        VT_UINT = 23,
        VT_LPSTR = 30,
        VT_LPWSTR = 31,
        VT_FILETIME = 64,
        VT_BLOB = 65,
        VT_STREAM = 66,
        VT_STORAGE = 67,
        VT_STREAMED_OBJECT = 68,
        VT_STORED_OBJECT = 69,
        VT_BLOB_OBJECT = 70,
        VT_CF = 71,
        VT_CLSID = 72,
        VT_VERSIONED_STREAM = 73,
        VT_VECTOR = 0x1000,
        VT_ARRAY = 0x2000,
        /// <summary>Type of a property that holds no value of its own, such as the dictionary.</summary>
        Null = VT_NULL,
        Int2 = VT_I2,
        UInt4 = VT_UI4
    }
}
