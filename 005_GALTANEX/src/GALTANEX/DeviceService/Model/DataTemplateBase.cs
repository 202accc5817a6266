/*
 * Abstract serializable base that can only be created through a derived type.
 */
using System;

namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public abstract class DataTemplateBase
    {
        protected DataTemplateBase(){}   
    }
}
