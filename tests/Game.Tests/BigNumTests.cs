/*
 * Tests BigNum, a number that reads and writes text with unit suffixes (K, M, B, T, then letter
 * pairs such as aa, az, ba). Each test builds values from strings or plain numbers and checks the
 * text forms, arithmetic, signs and comparisons.
 */
using Xunit;

public class BigNumTests
{
    /// <summary>
    /// The last case shows that plain digits above 999 are moved into a unit and cut to three
    /// digits: 12345 becomes 12.3K.
    /// </summary>
    [Theory]
    [InlineData("10", "10")]
    [InlineData("12.4K", "12.4K")]
    [InlineData("2.4B", "2.4B")]
    [InlineData("5T", "5T")]
    [InlineData("768aa", "768aa")]
    [InlineData("1.1bb", "1.1bb")]
    [InlineData("3bc", "3bc")]
    [InlineData("-5.2M", "-5.2M")]
    [InlineData("12345", "12.3K")]
    public void ParsesEachNotationAndShowsThreeDigits(string text, string shown)
    {
        Assert.Equal(shown, new BigNum(text).GetStringForShow());
    }

    [Fact]
    public void UnitsCarryOnAddAndMultiply()
    {
        Assert.Equal("1.2K", (new BigNum("999") + new BigNum(201)).GetStringForShow());
        // 999.999T plus 0.001T is 1000T, which carries into aa, so aa is the unit after T.
        Assert.Equal("1aa", (new BigNum("999.999T") + new BigNum("0.001T")).GetStringForShow());
        // After az comes ba: 1az times 1000 carries into the next pair.
        Assert.Equal("1ba", (new BigNum("1az") * 1000f).GetStringForShow());
        Assert.Equal("2M", (new BigNum("2K") * new BigNum("1K")).GetStringForShow());
        Assert.Equal("4K", (new BigNum("2M") / new BigNum(500)).GetStringForShow());
        // 999.999 becomes 1K in GetString, so rounding can carry into the next unit.
        Assert.Equal("1K", new BigNum("999.999").GetString());
    }

    [Fact]
    public void SubtractionGoesBelowZero()
    {
        BigNum spend = new BigNum(0f) - new BigNum("1.5K");
        Assert.Equal("-1.5K", spend.GetString());
        BigNum cash = new BigNum("1K") + spend;
        Assert.Equal("-500", cash.GetString());
        Assert.True(cash < new BigNum(0));
        // Equal values cancel to plain "0", with no unit and no minus sign.
        Assert.Equal("0", (new BigNum("3M") - new BigNum("3M")).GetString());
    }

    [Fact]
    public void ComparesAcrossUnits()
    {
        Assert.True(new BigNum("1M") > new BigNum("999.9K"));
        Assert.True(new BigNum("1aa") > new BigNum("999T"));
        Assert.True(new BigNum("-1M") < new BigNum("-1K"));
        Assert.True(new BigNum("1000") >= new BigNum("1K"));
        Assert.True(new BigNum("1K") <= new BigNum("1000"));
        Assert.False(new BigNum("1.01K") <= new BigNum("1K"));
    }

    [Fact]
    public void EveryStringFormReadsBack()
    {
        // Multiplying by 7 leaves many digits. Each text form must then parse back to the same
        // text, and the real string must compare neither above nor below the value.
        BigNum value = new BigNum("123.456789aa") * 7f;
        Assert.Equal(value.GetString(), new BigNum(value.GetString()).GetString());
        Assert.Equal(value.GetStringForShow(), new BigNum(value.GetStringForShow()).GetStringForShow());
        Assert.Equal(value.GetNumText, new BigNum(value.GetNumText).GetNumText);
        Assert.Equal(value.GetRealString(), new BigNum(value.GetRealString()).GetRealString());
        Assert.False(value > new BigNum(value.GetRealString()) || value < new BigNum(value.GetRealString()));
        // GetNumNoUnit writes out the unit in full: 1.8K gives 1800.
        Assert.Equal(1800, int.Parse(new BigNum("1.8K").GetNumNoUnit()));
        Assert.Equal(1.5f, float.Parse(new BigNum("1.5").GetRealString(), System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal(2400f, new BigNum("2.4K").bigNumValue);
    }
}
