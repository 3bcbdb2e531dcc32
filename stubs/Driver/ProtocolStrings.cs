// Stand-in for the product's hidden strings. They are not part of this source: every member
// throws instead of answering, and none of them is decoded or replaced by plain text.
using System;

namespace AppResources
{
    internal static class ProtocolStrings
    {
        private const string NotInSource = "Hidden string {0} is not part of this source.";

        internal static string GetString(int id)
        {
            throw new NotSupportedException(string.Format(NotInSource, id));
        }

        internal static string aCD0E2bYVi(int id)
        {
            throw new NotSupportedException(string.Format(NotInSource, id));
        }

        internal static bool W6a0cFvlT4(int id)
        {
            throw new NotSupportedException(string.Format(NotInSource, id));
        }
    }
}
