/*
 * Keeps an in-memory cache of device templates and template data, built from the device model
 * configuration, and reads, merges and saves template files. The constructor loads the model
 * configuration, which must be non-empty, and the language resource dictionaries used by
 * GetParamName and GetParamItemValue. Templates and data come in two ways: all at once per series
 * through LoadSeriesTemplates, or one model and version at a time on the first
 * GetTemplateForLanguage call. Both ways clone each loaded template for every model in the series
 * and stamp it with that model's name, number and configuration version. File loading parses a
 * template, then fills a cached template with its values. SaveTemplate depends on data that one of
 * those loads has already cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GALTANEX.DeviceService.Configs;
using GALTANEX.DeviceService.Exceptions;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using GALTANEX.DeviceService.Model;
using JALREVAN.Config.TemplateConfig;

namespace DeviceTemplates
{
    // 配置文件解析相关
    internal class TemplateManager
    {
        // 静态实例
        private static TemplateManager instance;

        // 静态锁对象
        private static readonly object syncRoot;

        // 模板列表
        private IList<Template> templates;

        // 资源字典
        private GALTANEX.DeviceService.Configs.ResourceDictionarys resourceDictionaries;

        // 模板数据列表
        private IList<TemplateData> templateDataList;

        // 是否已标记
        private bool seriesTemplatesLoaded;

        // 设备模型配置
        private DeviceModelConfig deviceModelConfig;

        // 静态构造方法
        static TemplateManager()
        {
            // 实例置空
            instance = null;
            // 锁对象初始化
            syncRoot = new object();
        }

        // 获取单例
        internal static TemplateManager GetInstance()
        {
            // 如果单例为空
            if (instance == null)
            {
                // 加锁
                lock (syncRoot)
                {
                    // 再次检查
                    if (instance == null)
                    {
                        // 创建实例
                        instance = new TemplateManager();
                    }
                }
            }
            // 返回单例
            return instance;
        }

        // 构造方法
        private TemplateManager()
        {
            // 初始化模板列表
            templates = new List<Template>();
            // 初始化模板数据列表
            templateDataList = new List<TemplateData>();
            // 初始化资源字典
            resourceDictionaries = new ResourceDictionarys();
            // 加载设备模型配置
            LoadDeviceModelConfig();
            // 加载语言字典
            LoadLanguageDictionaries();
        }

        // 加载所有模板
        internal void LoadSeriesTemplates()
        {
            // 如果模板列表为空且未标记
            if (templates.Count == 0 && !seriesTemplatesLoaded)
            {
                // 对每个产品系列加载模板
                deviceModelConfig.DeviceSeries.ForEach(LoadSeriesTemplate);
                // 对每个产品系列加载模板数据
                deviceModelConfig.DeviceSeries.ForEach(LoadSeriesTemplateData);
                // 标记为已加载
                seriesTemplatesLoaded = true;
            }
        }

        // 获取模板
        internal Template GetTemplate(string modelNumber, string configVersion)
        {
            // 调用另一方法
            return GetTemplateForLanguage(modelNumber, configVersion, "zh-CN");
        }

        // 获取模板（带语言）
        internal Template GetTemplateForLanguage(string modelNumber, string configVersion, string languageName)
        {
            // Builds the lookup key from the three arguments, fills the cache for this model and
            // version if needed, then returns the first cached template that matches model number,
            // version and language exactly. A null or empty language falls back to "zh-CN".
            var tup = new TemplateQuery();
            // 保存模型号
            tup.modelNumber = modelNumber;
            // 保存配置版本
            tup.configVersion = configVersion;
            // 保存语言
            tup.languageName = languageName;
            // 初始化结果
            Template template = null;
            // 如果语言为空
            if (string.IsNullOrEmpty(tup.languageName))
            {
                // 默认中文
                tup.languageName = "zh-CN";
            }

            // 加载模板
            LoadModelTemplates(tup.modelNumber, tup.configVersion);
            // Template data is loaded here as well, although this method does not return it.
            // FindTemplateData, and with it SaveTemplate, only searches what is already cached, so
            // this call is what makes that data available.
            LoadModelTemplateData(tup.modelNumber, tup.configVersion);
            // 查找模板
            template = templates.FirstOrDefault(tup.MatchesTemplate);
            // 如果模板为空，返回空
            if (template == null)
            {
                return null;
            }
            // 克隆模板
            var cloned = template.Clone() as Template;
            // The caller gets the result of Clone rather than the cached instance. If Clone
            // returns something that is not a Template, the cast gives null.
            return cloned;
        }

        // 获取模板数据
        internal TemplateData FindTemplateData(string modelNumber, string configVersion)
        {
            // This method does no loading of its own. It returns null until GetTemplateForLanguage
            // or LoadSeriesTemplates has cached data for this model number and configuration
            // version, and it clones the match the same way templates are cloned.
            var tup = new TemplateDataQuery();
            tup.modelNumber = modelNumber;
            tup.configVersion = configVersion;
            // 如果模板数据为空或数量为0
            if (templateDataList == null || templateDataList.Count == 0)
            {
                // 返回空
                return null;
            }

            // 查找模板数据
            var templateData = templateDataList.FirstOrDefault(tup.MatchesTemplateData);
            // 如果模板数据为空，返回空
            if (templateData == null)
            {
                return null;
            }
            // 克隆数据
            var cloned = templateData.Clone() as TemplateData;
            return cloned;
        }

        // 解析模板文件
        internal Template LoadTemplateFromFile(string filePath, string password)
        {
            // A missing file gives null. Content that parses to anything other than a
            // CommonTemplate, such as an XTPL file, also gives null. Any exception, including one
            // raised while the cached template is looked up, is rethrown as a
            // DeviceServiceException with ParseTemplateFailed.
            try
            {
                // 读取文件
                var readme = ReadTemplateFile(filePath, password);
                // 如果为空，返回空
                if (readme == null)
                {
                    return null;
                }

                // An XTPL file parses to a different type, so it ends here; LoadXtplTemplate is
                // the method that returns it.
                var commonTemplate = readme as CommonTemplate;
                // 如果转换失败，返回空
                if (commonTemplate == null)
                {
                    return null;
                }

                // 转换为Template
                return ConvertCommonTemplate(commonTemplate);
            }
            catch (Exception ex)
            {
                // 抛出自定义异常
                throw new DeviceServiceException(MessageCodes.ParseTemplateFailed, "parse device template failure.", ex);
            }
        }

        // 解析混合模板
        internal Template LoadTemplateFromFolder(string folder)
        {
            // The folder must contain readme.xml, which lists the files of a mixed template with a
            // Type for each. Type 0 is the main file and Type 1 is the difference file.
            try
            {
                var readmePath = Path.Combine(folder, "readme.xml");
                // 解析混合模板描述
                var descriptions = MixedTemplateReadMe.GetTemplateDescriptions(readmePath);
                // Without a description list, and on the next check without a Type 0 entry, there
                // is no main file to start from, so the result is null.
                if (descriptions == null)
                {
                    return null;
                }

                // 查找主模板
                var differentTemplateDescription = descriptions.FirstOrDefault(IsMainDescription);
                if (differentTemplateDescription == null)
                {
                    return null;
                }

                // 判断扩展名
                var extension = Path.GetExtension(Path.GetExtension(differentTemplateDescription.Name));
                // Example: for a main file named "base.tpl", the inner GetExtension gives ".tpl"
                // and the outer one gives ".tpl" again. The lowercased result is compared with
                // CommonTemplate.TPLFileExtension to choose between the binary template route and
                // the JSON route.
                if (IsTemplateFileExtension(extension))
                {
                    return LoadMixedCommonTemplate(descriptions, folder);
                }

                // Any other main-file extension is read as a JSON public template config.
                return LoadMixedPublicTemplate(descriptions, folder);
            }
            catch (Exception ex)
            {
                // Failures of either route, including JSON deserialization errors, surface as a
                // single ParseTemplateFailed exception.
                throw new DeviceServiceException(MessageCodes.ParseTemplateFailed, "parse device template failure.", ex);
            }
        }

        // 保存模板
        internal string SaveTemplate(Template template, string templateId, string templatePath, string password)
        {
            // 如果模板路径为空，抛出异常
            if (string.IsNullOrEmpty(templatePath))
            {
                // This check runs before the try block, so a null or empty path throws
                // ArgumentNullException directly rather than a wrapped DeviceServiceException.
                throw new ArgumentNullException("templatePath");
            }

            try
            {
                // 如果扩展名是 .xtpl，按 XTPL 方式处理
                if (Path.GetExtension(templatePath).ToLower() == ".xtpl")
                {
                    // The extension test is case-insensitive, so ".XTPL" also takes this branch.
                    // The facade parses the Template into its XTPL data form before saving.
                    var templateFile = new TemplateHost.TemplateFacade(templatePath);
                    var dataTemplate = templateFile.Parse(template);
                    // On this branch the templateId and password arguments are not passed on. Save
                    // receives a new GUID string as the id and an empty password, and its return
                    // value is returned as is.
                    return templateFile.Save(dataTemplate, Guid.NewGuid().ToString(), "");
                }

                // 通用模板处理
                var modelNum = template.ModelNumber;
                var configVersion = template.ConfigurationVersion;
                // This looks only in the cache. If nothing has loaded data for this model number
                // and version, the method returns an empty string and writes no file.
                var templateData = FindTemplateData(modelNum, configVersion);
                if (templateData == null)
                {
                    return string.Empty;
                }
                // The template's values are mapped onto the cached data's CommonTemplate. An empty
                // string is returned when mapping yields null.
                var commonTemplate = TemplateMapping.ModelMapper.ToCommonTemplate(template, templateData.CommonTemplate);
                if (commonTemplate == null)
                {
                    return string.Empty;
                }
                var commonTemplateFile = new TemplateHost.TemplateFacade(templatePath);
                // Unlike the XTPL branch, this branch passes both the caller's templateId and
                // password to Save.
                return commonTemplateFile.Save(commonTemplate, templateId, password);
            }
            catch (Exception ex)
            {
                // Any exception from parsing, mapping or writing becomes a DeviceServiceException
                // with SaveTemplateFailed.
                throw new DeviceServiceException(MessageCodes.SaveTemplateFailed, "save device template failure.", ex);
            }
        }

        // 查询模型是否支持
        internal bool HasModelConfiguration(string modelNumber, string configVersion)
        {
            // This answers from the device model configuration only and loads no templates. Both
            // arguments must be non-empty, or the method throws ArgumentNullException outside any
            // wrapping.
            var tup = new ModelVersionQuery();
            // 保存模型号
            tup.modelNumber = modelNumber;
            // 保存配置版本
            tup.configVersion = configVersion;
            // 如果模型号为空，抛出异常
            if (string.IsNullOrEmpty(tup.modelNumber))
            {
                throw new ArgumentNullException("modelNumber");
            }

            // 如果配置版本为空，抛出异常
            if (string.IsNullOrEmpty(tup.configVersion))
            {
                throw new ArgumentNullException("configVersion");
            }

            // 获取产品系列
            var deviceSerie = FindDeviceSerie(tup.modelNumber);
            // 如果为空或无型号，返回false
            if (deviceSerie == null || deviceSerie.DeviceModels == null || deviceSerie.DeviceModels.Count == 0)
            {
                return false;
            }

            // 查找设备模型
            var ifStatement = deviceSerie.DeviceModels.FirstOrDefault(tup.MatchesModelNumber);
            // The series came from a model-number match, so this lookup confirms the same model is
            // listed. If another series lists that number too, the first series in configuration
            // order is used.
            if (ifStatement == null)
            {
                return false;
            }

            // 无配置版本，返回false
            if (deviceSerie.ConfigurationVersions == null || deviceSerie.ConfigurationVersions.Count == 0)
            {
                return false;
            }

            // 查找配置版本
            var foundVersion = deviceSerie.ConfigurationVersions.FirstOrDefault(tup.MatchesConfigVersion);
            // The version must appear in the series' ConfigurationVersions list exactly. Example:
            // with versions ["V1","V2"], "V2" returns true and "v2" returns false, because string
            // Equals is case-sensitive.
            if (string.IsNullOrEmpty(foundVersion))
            {
                return false;
            }

            // 全部匹配，返回true
            return true;
        }

        // 加载型号模板
        private void LoadModelTemplates(string modelNumber, string configVersion)
        {
            // Lazily fills the template cache for one model number and version. It returns early
            // if any cached template already has that key. Otherwise it fetches every template for
            // the model's series and version, then adds a clone of each for every model in the
            // series. Example: 3 models and 2 templates add 6 entries.
            var tup = new DeviceTemplateContext();
            // 保存模型号
            tup.modelNumber = modelNumber;
            // 保存配置版本
            tup.configVersion = configVersion;
            // 保存this指针
            tup.owner = this;
            // 如果模板列表为空则新建
            if (templates == null)
            {
                templates = new List<Template>();
            }

            // 检查是否已存在
            var currentTemplate = templates.FirstOrDefault(tup.MatchesTemplateKey);
            // The key check ignores language. Once any template exists for the model and version,
            // no further loading happens, even when the requested language is missing from the
            // cache.
            if (currentTemplate != null)
            {
                return;
            }

            // 获取产品系列
            var deviceSerie = FindDeviceSerie(tup.modelNumber);
            if (deviceSerie == null)
            {
                return;
            }

            // 无配置版本，返回
            if (deviceSerie.ConfigurationVersions == null || deviceSerie.ConfigurationVersions.Count == 0)
            {
                // The series only has to list at least one configuration version. The requested
                // version itself is passed straight to GetTemplates without being checked against
                // that list.
                return;
            }

            // 加载模板
            tup.models = AppConfigHolder.ConfigHelper.GetTemplates(deviceSerie.Name, tup.configVersion);
            // 如果为空或无数据，返回
            if (tup.models == null || tup.models.Count == 0)
            {
                return;
            }

            // 添加到模板列表
            deviceSerie.DeviceModels.ForEach(tup.AddTemplatesForDevice);
        }

        // 加载型号模板数据
        private void LoadModelTemplateData(string modelNumber, string configVersion)
        {
            // Mirrors LoadModelTemplates for template data. It fetches one TemplateData for the
            // series and version, and each model in the series gets its own clone stamped with its
            // number, name and the requested version.
            var tup = new DeviceTemplateDataContext();
            // 保存模型号
            tup.modelNumber = modelNumber;
            // 保存配置版本
            tup.configVersion = configVersion;
            // 保存this指针
            tup.owner = this;
            // 如果模板数据列表为空则新建
            if (templateDataList == null)
            {
                templateDataList = new List<TemplateData>();
            }

            // 检查是否已存在
            var currentTemplateData = templateDataList.FirstOrDefault(tup.MatchesTemplateDataKey);
            if (currentTemplateData != null)
            {
                return;
            }

            // 获取产品系列
            var deviceSerie = FindDeviceSerie(tup.modelNumber);
            if (deviceSerie == null)
            {
                return;
            }

            // 无配置版本，返回
            if (deviceSerie.ConfigurationVersions == null || deviceSerie.ConfigurationVersions.Count == 0)
            {
                return;
            }

            // 加载模板数据
            tup.templateData = AppConfigHolder.ConfigHelper.LoadTemplateData(deviceSerie.Name, tup.configVersion);
            // 如果为空，返回
            if (tup.templateData == null)
            {
                // Without data for the series and version, nothing is cached. FindTemplateData
                // will then keep returning null for this key.
                return;
            }

            // 添加到模板数据列表
            deviceSerie.DeviceModels.ForEach(tup.CloneTemplateDataForDevice);
        }

        // 根据型号获取产品系列
        private DeviceSerie FindDeviceSerie(string modelNumber)
        {
            // 遍历所有系列
            foreach (var current in deviceModelConfig.DeviceSeries)
            {
                // 系列为空或无型号则跳过
                if (current == null || current.DeviceModels == null || current.DeviceModels.Count == 0)
                {
                    continue;
                }

                // 遍历型号
                foreach (var current2 in current.DeviceModels)
                {
                    if (current2 == null)
                    {
                        continue;
                    }

                    // Matching is exact and case-sensitive, and the first series in configuration
                    // order that lists the number wins. Null series, null model lists and null
                    // models are skipped.
                    if (current2.ModelNumber.Equals(modelNumber))
                    {
                        return current;
                    }
                }
            }

            return null;
        }

        // 加载配置文件
        private void LoadDeviceModelConfig()
        {
            // After this succeeds, deviceModelConfig is non-null and has at least one series,
            // which FindDeviceSerie and LoadSeriesTemplates rely on. A throw here escapes the
            // constructor, so GetInstance fails and leaves the singleton unset, and the next call
            // tries again.
            deviceModelConfig = AppConfigHolder.ConfigHelper.GetDeviceModelConfig();
            if (deviceModelConfig == null || deviceModelConfig.DeviceSeries == null || deviceModelConfig.DeviceSeries.Count == 0)
            {
                throw new JALREVANConfigException("load device model config failed");
            }
        }

        // 获取语言目录
        private string GetLanguageDirectory()
        {
            // Language files live in a "TemplateLanguages" folder under the application base
            // directory.
            var text = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "TemplateLanguages");
            // 目录不存在则创建
            if (!Directory.Exists(text))
            {
                try
                {
                    // A failed creation is swallowed. The caller checks again whether the
                    // directory exists and skips language loading when it does not.
                    Directory.CreateDirectory(text);
                }
                catch (Exception)
                {
                }
            }
            return text;
        }

        // 加载语言字典
        private void LoadLanguageDictionaries()
        {
            // GetLanguageDirectory is called again for the path below. It returns the same
            // combined path each time.
            if (!Directory.Exists(GetLanguageDirectory()))
            {
                return;
            }

            var directoryInfo = new DirectoryInfo(GetLanguageDirectory());
            var files = directoryInfo.GetFiles("*.xml");
            if (files == null)
            {
                return;
            }

            // 逐个加载资源字典
            foreach (var fileInfo in files)
            {
                var resourceDictionary = ParseResourceDictionary(fileInfo.FullName);
                var key = "LanguageID";
                // Only files that define a "LanguageID" entry are kept. Other XML files in the
                // folder are parsed and then dropped. A malformed file throws from
                // XmlDocument.Load, and the error escapes the constructor.
                if (resourceDictionary.Contains(key))
                {
                    resourceDictionaries.Add(resourceDictionary);
                }
            }
        }

        // 解析XML为字典
        private ResourceDictionary ParseResourceDictionary(string filePath)
        {
            var xmlDocument = new XmlDocument();
            // With no resolver, the XmlDocument does not fetch external DTDs or entities that a
            // language file may reference.
            xmlDocument.XmlResolver = null;
            // 加载xml
            xmlDocument.Load(filePath);
            var documentElement = xmlDocument.DocumentElement;
            var childNodes = documentElement.ChildNodes;
            var resourceDictionary = new ResourceDictionary();
            foreach (XmlNode xmlNode in childNodes)
            {
                // Each child of the root element needs both a "name" child element and an "id"
                // attribute. The "name" test comes first, so comments and text nodes, which have
                // no element children, are rejected before Attributes is read.
                if (xmlNode["name"] != null && xmlNode.Attributes["id"] != null)
                {
                    var innerText = xmlNode.Attributes["id"].InnerText;
                    var paramString = new ParamString();
                    paramString.id = innerText;
                    paramString.name = xmlNode["name"].InnerText;
                    // Example: an element with id "12", name "Speed" and an items list holding id
                    // "1" with text "Low" becomes entry "12" named "Speed" with item "1" → "Low".
                    // Items without an "id" attribute are skipped.
                    if (xmlNode["items"] != null)
                    {
                        foreach (XmlNode node2 in xmlNode["items"].ChildNodes)
                        {
                            if (node2.Attributes != null && node2.Attributes["id"] != null)
                            {
                                var paramStringItem = new ParamStringItem();
                                var innerText2 = node2.Attributes["id"].InnerText;
                                paramStringItem.id = innerText2;
                                paramStringItem.Value = node2.InnerText;
                                paramString.Add(paramStringItem);
                            }
                        }
                        resourceDictionary.Add(paramString);
                    }
                    else
                    {
                        // An entry with no items element is still stored, with a name but no item
                        // values.
                        resourceDictionary.Add(paramString);
                    }
                }
            }
            return resourceDictionary;
        }

        // 读取模板文件
        private DataTemplateBase ReadTemplateFile(string filePath, string password)
        {
            // 文件不存在，返回空
            if (!File.Exists(filePath))
            {
                // A missing file gives null instead of an exception, and every caller treats null
                // as "no template".
                return null;
            }

            var templateFile = new TemplateHost.TemplateFacade(filePath);
            // Parsing decides the concrete DataTemplateBase subtype; callers tell the subtypes
            // apart with "as" casts.
            return templateFile.Parse(password);
        }

        // 通用模板转Template
        private Template ConvertCommonTemplate(CommonTemplate commonTemplate)
        {
            // The file header's model number and version select the cached "zh-CN" template,
            // loading it lazily if needed. The mapper then fills that template with the file's
            // values.
            var modelNum = commonTemplate.TPHeader.ModelNumber;
            var configVersion = commonTemplate.TPHeader.ConfigurationVersion;
            var template = GetTemplate(modelNum, configVersion);

            return TemplateMapping.ModelMapper.FillTemplateValues(commonTemplate, template);
        }

        // Public模板转Template
        private Template ConvertPublicTemplate(PublicTemplateConfig publicConfig)
        {
            if (publicConfig == null)
            {
                return null;
            }

            // A public template config carries only a model number, so a fixed configuration
            // version string is used to choose the cached template. The result is null when no
            // template exists under that key.
            var template = GetTemplate(publicConfig.ModelNum, "V1.0.01.000");
            if (template == null)
            {
                return null;
            }

            return TemplateMapping.ModelMapper.ApplyPublicTemplate(publicConfig, template);
        }

        // 判断是否为模板文件扩展名
        private bool IsTemplateFileExtension(string extension)
        {
            // The extension is lowercased before comparison, so the constant is expected in
            // lowercase.
            return extension.ToLower().Equals(CommonTemplate.TPLFileExtension);
        }

        // 解析通用混合模板
        private Template LoadMixedCommonTemplate(IList<MixedTemplateDescription> descriptions, string folder)
        {
            // 获取主模板描述
            var officialTemplateDescription = descriptions.FirstOrDefault(IsOfficialDescription);
            // The caller already confirmed that a Type 0 description exists using the same test,
            // so this lookup is not null here.
            var path = Path.Combine(folder, officialTemplateDescription.Name);
            // 解析主模板
            var officialData = ReadTemplateFile(path, "");
            if (officialData == null)
            {
                return null;
            }
            // The binary route is taken only for a template extension, and the main file is
            // assumed to parse to a CommonTemplate.
            var commonTemplate = officialData as CommonTemplate;
            // 获取差异模板描述
            var differentTemplateDescription = descriptions.FirstOrDefault(IsDifferentDescription);
            if (differentTemplateDescription == null)
            {
                // With no difference file listed, or, on the next fallback, a listed file that
                // does not exist, the main template is converted on its own.
                return ConvertCommonTemplate(commonTemplate);
            }
            var differentPath = Path.Combine(folder, differentTemplateDescription.Name);
            // 解析差异模板
            var differentData = ReadTemplateFile(differentPath, "");
            if (differentData == null)
            {
                return ConvertCommonTemplate(commonTemplate);
            }
            var differentTemplate = differentData as DifferentTemplate;
            // 合并模板
            commonTemplate = TemplateMapping.ModelMapper.ApplyDifferentTemplate(commonTemplate, differentTemplate);
            // A null merge result is passed on as null instead of falling back to the unmerged
            // main template.
            if (commonTemplate == null)
            {
                return null;
            }
            return ConvertCommonTemplate(commonTemplate);
        }

        // 解析公共混合模板
        private Template LoadMixedPublicTemplate(IList<MixedTemplateDescription> descriptions, string folder)
        {
            // The main file is JSON deserialized into a PublicTemplateConfig and must have at
            // least one parameter. Any difference file's parameters are appended to it before
            // conversion.
            var context = new DiffMergeContext();
            var presentSetConfigSerializerOperation = new JsonOperation<PublicTemplateConfig>();
            // 获取主模板描述
            var officialTemplateDescription = descriptions.FirstOrDefault(IsPublicDescription);
            var path = Path.Combine(folder, officialTemplateDescription.Name);
            // 解析主模板
            context.publicConfig = presentSetConfigSerializerOperation.LoadDocumentToObject(path);
            if (context.publicConfig == null)
            {
                return null;
            }

            if (context.publicConfig.Params == null || context.publicConfig.Params.Count == 0)
            {
                return null;
            }

            // 获取差异模板描述
            var differentTemplateDescription = descriptions.FirstOrDefault(IsDiffDescription);
            if (differentTemplateDescription == null)
            {
                return ConvertPublicTemplate(context.publicConfig);
            }
            var pathDifferent = Path.Combine(folder, differentTemplateDescription.Name);
            var diffTemplateConfigOperation = new JsonOperation<DiffTemplateConfig>();
            // 加载差异模板
            var differentTemplate = diffTemplateConfigOperation.LoadDocumentToObject(pathDifferent);
            // A difference file that deserializes to null, or has no ParamItems, leaves the main
            // config unchanged.
            if (differentTemplate != null && differentTemplate.ParamItems != null)
            {
                // 为主模板赋差异参数
                differentTemplate.ParamItems.ForEach(context.AddDiffParam);
            }

            // The merged config is converted through the fixed-version template lookup in
            // ConvertPublicTemplate.
            return ConvertPublicTemplate(context.publicConfig);
        }

        // 根据型号查找系列对应的型号编号
        private string FindModelNumber(string modelNumber)
        {
            // Reads a fresh configuration from ConfigHelper rather than the cached field. It finds
            // the first series listing the given number and returns the number of that series'
            // model whose ModelName equals the series ModelName.
            var query = new ModelNumberQuery();
            query.modelNumber = modelNumber;
            DeviceModelConfig deviceModelConfig = AppConfigHolder.ConfigHelper.GetDeviceModelConfig();
            if (deviceModelConfig == null || deviceModelConfig.DeviceSeries.Count == 0)
            {
                return string.Empty;
            }

            query.matchedSeries = deviceModelConfig.DeviceSeries.FirstOrDefault(query.HasModelNumber);
            if (query.matchedSeries == null)
            {
                return string.Empty;
            }

            // Example: input "B2" is found in a series whose ModelName is "X", and model "X" there
            // has number "B1", so the result is "B1", not "B2". An empty string means no such
            // series or model exists.
            DeviceModel deviceModel = query.matchedSeries.DeviceModels.FirstOrDefault(query.MatchesSeriesName);
            if (deviceModel == null)
            {
                return string.Empty;
            }

            return deviceModel.ModelNumber;
        }

        // 根据型号查找模型名
        private string FindModelName(string modelNumber)
        {
            // Also uses a fresh configuration. It returns the ModelName of the model whose number
            // equals the input, taken from the first series listing that number, or an empty
            // string when none matches.
            var lookup = new ModelNumberLookup();
            lookup.modelNumber = modelNumber;
            DeviceModelConfig deviceModelConfig = AppConfigHolder.ConfigHelper.GetDeviceModelConfig();
            if (deviceModelConfig == null || deviceModelConfig.DeviceSeries.Count == 0)
            {
                return string.Empty;
            }

            DeviceSerie deviceSerie = deviceModelConfig.DeviceSeries.FirstOrDefault(lookup.SeriesHasModelNumber);
            if (deviceSerie == null)
            {
                return string.Empty;
            }

            DeviceModel deviceModel = deviceSerie.DeviceModels.FirstOrDefault(lookup.MatchesModelKey);
            if (deviceModel == null)
            {
                return string.Empty;
            }

            return deviceModel.ModelName;
        }

        // 获取参数名称
        public string GetParamName(int paramId, string languageId)
        {
            // 未找到资源，返回空
            if (!resourceDictionaries.Contains(languageId))
            {
                // Reached when no resource dictionary is stored under languageId. Lookups go
                // language first, then the parameter id as a decimal string; for example, id 12 is
                // looked up as "12".
                return string.Empty;
            }

            // 未找到参数，返回空
            if (!resourceDictionaries.GetValue(languageId).Contains(paramId.ToString()))
            {
                return string.Empty;
            }

            // 返回参数名称
            return resourceDictionaries.GetValue(languageId).GetValue(paramId.ToString()).name;
        }

        // 获取参数项值
        public string GetParamItemValue(int paramId, string itemId, string languageId)
        {
            // 未找到资源，返回空
            if (!resourceDictionaries.Contains(languageId))
            {
                return string.Empty;
            }

            // 未找到参数，返回空
            if (!resourceDictionaries.GetValue(languageId).Contains(paramId.ToString()))
            {
                // Each level is checked before GetValue is called, so a missing language,
                // parameter or item yields an empty string instead of a failed lookup.
                return string.Empty;
            }

            // 未找到key，返回空
            if (!resourceDictionaries.GetValue(languageId).GetValue(paramId.ToString()).Contains(itemId))
            {
                // The item id is matched against the "id" attributes read from the language file's
                // items list.
                return string.Empty;
            }

            // 返回参数项值
            return resourceDictionaries.GetValue(languageId).GetValue(paramId.ToString()).GetValue(itemId).Value;
        }

        // 解析通用模板文件（XTPL）
        internal XTPLTemplate LoadXtplTemplate(string filePath)
        {
            // The file is parsed with an empty password. A missing file or non-XTPL content gives
            // null, and any exception becomes ParseTemplateFailed.
            try
            {
                // 读取文件
                DataTemplateBase dataTemplateBase = ReadTemplateFile(filePath, "");
                if (dataTemplateBase == null)
                {
                    return null;
                }

                XTPLTemplate xTPLTemplate = dataTemplateBase as XTPLTemplate;
                if (xTPLTemplate == null)
                {
                    return null;
                }

                return xTPLTemplate;
            }
            catch (Exception ex)
            {
                throw new DeviceServiceException(MessageCodes.ParseTemplateFailed, "parse device template failure.",
                    ex);
            }
        }

        // 按系列加载模板
        private void LoadSeriesTemplate(DeviceSerie deviceSerie)
        {
            // Loads every configuration version of one series into the template cache. The series
            // is skipped unless it has models, one of them with a ModelName equal to the series
            // ModelName, and at least one version.
            var tup = new SeriesTemplateContext();
            tup.series = deviceSerie;
            tup.owner = this;
            if (tup.series == null || tup.series.DeviceModels == null ||
                tup.series.DeviceModels.Count == 0)
            {
                return;
            }

            tup.matchedModel = tup.series.DeviceModels.FirstOrDefault(tup.MatchesSeriesModel);
            if (tup.matchedModel == null)
            {
                return;
            }

            if (tup.series.ConfigurationVersions == null || tup.series.ConfigurationVersions.Count == 0)
            {
                return;
            }

            // Example: a series with 2 models and 2 versions, each returning 3 templates, adds 2 ×
            // 2 × 3 = 12 templates. The matched model's ConfigurationVersion ends as the last
            // version in the list.
            tup.series.ConfigurationVersions.ForEach(tup.ApplyConfigVersion);
        }

        // 按系列加载模板数据
        private void LoadSeriesTemplateData(DeviceSerie deviceSerie)
        {
            // Same flow as LoadSeriesTemplate, but for TemplateData. Each version yields one data
            // object, cloned once per model in the series.
            var tup = new SeriesDataContext();
            tup.series = deviceSerie;
            tup.owner = this;
            if (tup.series == null || tup.series.DeviceModels == null ||
                tup.series.DeviceModels.Count == 0)
            {
                return;
            }

            tup.matchedModel = tup.series.DeviceModels.FirstOrDefault(tup.MatchesSeriesModel);
            if (tup.matchedModel == null)
            {
                return;
            }

            if (tup.series.ConfigurationVersions == null || tup.series.ConfigurationVersions.Count == 0)
            {
                return;
            }

            tup.series.ConfigurationVersions.ForEach(tup.ApplyDataConfigVersion);
        }

        /// <summary>
        /// Type 0 marks the main file of a mixed template. The official and public tests below use
        /// the same value.
        /// </summary>
        private static bool IsMainDescription(MixedTemplateDescription description)
        {
            return description.Type == 0;
        }

        private static bool IsOfficialDescription(MixedTemplateDescription description)
        {
            return description.Type == 0;
        }

        /// <summary>
        /// Type 1 marks the difference file.
        /// </summary>
        private static bool IsDifferentDescription(MixedTemplateDescription description)
        {
            return description.Type == 1;
        }

        private static bool IsPublicDescription(MixedTemplateDescription description)
        {
            return description.Type == 0;
        }

        private static bool IsDiffDescription(MixedTemplateDescription description)
        {
            return description.Type == 1;
        }

        // 内部类
        private sealed class SeriesTemplateContext
        {
            /// <summary>
            /// This is the series' own model, found by ModelName. It gates loading and is updated
            /// with each version as that version is processed.
            /// </summary>
            public DeviceModel matchedModel;

            public DeviceSerie series;

            public TemplateManager owner;

            /// <summary>
            /// Comparison is exact and case-sensitive against the series ModelName.
            /// </summary>
            public bool MatchesSeriesModel(DeviceModel model)
            {
                return model.ModelName.Equals(series.ModelName);
            }

            public void ApplyConfigVersion(string configVersion)
            {
                var tup = new VersionTemplateClosure();
                tup.parentContext = this;
                tup.configVersion = configVersion;
                // This writes the version onto the configuration's model object, so the shared
                // configuration changes as versions are processed.
                matchedModel.ConfigurationVersion = tup.configVersion;
                tup.templates = AppConfigHolder.ConfigHelper.GetTemplates(series.Name, tup.configVersion);
                if (tup.templates == null || tup.templates.Count == 0)
                {
                    return;
                }

                // Each model in the series receives its own stamped copy of every template
                // returned for this version.
                series.DeviceModels.ForEach(tup.CloneTemplatesForModel);
            }

            private sealed class VersionTemplateClosure
            {
                public IList<Template> templates;

                public string configVersion;

                public SeriesTemplateContext parentContext;

                public void CloneTemplatesForModel(DeviceModel model)
                {
                    var cloned = new ModelCloneClosure();
                    cloned.versionContext = this;
                    cloned.owner = parentContext;
                    cloned.model = model;
                    // The fetched templates are copied into a List so that List.ForEach can walk
                    // them. The iteration runs over that copy.
                    var list = templates.ToList();
                    list.ForEach(cloned.ApplyModelToTemplate);
                }

                private sealed class ModelCloneClosure
                {
                    public VersionTemplateClosure versionContext;

                    public SeriesTemplateContext owner;

                    public DeviceModel model;

                    public void ApplyModelToTemplate(Template template)
                    {
                        // Cloning keeps each model's entry separate from the fetched template and
                        // from other models' entries before the model fields are overwritten.
                        template = template.Clone() as Template;
                        template.ModelName = model.ModelName;
                        template.ModelNumber = model.ModelNumber;
                        template.ConfigurationVersion = versionContext.configVersion;
                        // owner.owner is the TemplateManager, so entries go straight into the
                        // shared cache.
                        owner.owner.templates.Add(template);
                    }
                }
            }
        }

        private sealed class SeriesDataContext
        {
            public DeviceModel matchedModel;

            public DeviceSerie series;

            public TemplateManager owner;

            public bool MatchesSeriesModel(DeviceModel model)
            {
                return model.ModelName.Equals(series.ModelName);
            }

            public void ApplyDataConfigVersion(string configVersion)
            {
                var tup = new DataModelCloneClosure();
                tup.owner = this;
                tup.configVersion = configVersion;
                // As in the template pass, the configuration model's version is overwritten for
                // each version processed.
                matchedModel.ConfigurationVersion = tup.configVersion;
                tup.templateData = AppConfigHolder.ConfigHelper.LoadTemplateData(series.Name, tup.configVersion);
                if (tup.templateData == null)
                {
                    return;
                }

                series.DeviceModels.ForEach(tup.CloneDataForModel);
            }

            private sealed class DataModelCloneClosure
            {
                public string configVersion;

                public SeriesDataContext owner;

                public TemplateData templateData;

                public void CloneDataForModel(DeviceModel model)
                {
                    // The field is replaced with its own clone. Each model therefore clones from
                    // the copy just stored for the previous model, and every stored entry is a
                    // distinct object re-stamped with the current model's values.
                    templateData = templateData.Clone() as TemplateData;
                    templateData.UpdateConfigVersion(configVersion);
                    templateData.UpdateModelNumber(model.ModelNumber);
                    templateData.UpdateModelName(model.ModelName);
                    owner.owner.templateDataList.Add(templateData);
                }
            }
        }

        /// <summary>
        /// Holds the key that GetTemplateForLanguage searches for. All three fields must match
        /// exactly.
        /// </summary>
        private sealed class TemplateQuery
        {
            public string configVersion;

            public string languageName;

            public string modelNumber;

            /// <summary>
            /// Equals is called on each template's fields, so cached templates need non-null model
            /// number, version and language, and matching is case-sensitive.
            /// </summary>
            public bool MatchesTemplate(Template template)
            {
                return template.ModelNumber.Equals(modelNumber) && template.ConfigurationVersion.Equals(configVersion) &&
                       template.LanguageName.Equals(languageName);
            }
        }

        /// <summary>
        /// Template data has no language, so only model number and version form its key.
        /// </summary>
        private sealed class TemplateDataQuery
        {
            public string configVersion;

            public string modelNumber;

            public bool MatchesTemplateData(TemplateData t)
            {
                return t.ModelNumber.Equals(modelNumber) && t.ConfigurationVersion.Equals(configVersion);
            }
        }

        /// <summary>
        /// Used by HasModelConfiguration, first against the series' models and then against its
        /// version strings.
        /// </summary>
        private sealed class ModelVersionQuery
        {
            public string configVersion;

            public string modelNumber;

            public bool MatchesModelNumber(DeviceModel dev)
            {
                return dev.ModelNumber.Equals(modelNumber);
            }

            public bool MatchesConfigVersion(string v)
            {
                return v.Equals(configVersion);
            }
        }

        /// <summary>
        /// Carries LoadModelTemplates' key and fetched templates into the per-model ForEach
        /// callbacks.
        /// </summary>
        private sealed class DeviceTemplateContext
        {
            public string modelNumber;

            public TemplateManager owner;

            public IList<Template> models;

            public string configVersion;

            /// <summary>
            /// Language is not part of this key, so any cached template for the model and version
            /// counts as already loaded.
            /// </summary>
            public bool MatchesTemplateKey(Template t)
            {
                return t.ModelNumber.Equals(modelNumber) && t.ConfigurationVersion.Equals(configVersion);
            }

            /// <summary>
            /// For one model, every fetched template is cloned and stamped. Calling this once per
            /// model gives models × templates new cache entries.
            /// </summary>
            public void AddTemplatesForDevice(DeviceModel model)
            {
                var tup = new DeviceCloneClosure();
                tup.owner = this;
                tup.device = model;
                var list = models.ToList();
                list.ForEach(tup.CloneTemplateForDevice);
            }

            private sealed class DeviceCloneClosure
            {
                public DeviceTemplateContext owner;

                public DeviceModel device;

                /// <summary>
                /// The configuration version comes from the request, not from the template, so
                /// cached entries always carry the requested version.
                /// </summary>
                public void CloneTemplateForDevice(Template template)
                {
                    template = template.Clone() as Template;
                    template.ModelName = device.ModelName;
                    template.ModelNumber = device.ModelNumber;
                    template.ConfigurationVersion = owner.configVersion;
                    owner.owner.templates.Add(template);
                }
            }
        }

        /// <summary>
        /// Carries LoadModelTemplateData's key and fetched data into the per-model callback.
        /// </summary>
        private sealed class DeviceTemplateDataContext
        {
            public TemplateManager owner;

            public TemplateData templateData;

            public string modelNumber;

            public string configVersion;

            public bool MatchesTemplateDataKey(TemplateData t)
            {
                return t.ModelNumber.Equals(modelNumber) && t.ConfigurationVersion.Equals(configVersion);
            }

            public void CloneTemplateDataForDevice(DeviceModel model)
            {
                // The field is replaced by its clone, so each model's entry is cloned from the
                // previous model's entry and then re-stamped with this model's version, number and
                // name.
                templateData = templateData.Clone() as TemplateData;
                templateData.UpdateConfigVersion(configVersion);
                templateData.UpdateModelNumber(model.ModelNumber);
                templateData.UpdateModelName(model.ModelName);
                owner.templateDataList.Add(templateData);
            }
        }

        private sealed class DiffMergeContext
        {
            public PublicTemplateConfig publicConfig;

            /// <summary>
            /// Difference parameters are appended as new entries. An id that already exists in the
            /// main config is not replaced and appears twice.
            /// </summary>
            public void AddDiffParam(DiffParamItem paramItem)
            {
                publicConfig.Params.Add(new PublicParamItem
                {
                    ParamId = paramItem.ParamId,
                    ParamName = paramItem.ParamName,
                    ParamValue = paramItem.ParamValue
                });
            }
        }

        /// <summary>
        /// Used by FindModelNumber. The series is found by model number, and the returned model is
        /// then chosen by the series ModelName.
        /// </summary>
        private sealed class ModelNumberQuery
        {
            public DeviceSerie matchedSeries;

            public string modelNumber;

            public bool HasModelNumber(DeviceSerie serie)
            {
                return serie.DeviceModels.Any(MatchesModelNumber);
            }

            public bool MatchesSeriesName(DeviceModel model)
            {
                return model.ModelName.Equals(matchedSeries.ModelName);
            }

            public bool MatchesModelNumber(DeviceModel dm)
            {
                return dm.ModelNumber.Equals(modelNumber);
            }
        }

        /// <summary>
        /// Used by FindModelName. Its two model predicates make the same exact model-number
        /// comparison.
        /// </summary>
        private sealed class ModelNumberLookup
        {
            public string modelNumber;

            public bool SeriesHasModelNumber(DeviceSerie serie)
            {
                return serie.DeviceModels.Any(ModelNumberMatches);
            }

            public bool MatchesModelKey(DeviceModel model)
            {
                return model.ModelNumber.Equals(modelNumber);
            }

            public bool ModelNumberMatches(DeviceModel dm)
            {
                return dm.ModelNumber.Equals(modelNumber);
            }
        }
    }
}
