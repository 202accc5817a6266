/*
 * Converts device parameter templates between three forms: a tree of parameter items (Template),
 * an XML file, and a list of write commands for the device. XTPLTemplate holds one
 * XTPLTemplateModel in XTemplate. LoadFromFile or BuildFromTemplate fills it, SaveToFile writes it
 * out, and GetWriteFrameCommand turns each stored record into a WriteFrameCommand of opcode,
 * payload bytes and maximum length. Opcodes are kept plain in memory and XOR-transformed only
 * inside the file, so loading a file and saving it again writes the same opcode values. Each
 * record carries up to three argument strings and a value string, and each has a type and a length
 * that decide how it becomes bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using AppLogger;
using GALTANEX.DeviceService.Extensions.SerializerOperation;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// xtpl模板
    /// </summary>
    [Serializable]
    public class XTPLTemplate : DataTemplateBase
    {
        public XTPLTemplate()
        {
        }

        #region xml编码方式
        /// <summary>
        /// Passed to the XML serializer by LoadFromFile and SaveToFile; BuildFromTemplate does not
        /// read it.
        /// </summary>
        private bool _useAesEncript = false;

        #endregion

        #region 模版和串口型号的对应关系
        /// <summary>
        /// Null until a load or build succeeds, and replaced only on success, so a failed call
        /// leaves the previous template in place.
        /// </summary>
        private XTPLTemplateModel _xTemplate;
        public XTPLTemplateModel XTemplate
        {
            set { this._xTemplate = value; }
            get { return this._xTemplate; }
        }
        #endregion

        #region 模板默认后缀
        internal static readonly string FileExtension = ".xtpl";
        #endregion

        #region 加载模版
        /// <summary>
        /// 加载模版
        /// </summary>
        /// <param name="filePath">加载文件路径</param>
        /// <returns></returns>
        internal bool LoadFromFile(string filePath)
        {
            //原则，对于可能失败的操作，及时返回，及时记录
            ISerializerOperation<XTPLTemplateModel> xmlOpt = new XmlOperation<XTPLTemplateModel>()
            {
                UseAesEncript = _useAesEncript
            };

            // Stays null when deserialization throws, so the check below handles both an
            // unreadable file and a file with no parameters.
            XTPLTemplateModel template = null;
            try
            {
                template = xmlOpt.LoadDocumentToObject(filePath);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0}::{1} load template from file {2} failed. error message={3}",
                    this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, filePath, ex.ToString()));
            }

            if (template == null || template.param_infos == null || template.param_infos.Count() <= 0)
            {
                LogHelper.LogWarning(string.Format("{0}::{1} load template from file {2} no parameters",
                    this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, filePath));
                return false;
            }

            // Decoding happens in place on the freshly deserialized records, before they are
            // published through XTemplate.
            template.param_infos.ForEach(item =>
            {
                // Opcodes are stored scrambled in the file. They are unscrambled here so XTemplate
                // always holds plain codes, the same form BuildFromTemplate stores.
                item.opcode = DecodeOpcode(item.opcode);
            });
            this.XTemplate = template;

            return true;
        }

        /// <summary>
        /// 加载模版
        /// </summary>
        /// <param name="srcTemplate"></param>
        /// <returns></returns>
        internal bool BuildFromTemplate(Template srcTemplate)
        {
            //原则，对于可能失败的操作，及时返回，及时记录
            ISerializerOperation<XTPLTemplateModel> xmlOpt = new XmlOperation<XTPLTemplateModel>();

            // A null source, null parameter collection or empty collection fails at once, without
            // touching XTemplate.
            if (srcTemplate == null || srcTemplate.Params == null || srcTemplate.Params.Count <= 0)
            {
                LogHelper.LogWarning(string.Format("{0}::{1} template is empty",
                    this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, null));
                return false;
            }
            XTPLTemplateModel template = new XTPLTemplateModel();
            try
            {
                // A new GUID is made on every call, so two builds from the same source get
                // different guid attributes.
                template.guid = Guid.NewGuid().ToString();
                template.model_number = srcTemplate.ModelNumber;
                template.config_version = srcTemplate.ConfigurationVersion;
                template.param_infos = new List<parameter>();
                // Null entries are skipped. Each other entry may add zero, one or many records,
                // because composite items expand into their children and some item types are
                // dropped.
                foreach (var item in srcTemplate.Params)
                {
                    if (item != null)
                        ConvertToXtplParameter(template.param_infos, item);
                    
                }

            }
            catch (Exception ex)
            {
                // If conversion throws partway through, the records added before the throw stay in
                // param_infos, and the check below still accepts them when there is at least one.
                LogHelper.LogError(string.Format("{0}::{1} load template failed. error message={2}",
                    this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, ex.ToString()));
            }

            // template cannot be null here; this check catches a source in which every item was
            // skipped or dropped.
            if (template == null || template.param_infos == null || template.param_infos.Count() <= 0)
            {
                LogHelper.LogWarning(string.Format("{0}::{1} load template failed no parameters",
                    this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, null));
                return false;
            }

            this.XTemplate = template;

            return true;
        }

        /// <summary>
        /// Appends zero or more records for p to pList. The type tests use exact GetType equality,
        /// so a subclass of a handled type falls through to the final ParamItem branch. Device
        /// password and work type items are dropped with a warning, as is any item whose write
        /// command code comes out as zero. The record t is created before the type tests and is
        /// discarded on every path that returns early or recurses.
        /// </summary>
        private void ConvertToXtplParameter(List<parameter> pList, ParamBase p)
        {
            parameter t = new parameter();
            if( p.GetType() == typeof(DevicePasswordParamItem))
            {
                LogHelper.LogWarning(string.Format("{0}::{1} device password param ignroe",this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                return;
            }
            if(p.GetType() == typeof(WLANParamItem))
            {
                WLANParamItem cParam = p as WLANParamItem;
                if (cParam == null)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param is not a WLANParam", this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                    return;
                }
                // The code is cut to 16 bits before the check, so Code is never negative and only
                // a zero low half is rejected; for example, a code of 0x10000 becomes 0 and the
                // item is skipped.
                int Code = (ushort)cParam.GetCommandCode(OperationType.WriteData);
                if(Code <= 0)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param:{2}-{3} opcode not found({4}) "
                    , this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, Code, cParam.ParamId, cParam.ParamId));
                    return;
                }
                // The opcode is held plain in memory. SaveToFile scrambles it only when writing.
                t.opcode = (ushort)Code;
                t.id = cParam.ParamId;
                // len_arg1 = 1 makes GetWriteFrameCommand keep only the first byte of the
                // converted mode.
                t.arg1 = "" + cParam.WLANMode;
                t.len_arg1 = 1;
                t.arg1_value_type = 0;
                // arg2 is "0" when the mode is 0 and the serial number otherwise; for example,
                // mode 2 with serial 5 gives arg1 "2" and arg2 "5".
                t.arg2 = cParam.WLANMode == 0? ("" + 0): ("" + cParam.SeriaNumber);
                t.len_arg2 = 1;
                t.arg2_value_type = 0;
                t.value = cParam.RAMValue;
                t.value_type = (int)cParam.ValueType;
                // The SDK's maximum message length for this code goes with the record and ends up
                // unchanged in WriteFrameCommand.MaxSendData.
                t.len_total_bytes = GALTANEX.DeviceSDK.SDKs.A12API.GetMaxSendMsgLen(Code);
                pList.Add(t);
            }
            else if(p.GetType() == typeof(WorkTypeParamItem))
            {
                LogHelper.LogWarning(string.Format("{0}::{1} work type param ignroe", this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                return;
            }
            else if(p.GetType() == typeof(PKeyParamItem))
            {
                PKeyParamItem cParam = p as PKeyParamItem;
                if (cParam == null)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param is not a PKeyParam", this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                    return;
                }
                int Code = (ushort)cParam.GetCommandCode(OperationType.WriteData);
                if (Code <= 0)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param:{2}-{3} opcode not found({4}) "
                    , this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, Code, cParam.ParamId, cParam.ParamId));
                    return;
                }
                // Only arg1 is set, to the key id. arg2 and arg3 keep the constructor defaults
                // (empty text, length -1), so they are left out of the frame.
                t.opcode = (ushort)Code;
                t.id = cParam.ParamId;
                t.arg1 = ""+ cParam.PKeyId;
                t.len_arg1 = 1;
                t.arg1_value_type = 0;
                t.value = cParam.RAMValue;
                t.value_type = (int)cParam.ValueType;
                t.len_total_bytes = GALTANEX.DeviceSDK.SDKs.A12API.GetMaxSendMsgLen(Code);
                pList.Add(t);

            }else if(p.GetType() == typeof(MultiTextParamItem))
            {
                MultiTextParamItem cParam = p as MultiTextParamItem;
                if (cParam == null)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param is not a MultiTextParam", this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                    return;
                }
                int Code = (ushort)cParam.GetCommandCode(OperationType.WriteData);
                if (Code <= 0)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param:{2}-{3} opcode not found({4}) "
                    , this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, Code, cParam.ParamId, cParam.ParamId));
                    return;
                }
                t.opcode = (ushort)Code;
                t.id = cParam.ParamId;
                // Here the serial number goes into arg2 while arg1 keeps its default, so the frame
                // payload begins with the serial byte.
                t.arg2 = "" + cParam.SeriaNumber;
                t.len_arg2 = 1;
                t.arg2_value_type = 0;
                t.value = cParam.RAMValue;
                t.value_type = (int)cParam.ValueType;
                t.len_total_bytes = GALTANEX.DeviceSDK.SDKs.A12API.GetMaxSendMsgLen(Code);
                pList.Add(t);

            }else if(p.GetType() == typeof(OneDimensionalParamItem))
            {
                OneDimensionalParamItem cParam = p as OneDimensionalParamItem;
                if (cParam == null)
                {
                    return;
                }
                // Flattens the rows. Each row item goes through a recursive call, so nested
                // one-dimensional items expand too and the records are added in row order.
                foreach(var kv in cParam.RowParams)
                {
                    foreach(var item in kv.RowParamItem)
                    {
                        ConvertToXtplParameter(pList, item);
                    }
                }
            }
            else
            {
                // Any other type must be a ParamItem. It gets no arguments, so its frame payload
                // is the value bytes alone.
                ParamItem cParam = p as ParamItem;
                if (cParam == null)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param is not a MultiTextParam", this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                    return;
                }
                int Code = (ushort)cParam.GetCommandCode(OperationType.WriteData);
                if (Code <= 0)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} param:{2}-{3} opcode not found({4}) "
                    , this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, Code, cParam.ParamId, cParam.ParamId));
                    return;
                }
                t.opcode = (ushort)Code;
                t.id = cParam.ParamId;
                t.value = cParam.RAMValue;
                t.value_type = (int)cParam.ValueType;
                t.len_total_bytes = GALTANEX.DeviceSDK.SDKs.A12API.GetMaxSendMsgLen(Code);
                pList.Add(t);
            }
        }


        /// <summary>
        /// 变换opcode
        /// </summary>
        /// <param name="opCode"></param>
        internal ushort EncodeOpcode(ushort opCode)
        {
            // XOR with a fixed 16-bit constant undoes itself, so applying this method twice
            // returns the input.
            return (ushort)(opCode ^ 40347);
        }
        /// <summary>
        /// 恢复opcode
        /// </summary>
        /// <param name="opCode"></param>
        internal ushort DecodeOpcode(ushort opCode)
        {
            // The same XOR as EncodeOpcode; because XOR undoes itself, this restores an encoded
            // opcode.
            return (ushort)(opCode ^ 40347);
        }

        /// <summary>
        /// Rewrites the opcode of every non-null record in place. It does nothing when no template
        /// or record list is loaded.
        /// </summary>
        private void ConvertOpcodes(Func<ushort, ushort> convert)
        {
            if (this.XTemplate == null || this.XTemplate.param_infos == null)
                return;
            foreach (var item in this.XTemplate.param_infos)
            {
                if (item != null)
                    item.opcode = convert(item.opcode);
            }
        }
        #endregion

        #region 保存模板
        /// <summary>
        /// 保存模板
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal bool SaveToFile(string filePath)
        {
            try
            {
                System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                // Mapping an empty prefix to an empty namespace stops XmlSerializer from adding
                // the xsi and xsd namespace declarations to the root element.
                namespaces.Add("", "");
                ISerializerOperation<XTPLTemplateModel> xmlOpt = new XmlOperation<XTPLTemplateModel>()
                {
                    Namespaces = namespaces,
                    UseAesEncript = _useAesEncript
                };
                // XTemplate holds plain opcodes. They are scrambled only for writing and restored
                // afterwards.
                ConvertOpcodes(EncodeOpcode);
                try
                {
                    xmlOpt.InitToDocument(filePath, this.XTemplate);
                }
                finally
                {
                    // The finally block restores plain opcodes even when the write throws, so a
                    // failed save never leaves XTemplate holding encoded values. The exception
                    // then reaches the outer catch, and the method returns false.
                    ConvertOpcodes(DecodeOpcode);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0}::{1} save template to files:{2} failed. error message={3}",
                    this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, filePath, ex.ToString()));
            }

            return false;
        }
        #endregion

        #region 获取写帧数据
        /// <summary>
        /// 获取写帧数据
        /// </summary>
        /// <returns></returns>
        public List<WriteFrameCommand> GetWriteFrameCommand()
        {
            // XTemplate is read without a null check, so a template must have been loaded or built
            // before this is called.
            var parameterList = this.XTemplate.param_infos;

            if (parameterList == null || parameterList.Count == 0)
            {
                // Returns null rather than an empty list when there are no records. The returned
                // list can still be empty if every record is skipped below.
                return null;
            }

            List<WriteFrameCommand> writeFrameCommands = new List<WriteFrameCommand>();
            foreach (var paramStore in parameterList)
            {
                if (paramStore == null)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} paramStore is null", this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                    continue;
                }

                // A record whose value is null or fails to convert is skipped entirely rather than
                // sent without a payload. An unknown value type throws from ConvertValue and ends
                // the whole call.
                List<byte> temp = ConvertValue((ValueType)paramStore.value_type, paramStore.value);

                if (temp == null)
                {
                    LogHelper.LogWarning(string.Format("{0}::{1} paramValue is null", this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name));
                    continue;
                }

                List<byte> args = new List<byte>();
                // Arguments left at the constructor defaults have length -1, so ConvertValue
                // returns null for them and they add nothing.
                var arg1 = ConvertValue((ValueType)paramStore.arg1_value_type, paramStore.arg1, paramStore.len_arg1);
                if (arg1 != null)
                {
                    args.AddRange(arg1);
                }
                var arg2 = ConvertValue((ValueType)paramStore.arg2_value_type, paramStore.arg2, paramStore.len_arg2);
                if (arg2 != null)
                {
                    args.AddRange(arg2);
                }
                var arg3 = ConvertValue((ValueType)paramStore.arg3_value_type, paramStore.arg3, paramStore.len_arg3);
                if (arg3 != null)
                {
                    args.AddRange(arg3);
                }
                // The payload order is arg1, arg2, arg3, then the value; for example, a WLAN
                // record built with one-byte arguments gives [mode byte, serial byte, value
                // bytes].
                args.AddRange(temp);

                // The opcode here is plain, because XTemplate only ever holds decoded codes.
                WriteFrameCommand command = new WriteFrameCommand(paramStore.opcode, args, paramStore.len_total_bytes);
                writeFrameCommands.Add(command);
            }

            return writeFrameCommands;
        }

        /// <summary>
        /// 根据类型转换指定值
        /// </summary>
        /// <returns></returns>
        private List<byte> ConvertValue(ValueType valueType, string value, int length = 0)
        {
            // Returns null for a null string, a negative length or an Int value that does not
            // parse. A record's default length of -1 therefore always gives null.
            List<byte> resultValue = null;

            if (value == null || length < 0)
            {
                return resultValue;
            }

            switch (valueType)
            {
                case ValueType.Int:
                    {
                        int intValue = 0;
                        // An empty string also fails to parse, so an Int argument with text "" is
                        // dropped.
                        if (!int.TryParse(value, out intValue))
                        {
                            LogHelper.LogWarning(string.Format("{0}::{1} value:{2} convert to integer failed "
                                , this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, value));
                            return resultValue;
                        }
                        resultValue = DeviceSDK.SDKs.BytesConverter.GetBytes(intValue).ToList();
                    }
                    break;
                case ValueType.ASCIIString:
                    // How many bytes a string gives depends on the encoding that BytesConverter
                    // applies.
                    resultValue = DeviceSDK.SDKs.BytesConverter.GetBytes(value, DeviceSDK.Models.EncodingType.ANSI).ToList();
                    break;
                case ValueType.UnicodeString:
                    resultValue = DeviceSDK.SDKs.BytesConverter.GetBytes(value, DeviceSDK.Models.EncodingType.Unicode).ToList();
                    break;
                default:
                    // An unrecognised type throws instead of returning null, so callers cannot
                    // quietly skip it.
                    throw new Exception(string.Format("unknown value type:{0}", valueType));
            }

            if (resultValue == null)
            {
                return resultValue;
            }
            // Bytes are truncated only when 0 < length <= byte count. A larger length returns
            // every byte without padding; for example, length 4 on a 2-byte result gives those 2
            // bytes, and length 0 keeps everything.
            if (length > 0 && length <= resultValue.Count())
            {
                return resultValue.GetRange(0, length);
            }

            return resultValue;
        }
        #endregion
    }

    #region Model
    [XmlRoot("xml")]
    [Serializable]
    public class XTPLTemplateModel
    {
        private string _guid;
        [XmlAttribute("guid")]
        public string guid
        {
            set { this._guid = value; }
            get { return this._guid; }
        }

        private string _model_number;
        [XmlAttribute("model_number")]
        public string model_number
        {
            set { this._model_number = value; }
            get { return this._model_number; }
        }

        private string _config_version;
        [XmlAttribute("config_version")]
        public string config_version
        {
            set { this._config_version = value; }
            get { return this._config_version; }
        }

        private List<parameter> _param_infos;
        public List<parameter> param_infos
        {
            set { this._param_infos = value; }
            get { return this._param_infos; }
        }
    }

    /// <summary>
    /// One write command in file form. Every field maps to an XML attribute on its parameter
    /// element.
    /// </summary>
    [Serializable]
    public class parameter
    {
        public parameter()
        {
            // XmlSerializer runs this constructor before it applies the attributes, so any
            // argument whose length attribute is missing from the file keeps length -1 and is left
            // out of the frame.
            this.InitData();
        }
        #region Initialization
        private void InitData()
        {
            arg1 = "";
            len_arg1 = -1;

            arg2 = "";
            len_arg2 = -1;

            arg3 = "";
            len_arg3 = -1;
        }
        #endregion

        private int _id;
        [XmlAttribute("id")] 
        public int id
        {
            set { this._id = value; }
            get { return this._id; }
        }

        private ushort _opcode;
        /// <summary>
        /// The attribute is named data, not opcode, and on disk it holds the XOR-encoded code.
        /// </summary>
        [XmlAttribute("data")]
        public ushort opcode
        {
            set { this._opcode = value; }
            get { return this._opcode; }
        }

        private int _param_type;
        [XmlAttribute("param_type")]
        public int param_type
        {
            set { this._param_type = value; }
            get { return this._param_type; }
        }

        private string _arg1;
        [XmlAttribute("arg1")]
        public string arg1
        {
            set { this._arg1 = value; }
            get { return this._arg1; }
        }

        private int _len_arg1;
        [XmlAttribute("len_arg1")]
        public int len_arg1
        {
            set { this._len_arg1 = value; }
            get { return this._len_arg1; }
        }

        private int _arg1_value_type;
        [XmlAttribute("arg1_value_type")]
        public int arg1_value_type
        {
            set { this._arg1_value_type = value; }
            get { return this._arg1_value_type; }
        }
        private string _arg2;
        [XmlAttribute("arg2")]
        public string arg2
        {
            set { this._arg2 = value; }
            get { return this._arg2; }
        }

        private int _len_arg2;
        [XmlAttribute("len_arg2")]
        public int len_arg2
        {
            set { this._len_arg2 = value; }
            get { return this._len_arg2; }
        }

        private int _arg2_value_type;
        [XmlAttribute("arg2_value_type")]
        public int arg2_value_type
        {
            set { this._arg2_value_type = value; }
            get { return this._arg2_value_type; }
        }

        private string _arg3;
        [XmlAttribute("arg3")]
        public string arg3
        {
            set { this._arg3 = value; }
            get { return this._arg3; }
        }

        private int _len_arg3;
        [XmlAttribute("len_arg3")]
        public int len_arg3
        {
            set { this._len_arg3 = value; }
            get { return this._len_arg3; }
        }

        private int _arg3_value_type;
        [XmlAttribute("arg3_value_type")]
        public int arg3_value_type
        {
            set { this._arg3_value_type = value; }
            get { return this._arg3_value_type; }
        }

        private string _value;
        [XmlAttribute("value")]
        public string value
        {
            set { this._value = value; }
            get { return this._value; }
        }

        /// <summary>
        /// Cast to ValueType in GetWriteFrameCommand; a number that matches no case in ConvertValue
        /// makes that call throw.
        /// </summary>
        private int _value_type;
        [XmlAttribute("value_type")]
        public int value_type
        {
            set { this._value_type = value; }
            get { return this._value_type; }
        }

        /// <summary>
        /// Declared as short to match WriteFrameCommand.MaxSendData, which receives it unchanged.
        /// </summary>
        private short _len_total_bytes;
        [XmlAttribute("len_total_bytes")]
        public short len_total_bytes
        {
            set { this._len_total_bytes = value; }
            get { return this._len_total_bytes; }
        }
    }
    #endregion

    #region WriteFrameCommand
    /// <summary>
    /// Read-only from outside, because every setter is private.
    /// </summary>
    public class WriteFrameCommand
    {
        public WriteFrameCommand(int opCode, List<byte> sendData, short maxSendData)
        {
            this.OpCode = opCode;
            // Copies the list, so later changes to the caller's list do not affect the command; a
            // null sendData makes ToList throw here.
            this.SendData = sendData.ToList();
            this.MaxSendData = maxSendData;
        }

        /// <summary>
        /// 帧ID
        /// </summary>
        public int OpCode { get; private set; }
        /// <summary>
        /// 发送数据
        /// </summary>
        public List<byte> SendData { get; private set; }
        /// <summary>
        /// 最大发送长度
        /// </summary>
        public short MaxSendData { get; private set; }
    }
    #endregion
}
