/*
 * Enforces product licensing for the calling code. EnsureLicensed and CheckLicensed capture the
 * caller's stack and pass it to Protection_Check, which calls LoadLicense and then tests the
 * requested feature. LoadLicense reads the raw license bytes, checks a format marker, picks an RSA
 * public key by algorithm number, and decrypts and decodes the license into a LicenseInfo. It then
 * binds the license to a calling assembly by walking the stack for a matching public key token or
 * key. Licenses that need activation exchange a random challenge with a server and check the
 * signed reply, while the others are checked against release and trial expiry dates; failures are
 * reported by throwing an Exception whose text comes from StringTable.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Net;
using System.Net.Http;

namespace CryptoUtilities
{
    /// <summary>
    /// Stateless apart from the static rsaPublicKey field, so every check re-reads and re-verifies
    /// the license from scratch.
    /// </summary>
    internal sealed class LicenseChecker
    {
        /// <summary>
        /// The assembly that defines int, which is the core library; the stack walk in LoadLicense
        /// skips frames whose method belongs to it, so runtime frames neither match nor end the
        /// walk.
        /// </summary>
        private static readonly Assembly coreAssembly = typeof(int).Assembly;

        private const string SupportMessage = "Please e-mail support at support@softwarevendor.example.";
        private const string LicenseErrorMessage = "An error occurred while checking the license. Please e-mail support at support@softwarevendor.example.";
        private const string HttpHomeUrl = "http://softwarevendor.example";
        private const string HttpsHomeUrl = "https://softwarevendor.example";
        private const string LicensesUrl = "https://softwarevendor.example/SoftwareLicenses";
        private const string ProlongTrialUrl = "https://softwarevendor.example/SoftwareLicenses/ProlongTrialLicense";
        /// <summary>
        /// Overwritten on each LoadLicense call with the key for the license's algorithm, and
        /// reused to verify the activation reply when the reply names the same algorithm.
        /// </summary>
        private static RSA rsaPublicKey;
        /// <summary>
        /// The only algorithm number Protection_GetRSAPublicKey accepts; a license or reply naming
        /// any other number makes it throw.
        /// </summary>
        private const int RsaKeyVersion = 2;

        private static class Logger
        {
            /// <summary>
            /// Discards its text, so every Logger.Log call in this class has no effect.
            /// </summary>
            public static void Log(string text) { }
        }

        #region License check

        /// <summary>
        /// StackTrace(2) starts two frames above this method, skipping this method and its direct
        /// caller; NoInlining keeps this method a real frame so that count of two stays correct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureLicensed(LicensedFeature feature)
        {
            Boolean isOnlineLicense;
            Protection_Check(new StackTrace(2), feature, out isOnlineLicense);
        }

        /// <summary>
        /// Same frame skipping as EnsureLicensed, but also reports whether the license needs online
        /// activation, in which case the feature list was not checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CheckLicensed(LicensedFeature feature, out Boolean isOnlineLicense)
        {
            Protection_Check(new StackTrace(2), feature, out isOnlineLicense);
        }

        /// <summary>
        /// Throws on any failure and returns the decoded license only when the format, signature,
        /// caller binding and activation or expiry checks all pass; stackTrace is the caller's
        /// stack used for the binding check and for error diagnostics.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseInfo LoadLicense(StackTrace stackTrace)
        {
            LicenseInfo licenseStruct = new LicenseInfo();
            Byte[] externalPublicKey = null;
            Byte[] licenseBytes = WWLicense.GetLicense();

            // Check if a license is present
            if (licenseBytes == null)
                throw new Exception(StringTable.GetString(10834));

            // Check the version
            Int32 tempInt = 0;
            // The first value read must be 1; the second, read from the position the first read
            // leaves in tempInt, selects the RSA key used to decrypt the license.
            if (LicenseCodec.UnpackLengthLE(licenseBytes, ref tempInt) != 1)
                throw new Exception(StringTable.GetString(11232));
            UInt16 licenseAlgorithm = LicenseCodec.UnpackLengthLE(licenseBytes, ref tempInt);

            rsaPublicKey = Protection_GetRSAPublicKey(licenseAlgorithm);

            // Decrypt license
            LicenseCodec.DecodeLicense(LicenseCodec.Decrypt(rsaPublicKey, licenseBytes), licenseStruct);

            // found becomes true only when a stack frame's assembly matches the license's token
            // (and its key, for licenses that need no activation).
            Boolean found = false;
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            // Check the license mode
            if (licenseStruct.RequiresActivation || (licenseStruct.PublicKey != null && licenseStruct.PublicKeyToken != null))
            {
                // The walk passes over frames from assemblies signed with this assembly's own
                // public key and stops at the first frame from any other assembly, so only the
                // first outside caller can match. For example, frames [this library, this library,
                // application] test the application's token; if it differs, the walk ends there.
                // If this assembly is unsigned, ownPublicKey is null, AreEqual returns false and
                // the walk stops after the first non-core frame.
                Byte[] ownPublicKey = executingAssembly.GetName().GetPublicKey();
                for (Int32 k = 0; k < stackTrace.FrameCount; k++)
                {
                    Assembly assembly = stackTrace.GetFrame(k).GetMethod().DeclaringType.Assembly;
                    if (assembly == coreAssembly)
                        continue;

                    AssemblyName assemblyName = assembly.GetName();
                    Byte[] publicKeyToken = assemblyName.GetPublicKeyToken();
                    Byte[] publicKey = assemblyName.GetPublicKey();
                    // Activation licenses match on the token alone; the others need both token and
                    // full public key to match.
                    if (Protection_AreEqual(publicKeyToken, licenseStruct.PublicKeyToken) && (licenseStruct.RequiresActivation || Protection_AreEqual(publicKey, licenseStruct.PublicKey)))
                    {
                        // Kept only on a match, so it is non-null exactly when found is true.
                        externalPublicKey = publicKey;
                        found = true;
                        break;
                    }
                    if (Protection_AreEqual(ownPublicKey, publicKey) == false)
                        break;
                }
            }

            // An activation license must name a token, since its binding relies on the token
            // alone; the message appends the frame dump from Protection_GetFrames.
            if (licenseStruct.RequiresActivation)
                if (licenseStruct.PublicKeyToken == null)
                    throw new Exception(StringTable.GetString(11153) + Protection_GetFrames(licenseStruct, stackTrace));

            // When the license names a token, a caller whose token did not match is rejected.
            if (licenseStruct.PublicKeyToken != null)
                if (found == false)
                {
                    if (externalPublicKey == null)
                        throw new Exception(StringTable.GetString(11183) + Protection_FormatBytes(licenseStruct.PublicKeyToken, false) + StringTable.GetString(11046));
                    else
                        throw new Exception(StringTable.GetString(10432) + Protection_FormatBytes(licenseStruct.PublicKeyToken, false) + StringTable.GetString(10378) + Protection_GetFrames(licenseStruct, stackTrace));
                }

            // The same rejection applies when the license names a full public key, with a message
            // that shows that key.
            if (licenseStruct.PublicKey != null)
                if (found == false)
                {
                    if (externalPublicKey == null)
                        throw new Exception(StringTable.GetString(11183) + Protection_FormatBytes(licenseStruct.PublicKeyToken, false) + StringTable.GetString(11046));
                    else
                        throw new Exception(StringTable.GetString(10304) + Protection_FormatBytes(licenseStruct.PublicKey, false) + StringTable.GetString(10378) + Protection_GetFrames(licenseStruct, stackTrace));
                }

            if (licenseStruct.RequiresActivation)
            {
                // Challenge layout: bytes 0–15 copy the license id and bytes 16–31 are random, so
                // each reply is tied to both this license and this request. Base64 of 32 bytes is
                // 44 characters and is escaped because it may contain '+', '/' and '='.
                Byte[] challenge = new Byte[32];
                Array.Copy(licenseStruct.LicenseId, challenge, 16);
                RandomNumberGenerator.Create().GetBytes(challenge, 16, 16);
                String challengeString = Uri.EscapeDataString(Convert.ToBase64String(challenge));
                // A null or empty reply, or a reply equal to a specific StringTable string, is
                // treated as refused activation.
                String response = Protection_GetNextSession(StringTable.GetString(10347) + challengeString);
                if (String.IsNullOrEmpty(response))
                    throw new Exception(StringTable.GetString(10298));
                if (response == StringTable.GetString(10644))
                    throw new Exception(StringTable.GetString(10298));

                // The reply uses the same header layout as the license: the first value is skipped
                // and the second selects the RSA key used to verify it.
                Byte[] responseBytes = Convert.FromBase64String(response);
                Int32 offset = 0;
                LicenseCodec.UnpackLengthLE(responseBytes, ref offset);
                UInt16 responseAlgorithm = LicenseCodec.UnpackLengthLE(responseBytes, ref offset);
                if (responseAlgorithm == licenseAlgorithm)
                {
                    Protection_ApplyServerResponse(licenseStruct, challenge, responseBytes, rsaPublicKey);
                }
                else
                {
                    // A reply naming a different algorithm gets its own key, which is disposed
                    // after use; the matching case reuses the static key instead.
                    using (RSA responseKey = Protection_GetRSAPublicKey(responseAlgorithm))
                        Protection_ApplyServerResponse(licenseStruct, challenge, responseBytes, responseKey);
                }
            }
            else
            {
                // Licenses that need no activation are rejected when their expiry precedes
                // WWConstants.ReleaseDate.
                if (licenseStruct.ExpiryDate < WWConstants.ReleaseDate)
                    throw new Exception(StringTable.GetString(10650) + licenseStruct.ExpiryDate + StringTable.GetString(10664));

                // Trial licenses also get a 31-day grace period measured from ExpiryDate against
                // the current UTC time: with an expiry on day 0, the check passes through day 31
                // and throws once the time is later than that.
                if (licenseStruct.Phase == PhaseKind.Trial)
                {
                    DateTime expiryDate = licenseStruct.ExpiryDate;
                    if (expiryDate.AddDays(31d) < DateTime.UtcNow)
                        throw new Exception(StringTable.GetString(10565));
                }
            }

            return licenseStruct;
        }


        /// <summary>
        /// Only offline licenses have their feature list enforced; for activation licenses the
        /// server's channel byte governs instead. A missing feature is written to the console and
        /// then thrown.
        /// </summary>
        private static void Protection_Check(StackTrace stackTrace, LicensedFeature feature, out Boolean isOnlineLicense)
        {
            LicenseInfo licenseData = LoadLicense(stackTrace);
            isOnlineLicense = licenseData.RequiresActivation;
            if (isOnlineLicense == false)
                if (!licenseData.HasFeature(feature))
                {
                    String textToShow = StringTable.GetString(12020) + Protection_GetFeatureName(feature) + StringTable.GetString(6938);
                    Console.WriteLine(textToShow);
                    throw new Exception(textToShow);
                }
        }


        /// <summary>
        /// Maps each known feature to a display name from StringTable; any value not listed falls
        /// back to the enum's own name.
        /// </summary>
        private static String Protection_GetFeatureName(LicensedFeature feature)
        {
            switch (feature)
            {
                case LicensedFeature.None:
                    return StringTable.GetString(6924);
                case LicensedFeature.WwCadBasic:
                    return StringTable.GetString(6971);
                case LicensedFeature.WwCadStandard:
                    return StringTable.GetString(6297);
                case LicensedFeature.WwCadProfessional:
                    return StringTable.GetString(6321);
                case LicensedFeature.WwStandard:
                    return StringTable.GetString(6230);
                case LicensedFeature.WwProfessional:
                    return StringTable.GetString(6223);
                case LicensedFeature.WwGl:
                    return StringTable.GetString(6247);
                case LicensedFeature.WwCadBasicNetCore:
                    return StringTable.GetString(6148);
                case LicensedFeature.WwCadStandardNetCore:
                    return StringTable.GetString(6177);
                case LicensedFeature.WwCadProfessionalNetCore:
                    return StringTable.GetString(6593);
                case LicensedFeature.WwStandardNetCore:
                    return StringTable.GetString(6629);
                case LicensedFeature.WwProfessionalNetCore:
                    return StringTable.GetString(6529);
                case LicensedFeature.WwCadAvalonia:
                    return StringTable.GetString(6561);
                default:
                    return feature.ToString();
            }
        }

        /// <summary>
        /// The decrypted reply must be exactly 33 bytes: the 32 challenge bytes echoed back,
        /// followed by a channel byte. A mismatch in any echoed byte means the reply does not
        /// answer this request and is rejected.
        /// </summary>
        private static void Protection_ApplyServerResponse(LicenseInfo licenseStruct, byte[] challenge, byte[] response, RSA rsaKeyPublic)
        {
            byte[] licenseData1 = LicenseCodec.Decrypt(rsaKeyPublic, response);
            if (licenseData1 == null || licenseData1.Length != 33)
                throw new Exception(StringTable.GetString(6494));

            bool flag = true;
            for (int k = 0; k < challenge.Length; k++)
            {
                if (challenge[k] != licenseData1[k])
                {
                    flag = false;
                    break;
                }
            }
            if (flag == false)
                throw new Exception(StringTable.GetString(6494));
            // Only ChannelKind.Full lets the method return normally; every other channel ends in
            // an exception.
            licenseStruct.Channel = (ChannelKind)licenseData1[32];

            switch (licenseStruct.Channel)
            {
                case ChannelKind.Full:
                    break;

                case ChannelKind.Trial:
                    // Offers a Windows Forms dialog and, on OK, opens a URL formed from a
                    // StringTable prefix and the license id as a Guid, which requires LicenseId to
                    // be exactly 16 bytes. The exception is thrown whichever button is chosen.
                    if (System.Windows.Forms.MessageBox.Show(StringTable.GetString(6456), StringTable.GetString(7850), System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                        Protection_OpenProcess(StringTable.GetString(7752) + new Guid(licenseStruct.LicenseId).ToString());
                    String trialText = StringTable.GetString(7739);
                    Logger.Log(trialText);
                    throw new Exception(trialText);

                case ChannelKind.Server:
                    String serverText = StringTable.GetString(8003);
                    Logger.Log(serverText);
                    throw new Exception(serverText);

                case ChannelKind.Invalid:
                    // Features are cleared before throwing, so this LicenseInfo carries no
                    // features afterwards.
                    licenseStruct.Features = new LicensedFeature[0];
                    throw new Exception(StringTable.GetString(6494));

                default:
                    throw new Exception(StringTable.GetString(6494));
            }
        }


        /// <summary>
        /// Builds the diagnostic text appended to binding errors. It starts with a header showing
        /// the license's token and key (a StringTable placeholder when either is null) and adds one
        /// line per frame with its assembly name, token and key. The walk repeats the stop rules of
        /// LoadLicense and adds a marker line where it ends. Unlike that walk, core-library frames
        /// are not skipped here.
        /// </summary>
        private static String Protection_GetFrames(LicenseInfo licenseData, StackTrace stackTrace)
        {
            StringBuilder sb = new StringBuilder();
            String privateKeyToken = (licenseData.PublicKeyToken == null ? StringTable.GetString(7420) : Protection_FormatBytes(licenseData.PublicKeyToken, false));
            String privatePublicKey = (licenseData.PublicKey == null ? StringTable.GetString(7420) : Protection_FormatBytes(licenseData.PublicKey, false));
            sb.AppendLine(StringTable.GetString(7393) + privateKeyToken + StringTable.GetString(7325) + StringTable.GetString(7296) + privatePublicKey);

            if (stackTrace != null)
            {
                byte[] ownPublicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                for (Int32 k = 0; k < stackTrace.FrameCount; k++)
                {
                    StackFrame frame = stackTrace.GetFrame(k);
                    AssemblyName assemblyName2 = frame.GetMethod().DeclaringType.Assembly.GetName();
                    byte[] publicKeyToken2 = assemblyName2.GetPublicKeyToken();
                    byte[] publicKey2 = assemblyName2.GetPublicKey();
                    sb.AppendLine(k + StringTable.GetString(7309) + frame.ToString() + StringTable.GetString(7344) + assemblyName2 + StringTable.GetString(7325) + StringTable.GetString(7357) + Protection_FormatBytes(publicKeyToken2, false) + StringTable.GetString(7248) + Protection_FormatBytes(publicKey2, false));
                    if (Protection_AreEqual(publicKeyToken2, licenseData.PublicKeyToken) && (licenseData.RequiresActivation || Protection_AreEqual(publicKey2, licenseData.PublicKey)))
                    {
                        sb.AppendLine(StringTable.GetString(7263));
                        break;
                    }
                    if (!Protection_AreEqual(ownPublicKey, publicKey2))
                    {
                        sb.AppendLine(StringTable.GetString(7270));
                        break;
                    }
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// A null on either side returns false, so two null arrays count as unequal; this is why an
        /// unsigned assembly never matches a license that names no token. The comparison stops at
        /// the first differing byte.
        /// </summary>
        private static Boolean Protection_AreEqual(Byte[] array1, Byte[] array2)
        {
            if ((array1 == null) || (array2 == null))
                return false;
            if (array1.Length != array2.Length)
                return false;

            Boolean equal = true;
            Int32 count = array1.Length;
            for (Int32 k = 0; k < count; k++)
            {
                if (array1[k] != array2[k])
                {
                    equal = false;
                    break;
                }
            }
            return equal;
        }


        /// <summary>
        /// Each call creates a new RSA instance loaded from an XML key string in StringTable, and
        /// the caller owns it; any version other than RsaKeyVersion throws.
        /// </summary>
        private static RSA Protection_GetRSAPublicKey(Int32 version)
        {
            Logger.Log(StringTable.GetString(7521));

            RSA rsaPublicKey = null;

            if (version == RsaKeyVersion)
            {
                Logger.Log(StringTable.GetString(7444));
                rsaPublicKey = RSA.Create();
                rsaPublicKey.FromXmlString(StringTable.GetString(4813));
                Logger.Log(StringTable.GetString(5016));
                return rsaPublicKey;
            }

            Logger.Log(StringTable.GetString(5060));
            throw new Exception(StringTable.GetString(5090));
        }


        /// <summary>
        /// Tries up to three GET requests to a StringTable base URL plus urlAddition and returns
        /// the body of the first 200 response, or null if none arrives. A non-200 success status
        /// waits 100 ms before retrying, while error statuses make GetResponse throw a WebException
        /// that leaves the loop and reaches LoadLicense.
        /// </summary>
        private static String Protection_GetNextSession(string urlAddition)
        {
            String sessionString = null;
            Int32 attempt = 3;
            for (Int32 k = 0; k < attempt; k++)
            {
                using (HttpWebResponse response = (HttpWebResponse)WebRequest.Create(StringTable.GetString(5007) + urlAddition).GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream stream = response.GetResponseStream())
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            sessionString = reader.ReadToEnd();
                            return sessionString;
                        }
                    }
                    Thread.Sleep(100);
                }
            }
            return sessionString;
        }

        /// <summary>
        /// Sets BaseAddress and the Accept header on the supplied client, and HttpClient refuses
        /// BaseAddress changes after its first request, so a fresh client is needed. Makes up to
        /// three attempts and returns String.Empty if none succeeds.
        /// </summary>
        private static async Task<string> Protection_GetLicenseAsync(HttpClient client, string urlAddition)
        {
            client.BaseAddress = new Uri(StringTable.GetString(10385));
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(StringTable.GetString(10423)));
            string licenseResponseString = String.Empty;
            Int32 attempt = 3;
            for (Int32 k = 0; k < attempt; k++)
            {
                HttpResponseMessage response = await client.GetAsync(urlAddition).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    licenseResponseString = await response.Content.ReadAsStringAsync();
                    break;
                }
                Thread.Sleep(100);
            }
            return licenseResponseString;
        }


        /// <summary>
        /// Reads the TargetFrameworkAttribute from the entry assembly and returns its framework
        /// name string.
        /// </summary>
        private static String Protection_GetTargetFramework()
        {
            var assembly = Assembly.GetEntryAssembly();
            var attribute = assembly.GetCustomAttribute<TargetFrameworkAttribute>();
            var targetFramework = attribute.FrameworkName;
            return targetFramework;
        }

        /// <summary>
        /// First tries to start url directly. If that throws, it falls back to a per-platform
        /// helper command taken from StringTable, and on an unrecognised platform it rethrows the
        /// original error. Each fallback failure is wrapped with the URL and the inner message.
        /// </summary>
        private static void Protection_OpenProcess(string url)
        {
            Process process;
            try
            {
                process = Process.Start(url);
            }
            catch
            {
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        // On Windows a substring of the URL is replaced before it is passed to the
                        // helper as an argument, and no console window is shown.
                        url = url.Replace(StringTable.GetString(4982), StringTable.GetString(4882));
                        ProcessStartInfo processStartInfo = new ProcessStartInfo(
                                StringTable.GetString(4885),
                                StringTable.GetString(4889) + url) { CreateNoWindow = true };
                        process = Process.Start(processStartInfo);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(StringTable.GetString(4867) + url + StringTable.GetString(4904) + ex.Message);
                    }
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    try
                    {
                        process = Process.Start(StringTable.GetString(4310), url);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(StringTable.GetString(4319) + url + StringTable.GetString(4904) + ex.Message);
                    }
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    try
                    {
                        process = Process.Start(StringTable.GetString(4320), url);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(StringTable.GetString(4252) + url + StringTable.GetString(4904) + ex.Message);
                    }
                }
                else
                {
                    throw;
                }
            }
            // Blocks until the started process exits.
            process.WaitForExit();
        }


        /// <summary>
        /// A null array gives a count of 0, and the overload below then returns an empty string.
        /// </summary>
        private static string Protection_FormatBytes(byte[] data, bool insertSpace = false)
        {
            return Protection_FormatBytes(data, 0, data == null ? 0 : data.Length, insertSpace);
        }


        /// <summary>
        /// Writes output[offset] first and then count - 1 further bytes, each formatted with a
        /// StringTable format string and optionally separated by a space; a null or empty array
        /// gives String.Empty.
        /// </summary>
        private static String Protection_FormatBytes(byte[] output, int offset, int count, bool insertSpace = false)
        {
            if (output == null || output.Length == 0)
                return String.Empty;

            StringBuilder stringBuilder = new StringBuilder(output.Length * 3 - 1);

            stringBuilder.Append(output[offset].ToString(StringTable.GetString(4281)));
            for (int i = 1; i < count; i++)
            {
                if (insertSpace)
                    stringBuilder.Append(' ');
                stringBuilder.Append(output[offset + i].ToString(StringTable.GetString(4281)));
            }
            return stringBuilder.ToString();
        }
        #endregion
    }
}
