namespace WELVOBEX.Framework.Socket
{
    /// <summary>
    /// 요청을 받았을때 실행되는 함수 타입
    /// </summary>
    public delegate void ConnectRequest(System.Net.Sockets.Socket Soc);
}
