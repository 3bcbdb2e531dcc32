namespace SecsDriver
{
	/// <summary>
	/// Handler of an HSMS control frame (select and link test, request and response), taking the
	/// whole received frame, header included.
	/// </summary>
	internal delegate void ControlFrameHandler(byte[] pFrame);
}
