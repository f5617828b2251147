/// <summary>
/// Three location awareness levels with explicit values zero through two.
/// </summary>
public enum MoPubLocationAwareness
{
    TRUNCATED = 0,
    DISABLED = 1,
    NORMAL = 2
}
