/*
 * Callback signature for handlers notified of a WMI-reported device link change.
 */
using GALTANEX.DeviceService.Extensions.DeviceDriver;

namespace GALTANEX.DeviceService.Events
{
	internal delegate void DeviceLinkChangedHandler(object sender, WMIDeviceLinkChangedEventArgs deviceChangedEventArgs);
}
