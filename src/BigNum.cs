/*
 * Every value is held as a signed mantissa and a power of ten, and Set brings each parsed or
 * computed result back to a mantissa in [1, 10). Zero, NaN and infinity are all stored as mantissa
 * 0 and exponent 0. Parsing splits trailing letters off as the unit and adds three powers of ten
 * per unit index. Formatting reverses this through Split, rounds to the number of decimals its
 * caller picks, and moves up one unit when rounding reaches 1000. Comparisons work from the sign
 * of a subtraction.
 */
using System;
using System.Globalization;

/// <summary>
/// The game's number for cash and prices, beyond float range. Kept as a mantissa in [1, 10) and a power of
/// ten; written as a decimal with a unit: K, M, B, T, then aa, ab, ... az, ba, ... (each unit 1000 times
/// the one before), as in "12.4K", "768aa", "1.1bb". Every string form it writes reads back through
/// new BigNum(s), negative values included.
/// </summary>
public class BigNum
{
    /// <summary>
    /// Index 0 means no unit; the two-letter units continue after these, so "aa" is index 5, which
    /// is 10^15.
    /// </summary>
    static readonly string[] units = { "", "K", "M", "B", "T" };

    double mantissa;
    long exponent;

    public BigNum(string text)
    {
        text = text.Trim();
        // Trailing letters form the unit: "12.4K" parses 12.4 with unit K (index 1), so Set(12.4,
        // 3) stores 1.24 with exponent 4. A unit that is not in the table throws FormatException,
        // and so does a text with no number before its letters.
        int end = text.Length;
        while (end > 0 && char.IsLetter(text[end - 1]))
        {
            end--;
        }
        double value = double.Parse(text.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture);
        Set(value, 3L * UnitIndex(text.Substring(end)));
    }

    public BigNum(int value)
    {
        Set(value, 0);
    }

    public BigNum(float value)
    {
        Set(value, 0);
    }

    BigNum(double value, long exponent)
    {
        Set(value, exponent);
    }

    void Set(double value, long exp)
    {
        // Zero, NaN and infinity all become the zero value, so a result of this kind reads as 0.
        if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
        {
            mantissa = 0;
            exponent = 0;
            return;
        }
        int shift = (int)Math.Floor(Math.Log10(Math.Abs(value)));
        mantissa = value / Math.Pow(10, shift);
        exponent = exp + shift;
        // For values near a power of ten, the floor of Log10 and the division can land one step
        // off; each branch moves the mantissa back into [1, 10) and adjusts the exponent to match.
        if (Math.Abs(mantissa) >= 10)
        {
            mantissa /= 10;
            exponent++;
        }
        else if (Math.Abs(mantissa) < 1)
        {
            mantissa *= 10;
            exponent--;
        }
    }

    static int UnitIndex(string unit)
    {
        if (unit.Length == 0)
        {
            return 0;
        }
        int index = Array.IndexOf(units, unit);
        if (index > 0)
        {
            return index;
        }
        if (unit.Length == 2 && unit[0] >= 'a' && unit[0] <= 'z' && unit[1] >= 'a' && unit[1] <= 'z')
        {
            // "aa" gives 5, "az" gives 30 and "ba" gives 31, with 26 units for each first letter.
            return units.Length + (unit[0] - 'a') * 26 + (unit[1] - 'a');
        }
        throw new FormatException("BigNum: unknown unit " + unit);
    }

    static string UnitName(long index)
    {
        if (index < units.Length)
        {
            return units[index];
        }
        long pair = index - units.Length;
        // This is the inverse of UnitIndex: index 31 gives pair 26, which is "b" followed by "a".
        return "" + (char)('a' + pair / 26) + (char)('a' + pair % 26);
    }

    /// <summary>The value as a number of units and the unit's index, e.g. 12400 gives 12.4 and 1 (K).</summary>
    void Split(out double value, out long unit)
    {
        // Exponents below 3, negative ones included, get no unit, so 0.5 prints as "0.5".
        // Otherwise exponent 4 gives unit 1 and a value of 1.24 × 10 = 12.4.
        unit = exponent < 3 ? 0 : exponent / 3;
        value = mantissa * Math.Pow(10, exponent - 3 * unit);
    }

    string Format(Func<double, int> decimals)
    {
        double value;
        long unit;
        Split(out value, out unit);
        double rounded = Math.Round(value, decimals(Math.Abs(value)), MidpointRounding.AwayFromZero);
        // Rounding can carry into the next unit: 999.996 rounded to two decimals is 1000, so the
        // value is divided down to 0.999996 and formatted again as "1K".
        if (Math.Abs(rounded) >= 1000)
        {
            unit++;
            value /= 1000;
            rounded = Math.Round(value, decimals(Math.Abs(value)), MidpointRounding.AwayFromZero);
        }
        // A value too small for the chosen decimals prints as a bare "0" with no unit.
        if (rounded == 0)
        {
            return "0";
        }
        return rounded.ToString("0.##########", CultureInfo.InvariantCulture) + UnitName(unit);
    }

    /// <summary>Up to two decimals and the unit: "12.35K", "1.5".</summary>
    public string GetString()
    {
        return Format(v => 2);
    }

    /// <summary>The three-digit label: "12.4K", "768aa", "1.1bb".</summary>
    public string GetStringForShow()
    {
        // This gives three significant digits: 768.4 gives "768", 12.43 gives "12.4" and 1.104
        // gives "1.1".
        return Format(v => v >= 100 ? 0 : v >= 10 ? 1 : 2);
    }

    /// <summary>Full precision, for saving: reads back to the same value.</summary>
    public string GetRealString()
    {
        // This rounds to 14 decimals below 10, 13 below 100 and 12 from 100 up, about 15
        // significant digits in all.
        return Format(v => Math.Max(0, 14 - (v >= 100 ? 2 : v >= 10 ? 1 : 0)));
    }

    public string GetNumText
    {
        get { return GetString(); }
    }

    /// <summary>The whole number without a unit, e.g. "1800".</summary>
    public string GetNumNoUnit()
    {
        if (mantissa == 0 || exponent < 0)
        {
            return "0";
        }
        if (exponent < 15)
        {
            // Below 10^15 the whole number is printed straight from the double.
            return Math.Round(mantissa * Math.Pow(10, exponent)).ToString("0", CultureInfo.InvariantCulture);
        }
        // Beyond 10^15, 15 significant digits come from the mantissa and the rest is padded with
        // zeros. Mantissa 1.8 with exponent 20 gives 180000000000000 followed by 6 zeros.
        string digits = Math.Round(Math.Abs(mantissa) * 1e14).ToString("0", CultureInfo.InvariantCulture);
        return (mantissa < 0 ? "-" : "") + digits + new string('0', (int)exponent - 14);
    }

    public float GetNum()
    {
        return bigNumValue;
    }

    public float bigNumValue
    {
        // A value beyond float range gives infinity, as the cast from double to float does.
        get { return (float)(mantissa * Math.Pow(10, exponent)); }
    }

    static BigNum Add(BigNum a, BigNum b, int sign)
    {
        // When one operand is zero, the result is a copy of the other, negated for subtraction.
        if (b.mantissa == 0)
        {
            return new BigNum(a.mantissa, a.exponent);
        }
        if (a.mantissa == 0)
        {
            return new BigNum(sign * b.mantissa, b.exponent);
        }
        long top = Math.Max(a.exponent, b.exponent);
        // Both terms are aligned to the larger exponent. A term more than 400 powers below the
        // other is clamped to 10^-400, which is 0 as a double, so it drops out. For 12.4K + 768:
        // top is 4 and the sum is 1.24 + 7.68 × 0.01 = 1.3168, stored as 13168.
        double sum = a.mantissa * Math.Pow(10, Math.Max(-400, a.exponent - top)) + sign * b.mantissa * Math.Pow(10, Math.Max(-400, b.exponent - top));
        return new BigNum(sum, top);
    }

    static int Compare(BigNum a, BigNum b)
    {
        // This returns the sign of a − b; equal values subtract to the zero value and give 0.
        return Math.Sign(Add(a, b, -1).mantissa);
    }

    public static BigNum operator +(BigNum a, BigNum b)
    {
        return Add(a, b, 1);
    }

    public static BigNum operator -(BigNum a, BigNum b)
    {
        return Add(a, b, -1);
    }

    public static BigNum operator *(BigNum a, BigNum b)
    {
        // The mantissas multiply into [1, 100) and Set renormalizes: 2e3 × 6e2 gives 12 at
        // exponent 5, stored as 1.2e6.
        return new BigNum(a.mantissa * b.mantissa, a.exponent + b.exponent);
    }

    /// <summary>Dividing by zero gives zero.</summary>
    public static BigNum operator /(BigNum a, BigNum b)
    {
        if (b.mantissa == 0)
        {
            return new BigNum(0);
        }
        // The quotient of the mantissas lies in (0.1, 10), and Set moves it back into [1, 10).
        return new BigNum(a.mantissa / b.mantissa, a.exponent - b.exponent);
    }

    public static BigNum operator *(BigNum a, float b)
    {
        // The float goes through new BigNum(float), so NaN or infinity act as zero; dividing by
        // such a value therefore gives zero.
        return a * new BigNum(b);
    }

    public static BigNum operator /(BigNum a, float b)
    {
        return a / new BigNum(b);
    }

    public static bool operator <(BigNum a, BigNum b)
    {
        return Compare(a, b) < 0;
    }

    public static bool operator >(BigNum a, BigNum b)
    {
        return Compare(a, b) > 0;
    }

    public static bool operator <=(BigNum a, BigNum b)
    {
        return Compare(a, b) <= 0;
    }

    public static bool operator >=(BigNum a, BigNum b)
    {
        return Compare(a, b) >= 0;
    }
}
