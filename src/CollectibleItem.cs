/// <summary>
/// Collection (worker category) indices that CollectibleModel takes; 2 is the warehouse's.
/// </summary>
public enum CollectibleItem
{
    TransporterTrpe1 = 2,
}
