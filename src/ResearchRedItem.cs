/// <summary>
/// Item indices of the red research column that the managers read (see UIResearch.GetRedItemContentString).
/// </summary>
public enum ResearchRedItem
{
    ResearchTypeTea1 = 0,
    ResearchTypeTea3 = 1,
    ResearchTypeTea5 = 3,
    ResearchTypeTea4 = 4,
    ResearchTypeTea6 = 5,
}
