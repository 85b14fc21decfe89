/*
 * Reads a stream laid out as two flag bytes, a length-prefixed header masked with a four-byte XOR
 * key, and then the body, and returns the body as a rewound MemoryStream. The unmasked header
 * supplies four strings that GetDecrypted uses to derive key material with PBKDF2 and to decrypt
 * the body with a Windows Runtime symmetric algorithm. Depending on the flags, the body, decrypted
 * or raw, is either passed to w.fq along with the output stream or copied straight into it.
 */
using System.IO;
using System.Reflection;
using Windows.Storage.Streams;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using System.Runtime.InteropServices.WindowsRuntime;

internal class PayloadDecryptor
{
    /// <summary>
    /// Decodes a protected stream and returns a memory stream containing the decoded data.
    /// </summary>
    /// <param name="encryptedStream">
    /// The stream that starts with a binary header
    /// indicating how the following data is stored.
    /// </param>
    public static MemoryStream DecryptPayload(Stream encryptedStream,Assembly assembly)
    {
        byte[] headerBytes = null;
        string passwordText = null;
        string keyDerivationAlgorithm = null;
        string encryptionAlgorithm = null;
        string salt = null;
        bool isEncrypted = false;
        bool isPacked = false;
        MemoryStream decryptedStream = new MemoryStream();

        BinaryReader binaryReader = new BinaryReader(encryptedStream);
        isEncrypted = binaryReader.ReadBoolean();
        isPacked = binaryReader.ReadBoolean();
        // The header length is an unsigned 16-bit value, so the header holds at most 65535 bytes.
        ushort headerLength = binaryReader.ReadUInt16();
        headerBytes = new byte[headerLength];
        binaryReader.Read(headerBytes,0,headerLength);
        byte[] xorBytes = new byte[4];
        binaryReader.Read(xorBytes,0,4);
        // Each header byte is XORed with the mask byte at index i mod 4, so byte 5 uses
        // xorBytes[1].
        for (int i = 0; i < headerLength; i++) {
            headerBytes[i] = (byte)(headerBytes[i] ^ xorBytes[i % 4]);
        }
        // The header fields are read in a fixed order: password, key derivation algorithm name,
        // encryption algorithm name, then salt, each as a length-prefixed string.
        BinaryReader binaryReader1 = new BinaryReader(new MemoryStream(headerBytes,false));
        passwordText = binaryReader1.ReadString();
        keyDerivationAlgorithm = binaryReader1.ReadString();
        encryptionAlgorithm = binaryReader1.ReadString();
        salt = binaryReader1.ReadString();
        if (isEncrypted) {
            // Everything after the header is buffered whole so it can be wrapped as an IBuffer for
            // decryption.
            MemoryStream encryptedMemoryStream = new MemoryStream();
            binaryReader.BaseStream.CopyTo(encryptedMemoryStream);
            IBuffer encryptedBuffer = encryptedMemoryStream.GetWindowsRuntimeBuffer();
            using Stream stream = GetDecrypted(encryptedBuffer,passwordText,salt,encryptionAlgorithm,keyDerivationAlgorithm);
            if (isPacked) {
                w.fq(stream,decryptedStream);
            } else {
                stream.CopyTo(decryptedStream);
            }
        } else if (isPacked) {
            w.fq(binaryReader.BaseStream,decryptedStream);
        } else {
            binaryReader.BaseStream.CopyTo(decryptedStream);
        }
        // Rewinds the output so callers read it from the start.
        decryptedStream.Position = 0;
        return decryptedStream;
    }

    private static Stream GetDecrypted(
        IBuffer encryptedBuffer,string passwordText,string salt,string encryptionAlgorithmName,string keyDerivationAlgorithmName)
    {
        BinaryStringEncoding encoding = BinaryStringEncoding.Utf8;
        IBuffer passwordBuffer = CryptographicBuffer.ConvertStringToBinary(passwordText,encoding);
        KeyDerivationAlgorithmProvider derivationProvider = KeyDerivationAlgorithmProvider.OpenAlgorithm(keyDerivationAlgorithmName);
        IBuffer saltBuffer = CryptographicBuffer.ConvertStringToBinary(salt,encoding);
        // The salt is UTF-8 encoded, and both derivations run PBKDF2 with 1000 iterations.
        KeyDerivationParameters parameters = KeyDerivationParameters.BuildForPbkdf2(saltBuffer,1000);
        // The IV gets 16 bytes and the key gets 32, both derived from the same password and
        // parameters.
        IBuffer derivedKeyBufferAesIv = CryptographicEngine.DeriveKeyMaterial(
            derivationProvider.CreateKey(passwordBuffer),parameters,16);
        IBuffer derivedKeyBufferAesKey = CryptographicEngine.DeriveKeyMaterial(
            derivationProvider.CreateKey(passwordBuffer),parameters,32);
        IBuffer decryptedBuffer = CryptographicEngine.Decrypt(
            SymmetricKeyAlgorithmProvider.OpenAlgorithm(encryptionAlgorithmName)
                .CreateSymmetricKey(derivedKeyBufferAesKey),
            encryptedBuffer,
            derivedKeyBufferAesIv);
        return decryptedBuffer.AsStream();
    }
}
