/*
 * Reads the licence bytes that WWLicense.GetLicense returns, decrypts them with one of two
 * built-in RSA public keys and unpacks them into a LicenseInfo, then checks that the calling code
 * comes from the assembly the licence names. LoadLicense drives this. The first 4 bytes pick the
 * key, LicenseCodec decrypts the 128-byte blocks after them and decodes the fields, and a stack
 * walk compares caller public key tokens and keys with the decoded ones. A licence that requires
 * activation is then confirmed by sending a random challenge to a web service and checking its
 * RSA-encrypted reply; other licences are checked against an expiry date. Check and CheckFeature
 * sit on top of LoadLicense and throw when a feature is missing, while ProductInfoAttribute
 * carries a product name, an edition and a build date.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Reflection;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Math;
using System.Net.Http;
using Licensing;
using CryptoUtilities;
using Licensing.Text;

/// <summary>
/// Every member is static. The only shared state is the random generator that fills the activation
/// challenge, and each Check call reloads and revalidates the licence from scratch.
/// </summary>
internal sealed class LicenseValidator
{
    /// <summary>
    /// Shared by every LoadLicense call; it supplies the 16 random bytes in the second half of each
    /// activation challenge.
    /// </summary>
    static RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();

    /// <summary>
    /// Checks the license and throws an exception if the license is not OK for the
    /// given feature.
    /// </summary>
    /// <param name="feature">The feature to check against the license.</param>
    internal static void Check(LicensedFeature feature)
    {
        bool requiresActivation;
        // The activation flag is discarded here, so any failure surfaces only as an exception
        // thrown by CheckFeature or LoadLicense.
        CheckFeature(feature, out requiresActivation);
    }

    /// <summary>
    /// Checks the license and throws an exception if the license is not OK for the
    /// given feature.
    /// </summary>
    /// <param name="feature">The feature to check against the license.</param>
    /// <param name="requiresActivation">Receives whether the license requires online activation.</param>
    internal static void CheckFeature(LicensedFeature feature, out bool requiresActivation)
    {
        // LoadLicense throws on any decoding, caller or activation failure, so reaching the next
        // line means the licence passed those checks.
        LicenseInfo info = LicenseValidator.LoadLicense();
        requiresActivation = info.RequiresActivation;
        // A licence that requires activation skips the feature test below entirely, so its feature
        // list is not consulted here once LoadLicense has accepted the server reply.
        if (requiresActivation)
        {
            // About one call in five, judged by a generator seeded with the current millisecond,
            // opens a URL built from a looked-up prefix and the 16-byte licence id as a Guid, then
            // returns without throwing.
            if (new Random(DateTime.Now.Millisecond).NextDouble() < 0.2d)
            {
                Launch(StringResources.LookupString(5429) + new Guid(info.LicenseId));
                return;
            }
        }
        else if (!info.HasFeature(feature))
        {
            // The message is the feature's display name placed between two looked-up strings; it
            // is written to the console before the exception is thrown.
            string featureString = GetLicenceString(feature);
            string message = StringResources.LookupString(5494) + featureString + StringResources.LookupString(5501);
            Console.WriteLine(message);
            throw new Exception(message);
        }
    }

    /// <summary>
    /// Maps each listed feature to a looked-up display string. Values outside the listed cases fall
    /// back to the enum's own name, so an undefined numeric value prints as its number.
    /// </summary>
    private static string GetLicenceString(LicensedFeature feature)
    {
        switch (feature)
        {
            case LicensedFeature.None:
                return StringResources.LookupString(5459);
            case LicensedFeature.WwCadBasic:
                return StringResources.LookupString(5462);
            case LicensedFeature.WwCadStandard:
                return StringResources.LookupString(5545);
            case LicensedFeature.WwCadProfessional:
                return StringResources.LookupString(5505);
            case LicensedFeature.WwStandard:
                return StringResources.LookupString(5533);
            case LicensedFeature.WwProfessional:
                return StringResources.LookupString(5617);
            case LicensedFeature.WwGl:
                return StringResources.LookupString(5577);
            case LicensedFeature.WwCadBasicNetCore:
                return StringResources.LookupString(5587);
            case LicensedFeature.WwCadStandardNetCore:
                return StringResources.LookupString(5166);
            case LicensedFeature.WwCadProfessionalNetCore:
                return StringResources.LookupString(5134);
            case LicensedFeature.WwStandardNetCore:
                return StringResources.LookupString(5234);
            case LicensedFeature.WwProfessionalNetCore:
                return StringResources.LookupString(5198);
            default:
                return feature.ToString();
        }
    }

    /// <summary>
    /// The details of the license in the runtime assembly.
    /// </summary>
    /// <returns></returns>
    internal static LicenseInfo LoadLicense()
    {
        var result = new LicenseInfo();

        byte[] license = null;
        byte[] lastWeakNameKeyMatch = null;
        RsaKeyParameters recipientKey = null;
        // The blob starts with a 4-byte little-endian key id, and the rest is RSA ciphertext in
        // 128-byte blocks.
        license = WWLicense.GetLicense();
        byte[] decrypted = license;
        int recipientKeyId = LittleEndianBitConverter.ToInt32(decrypted, 0);
        // Key ids 0 and 1 select one of two built-in public keys; any other id makes
        // GetRecipientKey throw.
        recipientKey = GetRecipientKey(recipientKeyId);
        OaepEncoding oaep = new OaepEncoding(new RsaEngine());
        // Initialising with false configures OAEP for decryption, here with the public key
        // selected above.
        oaep.Init(false, new ParametersWithRandom(recipientKey, new SecureRandom()));
        // The 4-byte key id header is skipped. For example, a 260-byte blob yields two blocks, at
        // offsets 4 and 132.
        int blockSize = 4;
        byte[] ml = LicenseCodec.RsaDecryptBlocks(oaep, decrypted, blockSize);
        // Fills result in place; DecodeLicense describes the byte layout.
        LicenseCodec.DecodeLicense(ml, result);

        bool weakNameKeyMatched = false;
        Assembly assembly = Assembly.GetExecutingAssembly();
        StackTrace trace = null;
        // The executing assembly's public key marks frames that belong to this same signed code,
        // which the stack walk is allowed to pass through.
        byte[] weakNamePublicKey = assembly.GetName().GetPublicKey();
        trace = new StackTrace();
        bool topMostTokenMatched = false;
        // Frames 0 and 1 are this method and its direct caller, so the walk starts above them. It
        // stops at the first frame whose assembly matches the licensed token (and, unless
        // activation is required, the licensed public key), or at the first frame from an assembly
        // whose public key differs from this one.
        for (int frameIndex = 2; frameIndex < trace.FrameCount; frameIndex++)
        {
            Type type = trace.GetFrame(frameIndex).GetMethod().DeclaringType;
            Assembly frameAssembly = type.Assembly;
            AssemblyName assemblyName = frameAssembly.GetName();
            byte[] token = assemblyName.GetPublicKeyToken();
            byte[] weakNameKey = assemblyName.GetPublicKey();
            // For activation licences the token alone is enough, while offline licences also need
            // the full public key to match. For example, a caller with the right token but another
            // key falls through to the else branch.
            if (ByteArraysEqual(token, result.PublicKeyToken) && (result.RequiresActivation || ByteArraysEqual(weakNameKey, result.PublicKey)))
            {
                lastWeakNameKeyMatch = weakNameKey;
                topMostTokenMatched = true;
                weakNameKeyMatched = true;
                break;
            }
            else if (!ByteArraysEqual(weakNamePublicKey, weakNameKey))
                break;
        }

        // An activation licence must name a token, since the stack walk has nothing else to match
        // for it.
        if (result.RequiresActivation && result.PublicKeyToken == null)
            throw new Exception(StringResources.LookupString(5294) + GetLicenseInfoDetails(result, trace));
        // A token in the licence with no matching caller means the licensed code was not found on
        // the call path, so loading fails with the expected token in the message.
        if (result.PublicKeyToken != null && !weakNameKeyMatched)
        {
            if (lastWeakNameKeyMatch == null)
                throw new Exception(StringResources.LookupString(5352) + GetPublicKeyTokenDetails(result.PublicKeyToken, false) + StringResources.LookupString(5891));
            else
                throw new Exception(StringResources.LookupString(5913) + GetPublicKeyTokenDetails(result.PublicKeyToken, false) + StringResources.LookupString(5960) + GetLicenseInfoDetails(result, trace));
        }
        // Offline licences must carry a public key, because the stack walk needs it for a match.
        if (!result.RequiresActivation && result.PublicKey == null)
            throw new Exception(StringResources.LookupString(5979) + GetLicenseInfoDetails(result, trace));
        if (result.PublicKey != null && !weakNameKeyMatched)
        {
            if (lastWeakNameKeyMatch == null)
                throw new Exception(StringResources.LookupString(5352) + GetPublicKeyTokenDetails(result.PublicKeyToken, false) + StringResources.LookupString(5891));
            else
                throw new Exception(StringResources.LookupString(6035) + GetPublicKeyTokenDetails(result.PublicKey, false) + StringResources.LookupString(5960) + GetLicenseInfoDetails(result, trace));
        }

        // RequiresActivation can only be true for a Level above 2, which is the same case in which
        // DecodeLicense fills the 16-byte LicenseId, so the copy below has its source.
        if (result.RequiresActivation)
        {
            // The challenge is the licence id followed by 16 fresh random bytes, which ties each
            // reply to this one request.
            byte[] challenge = new byte[32];
            Array.Copy(result.LicenseId, challenge, 16);
            _rng.GetBytes(challenge, 16, 16);
            // Base64 can contain '+', '/' and '=', so the text is escaped before it is appended to
            // the request URL.
            string guid = Uri.EscapeDataString(Convert.ToBase64String(challenge));
            string answer = null;
            using (HttpClient httpClient = new HttpClient())
            {
                // The request blocks the calling thread until the reply arrives. GetStringAsync
                // returns an empty string for non-success status codes.
                answer = GetStringAsync(httpClient, StringResources.LookupString(6136) + guid).GetAwaiter().GetResult();
            }
            // An empty reply and a reply equal to a looked-up sentinel string both count as a
            // failed activation.
            if (string.IsNullOrEmpty(answer))
                throw new Exception(StringResources.LookupString(5673));
            if (answer == StringResources.LookupString(5703))
                throw new Exception(StringResources.LookupString(5673));
            byte[] encryptedAnswer = Convert.FromBase64String(answer);
            // The reply is decrypted with the same key id as the licence, and re-initialising the
            // cipher prepares it for the new input.
            recipientKey = GetRecipientKey(recipientKeyId);
            oaep.Init(false, new ParametersWithRandom(recipientKey, new SecureRandom()));
            // The reply has the same layout as the licence blob: a 4-byte header that is skipped,
            // then 128-byte RSA blocks.
            byte[] decryptedAnswer = LicenseCodec.RsaDecryptBlocks(oaep, encryptedAnswer, 4);
            // A valid reply is exactly 33 bytes: the 32-byte challenge echoed back, followed by
            // one status byte.
            if (decryptedAnswer == null || decryptedAnswer.Length != 33)
                throw new Exception(StringResources.LookupString(5673));
            bool challengeMatched = true;
            // Any differing byte rejects the reply, so a reply made for another challenge or
            // another licence id fails here.
            for (int i = 0; i < challenge.Length; i++)
            {
                if (challenge[i] != decryptedAnswer[i])
                {
                    challengeMatched = false;
                    break;
                }
            }
            if (!challengeMatched)
                throw new Exception(StringResources.LookupString(5673));

            // Status 1 accepts the licence. Status 2 opens the licence id URL and throws, 3 throws
            // with its own message, 4 empties the feature list before throwing, and any other
            // value throws the generic activation failure.
            byte answerResult = decryptedAnswer[32];
            switch (answerResult)
            {
                case 1:
                    break;
                case 2:
                    Launch(StringResources.LookupString(5429) + new Guid(result.LicenseId));
                    string notAllowedMessage = StringResources.LookupString(5705);
                    Logger.Write(notAllowedMessage);
                    throw new Exception(notAllowedMessage);
                case 3:
                    string message = StringResources.LookupString(4394);
                    Logger.Write(message);
                    throw new Exception(message);
                case 4:
                    result.Features = new LicensedFeature[0];
                    throw new Exception(StringResources.LookupString(5673));
                default:
                    throw new Exception(StringResources.LookupString(5673));
            }
        }
        else
        {
            // Offline licences are rejected when their expiry date falls before
            // WWConstants.ReleaseDate, so an old licence fails only for builds released after it
            // ran out.
            if (result.ExpiryDate < WWConstants.ReleaseDate)
                throw new Exception(StringResources.LookupString(4430) + result.CustomerName + StringResources.LookupString(4536));
        }

        return result;
    }

    /// <summary>
    /// Debugging is easier if we can see what is expected by the license and what the
    /// trace shows.
    /// </summary>
    /// <param name="result"></param>
    /// <param name="trace"></param>
    private static string GetLicenseInfoDetails(LicenseInfo result, StackTrace trace)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // The header line shows the token and key the licence expects, as hex with no spaces. Each
        // later line shows one frame's assembly together with its token and key.
        StringBuilder builder = stringBuilder.AppendLine(StringResources.LookupString(4498) + GetPublicKeyTokenDetails(result.PublicKeyToken, false) + StringResources.LookupString(4590) + GetPublicKeyTokenDetails(result.PublicKey, false));
        StackTrace stackTrace = trace;
        // Without a trace, only the expected values are reported.
        if (stackTrace == null)
            return builder.ToString();
        byte[] weakNamePublicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
        // Unlike LoadLicense, this walk starts at frame 0 and lists every frame it visits. It
        // stops with a marker line under the same match and foreign-key conditions the stack walk
        // uses.
        for (int frameIndex = 0; frameIndex < trace.FrameCount; frameIndex++)
        {
            StackFrame frame = trace.GetFrame(frameIndex);
            MethodBase method = frame.GetMethod();
            Type type = method.DeclaringType;
            Assembly assembly = type.Assembly;
            AssemblyName assemblyName = assembly.GetName();
            byte[] token = assemblyName.GetPublicKeyToken();
            byte[] weakKey = assemblyName.GetPublicKey();
            builder.AppendLine(string.Format(StringResources.LookupString(4607), frameIndex, frame.ToString(), (object)assemblyName) + StringResources.LookupString(4565) + GetPublicKeyTokenDetails(token, false) + StringResources.LookupString(4590) + GetPublicKeyTokenDetails(weakKey, false));
            if (ByteArraysEqual(token, result.PublicKeyToken) && (result.RequiresActivation || ByteArraysEqual(weakKey, result.PublicKey)))
            {
                builder.AppendLine(StringResources.LookupString(4138));
                break;
            }
            if (!ByteArraysEqual(weakNamePublicKey, weakKey))
            {
                builder.AppendLine(StringResources.LookupString(4097));
                break;
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Compares two byte arrays.
    /// </summary>
    /// <param name="arr1"></param>
    /// <param name="arr2"></param>
    /// <returns></returns>
    static bool ByteArraysEqual(byte[] arr1, byte[] arr2)
    {
        // A null on either side, including both null, compares as unequal, while two empty arrays
        // compare as equal. The loop stops at the first differing byte.
        bool equal = false;
        if (null != arr1 && null != arr2)
        {
            if (arr1.Length == arr2.Length)
            {
                equal = true;
                for (int i = 0, N = arr1.Length; i < N; i++)
                {
                    if (arr1[i] != arr2[i])
                    {
                        equal = false;
                        break;
                    }
                }
            }
        }
        return equal;
    }

    /// <summary>
    /// Returns the RSA public key for the given key id.
    /// </summary>
    /// <returns></returns>
    static RsaKeyParameters GetRecipientKey(int recipientKeyId)
    {
        // Each branch logs a looked-up string and builds the key from two base64 resource strings.
        string message3 = StringResources.LookupString(4220);
        RsaKeyParameters result;
        Logger.Write(message3);
        if (recipientKeyId == 0)
        {
            string message = StringResources.LookupString(4182);
            Logger.Write(message);
            // The first argument false marks these as public key parameters. Keys 0 and 1 share
            // the same exponent string and differ only in the modulus.
            result = new RsaKeyParameters(
                false,
                ParseBigInteger(StringResources.LookupString(4281)),
                ParseBigInteger(StringResources.LookupString(4971))
                );
        }
        else if (recipientKeyId == 1)
        {
            Logger.Write(StringResources.LookupString(4974));
            result = new RsaKeyParameters(
                false,
                ParseBigInteger(StringResources.LookupString(4945)),
                ParseBigInteger(StringResources.LookupString(4971))
                );
        }
        else
        {
            // Unknown key ids, such as one read from a damaged blob header, end licence loading
            // here.
            Logger.Write(StringResources.LookupString(4611));
            throw new Exception(StringResources.LookupString(4710));
        }
        Logger.Write(StringResources.LookupString(4725));
        return result;
    }

    static BigInteger ParseBigInteger(string base64)
    {
        string message = StringResources.LookupString(4687);
        Logger.Write(message);
        // Invalid base64 throws FormatException here. The round-tripped text below is used only
        // for the log line.
        byte[] bytes = Convert.FromBase64String(base64);
        string roundTrip = Convert.ToBase64String(bytes);
        Logger.Write(string.Format(StringResources.LookupString(4783), base64, bytes.Length, roundTrip));
        try
        {
            // Sign 1 reads the bytes as an unsigned big-endian magnitude, so a leading byte of
            // 0x80 or more still gives a positive value.
            BigInteger value = new BigInteger(1, bytes);
            Logger.Write(StringResources.LookupString(7457));
            return value;
        }
        catch (Exception ex)
        {
            Logger.Write(StringResources.LookupString(7425) + ex.ToString());
            throw;
        }
    }

    static string GetPublicKeyTokenDetails(byte[] pubKeyToken, bool spaces = false)
    {
        // A null array is passed with length 0 and comes back as an empty string, so messages
        // print blanks for a missing token or key.
        return BytesToHex(pubKeyToken, 0, pubKeyToken == null ? 0 : pubKeyToken.Length, spaces);
    }

    static void Launch(string url)
    {
        Process process;
        try
        {
            // Starting a URL directly works where Process.Start goes through the shell. Where it
            // throws instead, the per-platform fallbacks below are tried.
            process = Process.Start(url);
        }
        catch
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                try
                {
                    // On Windows, one looked-up substring of the URL is replaced before the URL is
                    // handed to a looked-up command with a looked-up argument prefix, without a
                    // console window.
                    url = url.Replace(StringResources.LookupString(7540), StringResources.LookupString(7546));
                    process = Process.Start(new ProcessStartInfo(StringResources.LookupString(7551), StringResources.LookupString(7491) + url) { CreateNoWindow = true });
                }
                catch (Exception ex)
                {
                    throw new Exception(StringResources.LookupString(7497) + url + StringResources.LookupString(7596) + ex.Message);
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                try
                {
                    process = Process.Start(StringResources.LookupString(7614), url);
                }
                catch (Exception ex)
                {
                    throw new Exception(StringResources.LookupString(7557) + url + StringResources.LookupString(7596) + ex.Message);
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                try
                {
                    process = Process.Start(StringResources.LookupString(7652), url);
                }
                catch (Exception ex)
                {
                    throw new Exception(StringResources.LookupString(7663) + url + StringResources.LookupString(7596) + ex.Message);
                }
            }
            else
                throw;
        }
        // Waits for the started process to exit, so the caller blocks until the launched program
        // finishes.
        process.WaitForExit();
    }

    static async Task<string> GetStringAsync(HttpClient client, string url)
    {
        // HttpClient rejects changes to these settings after its first request; LoadLicense passes
        // a new client for each call. A relative URL resolves against BaseAddress, while an
        // absolute one ignores it.
        client.BaseAddress = new Uri(StringResources.LookupString(7631));
        client.DefaultRequestHeaders.Accept.Clear();
        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(StringResources.LookupString(7206)));

        string result = string.Empty;
        HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
        if (response.IsSuccessStatusCode)
        {
            // A non-success status yields the empty string set above rather than an exception, but
            // network failures still throw from GetAsync.
            result = await response.Content.ReadAsStringAsync();
        }
        return result;
    }

    /// <summary>
    /// Write has an empty body, so every logging call in LicenseValidator is discarded.
    /// </summary>
    private static class Logger
    {
        public static void Write(string str)
        {
        }
    }

    /// <summary>
    /// Returns a hexadecimal string representation of bytes.
    /// </summary>
    /// <param name="bytes">The binary array.</param>
    /// <param name="start">Start index.</param>
    /// <param name="length">Number of bytes.</param>
    /// <param name="spaces">Whether to separate the bytes with spaces.</param>
    /// <returns>Hexadecimal string representation of the bytes.</returns>
    private static string BytesToHex(byte[] bytes, int start, int length, bool spaces = false)
    {
        // Null or empty input returns an empty string before any byte is read.
        if (null == bytes || 0 == bytes.Length)
            return string.Empty;

        // The capacity covers two hex digits plus a separator per byte, minus the trailing
        // separator.
        StringBuilder stringBuilder = new StringBuilder(bytes.Length * 3 - 1);
        // Every byte uses the same looked-up format string. The first byte is written before the
        // loop so that separators only go between bytes.
        stringBuilder.Append(bytes[start].ToString(StringResources.LookupString(7626)));
        for (int i = 1; i < length; ++i)
        {
            if (spaces)
                stringBuilder.Append(' ');
            stringBuilder.Append(bytes[start + i].ToString(StringResources.LookupString(7626)));
        }
        return stringBuilder.ToString();
    }
}

/// <summary>
/// Decodes the license payload.
/// </summary>
internal static class LicenseCodec
{
    public const int PrefixLength = 8;

    public const int HashLength = 160;

    public const int TokenLength = 86;

    /// <summary>
    /// Size of each ciphertext block RsaDecryptBlocks hands to the cipher; 128 bytes is the block
    /// size of a 1024-bit RSA key.
    /// </summary>
    public const int RsaBlockSize = 128;

    /// <summary>
    /// Expiry dates are stored as a day count from this date.
    /// </summary>
    public static readonly DateTime ReferenceDate = new DateTime(2000, 1, 1);

    /// <summary>
    /// Unpacks a (decrypted) license.
    /// </summary>
    /// <param name="decrypted">The decrypted license to be unpacked.</param>
    /// <param name="info">As output parameter, the unpacked license.</param>
    public static void DecodeLicense(byte[] decrypted, LicenseInfo info)
    {
        Tracer.Write(StringResources.LookupString(7221));

        // The layout is one Level byte, then for a Level above 2 a 16-byte licence id and a
        // length-prefixed UTF-8 customer name. Next come a count byte with one byte per feature, a
        // length-prefixed UTF-8 product name, a 2-byte little-endian day count, and a
        // length-prefixed token and public key. A Level above 2 adds a final activation byte.
        int pos = 0;
        info.Level = (PayloadKind)decrypted[pos++];
        // Levels 0 to 2 carry no licence id or customer name, leaving LicenseId null and
        // CustomerName at its default.
        if ((byte)info.Level > 2)
        {
            byte[] licenseId = new byte[16];
            Array.Copy(decrypted, pos, licenseId, 0, 16);
            pos += 16;
            info.LicenseId = licenseId;

            // Each field is read straight from the array, so a payload shorter than its length
            // bytes claim throws IndexOutOfRangeException.
            byte nameLength = decrypted[pos++];
            if (nameLength > 0)
            {
                info.CustomerName = Encoding.UTF8.GetString(decrypted, pos, nameLength);
                pos += nameLength;
            }
            else
            {
                info.CustomerName = string.Empty;
            }
        }
        var features = new List<LicensedFeature>();
        // Feature bytes equal to None are dropped. For example, a count of 3 with one None byte
        // among the three gives a two-item feature list.
        int numFeatures = decrypted[pos++];
        for (int i = 0; i < numFeatures; i++)
        {
            LicensedFeature feature = (LicensedFeature)decrypted[pos++];
            if (feature != LicensedFeature.None)
                features.Add(feature);
        }
        info.Features = features.ToArray();
        // The product name length is a single byte, so the name holds at most 255 bytes of UTF-8.
        byte nameLength2 = decrypted[pos++];

        info.ProductName = Encoding.UTF8.GetString(decrypted, pos, nameLength2);
        pos += nameLength2;

        // Little-endian day count: bytes 0x40, 0x1F give 64 + 31*256 = 8000 days after
        // ReferenceDate, and the largest value is 65535 days.
        int daysSince2000 = (decrypted[pos++] + (decrypted[pos++] << 8));
        info.ExpiryDate = ReferenceDate.AddDays(daysSince2000);
        // The token has a 2-byte little-endian length. A token made only of zero bytes, or of
        // length zero, is stored as null.
        ushort pubKeyTokenLen = UnpackLengthLE(decrypted, ref pos);
        byte[] pubKeyTokenForParentAssembly = new byte[pubKeyTokenLen];
        bool allByte0 = true;
        for (int i = 0; i < pubKeyTokenLen; i++)
        {
            byte b = decrypted[pos++];
            pubKeyTokenForParentAssembly[i] = b;
            if (b != 0)
                allByte0 = false;
        }
        if (allByte0)
            info.PublicKeyToken = null;
        else
            info.PublicKeyToken = pubKeyTokenForParentAssembly;

        // The public key uses the same length prefix and the same all-zero-means-null rule as the
        // token.
        ushort strongNameKeyLen = UnpackLengthLE(decrypted, ref pos);
        byte[] strongNameKeyForParentAssembly = new byte[strongNameKeyLen];
        allByte0 = true;
        for (int i = 0; i < strongNameKeyLen; i++)
        {
            byte b = decrypted[pos++];
            strongNameKeyForParentAssembly[i] = b;
            if (b != 0)
                allByte0 = false;
        }
        if (allByte0)
            info.PublicKey = null;
        else
            info.PublicKey = strongNameKeyForParentAssembly;

        // Only a Level above 2 carries the activation byte. For lower levels RequiresActivation
        // keeps its prior value, which is false for a new LicenseInfo.
        if ((byte)info.Level > 2)
        {
            byte requiresActivation = decrypted[pos++];
            info.RequiresActivation = requiresActivation != 0;
        }
        Tracer.Write(StringResources.LookupString(7181));
    }

    internal static ushort UnpackLengthLE(byte[] decrypted, ref int pos)
    {
        // Low byte first: 0xA0, 0x00 gives 160. The call advances pos by 2.
        return (ushort)(decrypted[pos++] | (decrypted[pos++] << 8));
    }

    /// <summary>
    /// Decodes an encrypted message using the provided cipher.
    /// </summary>
    /// <param name="oaep"></param>
    /// <param name="encrypted"></param>
    /// <param name="blockSize"></param>
    /// <returns></returns>
    public static byte[] RsaDecryptBlocks(IAsymmetricBlockCipher oaep, byte[] encrypted, int blockSize)
    {
        var list = new List<byte>();

        // The first blockSize bytes are a header and are skipped. Each following 128-byte block is
        // decrypted and its plaintext appended, so a blob of 4 + 3*128 bytes gives three blocks,
        // and input no longer than the header gives an empty array.
        int remain = encrypted.Length - blockSize;
        int pos = blockSize;
        while (remain > 0)
        {
            list.AddRange(oaep.ProcessBlock(encrypted, pos, RsaBlockSize));
            remain -= RsaBlockSize;
            pos += RsaBlockSize;
        }
        return list.ToArray();
    }

    /// <summary>
    /// Decrypts a license blob or server reply with the given public key: the 4-byte header is
    /// skipped and the rest is decoded block by block as in <see cref="RsaDecryptBlocks"/>.
    /// </summary>
    public static byte[] Decrypt(RSA rsaPublicKey, byte[] encrypted)
    {
        OaepEncoding oaep = new OaepEncoding(new RsaEngine());
        // ExportParameters(false) exports only the public part, which DotNetUtilities converts
        // into the BouncyCastle key that OAEP decrypts with.
        oaep.Init(false, DotNetUtilities.GetRsaPublicKey(rsaPublicKey.ExportParameters(false)));
        return RsaDecryptBlocks(oaep, encrypted, 4);
    }

    private static class Tracer
    {
        public static void Write(string str)
        {
        }
    }
}

/// <summary>
/// Contains the license info.
/// </summary>
internal class LicenseInfo
{
    /// <summary>
    /// New instances start at Level 3, a level that carries a licence id. DecodeLicense overwrites
    /// it from the first payload byte.
    /// </summary>
    PayloadKind _version = (PayloadKind)3;
    /// <summary>
    /// License ID.
    /// </summary>
    byte[] _licenseId;
    string _name = string.Empty;
    LicensedFeature[] _featureSet;
    string _softwareModuleName = string.Empty;
    DateTime _expiredDate;
    byte[] _pubKeyToken;
    byte[] _strongNameKey;
    bool _isMain;

    public PayloadKind Level
    {
        get
        {
            return _version;
        }
        set
        {
            _version = value;
        }
    }

    public byte[] LicenseId
    {
        get
        {
            return _licenseId;
        }
        set
        {
            _licenseId = value;
        }
    }

    public string CustomerName
    {
        get
        {
            return _name;
        }
        set
        {
            // Null is stored as an empty string, so CustomerName never returns null.
            _name = value != null ? value : string.Empty;
        }
    }

    public LicensedFeature[] Features
    {
        get
        {
            return _featureSet;
        }
        set
        {
            _featureSet = value;
        }
    }

    public string ProductName
    {
        get
        {
            return _softwareModuleName;
        }
        set
        {
            _softwareModuleName = value;
        }
    }

    public DateTime ExpiryDate
    {
        get
        {
            return _expiredDate;
        }
        set
        {
            _expiredDate = value;
        }
    }

    /// <summary>
    /// The public key token of the licensed assembly.
    /// </summary>
    public byte[] PublicKeyToken
    {
        get
        {
            return _pubKeyToken;
        }
        set
        {
            _pubKeyToken = value;
        }
    }

    /// <summary>
    /// Hex string of <see cref="PublicKeyToken"/>.
    /// </summary>
    public string PublicKeyTokenHex
    {
        get
        {
            if (_pubKeyToken == null)
                return string.Empty;
            // Hex output is capped at the first 8 bytes, the size of a .NET public key token.
            int len = Math.Min(8, _pubKeyToken.Length);
            return StringUtil.ToHexString(_pubKeyToken, 0, len, false);
        }
        set
        {
            // The setter parses hex through StringUtil with no length cap, unlike the getter.
            _pubKeyToken = StringUtil.FromHexString(value);
        }
    }

    /// <summary>
    /// The public key of the licensed assembly.
    /// </summary>
    public byte[] PublicKey
    {
        get
        {
            return _strongNameKey;
        }
        set
        {
            _strongNameKey = value;
        }
    }

    /// <summary>
    /// Hex string of <see cref="PublicKey"/>.
    /// </summary>
    public string PublicKeyHex
    {
        get
        {
            if (_strongNameKey == null)
                return string.Empty;
            // Hex output is capped at 160 bytes, the size of a .NET strong-name public key blob
            // for a 1024-bit key.
            int len = Math.Min(160, _strongNameKey.Length);
            return StringUtil.ToHexString(_strongNameKey, 0, len, false);
        }
        set
        {
            _strongNameKey = StringUtil.FromHexString(value);
        }
    }

    public bool RequiresActivation
    {
        get
        {
            return _isMain;
        }
        set
        {
            _isMain = value;
        }
    }

    /// <summary>
    /// The licence data that DecodeLicense reads holds no phase, so every licence counts as a
    /// trial and LicenseChecker's expiry grace applies to each offline licence.
    /// </summary>
    public PhaseKind Phase => PhaseKind.Trial;

    public ChannelKind Channel { get; set; }

    public bool HasFeature(LicensedFeature feature)
    {
        // A null feature list, as before DecodeLicense runs, means no feature is licensed.
        // Otherwise the check is a linear scan for an exact enum match.
        LicensedFeature[] featureSet = _featureSet;
        if (featureSet == null)
            return false;
        for (int i = 0; i < _featureSet.Length; i++)
        {
            LicensedFeature current = _featureSet[i];
            LicensedFeature f = feature;
            if (current == f)
                return true;
        }
        return false;
    }

    public void RequireFeature(LicensedFeature feature)
    {
        // Throws with a fixed looked-up message that does not name the feature.
        if (!HasFeature(feature))
            throw new Exception(StringResources.LookupString(7269));
    }

    public void VerifyAssembly(Assembly parentAssembly)
    {
        // Rejects an unsigned parent assembly first, then one whose key length differs from the
        // licence key.
        byte[] publicKey = parentAssembly.GetName().GetPublicKey();
        if (publicKey == null || publicKey.Length == 0)
            throw new Exception(string.Concat(StringResources.LookupString(7284), parentAssembly.GetName().FullName, StringResources.LookupString(7234)));
        if (publicKey.Length != _strongNameKey.Length)
            throw new Exception(string.Concat(StringResources.LookupString(7284), parentAssembly.GetName().FullName, StringResources.LookupString(7339)));
        bool equal = true;
        // The check passes if the parent's key equals either the licence key or this assembly's
        // own key. Both comparisons run before the combined result is tested.
        for (int index = publicKey.Length - 1; index >= 0; --index)
        {
            if (publicKey[index] != _strongNameKey[index])
            {
                equal = false;
                break;
            }
        }
        bool equalToOriginal = true;
        byte[] thisPublicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
        for (int index = publicKey.Length - 1; index >= 0; --index)
        {
            if (publicKey[index] != thisPublicKey[index])
            {
                equalToOriginal = false;
                break;
            }
        }
        if (!(equal | equalToOriginal))
            throw new Exception(string.Concat(StringResources.LookupString(7284), parentAssembly.GetName().FullName, StringResources.LookupString(7339)));
    }
}

/// <summary>
/// Supplies the product info of this assembly.
/// </summary>
internal class ProductInfoProvider
{
    internal static ProductInfoAttribute Current
    {
        get
        {
            // Builds a new attribute on each access from three looked-up strings. The third must
            // parse as a date, or the getter throws.
            return new ProductInfoAttribute(StringResources.LookupString(7318), StringResources.LookupString(7326), StringResources.LookupString(7393));
        }
    }
}

/// <summary>
/// Product name, edition and build date of an assembly.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
internal class ProductInfoAttribute : Attribute
{
    string _productName;
    string _edition;
    DateTime _buildDate;

    /// <summary>
    /// Required constructor.
    /// </summary>
    /// <param name="productName"></param>
    /// <param name="edition"></param>
    /// <param name="buildDate"></param>
    public ProductInfoAttribute(string productName, string edition, string buildDate)
    {
        _productName = productName;
        _edition = edition;
        // Parsing with the invariant culture reads the build date the same way on every machine
        // locale. An unparseable string throws FormatException.
        _buildDate = DateTime.Parse(buildDate, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Return the product name.
    /// </summary>
    public string ProductName
    {
        get
        {
            return _productName;
        }
    }

    /// <summary>
    /// Return the edition.
    /// </summary>
    public string Edition
    {
        get
        {
            return _edition;
        }
    }

    /// <summary>
    /// Return the build date.
    /// </summary>
    public DateTime BuildDate
    {
        get
        {
            return _buildDate;
        }
    }

    /// <summary>
    /// Extracts the product info attribute.
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    internal static ProductInfoAttribute GetAttribute(Type t)
    {
        // Searches inherited attributes too and takes the first one found. A type without the
        // attribute throws IndexOutOfRangeException.
        return (ProductInfoAttribute)t.GetCustomAttributes(typeof(ProductInfoAttribute), true)[0];
    }
}
