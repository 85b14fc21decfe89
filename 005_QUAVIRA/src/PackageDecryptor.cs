/*
 * Reads a package stream: a length-prefixed header XOR-masked with a byte mask that follows it,
 * then the body. The unmasked header picks a cipher through CreateAlgorithm and supplies a key,
 * either inline or sliced from the executing assembly's public key, and the mask also serves as
 * the IV. The encryption code then decides whether the body is decrypted, inflated with Inflater,
 * both, or copied unchanged. The result is always fully in memory and rewound to position 0.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal class PackageDecryptor
{
    public static Stream ReadDecrypted(Stream input)
    {
        BinaryReader binaryReader = new BinaryReader(input);
        int headerLength = binaryReader.ReadUInt16();
        byte[] header = new byte[headerLength];
        binaryReader.Read(header, 0, headerLength);
        int maskLength = binaryReader.ReadByte();
        byte[] mask = new byte[maskLength];
        binaryReader.Read(mask, 0, mask.Length);
        for (int i = 0; i < headerLength; i++)
        {
            // The mask repeats cyclically, so with a 3-byte mask, header byte 4 is XORed with
            // mask[1].
            header[i] ^= mask[i % maskLength];
        }
        byte encryptionCode = 0;
        SymmetricAlgorithm symmetricAlgorithm = null;
        using (BinaryReader headerReader = new BinaryReader(new MemoryStream(header, writable: false)))
        {
            // A leading length-prefixed string is skipped.
            headerReader.ReadString();
            encryptionCode = headerReader.ReadByte();
            byte code = headerReader.ReadByte();
            int keyOffset = headerReader.ReadByte();
            int keyLength = headerReader.ReadByte();
            byte[] key = new byte[keyLength];
            // An offset below 64 means the key bytes follow inline; otherwise they come from the
            // public key starting at keyOffset plus 12.
            if (keyOffset < 64)
            {
                headerReader.Read(key, 0, keyLength);
            }
            else
            {
                byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey == null)
                {
                    throw new InvalidOperationException();
                }
                Buffer.BlockCopy(publicKey, keyOffset + 12, key, 0, keyLength);
            }
            symmetricAlgorithm = CreateAlgorithm(code);
            symmetricAlgorithm.Key = key;
            // The mask length must be a size the cipher accepts as an IV, or the setter throws
            // CryptographicException.
            symmetricAlgorithm.IV = mask;
        }
        MemoryStream result = new MemoryStream();
        // Bit 2 means the body is encrypted; when bit 1 is also set, the decrypted bytes are
        // inflated afterwards.
        if ((encryptionCode & 2) != 0)
        {
            using (CryptoStream src = new CryptoStream(binaryReader.BaseStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(src, result);
            }
            if ((encryptionCode & 1) != 0)
            {
                result.Position = 0L;
                MemoryStream memoryStream = new MemoryStream();
                Inflater.InflateTo(result, memoryStream);
                result = memoryStream;
            }
        }
        else if (encryptionCode == 1)
        {
            Inflater.InflateTo(binaryReader.BaseStream, result);
        }
        else
        {
            CopyStream(binaryReader.BaseStream, result);
        }
        result.Position = 0L;
        return result;
    }

    /// <summary>
    /// Codes 1 to 6 each select one algorithm; any other code throws NotSupportedException.
    /// </summary>
    public static SymmetricAlgorithm CreateAlgorithm(byte code)
    {
        return code switch
        {
            1 => DES.Create(), 
            2 => Aes.Create(), 
            3 => TripleDES.Create(), 
            4 => Rijndael.Create(), 
            5 => RC2.Create(), 
            6 => new CustomSymmetricAlgorithm(), 
            _ => throw new NotSupportedException(string.Format("Not supported encryption code {0}", code)), 
        };
    }

    /// <summary>
    /// Copies until Read returns 0; neither stream is rewound.
    /// </summary>
    public static void CopyStream(Stream source, Stream destination)
    {
        byte[] buffer = new byte[4096];
        int read;
        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
        {
            destination.Write(buffer, 0, read);
        }
    }
}
