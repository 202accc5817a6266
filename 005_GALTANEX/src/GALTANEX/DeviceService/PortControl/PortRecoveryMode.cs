/*
 * Internal choice between two port recovery approaches: enabling the device or restarting the
 * port.
 */
namespace GALTANEX.DeviceService.PortControl
{
	internal enum PortRecoveryMode
	{
		ByEnableDevice,
		ByRestartPort
	}
}
