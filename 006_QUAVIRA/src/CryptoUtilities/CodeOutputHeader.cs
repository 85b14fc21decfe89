#pragma warning disable 0219, 1591, 1729
using System.Runtime.CompilerServices;
namespace CryptoUtilities {
}
