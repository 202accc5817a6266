using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GALTANEX.DeviceService.Model;
using JALREVAN.Common.Models.RecorderData;

namespace JALREVAN.Common.Models.Param
{
    /// <summary>
    /// One recorder parameter as the settings screen shows and edits it, over a parameter of the
    /// device service's template. An edit stays here until <see cref="Apply"/> puts it into the
    /// template (DeviceModel.ApplyAssociation, and before every write or save).
    /// </summary>
    public class ParamModel : ObservableObject
    {
        /// <summary>
        /// The APN bearer: a set of network types.
        /// </summary>
        private const int BearerParamId = 0x11a6;

        private string _paramName;
        private string _paramValue;

        internal ParamModel(ParamBase param, UIControlType uiControlType)
        {
            Param = param;
            ParamId = param.ParamId;
            UIControlType = uiControlType;
            RangeValues = new ObservableCollection<UIMultiRangeValue>();
            Items = new ObservableCollection<object>();
            Refresh();
        }

        internal ParamBase Param { get; private set; }

        public int ParamId { get; private set; }

        public string ParamName
        {
            get { return _paramName; }
            private set { Set(ref _paramName, value); }
        }

        /// <summary>
        /// The value as stored on the recorder (for a list parameter, the value of a choice).
        /// </summary>
        public string ParamValue
        {
            get { return _paramValue; }
            set { Set(ref _paramValue, value); }
        }

        public UIControlType UIControlType { get; private set; }

        /// <summary>
        /// The choices of a parameter with a range of values; empty for the others.
        /// </summary>
        public IEnumerable<UIMultiRangeValue> RangeValues { get; private set; }

        /// <summary>
        /// The entries of a table parameter: WifiPwdModel (STAList), MultiTextModel (TextOverlay)
        /// or WorkTypeModel (WorkType), one a row; empty for the others.
        /// </summary>
        public IList Items { get; private set; }

        public void SetParamValue(string value)
        {
            ParamValue = value;
        }

        /// <summary>
        /// The model of a template parameter: a table by the kind of its cells, a value with a
        /// range as a list, the device password as a password, any other value as an input.
        /// </summary>
        internal static ParamModel Create(ParamBase param)
        {
            var table = param as OneDimensionalParamItem;
            if (table != null)
            {
                RowParamItem cell = table.RowParams.SelectMany(r => r.RowParamItem).FirstOrDefault();
                UIControlType type = cell is WLANParamItem ? UIControlType.STAList
                    : cell is WorkTypeParamItem ? UIControlType.WorkType : UIControlType.TextOverlay;
                return new ParamModel(param, type);
            }
            var item = (ParamItem)param;
            if (item.ParamId == BearerParamId)
            {
                return new MultSelectParamModel(item);
            }
            if (item.RangeValues != null && item.RangeValues.Count > 0)
            {
                return new ParamModel(param, UIControlType.Enum);
            }
            return new InputParamModel(item, item is DevicePasswordParamItem ? UIControlType.Password : UIControlType.Input);
        }

        /// <summary>
        /// Reads name, value, choices and entries again from the template parameter (after it was
        /// translated or given other values).
        /// </summary>
        internal virtual void Refresh()
        {
            ParamName = Param.ParamName;
            var item = Param as ParamItem;
            var choices = (ObservableCollection<UIMultiRangeValue>)RangeValues;
            choices.Clear();
            Items.Clear();
            if (item != null)
            {
                ParamValue = item.RAMValue;
                foreach (RangeValue range in item.RangeValues ?? new List<RangeValue>())
                {
                    choices.Add(new UIMultiRangeValue { Value = range.RAMValue, Text = range.UIValue });
                }
                return;
            }
            foreach (RowParam row in ((OneDimensionalParamItem)Param).RowParams)
            {
                Items.Add(CreateEntry(row.RowNo, row.RowParamItem.Select(c => c.RAMValue).ToList()));
            }
        }

        /// <summary>
        /// Puts the edited value, or the edited entries, into the template parameter.
        /// </summary>
        internal virtual void Apply()
        {
            var item = Param as ParamItem;
            if (item != null)
            {
                item.SetValue(ParamValue);
                return;
            }
            List<RowParam> rows = ((OneDimensionalParamItem)Param).RowParams;
            for (int i = 0; i < rows.Count && i < Items.Count; i++)
            {
                List<RowParamItem> cells = rows[i].RowParamItem;
                var wifi = Items[i] as WifiPwdModel;
                var text = Items[i] as MultiTextModel;
                cells[0].SetValue(wifi != null ? wifi.SSId : text != null ? text.Value : ((WorkTypeModel)Items[i]).Value);
                if (wifi != null && cells.Count > 1)
                {
                    cells[1].SetValue(wifi.Password);
                }
            }
        }

        private object CreateEntry(int index, List<string> cells)
        {
            switch (UIControlType)
            {
                case UIControlType.STAList:
                    return new WifiPwdModel { Index = index, SSId = cells[0], Password = cells.Count > 1 ? cells[1] : null };
                case UIControlType.WorkType:
                    return new WorkTypeModel { Index = index, Value = cells[0] };
                default:
                    return new MultiTextModel { Index = index, Value = cells[0] };
            }
        }
    }
}
