using System.Collections.Generic;
using System.Linq;
using synoVio.ViewModel;

namespace synoVio.Utils
{
    internal static class ListUtils
    {
        /// <summary>
        /// The page whose type is exactly T, so a derived page is not taken for its base; null if
        /// there is none.
        /// </summary>
        internal static T GetPage<T>(IEnumerable<eAbstractPage> _pages) where T : eAbstractPage
        {
            return (T)_pages.FirstOrDefault(i => i.GetType() == typeof(T));
        }
    }
}
