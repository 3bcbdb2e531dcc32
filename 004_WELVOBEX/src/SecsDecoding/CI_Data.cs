namespace SecsDecoding
{
    /// <summary>
    /// Item 정보 Parsing 상수
    /// </summary>
    internal static class CI_Data
    {
        /// <summary>
        /// Separator between decoded values; the joined text is trimmed before it is logged.
        /// </summary>
        internal const string cs_Delimiter = " ";
    }
}
