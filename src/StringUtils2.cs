using System;

public class StringUtils2
{
    /// <summary>
    /// Сокращает число до заданной длины с суффиксом
    /// </summary>
    /// <param name="count"></param>
    /// <param name="maxChars"></param>
    /// <returns></returns>
    public static string CreateNumericStringWithCutback(int count, int maxChars)
    {
        // Negative numbers keep the minus sign, so it counts toward the length.
        string str = String.Empty + count;
        int m = str.Length;
        int delta = m - maxChars;

        if (delta <= 0)
            return str;

        int beforeCutBackNumericLenght = m;

        // Drops three digits for "k", e.g. 123456 with maxChars 4 gives "123k"; the result can
        // still exceed maxChars.
        if (delta <= 3) // 1
        {
            str = str.Remove(beforeCutBackNumericLenght - 3);
            str += "k";
            return str;
        }

        if (delta <= 6) // 2
        {
            str = str.Remove(beforeCutBackNumericLenght - 6);
            str += "M";
            return str;
        }

        // Drops nine digits, as an int has at most ten.
        str = str.Remove(beforeCutBackNumericLenght - 9);
        str += "MM";
        return str;
    }
}
