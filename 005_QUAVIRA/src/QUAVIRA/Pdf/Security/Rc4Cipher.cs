/*
 * RC4 stream cipher. SetKey, called by the keyed constructors, builds the 256-byte permutation and
 * resets both indices. Each Crypt call XORs its input with successive keystream bytes, continuing
 * where the previous call stopped.
 */
namespace QUAVIRA.Pdf.Security
{
    class Rc4Cipher
    {
        private readonly byte[] fState = new byte[256];
        private int fI;
        private int fJ;


        internal Rc4Cipher()
        { }


        internal Rc4Cipher(byte[] key)
        {
            this.SetKey(key);
        }


        /// <summary>
        /// Copies length bytes starting at startIndex into a new array, so only that slice keys the
        /// cipher.
        /// </summary>
        internal Rc4Cipher(byte[] key, int startIndex, int length)
        {
            byte[] key2 = new byte[length];
            for (int i = 0; i < length; i++)
                key2[i] = key[startIndex + i];
            this.SetKey(key2);
        }


        internal void SetKey(byte[] key)
        {
            int i;
            for (i = 0; i < 256; i++)
                this.fState[i] = (byte) i;
            int j = 0;
            int k = 0;
            while (j < 256)
            {
                // The key repeats cyclically through j % key.Length, so a 5-byte key is cycled
                // through all 256 swap steps.
                k = (k + this.fState[j] + key[j % key.Length]) % 256;
                byte t = this.fState[j];
                this.fState[j] = this.fState[k];
                this.fState[k] = t;
                j++;
            }
            this.fI = 0;
            this.fJ = 0;
        }


        /// <summary>
        /// Encryption and decryption are the same operation. The output array must hold at least
        /// input.Length bytes.
        /// </summary>
        internal void Crypt(byte[] input, byte[] output)
        {
            for (int i = 0; i < input.Length; i++)
                output[i] = (byte) ((int) input[i] ^ this.NextByte());
        }


        private byte NextByte()
        {
            this.fI = (this.fI + 1) % 256;
            this.fJ = (this.fJ + this.fState[this.fI]) % 256;
            byte t = this.fState[this.fI];
            this.fState[this.fI] = this.fState[this.fJ];
            this.fState[this.fJ] = t;
            return this.fState[(this.fState[this.fI] + this.fState[this.fJ]) % 256];
        }
    }
}
