namespace WELVOBEX.Framework.Socket
{
    /// <summary>
    /// 연결이 끊어지면 실행되는 함수 타입
    /// </summary>
    public delegate void DisConnectedSocket(AcceptUser pUser);
}
