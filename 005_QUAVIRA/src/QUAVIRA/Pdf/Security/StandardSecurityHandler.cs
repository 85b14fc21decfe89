using System;
using System.IO;
using System.Security.Cryptography;
using QUAVIRA.Text;
using QUAVIRA.Util;

namespace QUAVIRA.Pdf.Security
{
	/// <summary>
	///   This class models the standard security entries present in PDF documents
	///   that use the standard security handler.
	/// </summary>
	class StandardSecurityHandler
	{
		
		#region Constructors

		/// <summary>
		/// Compute the O entry, the encryption key and the U entry for the given settings and file ID.
		/// </summary>
		/// <param name="securitySettings"></param>
		/// <param name="fileIds"></param>
		public StandardSecurityHandler(PdfSecuritySettings securitySettings, PdfFileIdentifier fileIds)
		{
			// The order matters: the encryption key hashes the O entry, and the U entry is
			// encrypted with that key.
			ComputeO(securitySettings);
			ComputeEncryptionKey(securitySettings, fileIds);
			ComputeU();
			m_Permissions = securitySettings.Permissions;
		}
		#endregion Constructors

		private void ComputeO(PdfSecuritySettings settings)
		{
			string ownerPassword = settings.OwnerPassword;
			// With no owner password, the user password is used for O as well.
			if (ownerPassword == null)
				ownerPassword = settings.UserPassword;
			byte[] ownerPasswordBuffer = Md5Helper.ComputeHash(Pad(ownerPassword));
			byte[] userPasswordBuffer = Pad(settings.UserPassword);
			// Only the first 5 bytes of the MD5 hash form the RC4 key, which is a 40-bit key.
			Rc4Cipher rc4 = new Rc4Cipher(ownerPasswordBuffer, 0, 5);
			m_O = new byte[32];
			rc4.Crypt(userPasswordBuffer, m_O);
		}


		/// <summary>
		/// Generate the encryption key.
		/// </summary>
		private void ComputeEncryptionKey(PdfSecuritySettings settings, PdfFileIdentifier fileIds)
		{
			m_EncryptionKey = ComputeHash(Pad(settings.UserPassword), m_O, settings.Permissions, fileIds.CreatedPart);
		}


		private void ComputeU()
		{
			// U is the pad encrypted with the file key. CheckUserPassword reverses this step.
			Rc4Cipher rc4 = new Rc4Cipher(m_EncryptionKey);
			m_U = new byte[32];
			rc4.Crypt(s_pad, m_U);
		}


		internal byte[] UserKey
		{
			get { return m_U; }
			// The setters only replace the bytes; they do not recompute the encryption key.
			set { m_U = value; }
		}


		internal byte[] OwnerKey
		{
			get { return m_O; }
			set { m_O = value; }
		}


		/// <summary>
		/// Hashes the 32-byte padded password, the 32 bytes of O, the 4 permission bytes in machine
		/// byte order, and the whole ID. The first two arrays must hold at least 32 bytes each.
		/// </summary>
		static byte[] ComputeHash(byte[] paddedBytes, byte[] oEntryBytes, int permissions, byte[] id)
		{
			MemoryStream memStream = new MemoryStream();
			memStream.Write(paddedBytes, 0, 32);
			memStream.Write(oEntryBytes, 0, 32);
			memStream.Write(BitConverter.GetBytes(permissions), 0, 4);
			memStream.Write(id, 0, id.Length);
			byte[] hash = Md5Helper.ComputeHash(memStream.ToArray());
			byte[] key = new byte[5];
			Array.Copy(hash, 0, key, 0, 5);
			return key;
		}

		static byte[] Pad(string input)
		{
			byte[] output = new byte[32];
			if (input != null)
			{
				// Passwords longer than 32 characters are cut to 32. Shorter ones are filled out
				// from the start of s_pad. For example, 5 characters take pad bytes 0 to 26.
				int inputLength = input.Length < 32 ? input.Length : 32;
				Encodings.Ascii.GetBytes(input, 0, inputLength, output, 0);
				int i = inputLength;
				int j = 0;
				while (i < 32)
				{
					output[i] = s_pad[j];
					i++;
					j++;
				}
			}
			else
				s_pad.CopyTo(output, 0);
			return output;
		}


		internal static bool CheckUserPassword(string password, byte[] uEntryBytes, byte[] oEntryBytes, int permissions, byte[] id)
		{
			// A password is correct when decrypting U with the key it yields gives back the pad.
			return CheckUserPassword(Pad(password), uEntryBytes, oEntryBytes, permissions, id);
		}


		private static bool CheckUserPassword(byte[] paddedBytes, byte[] uEntryBytes, byte[] oEntryBytes, int permissions, byte[] id)
		{
			byte[] encryptionKey = ComputeHash(paddedBytes, oEntryBytes, permissions, id);
			Rc4Cipher rc4 = new Rc4Cipher(encryptionKey);
			byte[] testU = new byte[32];
			rc4.Crypt(uEntryBytes, testU);
			return IsByteArrayEqual(s_pad, testU);
		}


		/// <summary>
		/// Return true if the ownerPassword is correct, that is if it decodes
		/// the O entry to a padded user password that passes the user
		/// password check.
		/// </summary>
		/// <param name="ownerPassword">
		///   The owner password supplied by the user, or via a default 
		///   empty string.
		/// </param>
		/// <param name="uEntryBytes">The U entry of the PDF file.</param>
		/// <param name="oEntryBytes">The O entry of the PDF file.</param>
		internal static bool CheckOwnerPassword(
			string ownerPassword,
			byte[] uEntryBytes,
			byte[] oEntryBytes,
			int permissions,
			byte[] fileIdBytes)
		{
			// Recovers the padded user password from O with the same key that ComputeO used.
			// Unlike ComputeO, a null owner password is not replaced here.
			Rc4Cipher rc4 = new Rc4Cipher(Md5Helper.ComputeHash(Pad(ownerPassword)), 0, 5);
			byte[] userPasswordPadded = new byte[32];
			rc4.Crypt(oEntryBytes, userPasswordPadded);
			return CheckUserPassword(userPasswordPadded, uEntryBytes, oEntryBytes, permissions, fileIdBytes);
		}

		
		static bool IsByteArrayEqual(byte[] arrayA, byte[] arrayB)
		{
			if (arrayA.Length != arrayB.Length)
				return false;
			for (int i = 0; i < arrayA.Length; i++)
			{
				if (arrayA[i] != arrayB[i])
					return false;
			}
			return true;
		}


		private byte[] m_EncryptionKey;
		private byte[] m_U;
		private byte[] m_O;

		private int m_Permissions;

		static readonly byte[] s_pad = new byte[] 
		{ 
			0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 
			0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
			0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 
			0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
		};
	}
}
