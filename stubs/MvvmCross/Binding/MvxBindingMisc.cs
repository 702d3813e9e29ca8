// Stands in for MvvmCross.Binding: the small namespaces the app imports (Combiners, Binding.Extensions, Binding.ExtensionMethods).
using System.Collections;
using System.Linq;

namespace MvvmCross.Combiners
{
    /// <summary>
    /// Empty in this stub, unlike the MvvmCross interface, which declares the members that combine
    /// values.
    /// </summary>
    public interface IMvxValueCombiner
    {
    }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items) => items == null ? 0 : Enumerable.Count(items.Cast<object>());
        public static object ElementAt(this IEnumerable items, int position) => items == null ? null : Enumerable.ElementAt(items.Cast<object>(), position);
    }
}

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerablePositionExtensions
    {
        public static int GetPosition(this IEnumerable items, object item)
        {
            var i = 0;
            foreach (var x in items ?? new object[0])
            {
                if (Equals(x, item)) return i;
                i++;
            }
            return -1;
        }
    }
}
