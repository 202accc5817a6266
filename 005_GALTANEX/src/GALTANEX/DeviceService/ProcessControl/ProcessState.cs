/*
 * Internal process state enum with one member, Idle, which is also its default.
 */
namespace GALTANEX.DeviceService.ProcessControl
{
	internal enum ProcessState
	{
		Idle
	}
}
