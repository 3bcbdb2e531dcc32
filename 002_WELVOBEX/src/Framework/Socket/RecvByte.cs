/*
 * Declares a callback type that takes one byte array and returns nothing.
 */
namespace WELVOBEX.Framework.Socket
{
    public delegate void RecvByte(byte[] recvBytes);

}
