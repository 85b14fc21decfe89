/*
 * Checks the PDF encryption parts against bytes computed independently: a raw RC4 keystream, the O
 * and U entries derived from the owner and user passwords with a fixed file identifier, and the
 * static checks, which accept only the matching password.
 */
using System;
using System.Linq;
using System.Text;
using QUAVIRA.Pdf.Security;
using Xunit;

namespace QUAVIRA.Tests.Pdf
{
    // Expected bytes computed apart from this code, with a plain RC4 and hashlib's MD5 in Python,
    // following the PDF standard's algorithms 3.2 to 3.4 (revision 2, 40-bit key).
    public class SecurityTests
    {
        /// <summary>
        /// Each pair of hex digits becomes one byte, and the integer division drops an odd trailing
        /// digit.
        /// </summary>
        static byte[] Hex(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();

        /// <summary>
        /// The file identifier is the bytes 0 to 15 in order, so the expected keys vary only with
        /// the passwords and permissions.
        /// </summary>
        static readonly byte[] FileId = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
        static readonly byte[] O = Hex("94e8094419662a774442fb072e3d9f19e9d130ec09a4d0061e78fe920f7ab62f");
        static readonly byte[] U = Hex("56a39de58f86fa456642db1674c3060f327a4e038275843997dccfd58ea7900e");

        [Fact]
        public void Rc4_KnownKey_GivesKnownStream()
        {
            byte[] output = new byte[9];
            new Rc4Cipher(Encoding.ASCII.GetBytes("Key")).Crypt(Encoding.ASCII.GetBytes("Plaintext"), output);
            Assert.Equal(Hex("bbf316e8d940af0ad3"), output);
        }

        [Fact]
        public void StandardSecurityHandler_ComputesOAndUEntries()
        {
            // Every test here uses a permissions value of -4, because it feeds the key derivation
            // and must match the value that produced O and U.
            var settings = new PdfSecuritySettings { OwnerPassword = "owner", UserPassword = "user", Permissions = -4 };
            var handler = new StandardSecurityHandler(settings, new PdfFileIdentifier(FileId));
            Assert.Equal(O, handler.OwnerKey);
            Assert.Equal(U, handler.UserKey);
        }

        [Fact]
        public void StandardSecurityHandler_ChecksPasswords()
        {
            Assert.True(StandardSecurityHandler.CheckUserPassword("user", U, O, -4, FileId));
            Assert.False(StandardSecurityHandler.CheckUserPassword("other", U, O, -4, FileId));
            Assert.True(StandardSecurityHandler.CheckOwnerPassword("owner", U, O, -4, FileId));
            // The owner check rejects the user password, which shows that the two checks are
            // separate.
            Assert.False(StandardSecurityHandler.CheckOwnerPassword("user", U, O, -4, FileId));
        }
    }
}
