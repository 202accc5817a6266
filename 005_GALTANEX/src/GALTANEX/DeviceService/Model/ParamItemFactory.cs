/*
 * Builds the model object for a template BasicParam. It picks a ParamItem subclass from the Id,
 * presets that subclass's fields, and then lets ModelMapper.ToParamItem copy in the common
 * template data. Wireless ids get WLANParamItem with a mode, and key and server ids get
 * PKeyParamItem with a PKeyId. A few ids get password, multi-text or work-type items, and every
 * other id becomes a plain ParamItem or a RowParamItem depending on ParamType.
 */
using GALTANEX.DeviceService.Configs;
using TemplateMapping;

namespace GALTANEX.DeviceService.Model
{
    public class ParamItemFactory
    {
        /// <summary>
        /// Ids that share a case share a builder. For PKeyParamItem the exact PKeyId is chosen by a
        /// second switch in CreatePKeyParamItem, so a new key id must be added to both switches or
        /// it gets PKeyId 0.
        /// </summary>
        public static ParamItem CreateParam(BasicParam basicParam)
        {
            switch (basicParam.Id)
            {
                // 4035 and 4036 produce WLANParamItem with WLANMode 1, while 4037 and 4038 produce
                // it with WLANMode 0.
                case 4035:
                case 4036:
                    return CreateGaprsParamItem(basicParam);
                case 4037:
                case 4038:
                    return CreateParamItem(basicParam);
                case 4050: //设备密码修改
                    return CreateDevicePasswordParamItem(basicParam);
                case 4055: //第一服务器IP
                case 4056://第一服务器端口 
                case 4057://第二服务器IP
                case 4058://第二服务器端口
                    return CreatePKeyParamItem(basicParam);
                case 4062: //支持IC卡脱机交易金额(分)
                    return CreatePKeyParamItem(basicParam);
                case 4083: //密钥版本:终端主密钥
                case 4084: //密钥版本:G3 消费密钥 
                case 4085: //密钥版本：G3 PIN KEY  
                case 4086: //密钥版本：G3 TAC KEY   
                    return CreatePKeyParamItem(basicParam);
                case 4090:
                    return CreatePKeyParamItem(basicParam);
                case 4103: //密钥版本：G3 TDS KEY
                case 4104: //密钥版本：G3 DEK KEY  
                    return CreatePKeyParamItem(basicParam);
                case 4135://密钥版本：金融IC卡分散后的作业密钥
                case 4136:
                case 4137:
                case 4138:
                case 4139:
                case 4140:
                case 4141:
                case 4142:
                    return CreatePKeyParamItem(basicParam);
                // 4183 and 4194 get MultiTextParamItem, and 4222 gets WorkTypeParamItem; no
                // subclass fields are preset for either.
                case 4183:
                case 4194: //行方存款折报批频度
                    return CreateMultiTextParamItem(basicParam);
                case 4197: //密钥版本：G3 从客户端到HSM往返加密使用的3DES密钥(此密钥需要根据MAC校验码加载)
                    return CreatePKeyParamItem(basicParam);
                case 4222: //工作方式
                    return CreateWorkTypeParamItem(basicParam);
                // Any id not listed, including 4050's neighbours, goes through the ParamType check
                // in CreateStringItemParam.
                default:
                    return CreateStringItemParam(basicParam);
            }
        }

        private static ParamItem CreateWorkTypeParamItem(BasicParam basicParam)
        {
            WorkTypeParamItem param = new WorkTypeParamItem();

            return ModelMapper.ToParamItem(basicParam, param);
        }

        private static ParamItem CreateDevicePasswordParamItem(BasicParam basicParam)
        {
            var param = new DevicePasswordParamItem();

            return ModelMapper.ToParamItem(basicParam, param);
        }

        private static ParamItem CreateParamItem(BasicParam basicParam)
        {
            var param = new WLANParamItem { WLANMode = 0, SeriaNumber = 0 };
            return ModelMapper.ToParamItem(basicParam, param);
        }

        private static ParamItem CreateGaprsParamItem(BasicParam basicParam)
        {
            // WLANMode 1 here, against 0 in CreateParamItem, is the only difference between the
            // two WLAN builders; SeriaNumber stays at its default of 0.
            var param = new WLANParamItem { WLANMode = 1 };
            return ModelMapper.ToParamItem(basicParam, param);
        }

        private static ParamItem CreateStringItemParam(BasicParam basicParam)
        {
            // A BaseParam is addressed by command code alone. Any other ParamType becomes a
            // RowParamItem at row 0, which also sends SeriaNumber to the SDK.
            if (basicParam.ParamType == (int)ParamType.BaseParam)
            {
                var paramStringItem = new ParamItem();
                return ModelMapper.ToParamItem(basicParam, paramStringItem);
            }
            var param = new RowParamItem { SeriaNumber = 0 };
            return ModelMapper.ToParamItem(basicParam, param);
        }

        private static ParamItem CreatePKeyParamItem(BasicParam basicParam)
        {
            var param = new PKeyParamItem();
            // The PKeyId does not follow id order: 4084 gets 2 while 4085 gets 1, and 4141 and
            // 4142 get 14 and 15 after 4137 to 4140 take 16 to 19. An unlisted id gets 0, the same
            // as 4055 and 4083.
            switch (basicParam.Id)
            {
                case 4055:
                case 4083:
                    param.PKeyId = 0;
                    break;
                case 4056:
                case 4085:
                    param.PKeyId = 1;
                    break;
                case 4057:
                case 4084:
                    param.PKeyId = 2;
                    break;
                case 4058:
                case 4086:
                    param.PKeyId = 3;
                    break;
                case 4062:
                    param.PKeyId = 4;
                    break;
                case 4090:
                    param.PKeyId = 5;
                    break;
                case 4135:
                    param.PKeyId = 6;
                    break;
                case 4136:
                    param.PKeyId = 7;
                    break;
                case 4137:
                    param.PKeyId = 16;
                    break;
                case 4138:
                    param.PKeyId = 17;
                    break;
                case 4139:
                    param.PKeyId = 18;
                    break;
                case 4140:
                    param.PKeyId = 19;
                    break;
                case 4141:
                    param.PKeyId = 14;
                    break;
                case 4142:
                    param.PKeyId = 15;
                    break;
                case 4103:
                    param.PKeyId = 12;
                    break;
                case 4104:
                    param.PKeyId = 13;
                    break;
                case 4197:
                    param.PKeyId = 21;
                    break;
                default:
                    param.PKeyId = 0;
                    break;
            }
            return ModelMapper.ToParamItem(basicParam, param);
        }

        private static ParamItem CreateMultiTextParamItem(BasicParam basicParam)
        {
            var param = new MultiTextParamItem();
            return ModelMapper.ToParamItem(basicParam, param);
        }
    }
}
