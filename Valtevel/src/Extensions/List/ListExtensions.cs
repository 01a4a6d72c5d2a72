using System;
using System.Collections.Generic;

namespace Valtevel.Extensions.List
{
    public static class ListExtensions
    {
        /// <summary>
        /// The item with up to <paramref name="before"/> items before it and up to
        /// <paramref name="after"/> items after it, in list order.
        /// </summary>
        public static List<T> GetOffset<T>(this List<T> list, T item, int before, int after)
        {
            var index = list.IndexOf(item);
            var start = Math.Max(0, index - before);
            var end = Math.Min(list.Count - 1, index + after);

            return list.GetRange(start, end - start + 1);
        }
    }
}
