/*
 * Renders a stylesheet link through the CacheBustStylesheet view component, sending the href
 * through the cache-busting service and passing the result, a found flag and an optional media
 * query to a Razor view at a fixed path.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using DormeTix.CacheBust.Services;

namespace DormeTix.CacheBust.Components.Stylesheet;

[ViewComponent(Name = "CacheBustStylesheet")]
public class StylesheetViewComponent : ViewComponent
{
    private readonly ICacheBustService _cacheBustService;
    private readonly ILogger<StylesheetViewComponent> _logger;
    public StylesheetViewComponent(ICacheBustService cacheBustService, ILogger<StylesheetViewComponent> logger)
    {
        _cacheBustService = cacheBustService;
        _logger = logger;
    }

    public IViewComponentResult Invoke(string href, string mediaQuery = "")
    {
        var path = string.Empty;
        var exists = false;
        try
        {
            // Unlike the script component, an empty href is not screened out here and goes to the
            // service as it is.
            path = _cacheBustService.FingerPrint(href);
            exists = true;
        }
        catch (FileNotFoundException ex)
        {
            // Any failure is logged and leaves Href empty with Exists false.
            _logger.LogError(ex, ex.Message);
            exists = false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, ex.Message);
            exists = false;
        }

        var result = new StylesheetViewModel
        {
            Exists = exists, Href = path, MediaQuery = mediaQuery
        };

        return View("~/Views/Components/CacheBust/Stylesheet.cshtml", result);
    }
}

public class StylesheetViewModel
{
    public bool Exists { get; set; }
    public string Href { get; set; } = string.Empty;
    public string MediaQuery { get; set; } = string.Empty;
}
