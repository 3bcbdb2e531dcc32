// Stand-in for the product's hidden binary resource, which is not part of this source:
// a blank placeholder (an empty array).
namespace WELVOBEX.Framework.BasisSECSDriver.Properties
{
    internal static class Resources
    {
        internal static byte[] LoadBinaryResource()
        {
            return new byte[0];
        }
    }
}
