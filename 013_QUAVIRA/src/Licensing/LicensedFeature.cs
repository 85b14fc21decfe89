/*
 * Declares a byte-backed enumeration of licensable feature values, with None as zero and the
 * remaining twelve members numbered consecutively from one to twelve.
 */
using System.Security.Cryptography;
using Licensing;

namespace CryptoUtilities {
    internal enum LicensedFeature : byte {
        None = 0,
        WwCadBasic = 1,
        WwCadStandard = 2,
        WwCadProfessional = 3,
        WwStandard = 4,
        WwProfessional = 5,
        WwGl = 6,
        WwCadBasicNetCore = 7,
        WwCadStandardNetCore = 8,
        WwCadProfessionalNetCore = 9,
        WwStandardNetCore = 10,
        WwProfessionalNetCore = 11,
        WwCadAvalonia = 12
    }
}
