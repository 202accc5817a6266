/*
 * Supplies the recorder settings view models from the shared SimpleIoc container, choosing some by
 * the current system account. The constructor points the service locator at that container and
 * registers five view model types, so the properties work only after a locator has been built. The
 * static cleanup methods resolve a type, call its Cleanup and unregister it.
 */
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
namespace JALREVAN.Plug.RecorderSetting.ViewModels
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<RecorderSettingViewModel>();
            SimpleIoc.Default.Register<NRecorderSettingViewModel>();
            SimpleIoc.Default.Register<BatchUserSettingViewModel>();
            SimpleIoc.Default.Register<AppManagerViewModel>();
            SimpleIoc.Default.Register<OtherSettingViewModel>();
        }

        public GalaSoft.MvvmLight.ViewModelBase RecorderSettingViewModel
        {
            get
            {
                // Both recorder view models come back as ViewModelBase, so a binding sees one
                // property whichever account is active.
                if (JALREVAN.Common.AuthorityManager.Instance.CurrentSysAccount.Equals("User"))
                    return ServiceLocator.Current.GetInstance<NRecorderSettingViewModel>();
                else
                    return ServiceLocator.Current.GetInstance<RecorderSettingViewModel>();
            }
        }

        public BatchUserSettingViewModel BatchUserSettingViewModel
        {
            get { return ServiceLocator.Current.GetInstance<BatchUserSettingViewModel>(); }
        }

        public AppManagerViewModel AppManagerViewModel
        {
            get { return ServiceLocator.Current.GetInstance<AppManagerViewModel>(); }
        }

        public OtherSettingViewModel OtherSettingViewModel 
        {
            get 
            {
                if (JALREVAN.Common.AuthorityManager.Instance.CurrentSysAccount.Equals("Admin"))
                    return ServiceLocator.Current.GetInstance<OtherSettingViewModel>();
                else
                    return null;
            }
        }

        public static void CleanupRecorderSettingViewModel()
        {
            // Both variants are cleaned because the property may have handed out either one.
            Cleanup<NRecorderSettingViewModel>();
            Cleanup<RecorderSettingViewModel>();

        }

        public static void CleanUpBatchUserSettingViewModel()
        {
            Cleanup<BatchUserSettingViewModel>();
        }

        public static void CleanUpAppManagerViewModel()
        {
            Cleanup<AppManagerViewModel>();
        }

        public static void CleanUpOtherSettingViewModel()
        {
            Cleanup<OtherSettingViewModel>();
        }


        public static void Cleanup<T>() where T : GalaSoft.MvvmLight.ViewModelBase
        {
            var vmodel = ServiceLocator.Current.GetInstance<T>();
            if (vmodel != null)
            {
                vmodel.Cleanup();
            }
            // Unregistering removes the type and its instance from the container, so it must be
            // registered again before it can be resolved.
            SimpleIoc.Default.Unregister<T>();
        }
    }
}
