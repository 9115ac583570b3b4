/// <summary>
/// Three research values, numbered by default as Green zero, Blue one, Red two.
/// </summary>
public enum ResearchType
{
    Green,
    Blue,
    Red,
}
