namespace SecsDriver
{
	/// <summary>
	/// The four HSMS control frame delegates share one signature, taking the whole received
	/// frame, header included.
	/// </summary>
	internal delegate void LinkTestRequestHandler(byte[] pFrame);

	internal delegate void SelectResponseHandler(byte[] pFrame);

	internal delegate void LinkTestResponseHandler(byte[] pFrame);

	internal delegate void SelectRequestHandler(byte[] pFrame);
}
