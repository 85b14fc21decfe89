using System;

#nullable disable
namespace QUAVIRA.Cad.Model;

/// <summary>
///   Signals the availability of security data.
/// </summary>
[Flags]
public enum SecurityFlags
{
  /// <summary>
  /// Flags. Bits 4 and 8 are unused, and the signing options are on separate bits so they combine
  /// freely with the encryption options.
  /// </summary>
  None = 0,
  EncryptData = 1,
  EncryptProperties = 2,
  SignData = 16, // 0x00000010
  AddTimeStamp = 32, // 0x00000020
}
