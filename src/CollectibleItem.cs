/// <summary>
/// Collection (worker category) indices that CollectibleModel takes; 2 is the warehouse's.
/// </summary>
public enum CollectibleItem
{
    TransporterType1 = 2,
}
