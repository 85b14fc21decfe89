using System;
using System.Runtime.InteropServices;

/// <summary>Exposes access to the bytes underlying a buffer.</summary>
[ComImport]
[Guid("905a0fef-bc53-11df-8c49-001e4fc686da")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IBufferPointerSource
{
    /// <summary>
    /// Gets a pointer to the underlying buffer.
    /// </summary>
    ///<returns>Points to a value of type <c>BYTE</c>, which represents an unsigned character.</returns>
    unsafe byte* BufferPointer
    {
        // The pointer stays valid only while the buffer object that supplies it is alive.
        get;
    }
}
