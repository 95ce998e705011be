/*
 * Joins path parts with forward slashes. It inserts a slash when neither side has one and trims
 * p2's leading slashes when both do.
 */
using System;

namespace Mibevex.Kaldi
{
    public static class PathUtil
    {
        public static string Join(string p1, string p2)
        {
            // "a/" with "/b", "a/" with "b" and "a" with "b" all give "a/b"; the longer overloads
            // fold from the left.
            if (p1.EndsWith("/") && p2.StartsWith("/"))
            {
                return p1 + p2.TrimStart('/');
            }
            else if ((p1.EndsWith("/") && !p2.StartsWith("/")) ||
                      !p1.EndsWith("/") && p2.StartsWith("/"))
            {
                return p1 + p2;
            }
            return p1 + "/" + p2;
        }
        public static string Join(string p1, string p2, string p3)
        {
            return Join(Join(p1, p2), p3);
        }

        public static string Join(string p1, string p2, string p3, string p4)
        {
            return Join(Join(Join(p1, p2), p3), p4);
        }
    }
}
