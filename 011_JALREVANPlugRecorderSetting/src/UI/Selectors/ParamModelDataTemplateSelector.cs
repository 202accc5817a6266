/*
 * Picks the data template for each parameter item by the item's UIControlType, looking the
 * template up by resource key from the container element outward. Items that are not ParamModel,
 * or a container that is not a FrameworkElement, get no template, and WPF then falls back to its
 * default display. Each listed control type maps to one fixed key, and unlisted types reuse the
 * input template.
 */
using JALREVAN.Common.Models.Param;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JALREVAN.Plug.RecorderSetting.UI.Selectors
{
    /// <summary>
    /// 参数模型类模板选择器
    /// </summary>
    public class ParamModelDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// FindResource searches the container's resource chain and throws when no key is found, so
        /// each key used here must exist in a reachable resource dictionary.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var feFw = container as FrameworkElement;
            if (!(item is ParamModel paramModel) || null == feFw)
            {
                return null;
            }
            // 返回模板资源
            switch (paramModel.UIControlType)
            {
                case UIControlType.Input:
                    return feFw.FindResource("InputParamTemplate") as DataTemplate;
                case UIControlType.Enum:
                    return feFw.FindResource("EnumParamTemplate") as DataTemplate;
                case UIControlType.Bool:
                    return feFw.FindResource("BoolParamTemplate") as DataTemplate;
                case UIControlType.STAList:
                    return feFw.FindResource("STAWLANParamTemplate") as DataTemplate;
                case UIControlType.Time:
                    return feFw.FindResource("DateTimeParamTemplate") as DataTemplate;
                case UIControlType.Password:
                    return feFw.FindResource("PasswordParamTemplate") as DataTemplate;
                case UIControlType.Watermark:
                    return feFw.FindResource("WatermarkParamTemplate") as DataTemplate;
                case UIControlType.OverlayType:
                    return feFw.FindResource("MultiSelectParamTemplate") as DataTemplate;
                case UIControlType.TextOverlay:
                    return feFw.FindResource("MultiTextParamTemplate") as DataTemplate;
                case UIControlType.WorkType:
                    return feFw.FindResource("WorkTypeParamTemplate") as DataTemplate;
                default:
                    return feFw.FindResource("InputParamTemplate") as DataTemplate;
            }
        }
    }
}
