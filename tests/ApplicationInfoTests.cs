/*
 * Tests the application-info service through the shared host fixture. It covers the database and
 * empty-response status checks, the release, site, license and component-version information, and
 * the listing and download of the service's log files. Each call passes a new Guid as its session.
 * The log test logs in first so that the log file exists and holds a login entry before it is
 * listed and fetched.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GalraNo.Contract.Mobile.ApplicationInfo;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.iFX.Server.Logging;
using Xunit;

/// <summary>
/// Joins the xUnit collection named host, so one Host instance is shared with the other classes of
/// that collection and their tests do not run in parallel.
/// </summary>
[Collection("host")]
public class ApplicationInfoTests
{
    private readonly Host host;

    public ApplicationInfoTests(Host host)
    {
        this.host = host;
    }

    [Fact]
    public void StatusAndApplicationInfo()
    {
        Assert.True(host.Call<IApplicationInfoManager, bool>(Guid.NewGuid(), s => s.GetDatabaseStatus()));
        Assert.True(host.Call<IApplicationInfoManager, bool>(Guid.NewGuid(), s => s.GetEmptyResponse()));
        ApplicationInformation info = host.Call<IApplicationInfoManager, ApplicationInformation>(Guid.NewGuid(), s => s.GetApplicationInfo());
        Assert.Equal("1.0", info.ReleaseVersion);
        Assert.Equal(new Guid("33333333-0000-0000-0000-000000000001"), info.SiteID);
        Assert.Equal("MOBILE-KEY-1", info.LicenseKey);
        Assert.Equal("5.9.0.0", info.ComponentVersions.Single(c => c.Name == "DB").Version);
    }

    [Fact]
    public void LogsListsAndSendsTheLogFiles()
    {
        // A login writes the service's log.
        host.Call<IUserSecurityManager, bool>(Guid.NewGuid(), s => s.Login("jdoe", "ENC-secret"));
        Assert.Contains("GalraNo.log", host.Call<IApplicationInfoManager, string[]>(Guid.NewGuid(), s => s.Logs().Select(f => f.Name).ToArray()));

        LogResponse response = host.Call<IApplicationInfoManager, LogResponse>(Guid.NewGuid(), s => s.Log(new LogRequest { LogName = "GalraNo.log" }));
        // The log content arrives as raw deflate data, so it is unpacked through a DeflateStream
        // before the login entry is searched for in its text.
        using (var reader = new StreamReader(new DeflateStream(new MemoryStream(response.Content), CompressionMode.Decompress)))
        {
            Assert.Contains("LoggerUserLogin", reader.ReadToEnd());
        }

        // A log name that does not exist gives a response whose Content is null, not a fault.
        Assert.Null(host.Call<IApplicationInfoManager, LogResponse>(Guid.NewGuid(), s => s.Log(new LogRequest { LogName = "missing.log" })).Content);
    }
}
