/*
 * Loads device configuration objects from XML files under a Configs folder in the application's
 * base directory, deserializing each with XmlOperation. Files for a series live at
 * Configs\<series>\<version>\: the default template, the common template and per-series parameter
 * authorities. The device model config, default parameter authorities and command codes have fixed
 * paths. Methods that take a series and version call CheckArgument first and return null when a
 * loaded object is null. Only the device model config is cached, in a static field; the other
 * methods read from disk on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using GALTANEX.DeviceService.Extensions;
using System.IO;
using GALTANEX.DeviceService.Configs;
using GALTANEX.DeviceService.Model;
using GALTANEX.DeviceService.Model.Authority;
using TemplateMapping;
using TemplateHost;
using CommandCodes = GALTANEX.DeviceService.Configs.CommandCodes;

namespace AppConfigHolder
{
  /// <summary>
  /// All members are static; the only state is the path fragments and the device model cache.
  /// </summary>
  internal class ConfigHelper
  {
    /// <summary>
    /// 设备类型搜索基路径
    /// </summary>
    private static readonly string _configsDirecotryPath;
    /// <summary>
    /// 设备类型搜索文件路径
    /// </summary>
    private static readonly string _deviceModelConfigFilePath;
    /// <summary>
    /// 默认模板名
    /// </summary>
    private static readonly string _templateFileName;
    /// <summary>
    /// 通用模板名
    /// </summary>
    private static readonly string _commonTemplateFileName;
    /// <summary>
    /// 参数权限配置文件名
    /// </summary>
    private static readonly string _paraAuthrityFileName;
    /// <summary>
    /// 参数权限配置文件夹
    /// </summary>
    private static readonly string _paraAuthrityDirectory;
    /// <summary>
    /// 命令码文件路径
    /// </summary>
    private static readonly string _commandCodeFilePath;
    /// <summary>
    /// 设备类配置缓存
    /// </summary>
    internal static DeviceModelConfig deviceModelConfigCache;

    /// <summary>
    /// Only the configs folder and the device model path are absolute here. The other values are
    /// fragments that are later joined under the configs folder, some with a series and version
    /// folder in between. Their backslash separators follow Windows path rules.
    /// </summary>
    static ConfigHelper()
    {
      _configsDirecotryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs");
      _deviceModelConfigFilePath = Path.Combine(_configsDirecotryPath, @"DeviceConfigs\DeviceModelConfig.xml");
      _templateFileName = "defaulttemplate.xml";
      _commonTemplateFileName = "CommonTemplate.tpl";
      _paraAuthrityFileName = "ParamAuthorityConfig.xml";
      _paraAuthrityDirectory = @"TemplateConfigs\ParamAuthorityConfig";
      _commandCodeFilePath = @"CommandCodes\CommandCodes.xml";
      // Starts with no cached config, so the first GetDeviceModelConfig call reads the file.
      deviceModelConfigCache = null;
    }
    /// <summary>
    /// 取得模板
    /// </summary>
    /// <param name="serieName"></param>
    /// <param name="configVersion"></param>
    /// <returns></returns>
    internal static Template GetTemplate(string serieName, string configVersion)
    {
      CheckArgument(serieName, configVersion);

      // Reads the single defaulttemplate.xml of this series and version. Unlike GetTemplates, this
      // method does not set LanguageName.
      ModelNumberParamsModel numberParamsModel = LoadModelNumberParams(serieName, configVersion);
      if (numberParamsModel == null)
        return null;
      Template template = ModelMapper.ToTemplate(numberParamsModel, configVersion);
      if (template == null)
        return null;
      return template;
    }

    /// <summary>
    /// 取得某系列的全部模板
    /// </summary>
    /// <param name="serieName"></param>
    /// <param name="configVersion"></param>
    /// <returns></returns>
    internal static IList<Template> GetTemplates(string serieName, string configVersion)
    {
      CheckArgument(serieName, configVersion);
      List<Template> templates = new List<Template>();
      string path = Path.Combine(_configsDirecotryPath, serieName, configVersion);
      // Directory.GetFiles returns full paths and throws DirectoryNotFoundException when the
      // series or version folder is missing, so that case surfaces as an exception rather than
      // null.
      string[] files = Directory.GetFiles(path);//search multiple template in one configVersion
      if (files == null || files.Length == 0)
        return null;
      // Contains is an ordinal, case-sensitive substring test on the full path. For example,
      // DefaultTemplate_en-US.xml is kept and defaulttemplate.xml is not.
      var cfgFiles = (from file in files where file.Contains("DefaultTemplate") select file);//只取DefaultTemplate文件
      if (cfgFiles == null || cfgFiles.Count() == 0)
        return null;
      cfgFiles.ToList().ForEach(delegate(string file)
      {
        string name = Path.GetFileNameWithoutExtension(file);
        // The text after the first underscore is taken as the language. DefaultTemplate_en-US
        // gives ["DefaultTemplate", "en-US"], so LanguageName becomes en-US; in A_b_c only b is
        // used. A name with no underscore yields one element and falls back to zh-CN.
        string[] names = name.Split('_');
        if (names == null || names.Length == 0)
          return;
        ISerializerOperation<ModelNumberParamsModel> mserializerOperator = new XmlOperation<ModelNumberParamsModel>();
        ModelNumberParamsModel numberParamsModel = mserializerOperator.LoadDocumentToObject(file);

        // A file that fails to load or map is skipped without affecting the others, so the
        // returned list can be empty but is not null once the file filters above have passed.
        if (numberParamsModel == null)
          return;
        Template template = ModelMapper.ToTemplate(numberParamsModel, configVersion);
        if (template == null)
          return;
        if (names.Length == 1)
          template.LanguageName = "zh-CN";// default is chinese
        else
          template.LanguageName = names[1];
        templates.Add(template);
      });

      return templates;
    }

    /// <summary>
    /// 取得某系列下某版本配置
    /// </summary>
    /// <param name="serieName"></param>
    /// <param name="configVersion"></param>
    /// <returns></returns>
    internal static ModelNumberParamsModel LoadModelNumberParams(string serieName, string configVersion)
    {
      CheckArgument(serieName, configVersion);
      // Example: series S and version 1 give <base>\Configs\S\1\defaulttemplate.xml.
      string path = Path.Combine(_configsDirecotryPath, serieName, configVersion, _templateFileName);
      ISerializerOperation<ModelNumberParamsModel> mserializerOperator = new XmlOperation<ModelNumberParamsModel>();
      ModelNumberParamsModel numberParamsModel = mserializerOperator.LoadDocumentToObject(path);
      return numberParamsModel;
    }
    /// <summary>
    /// 取得组合数据模板
    /// </summary>
    /// <param name="serieName"></param>
    /// <param name="configVersion"></param>
    /// <returns></returns>
    internal static TemplateData LoadTemplateData(string serieName, string configVersion)
    {
      CheckArgument(serieName, configVersion);
      // Needs both CommonTemplate.tpl and defaulttemplate.xml in the same version folder. Returns
      // null if the parsed template is missing or is not a CommonTemplate, or if the parameter
      // file fails to load.
      string path = Path.Combine(_configsDirecotryPath, serieName, configVersion, _commonTemplateFileName);
      TemplateFacade loader = new TemplateFacade(path);
      DataTemplateBase dataTemplate = loader.Parse(string.Empty);
      if (dataTemplate == null) return null;
      CommonTemplate commonTemplate = dataTemplate as CommonTemplate;
      if (commonTemplate == null) return null;
      ModelNumberParamsModel numberParamsModel = LoadModelNumberParams(serieName, configVersion);
      if (numberParamsModel == null) return null;
      // Pairs the parsed common template with the BasicParamDatas of the parameter model.
      return new TemplateData()
      {
        CommonTemplate = commonTemplate,
        ParamStructures = numberParamsModel.BasicParamDatas
      };
    }

    /// <summary>
    /// 取得设备类配置
    /// </summary>
    /// <returns></returns>
    internal static DeviceModelConfig GetDeviceModelConfig()
    {
      // Returns the cached object once a load has produced a non-null result.
      if (deviceModelConfigCache != null)
        return deviceModelConfigCache;
      ISerializerOperation<DeviceModelConfig> serializerOperator = new XmlOperation<DeviceModelConfig>();
      // A null load is stored as null, so the next call tries the file again.
      deviceModelConfigCache = serializerOperator.LoadDocumentToObject(_deviceModelConfigFilePath);
      return deviceModelConfigCache;
    }

    /// <summary>
    /// 取得参数权限类
    /// </summary>
    /// <param name="serieName"></param>
    /// <param name="configVersion"></param>
    /// <returns></returns>
    internal static ParamAuthorities LoadParamAuthorities(string serieName, string configVersion)
    {
      CheckArgument(serieName, configVersion);
      // The defaults are read from file on every call and then overlaid by the series file, if one
      // exists.
      ParamAuthorities authorities = LoadDefaultParamAuthorities();
      if (authorities == null)
        return null;//设置一样会出问题
      //找到具体文件
      string path = Path.Combine(_configsDirecotryPath, serieName, configVersion, _paraAuthrityFileName);
      //没找到文件,使用默认配置文件
      if (!File.Exists(path))
      {
        return authorities;
      }
      ISerializerOperation<ParamAuthorities> serializerOperator = new XmlOperation<ParamAuthorities>();
      ParamAuthorities tempParamAuthorities = serializerOperator.LoadDocumentToObject(path);
      //文件中没有配置参数权限
      if (tempParamAuthorities == null || tempParamAuthorities.ParamAuthorityCollection == null || tempParamAuthorities.ParamAuthorityCollection.Count == 0)
      {
        return authorities;
      }

      // Overlay example: defaults {A: x, B: y} and series entries {B: z, C: w} give {A: x, B: z}.
      foreach (var pararAuthority in tempParamAuthorities.ParamAuthorityCollection)
      {
        // FirstOrDefault means only the first default entry with a matching ParamId is updated.
        // Series entries whose ParamId has no default entry are ignored, and only UserType is
        // copied.
        var entity = (from pa in authorities.ParamAuthorityCollection
                      where pa.ParamId == pararAuthority.ParamId
                      select pa).FirstOrDefault();
        if (entity != null)
        {
          entity.UserType = pararAuthority.UserType;
        }
      }
      return authorities;
    }
    /// <summary>
    /// 寻找默认权限
    /// </summary>
    /// <returns></returns>
    internal static ParamAuthorities LoadDefaultParamAuthorities()
    {
      // Resolves to <base>\Configs\TemplateConfigs\ParamAuthorityConfig\ParamAuthorityConfig.xml.
      string path = Path.Combine(_configsDirecotryPath, _paraAuthrityDirectory, _paraAuthrityFileName);
      ISerializerOperation<ParamAuthorities> serializerOperator = new XmlOperation<ParamAuthorities>();
      ParamAuthorities authorities = serializerOperator.LoadDocumentToObject(path);
      return authorities;
    }
    /// <summary>
    /// 参数检测
    /// </summary>
    /// <param name="serieName"></param>
    /// <param name="configVersion"></param>
    private static void CheckArgument(string serieName, string configVersion)
    {
      // Empty strings are rejected the same way as null, both with an ArgumentNullException that
      // names the parameter.
      if (string.IsNullOrEmpty(serieName))
        throw new ArgumentNullException("serieName");
      if (string.IsNullOrEmpty(configVersion))
        throw new ArgumentNullException("configVersion");
    }

    /// <summary>
    /// 取得命令码
    /// </summary>
    /// <returns></returns>
    internal static CommandCodes LoadCommandCodes()
    {
      // Resolves to <base>\Configs\CommandCodes\CommandCodes.xml and reads it on every call.
      string path = Path.Combine(_configsDirecotryPath, _commandCodeFilePath);
      ISerializerOperation<CommandCodes> serializerOperator = new XmlOperation<CommandCodes>();
      return serializerOperator.LoadDocumentToObject(path);
    }
  }


}
