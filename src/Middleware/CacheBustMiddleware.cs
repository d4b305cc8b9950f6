using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Rewrite;

namespace DormeTix.CacheBust.Middleware;

public static class CacheBustMiddleware
{
    public static IApplicationBuilder UseDormeTixCacheBustMiddleware(this IApplicationBuilder app)
    {
        // Removes a whole "v-<digits>/" segment (not one ending a name, as in "/tv-55/") so the
        // static file is served from its real path, e.g. "/css/v-123/site.css" becomes
        // "/css//site.css". Final rule: no later rewrite rules run after a match.
        var options = new RewriteOptions().AddRewrite(@"^(.*/)?(v-[0-9]+/)([\S]+)$", "$1/$3", true);
        app.UseRewriter(options);
        return app;
    }
}
