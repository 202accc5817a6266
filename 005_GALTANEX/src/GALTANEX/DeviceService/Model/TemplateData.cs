/*
 * TemplateData pairs a model number, configuration version and parameter structures with a
 * CommonTemplate. Its update methods keep the copies of model number, version and name in that
 * template's headers in step with one another. Clone deep-copies the whole object, template
 * included, through a binary serialization round trip.
 */
using GALTANEX.DeviceService.Configs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;



namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Required by Clone; CommonTemplate, ParamStore and everything reachable from them must also
    /// be serializable.
    /// </summary>
    [Serializable]
    public class TemplateData : ICloneable
    {
        public string ModelNumber { get; set; }
        public string ConfigurationVersion { get; set; }
        public IList<BasicParam> ParamStructures { get; set; }
        public CommonTemplate CommonTemplate { get; set; }

        /// <summary>
        /// Writes the number to this object, TCFReadMe, TPHeader and each store's PSHeader,
        /// skipping any part that is null.
        /// </summary>
        public void UpdateModelNumber(string modelNumber)
        {
            // Set before the null check, so this object's number changes even when there is no
            // template.
            this.ModelNumber = modelNumber;
            if (this.CommonTemplate == null)
            {
                return;
            }
            if (this.CommonTemplate.TCFReadMe != null)
            {
                this.CommonTemplate.TCFReadMe.ModelNumber = modelNumber;
            }
            if (this.CommonTemplate.TPHeader != null)
            {
                this.CommonTemplate.TPHeader.ModelNumber = modelNumber;
            }
            if (this.CommonTemplate.ParamStores != null && this.CommonTemplate.ParamStores.Count > 0)
            {
                // ToList gives a new list holding the same ParamStore objects, so the header
                // writes still land in the template.
                this.CommonTemplate.ParamStores.ToList().ForEach(p =>
                {
                    if (p.PSHeader != null)
                    {
                        p.PSHeader.ModelNumber = modelNumber;
                    }
                });
            }
        }

        /// <summary>
        /// Same pattern as UpdateModelNumber, applied to the configuration version.
        /// </summary>
        public void UpdateConfigVersion(string configVersion)
        {
            this.ConfigurationVersion = configVersion;
            if (this.CommonTemplate == null)
            {
                return;
            }
            if (this.CommonTemplate.TCFReadMe != null)
            {
                this.CommonTemplate.TCFReadMe.ConfigurationVersion = configVersion;
            }
            if (this.CommonTemplate.TPHeader != null)
            {
                this.CommonTemplate.TPHeader.ConfigurationVersion = configVersion;
            }
            if (this.CommonTemplate.ParamStores != null && this.CommonTemplate.ParamStores.Count > 0)
            {
                this.CommonTemplate.ParamStores.ToList().ForEach(p =>
                {
                    if (p.PSHeader != null)
                    {
                        p.PSHeader.ConfigurationVersion = configVersion;
                    }
                });
            }
        }

        /// <summary>
        /// Only TPHeader is touched, with both Product and Name set to the value; TCFReadMe, the
        /// PSHeaders and this object keep no copy.
        /// </summary>
        public void UpdateModelName(string modelName)
        {
            if (this.CommonTemplate == null)
            {
                return;
            }
            if (this.CommonTemplate.TPHeader != null)
            {
                this.CommonTemplate.TPHeader.Product = modelName;
                this.CommonTemplate.TPHeader.Name = modelName;
            }
        }

        public object Clone()
        {
            // Same BinaryFormatter round trip as Template.Clone, returning an independent deep
            // copy of the whole graph.
            MemoryStream stream = new MemoryStream();
            BinaryFormatter binFormatter = new BinaryFormatter();
            binFormatter.Serialize(stream, this);
            stream.Seek(0, SeekOrigin.Begin);
            object obj = binFormatter.Deserialize(stream);
            stream.Close();
            return obj;
        }
    }
}
