/*
 * Gives the plugin's three view models out through the shared SimpleIoc container. The constructor
 * points the global ServiceLocator at SimpleIoc.Default and registers each type. Each property
 * resolves its type from that container, and the static cleanup methods call Cleanup on each
 * instance and then unregister its type. After cleanup the types stay unregistered until a new
 * locator is constructed.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
namespace JALREVAN.Plug.PushAPN.UI.ViewModels
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // SimpleIoc keeps one cached default instance per type, so each property returns the
            // same object until Cleanup unregisters it.
            SimpleIoc.Default.Register<PushAPNViewModel>();
            SimpleIoc.Default.Register<ApnInfoViewModel>();
            SimpleIoc.Default.Register<APNDeviceViewModel>();
        }

        public PushAPNViewModel PushAPNViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PushAPNViewModel>();
            }
        }

        public ApnInfoViewModel ApnInfoViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ApnInfoViewModel>();
            }
        }

        public APNDeviceViewModel APNDeviceViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<APNDeviceViewModel>();
            }
        }

        /// <summary>
        /// 清理相关的ViewModel
        /// </summary>
        public static void CleanupRecorderSettingViewModel()
        {
            Cleanup<PushAPNViewModel>();
            Cleanup<ApnInfoViewModel>();
            Cleanup<APNDeviceViewModel>();
        }

        public static void Cleanup<T>() where T : ViewModelBase
        {
            // The instance is resolved first so it can release its state through Cleanup before
            // Unregister drops it from the container.
            var x = ServiceLocator.Current.GetInstance<T>();
            x?.Cleanup();
            SimpleIoc.Default.Unregister<T>();
        }
    }
}
