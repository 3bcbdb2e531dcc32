namespace SystemBytesCallbacks
{
	/// <summary>
	/// All four system-byte delegates share one signature, taking the raw system bytes of a
	/// message.
	/// </summary>
	internal delegate void SystemBytesCallback(byte[] pSystemByte);
}

namespace ByteHandlers
{
	internal delegate void SystemBytesHandler(byte[] pSystemByte);
}

namespace ByteActions
{
	internal delegate void SystemBytesAction(byte[] pSystemByte);
}

namespace ByteSinks
{
	internal delegate void SystemBytesSink(byte[] pSystemByte);
}
