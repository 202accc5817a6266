/*
 * Watches for bound values being written back from any descendant of the attached element and,
 * when the element's DataContext implements IApplyAssociation, passes the changed item's
 * ParamModel to ApplyAssociation. Binding.SourceUpdated is raised only by bindings that set
 * NotifyOnSourceUpdated.
 */
using JALREVAN.Common;
using JALREVAN.Common.Helpers;
using JALREVAN.Common.Models.Param;
using JALREVAN.Common.Tool;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace JALREVAN.Plug.RecorderSetting.UI.Behaviors
{
    public class PropertyChangedBehavior : System.Windows.Interactivity.Behavior<System.Windows.FrameworkElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.AddHandler(Binding.SourceUpdatedEvent, new EventHandler<DataTransferEventArgs>(OnSourceUpdated));
        }

        private void OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            var handler = GetValidationExceptionHandler();
            var source = e.OriginalSource as FrameworkElement;

            if (handler == null || source == null)
            {
                return;
            }

            // The source's DataContext may not be a ParamModel, and in that case ApplyAssociation
            // receives null.
            handler.ApplyAssociation(source.DataContext as ParamModel);
        }

        private IApplyAssociation GetValidationExceptionHandler()
        {
            if (AssociatedObject.DataContext is IApplyAssociation)
            {
                return AssociatedObject.DataContext as IApplyAssociation;
            }
            else
            {
                return null;
            }
        }
    }


}
