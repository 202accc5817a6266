/*
 * Registers the four view models with SimpleIoc and makes it the ServiceLocator provider, so each
 * getter hands XAML bindings one shared instance per type. CleanupRecorderSettingViewModel runs
 * Cleanup on each view model, which unregisters it from the default Messenger, and then removes
 * its type from the container.
 */
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;

namespace JALREVAN.Plug.PushWriteFrequency.UI.ViewModels
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<PushWriteFrequencyViewModel>();
            SimpleIoc.Default.Register<PushWriteFrequencyItemViewModel>();
            SimpleIoc.Default.Register<PersonalParameterDetailViewModel>();
            SimpleIoc.Default.Register<PersonalParameterDetailItemViewModel>();
        }

        public PushWriteFrequencyViewModel PushWriteFrequencyViewModel
        {
            get { return ServiceLocator.Current.GetInstance<PushWriteFrequencyViewModel>(); }
        }

        public PushWriteFrequencyItemViewModel PushWriteFrequencyItemViewModel
        {
            get { return ServiceLocator.Current.GetInstance<PushWriteFrequencyItemViewModel>(); }
        }

        public PersonalParameterDetailViewModel PersonalParameterDetailViewModel
        {
            get { return ServiceLocator.Current.GetInstance<PersonalParameterDetailViewModel>(); }
        }

        public PersonalParameterDetailItemViewModel PersonalParameterDetailItemViewModel
        {
            get { return ServiceLocator.Current.GetInstance<PersonalParameterDetailItemViewModel>(); }
        }

        public static void CleanupRecorderSettingViewModel()
        {
            Cleanup<PushWriteFrequencyViewModel>();
            Cleanup<PushWriteFrequencyItemViewModel>();
            Cleanup<PersonalParameterDetailViewModel>();
            Cleanup<PersonalParameterDetailItemViewModel>();
        }

        public static void Cleanup<T>()
            where T : GalaSoft.MvvmLight.ViewModelBase
        {
            // GetInstance creates the instance if none exists yet, so cleaning up a view model
            // that was never used first builds it.
            var viewModel = ServiceLocator.Current.GetInstance<T>();

            if (viewModel != null)
            {
                viewModel.Cleanup();
            }

            // After this, the type must be registered again before its getter can be used.
            SimpleIoc.Default.Unregister<T>();
        }
    }
}
