/*
 * Tracks WPF validation errors raised anywhere under the attached element and reports them to a
 * DataContext that implements IValidationExceptionHandler. Each Added or Removed error adjusts one
 * of two counters: one for parameters whose id is in the 4500–4520 list (the APN group) and one
 * for everything else. After every event the handler's IsValid and IsValidAPN are set from whether
 * each counter is zero. Error texts are stored per item key, and the handler is given the newest
 * message overall and the first message outside the APN key range. The adorner helpers keep one
 * NotifyAdorner per element for showing and hiding an error marker.
 */
using JALREVAN.Common;
using JALREVAN.Common.Models.Param;
using JALREVAN.Common.Models.RecorderData;
using JALREVAN.Plug.RecorderSetting.UI.Adorners;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interactivity;

namespace JALREVAN.Plug.RecorderSetting.UI.Behaviors
{
    public class ValidationExceptionBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Open-error counters; each is clamped at zero and reset whenever the handler already
        /// reports that group as valid.
        /// </summary>
        private int _validationExceptionCount;
        private int _apnValidationExceptionCount;
        /// <summary>
        /// Maps an item key (parameter id plus watermark key, or the WiFi fields) to its error
        /// texts in the order they were added.
        /// </summary>
        private Dictionary<string, List<string>> _errorMessages = new Dictionary<string, List<string>>();

        /// <summary>
        /// One adorner per element, so repeated calls to ShowAdorner reuse it and only update its
        /// tooltip.
        /// </summary>
        private Dictionary<UIElement, NotifyAdorner> _adornerCache;
        /// <summary>
        /// Parameter ids that are counted in the APN counter instead of the general one.
        /// </summary>
        private List<int> IgnoreInvalidParamIdList = new List<int>
        {
            4500,4501,4502,4503,4504,4505,4506,4507,4508,4509,
            4510,4511,4512,4513,4514,4515,4516,4517,4518,4519,
            4520
        };

        protected override void OnAttached()
        {
            _adornerCache = new Dictionary<UIElement, NotifyAdorner>();

            // Validation.Error bubbles up from descendants, but it is raised only by bindings that
            // set NotifyOnValidationError.
            AssociatedObject.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
        }

        private IValidationExceptionHandler GetValidationExceptionHandler()
        {
            if (AssociatedObject.DataContext is IValidationExceptionHandler)
            {
                return AssociatedObject.DataContext as IValidationExceptionHandler;
            }
            else
            {
                return null;
            }
        }

        private void ShowAdorner(UIElement element, string errorMessage)
        {
            NotifyAdorner adorner = null;
            if (_adornerCache.ContainsKey(element))
            {
                adorner = _adornerCache[element];
                adorner.ChangeToolTip(errorMessage);
            }
            else
            {
                adorner = new NotifyAdorner(element, errorMessage);
                _adornerCache.Add(element, adorner);
            }

            if (adorner != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(element);
                // The adorner is added to the layer on every call, including when it came from the
                // cache.
                layer.Add(adorner);
            }
        }

        /// <summary>
        /// Takes the adorner off its layer but leaves it in the cache, so a later ShowAdorner
        /// reuses the same instance.
        /// </summary>
        private void HideAdorner(UIElement element)
        {
            if (_adornerCache.ContainsKey(element))
            {
                var adorner = _adornerCache[element];

                var layer = AdornerLayer.GetAdornerLayer(element);
                layer.Remove(adorner);
            }
        }

        private void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            var handler = GetValidationExceptionHandler();
            var source = e.OriginalSource as UIElement;

            if (handler == null || source == null)
            {
                return;
            }

            // If the handler reports valid, for example after being reset elsewhere, counting
            // restarts from zero before this event is applied.
            if (handler.IsValid)
            {
                _validationExceptionCount = 0;
            }

            if (handler.IsValidAPN)
            {
                _apnValidationExceptionCount = 0;
            }

            if (e.Action == ValidationErrorEventAction.Added)
            {
                if (IsAPNUsedParam(e))
                _apnValidationExceptionCount++;
                else
                    _validationExceptionCount++;

                AddErrorMessage(e);
            }
            else if (e.Action == ValidationErrorEventAction.Removed)
            {
                if (IsAPNUsedParam(e))
                {
                    _apnValidationExceptionCount--;

                    // A Removed event with no matching Added, such as one that arrives after a
                    // reset, would otherwise push the count below zero.
                    if (_apnValidationExceptionCount < 0)
                    {
                        _apnValidationExceptionCount = 0;
                    }
                }
                else
                {
                    _validationExceptionCount--;

                    if (_validationExceptionCount < 0)
                    {
                        _validationExceptionCount = 0;
                    }
                }

                RemoveErrorMessage(e);
            }

            // Example: two non-APN errors added and then one removed leaves the count at 1, so
            // IsValid becomes false.
            handler.IsValid = _validationExceptionCount == 0;
            handler.IsValidAPN = _apnValidationExceptionCount == 0;

            if (handler.IsValid && handler.IsValidAPN)
            {
                // Once both groups are valid, any messages that are still stored are dropped.
                _errorMessages.Clear();
            }
            handler.ValidErrorMessage = GetLastErrorMessage();
            handler.ValidErrorMessageWithoutApn = GetLastErrorMessageWithoutApn();
        }

        /// <summary>
        /// Appends "name - error" under the item's key. Any exception is swallowed, so a failure
        /// here leaves the counters updated but the message missing.
        /// </summary>
        private void AddErrorMessage(ValidationErrorEventArgs e)
        {
            try
            {
                if (e == null || e.Error == null)
                    return;
                var bindingExp = e.Error.BindingInError as BindingExpression;
                if (bindingExp == null)
                    return;

                var paramModel = bindingExp.DataItem as InputParamModel;
                if (paramModel != null)
                {
                    string key = paramModel.ParamId + paramModel.WaterMarkKey;
                    if (_errorMessages.ContainsKey(key))
                    {
                        _errorMessages[key].Add(
                            string.Format("{0} - {1}", paramModel.ParamName, e.Error.ErrorContent)
                            );
                    }
                    else
                    {
                        _errorMessages.Add(key, new List<string>() { string.Format("{0} - {1}", paramModel.ParamName, e.Error.ErrorContent) });
                    }
                    return;
                }

                var wifiModel = bindingExp.DataItem as WifiPwdModel;
                if (wifiModel != null)
                {
                    // WiFi password items are keyed by index, SSID and watermark key, so the same
                    // SSID at two indexes gets two separate entries.
                    string key = wifiModel.Index + wifiModel.SSId + wifiModel.WatermarkKey;
                    if (_errorMessages.ContainsKey(key))
                    {
                        _errorMessages[key].Add(
                            string.Format("WIFI SSID: {0} - {1}", wifiModel.SSId, e.Error.ErrorContent)
                            );
                    }
                    else
                    {
                        _errorMessages.Add(key, new List<string>() { string.Format("WIFI SSID: {0} - {1}", wifiModel.SSId, e.Error.ErrorContent) });
                    }
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the oldest message stored under the key, not necessarily the text of the error
        /// that was removed, and deletes the key once its list is empty.
        /// </summary>
        private void RemoveErrorMessage(ValidationErrorEventArgs e)
        {
            try
            {
                if (e == null || e.Error == null)
                    return;
                var bindingExp = e.Error.BindingInError as BindingExpression;
                if (bindingExp == null)
                    return;

                var paramModel = bindingExp.DataItem as InputParamModel;
                if (paramModel != null)
                {
                    string key = paramModel.ParamId + paramModel.WaterMarkKey;
                    if (_errorMessages.ContainsKey(key))
                    {
                        if (_errorMessages[key].Count > 0)
                        _errorMessages[key].RemoveAt(0);

                        if (_errorMessages[key].Count <= 0)
                        {
                            _errorMessages.Remove(key);
                        }
                    }
                    return;
                }

                var wifiModel = bindingExp.DataItem as WifiPwdModel;
                if (wifiModel != null)
                {
                    string key = wifiModel.Index + wifiModel.SSId + wifiModel.WatermarkKey;
                    if (_errorMessages.ContainsKey(key))
                    {
                        if (_errorMessages[key].Count > 0)
                        _errorMessages[key].RemoveAt(0);

                        if (_errorMessages[key].Count <= 0)
                        {
                            _errorMessages.Remove(key);
                        }
                    }
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the first message of the entry that enumerates last, or an empty string when
        /// nothing is stored.
        /// </summary>
        private string GetLastErrorMessage()
        {
            if (_errorMessages.Count > 0 && _errorMessages.Last().Value.Count > 0)
            {
                return _errorMessages.Last().Value[0];
            }
            return string.Empty;
        }

        /// <summary>
        /// Skips keys that sort as strings between "4500" and "4520" (for example "4510abc") and
        /// returns the first message of the first other key (for example "1200abc"), or an empty
        /// string.
        /// </summary>
        private string GetLastErrorMessageWithoutApn()
        {
            foreach (var item in _errorMessages)
            {
                if ((item.Key.CompareTo("4500") < 0 || item.Key.CompareTo("4520") > 0))
                {
                    if (item.Value != null && item.Value.Count > 0)
                        return item.Value[0];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only items that are ParamModel instances can count as APN, so WiFi errors and any other
        /// bound items always go to the general counter.
        /// </summary>
        private bool IsAPNUsedParam(ValidationErrorEventArgs e)
        {
            if (e != null && e.Error != null && e.Error.BindingInError != null)
            {
                var bindingExp = e.Error.BindingInError as BindingExpression;
                if (bindingExp != null)
                {
                    var paramModel = bindingExp.DataItem as ParamModel;
                    if (paramModel != null)
                    {
                        return IgnoreInvalidParamIdList.Contains(paramModel.ParamId);
                    }
                }
            }
            return false;
        }
    }
}
