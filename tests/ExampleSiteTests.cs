/*
 * Runs the example site and a bare host to check the middleware end to end. The page test fetches
 * the stamped addresses the page writes, and the middleware test echoes the path that is left once
 * the middleware has run.
 */
using System.Text.RegularExpressions;
using DormeTix.CacheBust.Middleware;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace DormeTix.CacheBust.Tests;

public class ExampleSiteTests
{
    [Fact]
    public async Task PageWritesStampedTagsAndEachAddressServesTheFile()
    {
        await using var factory = new WebApplicationFactory<Program>();
        var client = factory.CreateClient();
        var webRoot = factory.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath;

        var page = await client.GetStringAsync("/");

        var link = Regex.Match(page, @"<link rel=""stylesheet"" href=""(/css/v-\d+/site\.css)"" media=""screen"" />");
        var script = Regex.Match(page, @"<script type=""module"" src=""(/js/v-\d+/app\.js)"" defer></script>");
        Assert.True(link.Success, page);
        Assert.True(script.Success, page);
        // Each stamped address must return the file's own text. That needs the stamp segment
        // removed before static files look up the path, which is the order the example site uses.
        Assert.Equal(File.ReadAllText(Path.Combine(webRoot, "css", "site.css")), await client.GetStringAsync(link.Groups[1].Value));
        Assert.Equal(File.ReadAllText(Path.Combine(webRoot, "js", "app.js")), await client.GetStringAsync(script.Groups[1].Value));
    }

    /// <summary>
    /// tv-55 contains v-55 but not as a whole segment, so it must pass unchanged; /v-1/site.css
    /// loses its first segment.
    /// </summary>
    [Theory]
    [InlineData("/products/tv-55/details", "/products/tv-55/details")]
    [InlineData("/v-1/site.css", "/site.css")]
    public async Task MiddlewareRemovesOnlyAWholeStampSegment(string path, string rewritten)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        await using var app = builder.Build();
        app.UseDormeTixCacheBustMiddleware();
        app.Run(context => context.Response.WriteAsync(context.Request.Path));
        await app.StartAsync();

        Assert.Equal(rewritten, await app.GetTestClient().GetStringAsync(path));
    }
}
