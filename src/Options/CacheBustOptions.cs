/*
 * Settings the service binds from configuration; unset values keep these defaults.
 */
namespace DormeTix.CacheBust.Options;

public class CacheBustOptions
{
    public const string SectionName = "DormeTix.CacheBust";
    public bool Enabled { get; set; } = true;
    public string Mode { get; set; } = "path";
}
