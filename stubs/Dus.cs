// Stand-in for the maker's Dus diagnostics library, which no registry serves: only the members
// that src/ calls.
using System;

namespace Ixvera.Proglibs.Dus
{
    public static class Dus
    {
        /// <summary>
        /// Throws with the message when the condition is false; the category is not part of it.
        /// </summary>
        public static void Assert(bool condition, string message, string category = null)
        {
            if (!condition)
                Fatal(message, category);
        }

        public static void Fatal(string message, string category = null)
        {
            throw new InvalidOperationException(message);
        }
    }
}
