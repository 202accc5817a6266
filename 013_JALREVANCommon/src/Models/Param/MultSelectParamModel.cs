using System.Linq;
using GALTANEX.DeviceService.Model;

namespace JALREVAN.Common.Models.Param
{
    /// <summary>
    /// A parameter whose value is a set of its choices (the APN bearer): each choice's value v is
    /// bit v-1 of the stored number, and the choices' IsSelected say which are in the set.
    /// </summary>
    public class MultSelectParamModel : ParamModel
    {
        internal MultSelectParamModel(ParamItem item)
            : base(item, UIControlType.OverlayType)
        {
        }

        internal override void Refresh()
        {
            base.Refresh();
            int.TryParse(ParamValue, out int bits);
            foreach (UIMultiRangeValue choice in RangeValues)
            {
                choice.IsSelected = int.TryParse(choice.Value, out int bit) && bit > 0 && (bits & (1 << (bit - 1))) != 0;
            }
        }

        internal override void Apply()
        {
            int bits = 0;
            foreach (UIMultiRangeValue choice in RangeValues.Where(c => c.IsSelected))
            {
                if (int.TryParse(choice.Value, out int bit) && bit > 0)
                {
                    bits |= 1 << (bit - 1);
                }
            }
            ParamValue = bits.ToString();
            base.Apply();
        }
    }
}
