/*
 * Callback signatures that a SECS driver raises for received, invalid or unrecognized messages,
 * timeouts, errors and state changes; every one passes the sender first.
 */
using WELVOBEX.Framework.BasisSECSDriver.Data;
using WELVOBEX.Framework.BasisSECSDriver.Data.Struct;

namespace WELVOBEX.Framework.BasisSECSDriver
{
    public delegate void MessageEventHandler(object sender, SECSMessage pMsg);
    /// <summary>
    /// Handlers for invalid and unrecognized messages also receive the raw bytes along with the
    /// parsed message.
    /// </summary>
    public delegate void InvalidMessageEventHandler(object sender, SECSMessage pMsg, byte[] pData);
    public delegate void UnrecognizedEventHandler(object sender, SECSMessage pMsg, byte[] pData);
    public delegate void T3TimeoutEventHandler(object sender, Header pHeader);
    public delegate void T6TimeoutEventHandler(object sender, string pDesc);
    public delegate void ErrorEventHandler(object sender, string pErrDesc);
    public delegate void StateChangeEventHandler(object sender);
    public delegate void TimeoutEventHandler(object sender);
    public delegate void RecivedS9FxEventHandler(object sender, byte pS9Function, string pSrcData);
}
