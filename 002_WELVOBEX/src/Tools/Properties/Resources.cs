using System.IO;

namespace WELVOBEX.Tools.Properties
{
    /// <summary>
    /// Resources of the simulator, embedded in its assembly.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The built-in default message library (Default.bsm).
        /// </summary>
        internal static byte[] Default
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("WELVOBEX.Tools.Properties.Default.bsm"))
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    return copy.ToArray();
                }
            }
        }
    }
}
