/*
 * Checks that a C1Licensing whose key file is absent, or whose key string holds no licence, throws
 * on reading and leaves no licensed system; a licence never read also counts as expired.
 */
using System;
using System.IO;
using Pelmemex.C1.Programmability;
using Xunit;

public class LicensingTests
{
    [Fact]
    public void MissingOrMalformedLicenceLeavesNoLicensedSystem()
    {
        C1Licensing missing = new C1Licensing("test-key");
        Assert.Throws<FileNotFoundException>(() =>
            missing.ReadLicenseKeyFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"), true));
        Assert.False(missing.IsThisSystemLicensed());
        Assert.True(missing.IsLicenseExpired());

        C1Licensing malformed = new C1Licensing("test-key");
        Assert.ThrowsAny<Exception>(() =>
            malformed.ReadLicenseKeyString("----BEGIN_KEY----\nnot a licence key\n----END_KEY----", true));
        Assert.Empty(malformed.Systems);
        Assert.False(malformed.IsThisSystemLicensed());
    }

}
