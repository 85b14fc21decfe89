/*
 * Holds one license check's outcome: the product name set at construction, plus level, trial
 * state, days left, message, license data and any caught exception.
 */
using System;

namespace Licensing.Results
{
	internal class LicenseResult
	{
		public LicenseResult(string productName)
		{
			ProductName = productName;
		}

		public byte Tier { get; set; }

		public string ProductName { get; private set; }

		public LicenseType Level { get; set; }

		public bool IsTrial { get; set; }

		public int DaysRemaining { get; set; }

		public string Message { get; set; }

		public string LicenseData { get; set; }

		public Exception Error { get; set; }
	}
}
