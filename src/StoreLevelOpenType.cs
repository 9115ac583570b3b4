/// <summary>
/// Columns of DataUtil.levelOpenData: the cash for the next 10 and the next 100 levels.
/// </summary>
public enum StoreLevelOpenType
{
    Open10Cash = 0,
    Open100Cash = 1,
}
