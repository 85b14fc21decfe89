/*
 * Hashes bytes with MD5, using a new MD5 instance disposed after each call.
 */
using System.Security.Cryptography;

namespace QUAVIRA.Util
{
	/// <summary>
	/// MD5 digests.
	/// </summary>
	internal static class Md5Helper
	{
		public static byte[] ComputeHash(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
				return md5.ComputeHash(data);
		}
	}
}
