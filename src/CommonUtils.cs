/*
 * Compares dotted numeric version strings one part at a time.
 */
using System;

public static class CommonUtils
{
    /// <summary>
    /// 比较点分版本号，a 小于 b 为 -1，相等 0，大于 1
    /// </summary>
    public static int CompareVersion(string a, string b)
    {
        string[] x = a.Split('.');
        string[] y = b.Split('.');
        for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
        {
            // A missing part counts as 0, so "1.2" equals "1.2.0" and "1.10" is above "1.9"; a
            // part that is not an integer makes int.Parse throw.
            int c = (i < x.Length ? int.Parse(x[i]) : 0).CompareTo(i < y.Length ? int.Parse(y[i]) : 0);
            if (c != 0)
            {
                return Math.Sign(c);
            }
        }
        return 0;
    }
}
