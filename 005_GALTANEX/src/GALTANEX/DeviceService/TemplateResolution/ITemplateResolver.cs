/*
 * Internal contract for getting a data template by operation name or from a Template, and for
 * formatting a template's fields.
 */
using GALTANEX.DeviceService.Model;

namespace GALTANEX.DeviceService.TemplateResolution
{
    internal interface ITemplateResolver
    {
        /// <summary>
        /// The password is empty when the caller omits it.
        /// </summary>
        DataTemplateBase GetDataTemplate(string operation, string password = "");

        DataTemplateBase GetDataTemplate(Template template);

        string FormatTemplateField(DataTemplateBase sorceTemplate, string operation, string password, string fir = "");
    }
}
