/*
 * Tests whether a value equals any listed argument, using the default equality comparer.
 */
using System;
using System.Linq;

namespace Galtenex.Utility
{
    public static class GenericExtensions
    {
        public static bool In<T>(this T x, params T[] set)
        {
            return set.Contains(x);
        }
    }
}
