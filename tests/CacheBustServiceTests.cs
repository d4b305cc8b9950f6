/*
 * Checks how CacheBustService turns an asset address into a stamped one, building the service from
 * a real host environment rooted in a temporary web root and from in-memory settings. The expected
 * stamp is each fixture file's last-write time in ticks.
 */
using DormeTix.CacheBust.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;

namespace DormeTix.CacheBust.Tests;

public class CacheBustServiceTests : IDisposable
{
    /// <summary>
    /// xUnit creates a fresh instance for each test, so every test gets its own temporary web root,
    /// which Dispose removes with its files.
    /// </summary>
    private readonly string _webRoot = Directory.CreateTempSubdirectory("cachebust-").FullName;

    public CacheBustServiceTests()
    {
        Directory.CreateDirectory(Path.Combine(_webRoot, "css"));
        File.WriteAllText(Path.Combine(_webRoot, "css", "site.css"), "body {}");
        File.WriteAllText(Path.Combine(_webRoot, "site.css"), "body {}");
    }

    public void Dispose() => Directory.Delete(_webRoot, true);

    /// <summary>
    /// Shared with ComponentTests; the values go in as raw strings under the DormeTix.CacheBust
    /// section.
    /// </summary>
    internal static CacheBustService Service(string webRoot, string enabled, string mode)
    {
        var environment = WebApplication.CreateBuilder(new WebApplicationOptions { WebRootPath = webRoot }).Environment;
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["DormeTix.CacheBust:Enabled"] = enabled,
            ["DormeTix.CacheBust:Mode"] = mode
        }).Build();
        return new CacheBustService(environment, configuration);
    }

    private long Ticks(string relativePath) => File.GetLastWriteTime(Path.Combine(_webRoot, relativePath)).Ticks;

    [Fact]
    public void PathModeStampsTheLastFolder()
    {
        var service = Service(_webRoot, "true", "path");

        Assert.Equal($"/css/v-{Ticks("css/site.css")}/site.css", service.FingerPrint("/css/site.css"));
        // A root-level file gets the stamp as its first segment, and an address with no leading
        // slash is expected back with one.
        Assert.Equal($"/v-{Ticks("site.css")}/site.css", service.FingerPrint("/site.css"));
        Assert.Equal($"/v-{Ticks("site.css")}/site.css", service.FingerPrint("site.css"));
    }

    [Fact]
    public void QueryModeAddsOrExtendsTheQuery()
    {
        var service = Service(_webRoot, "true", "query");
        var ticks = Ticks("css/site.css");

        Assert.Equal($"/css/site.css?v={ticks}", service.FingerPrint("/css/site.css"));
        // An existing query keeps its order, and v is appended after an ampersand.
        Assert.Equal($"/css/site.css?x=1&v={ticks}", service.FingerPrint("/css/site.css?x=1"));
    }

    /// <summary>
    /// The disabled case names a missing file, so it also shows that nothing is thrown while the
    /// service is disabled.
    /// </summary>
    [Theory]
    [InlineData("true", "none", "/css/site.css")]
    [InlineData("false", "path", "/css/missing.css")]
    public void OtherModeOrDisabledLeavesTheAddress(string enabled, string mode, string path)
    {
        Assert.Equal(path, Service(_webRoot, enabled, mode).FingerPrint(path));
    }

    [Fact]
    public void MissingFileThrows()
    {
        var ex = Assert.Throws<FileNotFoundException>(() => Service(_webRoot, "true", "path").FingerPrint("/css/missing.css"));

        Assert.Equal("File not found '/css/missing.css'", ex.Message);
    }
}
