using SocketQ.Models;
using Xunit;

namespace SocketQ.Tests;

/// <summary>
/// ApplicationData lies under XDG_CONFIG_HOME on Linux; it is pointed at a temporary folder before
/// LicenseManager is first used, so the user's own trial and licence files are never touched.
/// </summary>
[Collection("process state")]
public class LicenseManagerTests
{
    private static readonly string AppFolder;

    static LicenseManagerTests()
    {
        string configHome = Directory.CreateTempSubdirectory("socketq-config-").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
        AppFolder = Path.Combine(configHome, "SocketQ");
    }

    public LicenseManagerTests()
    {
        if (Directory.Exists(AppFolder))
            Directory.Delete(AppFolder, true);
    }

    private static void StartTrialDaysAgo(double days)
    {
        Directory.CreateDirectory(AppFolder);
        File.WriteAllText(Path.Combine(AppFolder, "trial.dat"), DateTime.Now.AddDays(-days).ToString("O"));
    }

    [Fact]
    public void FirstCheckStartsTrial()
    {
        Assert.False(LicenseManager.IsTrialExpired());
        Assert.True(File.Exists(Path.Combine(AppFolder, "trial.dat")));
        Assert.False(LicenseManager.IsTrialExpired());
    }

    [Fact]
    public void TrialOlderThanThreeDaysIsExpired()
    {
        StartTrialDaysAgo(3.01);

        Assert.True(LicenseManager.IsTrialExpired());
    }

    [Fact]
    public void ActivationLiftsExpiredTrial()
    {
        StartTrialDaysAgo(10);

        LicenseManager.Activate();

        Assert.True(LicenseManager.IsActivated());
        Assert.False(LicenseManager.IsTrialExpired());
    }
}
