namespace JALREVAN.StructInfo
{
    /// <summary>
    /// Task lifecycle states, used as the numeric value of the string State fields. They are static
    /// readonly rather than const, so other assemblies read them at run time and cannot use them as
    /// switch case labels.
    /// </summary>
    public class TaskStateCodes
    {
        /// <summary>
        /// 任务没被执行或未执行
        /// </summary>
        public static readonly int NoTaskOrNotExecute = 0;

        /// <summary>
        /// 任务正在执行
        /// </summary>
        public static readonly int TaskExecuting = 1;

        /// <summary>
        /// 任务执行失败
        /// </summary>
        public static readonly int TaskExecutedFailure = 2;

        /// <summary>
        /// 任务执行成功
        /// </summary>
        public static readonly int TaskExecutedSuccess = 3;

    }


    /// <summary>
    /// Result codes grouped by operation range: write frequency 0 to 12, upgrade 50 to 56,
    /// gathering 100 to 131, read frequency 150 to 159, read device info 201 to 207, set ZFY 250 to
    /// 262, read ZFY 300 to 305, send key 350 to 351, push file 400 to 410. The ranges overlap:
    /// PasswordError is 2, the same as WriteFrequencyLoginFailure, and WriteFrequencySuccess is 0,
    /// the same as TaskStateCodes.NoTaskOrNotExecute. A code can therefore only be read correctly
    /// when the operation that produced it is known. New codes must stay inside their operation's
    /// range; the jump from 126 to 130 leaves 127 to 129 unused.
    /// </summary>
    public class TaskExecutedStatusCodes
    {
        /// <summary>
        /// 密码错误
        /// </summary>
        public static readonly int PasswordError = 2;

        /// <summary>
        /// 读取终端信息成功
        /// </summary>
        public static readonly int ReadDeviceInfoSuccess = 201;

        /// <summary>
        /// 读取终端信息失败
        /// </summary>
        public static readonly int ReadDeviceInfoFailure = 202;

        /// <summary>
        /// 读取终端信息登陆失败
        /// </summary>
        public static readonly int ReadDeviceInfoLoginFailure = 203;

        /// <summary>
        /// 读取终端信息密码错误
        /// </summary>
        public static readonly int ReadDeviceInfoPassswordError = 204;

        /// <summary>
        /// 读取终端信息找不到设备
        /// </summary>
        public static readonly int ReadDeviceInfoDeviceNotFound = 205;

        /// <summary>
        /// 读取终端信息同步终端信息失败
        /// </summary>
        public static readonly int ReadDeviceInfoSyncDeviceInfoFailure = 206;

        /// <summary>
        /// 读取终端信息前置已报告设备连接
        /// </summary>
        public static readonly int ReadDeviceInfoPreReportDeviceLined = 207;

        /// <summary>
        /// 设置执法仪ID成功
        /// </summary>
        public static readonly int SetZFYSuccess = 250;

        /// <summary>
        /// 设置执法仪ID失败
        /// </summary>
        public static readonly int SetZFYFailure = 251;

        /// <summary>
        /// 设置执法仪ID登陆失败
        /// </summary>
        public static readonly int SetZFYLoginFailure = 252;

        /// <summary>
        /// 设置执法仪ID没找到设备
        /// </summary>
        public static readonly int SetZFYNotFoundDevice = 253;

        /// <summary>
        /// 终端处于磁盘模式，禁止设置执法仪信息
        /// </summary>
        public static readonly int DiskModeForbiddenSetZFY = 254;

        /// <summary>
        /// 通信失败
        /// </summary>
        public static readonly int SetZFYFailureCommunicationFailure = 255;

        /// <summary>
        /// 用户名过长
        /// </summary>
        public static readonly int UserNameTooLong = 256;

        /// <summary>
        /// 用户警号过长
        /// </summary>
        public static readonly int UserNoTooLong = 257;

        /// <summary>
        /// 终端正在进入磁盘模式不能执行该操作
        /// </summary>
        public static readonly int DeviceIsEnteringDiskMode = 258;

        /// <summary>
        /// 将执法仪信息复制到终端失败
        /// </summary>
        public static readonly int CopyZFYInfoToDeviceFailed = 259;

        /// <summary>
        /// 将执法仪信息复制到终端拒绝访问
        /// </summary>
        public static readonly int CopyZFYInfoToDeviceAccessDenie = 260;

        /// <summary>
        /// 将执法仪信息复制到终端磁盘IO异常
        /// </summary>
        public static readonly int CopyZFYInfoToDeviceIoException = 261;

        /// <summary>
        /// 当前处于设置模式下终端不支持该操作
        /// </summary>
        public static readonly int CopyZFYInfoToDeviceNotSupportOnSettingMode = 262;


        /// <summary>
        /// 读取执法仪ID 成功
        /// </summary>
        public static readonly int ReadZFYSuccess = 300;

        /// <summary>
        /// 读取执法仪ID 失败
        /// </summary>
        public static readonly int ReadZFYFailure = 301;

        /// <summary>
        /// 读取执法仪ID 登陆失败
        /// </summary>
        public static readonly int ReadZFYLoginFailure = 302;

        /// <summary>
        /// 读取执法仪ID, 没找到设备
        /// </summary>
        public static readonly int ReadZFYNotFoundDevice = 303;

        /// <summary>
        /// 终端处于磁盘模式，禁止读取执法仪ID
        /// </summary>
        public static readonly int DiskModeForbiddenReadZFY = 304;

        /// <summary>
        /// 通信失败
        /// </summary>
        public static readonly int ReadZFYFailureCommunicationFailure = 305;

        /// <summary>
        /// 推送文件成功
        /// </summary>
        public static readonly int PushFileSuccess = 400;

        /// <summary>
        /// 推送文件失败
        /// </summary>
        public static readonly int PushFileFailure = 401;

        /// <summary>
        /// 推送文件获取策略失败
        /// </summary>
        public static readonly int PushFileGetTemplateFailure = 402;

        /// <summary>
        /// 推送文件写频模式写频失败
        /// </summary>
        public static readonly int PushFileWriteFrequencyFailureAsSettingMode = 403;

        /// <summary>
        /// 推送文件磁盘模式获取磁盘驱动器失败
        /// </summary>
        public static readonly int PushFileGetDeviceFailureAsDiskMode = 404;

        /// <summary>
        /// 推送文件磁盘模式获取磁盘失败
        /// </summary>
        public static readonly int PushFileGetVolumeFailureAsDiskMode = 405;

        /// <summary>
        /// 推送文件磁盘模式无权限访问
        /// </summary>
        public static readonly int PushFileUnauthorizedAccessAsDiskMode = 406;

        /// <summary>
        /// 推送文件磁盘IO错误
        /// </summary>
        public static readonly int PushFileErrorAsDiskMode = 407;

        /// <summary>
        /// 推送文件线程冲突
        /// </summary>
        public static readonly int PushFileBlockingcollection = 408;

        /// <summary>
        /// 机型不相同推送失败
        /// </summary>
        public static readonly int PushFileErrorAsInconsistentModel = 409;

        /// <summary>
        /// 配置版本不相同推送失败
        /// </summary>
        public static readonly int PushFileErrorAsInconsistentConfigVersion = 410;

        /// <summary>
        /// 写频成功
        /// </summary>
        public static readonly int WriteFrequencySuccess = 0;

        /// <summary>
        /// 写频失败
        /// </summary>
        public static readonly int WriteFrequencyFailure = 1;

        /// <summary>
        /// 写频登陆失败
        /// </summary>
        public static readonly int WriteFrequencyLoginFailure = 2;

        /// <summary>
        /// 写频没找到设备
        /// </summary>
        public static readonly int WriteFrequencyNotFoundDevice = 3;

        /// <summary>
        /// 发送公共策略写频失败
        /// </summary>
        public static readonly int WriteCommonTemplateFrequencyFailure = 4;

        /// <summary>
        /// 发送个人策略写频失败
        /// </summary>
        public static readonly int WriteDifferentTemplateFrequencyFailure = 5;

        /// <summary>
        /// 写频成功，校验失败
        /// </summary>
        public static readonly int WriteFrequencyCheckedFailure = 6;

        /// <summary>
        /// 设备处于磁盘模式，禁止操作
        /// </summary>
        public static readonly int DiskModeForbiddenWriteFrequency = 7;

        /// <summary>
        /// 写频失败请检查设备连接
        /// </summary>
        public static readonly int WriteFrequencyFailureCheckDeviceConnection = 8;

        /// <summary>
        /// 写频失败存储剩余空间不足，可导出文件数据到PC后删除设备中的数据，
        /// 再进行上述操作
        /// </summary>
        public static readonly int WriteFrequencyFailureDiskSpaceLack = 9;

        /// <summary>
        /// 写频失败解析策略失败
        /// </summary>
        public static readonly int WriteFrequencyFailureParseTemplateFailure = 10;

        /// <summary>
        /// 写频失败通信失败
        /// </summary>
        public static readonly int WriteFrequencyFailureCommunicationFailure = 11;

        /// <summary>
        /// 写频失败
        /// </summary>
        public static readonly int WriteFrequecyFailureNotSupportParameterOperate = 12;

        /// <summary>
        /// 读频处于磁盘模式禁止操作
        /// </summary>
        public static readonly int DiskModeForbiddenReadFrequency = 150;

        /// <summary>
        /// 读频登陆失败
        /// </summary>
        public static readonly int ReadFrequencyLoginFailure = 151;

        /// <summary>
        /// 读取策略没找到设备
        /// </summary>
        public static readonly int ReadFrequencyNotFoundDevice = 152;

        /// <summary>
        /// 读频成功
        /// </summary>
        public static readonly int ReadFrequencySuccess = 153;

        /// <summary>
        /// 读频失败
        /// </summary>
        public static readonly int ReadFrequencyFailure = 154;

        /// <summary>
        /// 读频失败请检查设备连接
        /// </summary>
        public static readonly int ReadFrequencyFailureCheckDeviceConnection = 155;

        /// <summary>
        /// 读频失败存储剩余空间不足，可导出文件数据到PC后删除设备中的数据，
        /// 再进行上述操作
        /// </summary>
        public static readonly int ReadFrequencyFailureDiskSpaceLack = 156;

        /// <summary>
        /// 读频失败保存策略失败
        /// </summary>
        public static readonly int ReadFrequencyFailureSaveTemplateFailure = 157;
        /// <summary>
        /// 读频失败通信失败
        /// </summary>
        public static readonly int ReadFrequencyFailureCommunicationFailure = 158;

        /// <summary>
        /// 读频失败
        /// </summary>
        public static readonly int ReadFrequecyFailureNotSupportParameterOperate = 159;

        /* 以下为取证插件内部使用状态码 */

        /// <summary>
        /// 升级成功
        /// </summary>
        public static readonly int UpgradedSuccess = 50;

        /// <summary>
        /// 升级失败禁止向磁盘写入数据
        /// </summary>
        public static readonly int UpgradeDiskForbiddenWriteData = 51;

        /// <summary>
        ///升级失败，检查USB连接 
        /// </summary>
        public static readonly int UpgradeCheckDeviceConnection = 52;

        /// <summary>
        /// 升级失败切换磁盘模式失败
        /// </summary>
        public static readonly int UpgradeSwitchDiskModeFailure = 53;

        /// <summary>
        /// 升级失败登陆失败
        /// </summary>
        public static readonly int UpgradeLoginFailure = 54;

        /// <summary>
        /// 升级失败存储剩余空间不足，可导出文件数据到PC后删除设备中的数据，再进行上述操作
        /// </summary>
        public static readonly int UpgradeFailureDiskSpaceLack = 55;

        /// <summary>
        /// 升级失败获取U盘驱动器失败
        /// </summary>
        public static readonly int UpgradeFailureGetDiskDriveFailure = 56;


        /// <summary>
        /// 取证成功
        /// </summary>
        public static readonly int DataGatheringSuccess = 100;

        /// <summary>
        /// 取证失败禁止向磁盘写入数据
        /// </summary>
        public static readonly int DataGatheringFailureForbiddenWriteData = 101;

        /// <summary>
        /// 取证没有可取数据
        /// </summary>
        public static readonly int DataGatheringNoData = 102;

        /// <summary>
        /// 取证失败切换磁盘模式失败
        /// </summary>
        public static readonly int DataGatheringSwitchDiskModeFailure = 103;

        /// <summary>
        /// 取证失败登陆失败
        /// </summary>
        public static readonly int DataGatheringLoginFailure = 104;

        /// <summary>
        /// 取证失败检查USB连接  
        /// </summary>
        public static readonly int DataGatheringCheckDeviceConnection = 105;

        /// <summary>
        /// 取证失败IO错误
        /// </summary>
        public static readonly int DataGatheringIOError = 106;

        /// <summary>
        /// 取证失败获取U盘驱动器失败
        /// </summary>
        public static readonly int DataGatheringGetDiskDriveFailure = 107;

        /// <summary>
        /// 取证失败存储剩余空间不足，可导出文件数据到PC后删除设备中的数据，
        /// 再进行上述操作
        /// </summary>
        public static readonly int DataGatheringDiskSpaceLack = 108;

        /// <summary>
        /// 远程取证拷贝文件失败IO错误
        /// </summary>
        public static readonly int CopyFileIOError = 109;

        /// <summary>
        /// 远程取证失败删除文件失败IO错误
        /// </summary>
        public static readonly int DeleteFileIOError = 110;

        /// <summary>
        /// 远程取证失败删除文件失败无权限访问
        /// </summary>
        public static readonly int DeleteFileNoAuthority = 111;

        /// <summary>
        /// 远程取证失败拷贝文件失败无权限访问
        /// </summary>
        public static readonly int CopyFileNoAuthority = 112;

        /// <summary>
        /// 远程取证失败设备取证路径不存在
        /// </summary>
        public static readonly int GatherPathNotFound = 113;

        /// <summary>
        /// 远程取证失败设备取证路径含有非法字符
        /// </summary>
        public static readonly int GatherPathInvalidPathChars = 114;

        /// <summary>
        /// 远程取证失败文件被占用
        /// </summary>
        public static readonly int FileOccupied = 115;

        /// <summary>
        /// 远程取证失败源文件已损坏
        /// </summary>
        public static readonly int FileCorrupted = 116;

        /// <summary>
        /// 取证失败设备不满足取证要求
        /// </summary>
        public static readonly int DataGatheringNotSatisfied = 117;

        /// <summary>
        /// 取证失败向前置报文执行详情失败
        /// </summary>
        public static readonly int DataGatheringReportFailed = 118;

        /// <summary>
        /// 设备当前可取证
        /// </summary>
        public static readonly int CanGatherEvidence = 119;

        /// <summary>
        /// 设备存储空间没有可取文件
        /// </summary>
        public static readonly int NoEvidenceFiles = 120;

        /// <summary>
        /// 清除设备存储数据失败
        /// </summary>
        public static readonly int ClearStorageFailed = 121;

        /// <summary>
        /// 清除设备存储数据成功
        /// </summary>
        public static readonly int ClearStorageSuccess = 122;
        /// <summary>
        /// 锁定主机失败
        /// </summary>
        public static readonly int LockDeviceFailed = 123;
        /// <summary>
        /// 主机已锁定
        /// </summary>
        public static readonly int DeviceLocked = 124;
        /// <summary>
        /// 取证失败，设备断开
        /// </summary>
        public static readonly int GatherDiskDisconnect = 125;
        /// <summary>
        /// 无权访问指定路径
        /// </summary>
        public static readonly int GatherPathNoAuthority = 126;

        /// <summary>
        /// 目标路径不是完整路径
        /// </summary>
        public static readonly int GatherDestPathNotFullPath = 130;

        /// <summary>
        /// Reports a gathering run that finished because the device was unplugged. It is separate
        /// from GatherDiskDisconnect (125), so handlers matching on 125 do not catch it.
        /// </summary>
        public static readonly int GatherFinishedByDeviceRemoved = 131;

        /// <summary>
        /// 下发sendKey成功
        /// </summary>
        public static readonly int SendKeySuccess = 350;

        /// <summary>
        /// 下发sendKey失败
        /// </summary>
        public static readonly int SendKeyFailure = 351;

    }
}
