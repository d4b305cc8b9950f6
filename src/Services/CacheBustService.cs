/*
 * Stamps a web-root-relative asset path with its file's last write time, either as a "v-<ticks>"
 * path segment or as a "v" query value, so a changed file gets a new URL. Options are bound once
 * in the constructor, and when busting is disabled the path comes back unchanged. Some results are
 * stored in a dictionary keyed by the input path and returned later without reading the file
 * again.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using DormeTix.CacheBust.Options;

namespace DormeTix.CacheBust.Services;

public interface ICacheBustService
{
    string FingerPrint(string rootRelativePath);
}

public class CacheBustService(IWebHostEnvironment environment, IConfiguration configuration) : ICacheBustService
{
    private const string FileNotFoundTemplate = "File not found '{0}'";
    /// <summary>
    /// Lives as long as the singleton service and is shared across requests; both helpers below
    /// lock it because Dictionary gives no guarantees under concurrent writes.
    /// </summary>
    private readonly Dictionary<string, object> _cache = [];
    private readonly IWebHostEnvironment _environment = environment;
    private readonly CacheBustOptions _cacheBustOptions = configuration.GetSection(CacheBustOptions.SectionName)
                                                                       .Get<CacheBustOptions>()
                                                          ?? new CacheBustOptions();

    private void Add(string key, object value)
    {
        lock (_cache)
        {
            _cache[key] = value;
        }
    }

    private object? GetOrNull(string key)
    {
        lock (_cache)
        {
            if (_cache.ContainsKey(key))
            {
                return _cache[key];
            }

            return null;
        }
    }

    public string FingerPrint(string rootRelativePath)
    {
        if (!_cacheBustOptions.Enabled)
        {
            return rootRelativePath;
        }

        var cacheKey = rootRelativePath;
        var actualPath = GetOrNull(cacheKey) as string;

        if (actualPath != null)
        {
            return actualPath;
        }

        var baseFolder = _environment.WebRootPath;

        // The query is no part of the file name: "/css/a.css?x=1" takes the time of /css/a.css.
        var filePart = rootRelativePath.Split('?')[0];

        // The leading slash is dropped first because Path.Combine returns the second argument
        // alone when it is rooted, which would ignore the web root.
        var filePath = filePart.StartsWith("/")
            ? Path.Combine(baseFolder, filePart.Substring(1))
            : Path.Combine(baseFolder, filePart);

        // The message carries the path as requested, while the exception's file name is the
        // resolved disk path.
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException(string.Format(FileNotFoundTemplate, rootRelativePath), filePath);
        }

        var date = File.GetLastWriteTime(filePath);

        if (_cacheBustOptions.Mode == "path")
        {
            var lastSlashIndex = rootRelativePath.LastIndexOf('/');
            // Index 0 means the only slash is the leading one, and -1 a bare file name; either way
            // the stamp goes in front: "/site.css" and "site.css" become "/v-<ticks>/site.css".
            if (lastSlashIndex > 0)
            {
                // E.g. "/css/site.css" with ticks 1234: the last slash is at 4, giving
                // "/css/v-1234/site.css". This return bypasses the dictionary, so such paths are
                // stamped anew on every call.
                return rootRelativePath.Insert(lastSlashIndex, $"/v-{date.Ticks}");
            }

            actualPath = $"/v-{date.Ticks}/{rootRelativePath.TrimStart('/')}";
        }

        if (_cacheBustOptions.Mode == "query")
        {
            actualPath = rootRelativePath;
            // E.g. "/a.js?x=1" becomes "/a.js?x=1&v=1234", and "/a.js" becomes "/a.js?v=1234".
            if (actualPath.Contains("?"))
            {
                actualPath += "&v=";
            }
            else
            {
                actualPath += "?v=";
            }

            actualPath += date.Ticks.ToString();
        }

        // Any mode other than "path" or "query" leaves actualPath null, so the input is stored and
        // returned unchanged.
        actualPath ??= rootRelativePath; // set to root relative path if actualPath is null
        Add(cacheKey, actualPath);
        return actualPath;
    }
}
