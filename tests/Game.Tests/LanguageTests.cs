/*
 * Checks that switching the current language makes the same string id return that language's text,
 * across Latin, Korean, Hindi and Arabic scripts, and that currentLanguage reads 1 after Init.
 */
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
        Language.SetCurrentLangugae(8);
        Assert.Equal("수익", MultiLanguage.GetLanguageStringById(346));
        Language.SetCurrentLangugae(9);
        Assert.Equal("राजस्व", MultiLanguage.GetLanguageStringById(346));
        Language.SetCurrentLangugae(4);
        Assert.Equal("تم الوصول إلى الحد الأقصى للمستوى.", MultiLanguage.GetLanguageStringById(82));
        Language.SetCurrentLangugae(1);
        Assert.Equal("Rate Us", MultiLanguage.GetLanguageStringById(67));
        // Init runs after language 1 is already set, so this check only shows that Init keeps 1 in
        // that case.
        Language.Init();
        Assert.Equal(1, Language.currentLanguage);
    }
}
