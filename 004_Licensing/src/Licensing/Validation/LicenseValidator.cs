/*
 * Verifies a signed XML license against an embedded RSA public key and fills a LicenseResult for
 * the product named by the assembly's LicenseAttribute. CheckLicense is the entry point, and
 * Validate runs the checks in order, stopping at the first failure with a Message set on the
 * result. For trial licenses, first-use and last-use times are kept in an encrypted per-user
 * registry value through ReadTrialInfo and WriteTrialInfo, both going through TrialDataCodec. The
 * static constructor adjusts CryptoConfig's internal name table once, before any check runs.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Licensing.Results;

namespace Licensing.Validation
{
	internal sealed class LicenseValidator
	{
		/// <summary>
		/// Reads a non-public static CryptoConfig property to force its setup, then takes a
		/// non-public static Hashtable field and adds each entry's value as a key mapped to itself
		/// unless already present. The loop walks a copy because adding to a Hashtable while
		/// enumerating it throws. Any failure, including a missing member, is swallowed, so the
		/// type still initializes.
		/// </summary>
		static LicenseValidator()
		{
			try
			{
				Type cryptoConfigType = typeof(CryptoConfig);
				PropertyInfo property = cryptoConfigType.GetProperty(StringTable.Get(158), BindingFlags.NonPublic | BindingFlags.Static);
				property.GetValue(null, null);
				FieldInfo field = cryptoConfigType.GetField(StringTable.Get(186), BindingFlags.NonPublic | BindingFlags.Static);
				Hashtable hashtable = field.GetValue(null) as Hashtable;
				if (hashtable == null)
				{
					return;
				}
				Hashtable hashtable2 = new Hashtable((IDictionary)hashtable);
				foreach (DictionaryEntry entry in hashtable2)
				{
					if (!hashtable.ContainsKey(entry.Value))
					{
						hashtable.Add(entry.Value, entry.Value);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		internal static void ReportStatus(LicenseType type)
		{
		}

		/// <summary>
		/// Uses the first LicenseAttribute on the executing assembly, so an assembly without one
		/// throws here. Validate fills the result in place, and its return value is that same
		/// object.
		/// </summary>
		internal static LicenseResult CheckLicense(LicenseType type)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			object[] attributes = assembly.GetCustomAttributes(typeof(LicenseAttribute), true);
			LicenseAttribute attribute = (LicenseAttribute)attributes[0];
			string productName = attribute.ProductName;
			LicenseResult result = new LicenseResult(productName);
			Validate(result, assembly, attribute, type);
			return result;
		}

		/// <summary>
		/// A result that passes every check keeps Message null. Lookups and parsing after the
		/// signature step are not caught, so a signed but malformed product element throws to the
		/// caller.
		/// </summary>
		private static LicenseResult Validate(LicenseResult result, Assembly assembly, LicenseAttribute attribute, LicenseType requiredType)
		{
			string publicKey = StringTable.Get(214);
			CspParameters cspParameters = new CspParameters();
			cspParameters.Flags = CspProviderFlags.UseMachineKeyStore;
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cspParameters);
			rsa.FromXmlString(publicKey);
			XmlDocument license = QUAVIRA.License.GetLicense();
			SignedXml signedXml = new SignedXml(license);
			// LoadXml throws when the signature element is missing or malformed, and that
			// exception is kept on the result.
			try
			{
				XmlNode signature = license.GetElementsByTagName(StringTable.Get(704), StringTable.Get(726))[0];
				signedXml.LoadXml((XmlElement)signature);
			}
			catch (Exception exception)
			{
				result.Message = StringTable.Get(798);
				result.Error = exception;
				return result;
			}
			if (!signedXml.CheckSignature(rsa))
			{
				result.Message = StringTable.Get(1532);
				return result;
			}
			XmlNodeList elementsByTagName = license.GetElementsByTagName(StringTable.Get(854));
			XmlNode product = null;
			foreach (XmlNode node in elementsByTagName)
			{
				if (node.Attributes[StringTable.Get(872)].Value == result.ProductName)
				{
					product = node;
					break;
				}
			}
			if (product == null)
			{
				result.Message = StringTable.Get(884);
				return result;
			}
			Version version = assembly.GetName().Version;
			string[] array = product.Attributes[StringTable.Get(916)].Value.Split('.');
			int major = array[0] == StringTable.Get(934) ? 255 : int.Parse(array[0], CultureInfo.InvariantCulture);
			int minor = array[1] == StringTable.Get(940) ? 255 : int.Parse(array[1], CultureInfo.InvariantCulture);
			int build = array[2] == StringTable.Get(946) ? 255 : int.Parse(array[2], CultureInfo.InvariantCulture);
			Version version2 = new Version(major, minor, build);
			if (version.CompareTo(version2) > 0)
			{
				result.Message = StringTable.Get(952);
				return result;
			}
			// Unknown type names stay None, and the test below relies on LicenseType's declared
			// order, so a Standard license fails when Professional is required.
			LicenseType licenseType = LicenseType.None;
			string typeName = product.Attributes[StringTable.Get(1000)].Value;
			if (typeName == StringTable.Get(1018))
			{
				licenseType = LicenseType.Standard;
			}
			else if (typeName == StringTable.Get(1032))
			{
				licenseType = LicenseType.Professional;
			}
			else if (typeName == StringTable.Get(1052))
			{
				licenseType = LicenseType.Enterprise;
			}
			if (requiredType > licenseType)
			{
				result.Message = StringTable.Get(1080);
				return result;
			}
			// A license dated before the assembly's declared release date is refused.
			DateTime dateTime = DateTime.Parse(product.Attributes[StringTable.Get(1142)].Value, CultureInfo.InvariantCulture);
			if (dateTime < attribute.ReleaseDate)
			{
				result.Message = StringTable.Get(1174) + result.ProductName + StringTable.Get(1268);
				return result;
			}
			string text = product.Attributes[StringTable.Get(1314)].Value;
			// Full license: no trial state is read or written.
			if (text == StringTable.Get(1326))
			{
				result.Level = licenseType;
				XmlNodeList elementsByTagName2 = license.GetElementsByTagName(StringTable.Get(1344));
				result.LicenseData = elementsByTagName2[0].InnerText;
				return result;
			}
			if (text == StringTable.Get(1364))
			{
				result.IsTrial = true;
				DateTime firstUse;
				DateTime lastUse;
				if (ReadTrialInfo(attribute, out firstUse, out lastUse))
				{
					// The trial runs 31 days from first use. With first use 10 days and 3 hours
					// ago, trialEnd - now is 20 days 21 hours, and Days truncates that to 20.
					DateTime trialEnd = firstUse.AddDays(31d);
					DateTime now = DateTime.UtcNow;
					// A stored last use later than now is refused without rewriting the record, so
					// winding the clock back does not extend the trial.
					if (lastUse.Ticks > now.Ticks)
					{
						result.Message = StringTable.Get(1378);
						return result;
					}
					// Now is saved as the last use before the expiry test, so every run advances
					// the stored time, even once the trial has ended.
					WriteTrialInfo(attribute, firstUse, now);
					if (DateTime.Compare(trialEnd, now) >= 0)
					{
						result.DaysRemaining = Math.Max(0, trialEnd.Subtract(now).Days);
						result.Level = licenseType;
						return result;
					}
					result.Message = StringTable.Get(1422);
					return result;
				}
				// No usable trial record, including one from an older build, starts a new trial
				// that reports 30 days.
				result.DaysRemaining = 30;
				WriteTrialInfo(attribute, DateTime.UtcNow, DateTime.UtcNow);
				result.Level = licenseType;
				return result;
			}
			result.Message = StringTable.Get(1490);
			return result;
		}

		/// <summary>
		/// Builds the body from product name and days remaining between fixed texts, and uses the
		/// product name plus a fixed suffix as the caption.
		/// </summary>
		internal static void ShowLicenseMessage(LicenseResult result)
		{
			string[] array = new string[5];
			array[0] = StringTable.Get(1568);
			array[1] = result.ProductName;
			array[2] = StringTable.Get(1650);
			array[3] = result.DaysRemaining.ToString();
			array[4] = StringTable.Get(1658);
			MessageBox.Show(string.Concat(array), result.ProductName + StringTable.Get(1686));
		}

		/// <summary>
		/// Returns true only when all three comma-separated fields (version, first use, last use)
		/// are present and the running assembly's major.minor.build is not newer than the stored
		/// version. Decoding failures return false, but a bad version or date field throws.
		/// firstUse can already be set when the version test fails.
		/// </summary>
		private static bool ReadTrialInfo(LicenseAttribute attribute, out DateTime firstUse, out DateTime lastUse)
		{
			firstUse = DateTime.MinValue;
			lastUse = DateTime.MinValue;
			RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(StringTable.Get(1702), true);
			if (registryKey == null)
			{
				return false;
			}
			RegistryKey registryKey2 = registryKey.OpenSubKey(StringTable.Get(1722), true);
			if (registryKey2 == null)
			{
				return false;
			}
			RegistryKey registryKey3 = registryKey2.OpenSubKey(StringTable.Get(1730));
			if (registryKey3 == null)
			{
				return false;
			}
			string text = (string)registryKey3.GetValue(attribute.RegistryValueName);
			if (text == null || text == string.Empty)
			{
				return false;
			}
			try
			{
				text = Encoding.Unicode.GetString(TrialDataCodec.Decrypt(TrialDataCodec.Decode(text)));
			}
			catch (Exception)
			{
				return false;
			}
			string[] source = text.Split(',');
			if (source == null || source.Length != 3)
			{
				return false;
			}
			string text2 = source[0];
			if (text2 == null || text2 == string.Empty)
			{
				return false;
			}
			Version right = new Version(text2);
			string text3 = source[1];
			if (text3 == null || text3 == string.Empty)
			{
				return false;
			}
			firstUse = DateTime.Parse(text3, CultureInfo.InvariantCulture);
			string text4 = source[2];
			if (text4 == null || text4 == string.Empty)
			{
				return false;
			}
			lastUse = DateTime.Parse(text4, CultureInfo.InvariantCulture);
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			version = new Version(version.Major, version.Minor, version.Build);
			right = new Version(right.Major, right.Minor, right.Build);
			return version.CompareTo(right) <= 0;
		}

		/// <summary>
		/// Stores the current assembly version and both times in the sortable pattern, which keeps
		/// whole seconds only, then Unicode-encodes, encrypts and encodes the text. That is the
		/// reverse of ReadTrialInfo's decoding. Missing keys are created.
		/// </summary>
		private static void WriteTrialInfo(LicenseAttribute attribute, DateTime firstUse, DateTime lastUse)
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(StringTable.Get(1810));
			RegistryKey registryKey2 = registryKey.CreateSubKey(StringTable.Get(1830));
			RegistryKey registryKey3 = registryKey2.CreateSubKey(StringTable.Get(1838));
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			string data = string.Format(StringTable.Get(1918), version.ToString(), firstUse.ToString(CultureInfo.InvariantCulture.DateTimeFormat.SortableDateTimePattern, CultureInfo.InvariantCulture), lastUse.ToString(CultureInfo.InvariantCulture.DateTimeFormat.SortableDateTimePattern, CultureInfo.InvariantCulture));
			string value = TrialDataCodec.Encode(TrialDataCodec.Encrypt(Encoding.Unicode.GetBytes(data)));
			registryKey3.SetValue(attribute.RegistryValueName, value);
		}
	}
}
