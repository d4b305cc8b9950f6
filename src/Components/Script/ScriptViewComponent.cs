/*
 * Renders a script tag through the CacheBustScript view component. The source path goes through
 * the cache-busting service, and the result goes into a model along with the caller's loading
 * flags. A Razor view at a fixed path renders that model. A failed lookup is logged and only marks
 * the model as missing, so the page still renders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Umbraco.Extensions;
using DormeTix.CacheBust.Services;

namespace DormeTix.CacheBust.Components.Script;

[ViewComponent(Name = "CacheBustScript")]
public class ScriptViewComponent(
    ICacheBustService cacheBustService,
    ILogger<ScriptViewComponent> logger)
    : ViewComponent
{
    /// <summary>
    /// An empty src skips the service entirely, leaving Src empty and Exists false.
    /// </summary>
    public IViewComponentResult Invoke(string src, string type, bool defer = false, bool async = false, bool noModule = false, string integrity = "")
    {
        var path = string.Empty;
        var exists = false;
        try
        {
            if (src != string.Empty)
            {
                path = cacheBustService.FingerPrint(src);
                exists = true;
            }

        }
        catch (FileNotFoundException ex)
        {
            // A missing file and any other failure are handled alike: the error is logged, Exists
            // is false and Src stays empty.
            logger.LogError(ex, ex.Message);
            exists = false;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, ex.Message);
            exists = false;
        }

        var result = new ScriptViewModel
        {
            Exists = exists,
            Src = path,
            Async = async,
            Defer = defer,
            Integrity = integrity,
            NoModule = noModule,
            FileType = type
        };

        return View("~/Views/Components/CacheBust/Script.cshtml", result);
    }
}

public class ScriptViewModel
{
    public bool Exists { get; set; }

    /// <summary>
    /// Gets or sets a script path
    /// </summary>
    public string Src { get; set; } = string.Empty;
    /// <summary>
    /// Gets or sets an boolean for async loading.
    /// </summary>
    public bool Async { get; set; }
    /// <summary>
    /// Gets or sets an boolean defer loading.
    /// </summary>
    public bool Defer { get; set; }
    public bool NoModule { get; set; }
    /// <summary>
    /// Builds the tag's attribute text in a fixed order, skipping blank strings and false flags;
    /// e.g. FileType "module", Src "/js/v-5/a.js" and Defer give type="module" src="/js/v-5/a.js"
    /// defer, and nothing set gives an empty string.
    /// </summary>
    public string Attributes()
    {
        var attributes = new List<string>();

        if (!FileType.IsNullOrWhiteSpace()) attributes.Add($@"type=""{FileType}""");
        if (!Src.IsNullOrWhiteSpace()) attributes.Add($@"src=""{Src}""");
        if (!Integrity.IsNullOrWhiteSpace()) attributes.Add($@"integrity=""{Integrity}""");
        if (Async) attributes.Add(@"async");
        if (Defer) attributes.Add(@"defer");
        if (NoModule) attributes.Add(@"nomodule");

        return string.Join(' ', attributes);
    }

    /// <summary>
    /// Gets or sets the script type
    /// </summary>
    public string FileType { get; set; } = string.Empty;
    /// <summary>
    /// Gets or sets the integrity
    /// </summary>
    public string Integrity { get; set; } = string.Empty;

}
