using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GALTANEX.DeviceSDK.Configs
{
    /// <summary>
    /// One SDK of SDKConfig.xml (beside the program): Type 0 Amba (the recorder protocol),
    /// 1 a standard SDK picked by IdCode, 2 Calviria.
    /// </summary>
    public class SDKConfig
    {
        public const string FileName = "SDKConfig.xml";

        public int Type { get; set; }

        public bool Enabled { get; set; }

        public int IdCode { get; set; }

        /// <summary>
        /// The SDK elements of SDKConfig.xml, read at every call; null when the file is missing.
        /// </summary>
        public static List<SDKConfig> GetSDKConfig()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            if (!File.Exists(path))
            {
                return null;
            }
            return XDocument.Load(path).Root.Elements("SDK").Select(sdk => new SDKConfig
            {
                Type = (int?)sdk.Attribute("Type") ?? 0,
                Enabled = (bool?)sdk.Attribute("Enabled") ?? false,
                IdCode = (int?)sdk.Attribute("IdCode") ?? 0,
            }).ToList();
        }
    }
}
