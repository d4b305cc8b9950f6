/*
 * Checks that the stylesheet and script view components turn a missing or empty asset address into
 * a model marked as absent instead of letting the service's exception escape. The tests use the
 * shared service factory, and a fake logger shows what was logged.
 */
using DormeTix.CacheBust.Components.Script;
using DormeTix.CacheBust.Components.Stylesheet;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.Extensions.Logging.Testing;

namespace DormeTix.CacheBust.Tests;

public class ComponentTests : IDisposable
{
    // A web root that holds no file at all.
    private readonly string _webRoot = Directory.CreateTempSubdirectory("cachebust-").FullName;

    public void Dispose() => Directory.Delete(_webRoot, true);

    [Fact]
    public void StylesheetMissingFileIsLoggedNotThrown()
    {
        var logger = new FakeLogger<StylesheetViewComponent>();
        var component = new StylesheetViewComponent(CacheBustServiceTests.Service(_webRoot, "true", "path"), logger);

        var result = Assert.IsType<ViewViewComponentResult>(component.Invoke("/css/missing.css", "screen"));

        var model = Assert.IsType<StylesheetViewModel>(result.ViewData!.Model);
        Assert.False(model.Exists);
        Assert.Equal(string.Empty, model.Href);
        // The logged text is the service's FileNotFoundException message, so the component is
        // expected to log that error as is rather than throw it.
        Assert.Equal("File not found '/css/missing.css'", logger.LatestRecord.Message);
    }

    [Theory]
    [InlineData("/js/missing.js", 1)]
    [InlineData("", 0)]
    public void ScriptMissingOrEmptySrcWritesTypeOnly(string src, int errorsLogged)
    {
        var logger = new FakeLogger<ScriptViewComponent>();
        var component = new ScriptViewComponent(CacheBustServiceTests.Service(_webRoot, "true", "path"), logger);

        var result = Assert.IsType<ViewViewComponentResult>(component.Invoke(src, "module"));

        var model = Assert.IsType<ScriptViewModel>(result.ViewData!.Model);
        Assert.False(model.Exists);
        Assert.Equal(@"type=""module""", model.Attributes());
        // An empty src logs nothing, while a missing file logs one record; in both cases only the
        // type attribute is written.
        Assert.Equal(errorsLogged, logger.Collector.Count);
    }
}
