namespace WELVOBEX.Framework.Socket
{
    /// <summary>
    /// 오류시 실행되는 함수
    /// </summary>
    public delegate void Error(string strErrMsg);
}
