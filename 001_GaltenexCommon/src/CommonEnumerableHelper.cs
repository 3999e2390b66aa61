/*
 * Small sequence helpers: one turns its arguments into a sequence, the other runs an action on
 * each item in order.
 */
using System;
using System.Collections.Generic;

namespace Galtenex.Common
{
    public static class CommonEnumerableHelper
    {
        public static IEnumerable<T> Values<T>(params T[] values)
        {
            return values;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            // The loop runs at once, item by item, and an exception from the action stops it at
            // that item.
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
