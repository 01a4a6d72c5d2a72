using System.Collections.Generic;
using Xamarin.Forms;

namespace Rg.Forms.Extensions.Forms
{
    public static class ElementExtensions
    {
        /// <summary>
        /// The element's ancestors, nearest first; the element itself is not included.
        /// </summary>
        public static IEnumerable<Element> GetParents(this Element element)
        {
            var parent = element.Parent;
            while (parent != null)
            {
                yield return parent;
                parent = parent.Parent;
            }
        }

        /// <summary>
        /// True when <paramref name="parent"/> is an ancestor of the element. The walk stops at
        /// <paramref name="stopElement"/> and after <paramref name="depth"/> levels; a negative
        /// depth has no limit.
        /// </summary>
        public static bool HasParent(this Element element, Element parent, Element stopElement = null, int depth = -1)
        {
            var level = 0;
            foreach (var current in element.GetParents())
            {
                if (depth >= 0 && level++ >= depth) return false;

                if (ReferenceEquals(current, parent)) return true;

                if (ReferenceEquals(current, stopElement)) return false;
            }
            return false;
        }
    }
}
