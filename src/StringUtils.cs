/// <summary>
/// Shortens an integer's decimal text to fit maxChars by dropping three, six or nine trailing
/// digits and appending k, M or MM; for example 12345 with maxChars 3 gives 12k.
/// </summary>
public class StringUtils
{
    public static string CreateNumericStringWithCutback(int count, int maxChars)
    {
        string s = string.Empty + count;
        int chars_count = s.Length;
        int cut_count = chars_count - maxChars;

        if (cut_count <= 0)
        {
            return s;
        }

        int idx = chars_count;

        if (cut_count <= 3)
        {
            s = s.Remove(idx - 3);
            s += "k";
            return s;
        }

        if (cut_count <= 6)
        {
            s = s.Remove(idx - 6);
            s += "M";
            return s;
        }
        
        s = s.Remove(idx - 9);
        s += "MM";
        return s;
        
    }
}
