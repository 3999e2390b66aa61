/*
 * Classifies a Type as numeric by exact lookup in a fixed set of built-in numeric types, or as
 * boolean by comparing it with bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtenex.Utility
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Only exact matches count, so int?, char and enums are not numeric.
        /// </summary>
        private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
        {
            typeof(int),  typeof(double),  typeof(decimal),
            typeof(long), typeof(short),   typeof(sbyte),
            typeof(byte), typeof(ulong),   typeof(ushort),
            typeof(uint), typeof(float)
        };

        public static bool IsNumeric(this Type type)
        {
            return NumericTypes.Contains(type);
        }

        public static bool IsBoolean(this Type type)
        {
            return type == typeof(bool);
        }
    }
}
