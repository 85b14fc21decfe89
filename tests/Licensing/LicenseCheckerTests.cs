using System;
using CryptoUtilities;
using Xunit;

namespace QUAVIRA.Tests.Licensing
{
    public class LicenseCheckerTests
    {
        [Fact]
        public void EnsureLicensed_WithNoLicenseInstalled_Refuses()
        {
            Assert.ThrowsAny<Exception>(() => LicenseChecker.EnsureLicensed(LicensedFeature.WwCadBasicNetCore));
        }
    }
}
