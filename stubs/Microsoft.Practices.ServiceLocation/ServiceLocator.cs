// Stand-in for the outside Microsoft.Practices.ServiceLocation.ServiceLocator (the CommonServiceLocator
// 1.x API, not served by any registry), with the members the plug-ins' ViewModelLocators call. It hands
// on to the served CommonServiceLocator 2.0.5, whose IServiceLocator MvvmLight's SimpleIoc implements.
using CommonServiceLocator;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// The process-wide service locator: the plug-ins set SimpleIoc.Default as its provider and
    /// resolve their view models through Current.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// The locator the provider set last gives; throws when no provider is set.
        /// </summary>
        public static IServiceLocator Current
        {
            get { return CommonServiceLocator.ServiceLocator.Current; }
        }

        /// <summary>
        /// Sets the delegate that Current calls, e.g. <c>() =&gt; SimpleIoc.Default</c>.
        /// </summary>
        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}
