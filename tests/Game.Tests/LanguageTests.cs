using Xunit;

[Collection("game")]
public class LanguageTests
{
    [Fact]
    public void SwitchingLanguageChangesTheTexts()
    {
        TestGame.Fresh();
        Language.SetCurrentLangugae(2);
        Assert.Equal("Nos califica", MultiLanguage.GetLanguageStringById(67));
        Language.SetCurrentLangugae(1);
        Assert.Equal("Rate Us", MultiLanguage.GetLanguageStringById(67));
        Language.Init();
        Assert.Equal(1, Language.currentLanguage);
    }
}
