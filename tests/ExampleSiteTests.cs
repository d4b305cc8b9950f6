using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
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
        Assert.Equal(File.ReadAllText(Path.Combine(webRoot, "css", "site.css")), await client.GetStringAsync(link.Groups[1].Value));
        Assert.Equal(File.ReadAllText(Path.Combine(webRoot, "js", "app.js")), await client.GetStringAsync(script.Groups[1].Value));
    }
}
