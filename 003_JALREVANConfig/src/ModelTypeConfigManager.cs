/*
 * Lazily builds one shared instance, whose private constructor loads UIConfigs/ModelTypeConfig.txt
 * under the application base directory into a dictionary. The dictionary maps a model number to a
 * type string, and lookups are answered from it. The file is read only once, so edits made after
 * first use are not seen. Each line is trimmed, blank lines and lines starting with // are
 * skipped, and every remaining line is split on semicolons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JALREVAN.Config
{
    public class ModelTypeConfigManager
    {
        private static object lockObj = new object();

        private static ModelTypeConfigManager _instance = null;

        /// <summary>
        /// The outer null test skips the lock once the instance exists. The inner test stops two
        /// threads that both passed the outer test from each building an instance.
        /// </summary>
        public static ModelTypeConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ModelTypeConfigManager();
                        }
                    }
                }
                return ModelTypeConfigManager._instance;
            }
        }

        private Dictionary<string, string> ModelTypes = new Dictionary<string, string>();

        private ModelTypeConfigManager()
        {
            this.Init();
        }

        private void Init()
        {
            ReadConfig();
        }

        private void ReadConfig()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UIConfigs", "ModelTypeConfig.txt");

            if (File.Exists(configPath))
            {
                try
                {
                    string[] contents = File.ReadAllLines(configPath);
                    string[] model = null;
                    foreach (string sLine in contents)
                    {
                        // The // test runs on the untrimmed line, so a comment is only recognised
                        // when // starts at the first column.
                        if (!string.IsNullOrWhiteSpace(sLine.Trim()) && !sLine.StartsWith("//"))
                        {
                            model = sLine.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            // Example: "ABC-1 ; TypeX ; extra" gives key "ABC-1" and value
                            // "TypeX", and the third field is ignored. Lines with fewer than two
                            // fields are dropped, and for a repeated key the first line wins.
                            if (model.Count() >= 2 && !this.ModelTypes.ContainsKey(model[0].Trim()))
                            {
                                this.ModelTypes.Add(model[0].Trim(), model[1].Trim());
                            }
                        }
                    }

                }
                catch (Exception)
                {
                    // Only ReadAllLines can throw here, so a read error leaves the dictionary
                    // empty and every lookup returns an empty string, the same as when the file is
                    // missing.
                    return;
                }
            }
        }

        /// <summary>
        /// 根据产品型号获得统代产品类型
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public string GetModelTypeByModelNumber(string modelNumber)
        {
            // The input is trimmed to match the trimmed keys. Matching is case-sensitive, and an
            // unknown model gives an empty string.
            if (!this.ModelTypes.ContainsKey(modelNumber.Trim()))
            {
                return string.Empty;
            }

            return this.ModelTypes[modelNumber.Trim()];
        }
    }
}
