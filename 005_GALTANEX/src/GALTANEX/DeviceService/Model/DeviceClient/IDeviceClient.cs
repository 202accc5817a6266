using GALTANEX.DeviceSDK.Models;
using GALTANEX.DeviceService.Model;
using System;
using System.Collections.Generic;

namespace GALTANEX.DeviceService.Model.DeviceClient
{
    public interface IDeviceClient
    {
        /// <summary>
        /// 设备身份标识码
        /// </summary>
        string DeviceIdentity { get; set; }

        /// <summary>
        /// 操作授权密码
        /// </summary>
        string OperationPassword { get; set; }

        /// <summary>
        /// 获取物理机ID
        /// </summary>
        /// <returns></returns>
        string GetProductId();

        /// <summary>
        /// 获取IDCode,海能达对讲机设备返回硬件版本号
        /// </summary>
        /// <returns></returns>
        string GetIdCode();

        /// <summary>
        /// 获取设备卷标值，海能达返回SN值，获取不到返回IDCode编码
        /// </summary>
        /// <returns></returns>
        string GetVolumeLabel();

        /// <summary>
        /// 获取设备的SN值
        /// </summary>
        /// <returns></returns>
        string GetSN();

        /// <summary>
        /// 获取设备型号
        /// </summary>
        /// <returns></returns>
        string GetModelName();

        /// <summary>
        /// 获取设备型号编号
        /// </summary>
        /// <returns></returns>
        string GetModelNumber();

        /// <summary>
        /// 获取配置文件版本号
        /// </summary>
        /// <returns></returns>
        string GetConfigVersion();

        /// <summary>
        /// 获取用户姓名
        /// </summary>
        /// <returns></returns>
        string GetUserName();

        /// <summary>
        /// 获取警号
        /// </summary>
        /// <returns></returns>
        string GetUserNumber();

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        string GetUnitName();

        /// <summary>
        /// 获取单位编号
        /// </summary>
        /// <returns></returns>
        string GetUnitNumber();

        /// <summary>
        /// 设置政法委字段值，用于字段赋值水印
        /// </summary>
        void SetZFYInfo(ZFYUserInfo zfyInfo);

        /// <summary>
        /// 获取电池电量
        /// </summary>
        /// <returns></returns>
        string GetBatteryenergy();

        /// <summary>
        /// 获取主控的版本号
        /// </summary>
        /// <returns></returns>
        string GetHostVersion();

        /// <summary>
        /// 获取广播芯片的版本
        /// </summary>
        /// <returns></returns>
        string GetCSRVersion();

        /// <summary>
        /// 获取TF卡的总容量，单位MB，小于0或等于0获取失败
        /// </summary>
        /// <returns></returns>
        int GetTFCardCapacity();

        /// <summary>
        /// 获取TF卡剩余可用空间，单位MB，小于0或等于0获取失败
        /// </summary>
        /// <returns></returns>
        int GetTFCardRemainedCapacity();

        /// <summary>
        /// 获取安全码
        /// </summary>
        /// <returns></returns>
        string GetSecurityCode();

        /// <summary>
        /// 根据安全码，找回密码
        /// </summary>
        /// <param name="securityCode"></param>
        /// <returns></returns>
        string FindPassword(string securityCode);

        /// <summary>
        /// 超级密码登录
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        bool AdminLogin(string password);

        /// <summary>
        /// 开机默认密码登录
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        bool UserLogin(string password);

        /// <summary>
        /// 设置管理员指令（仅写频会调用）
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        bool ChangeAdminPassword(string password);

        /// <summary>
        /// 修改用户密码（仅写频会调用）
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        bool ChangeUserPassword(string password);

        /// <summary>
        /// 输入超级密码校验
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        bool CheckAdminPassword(string password);

        /// <summary>
        /// 输入开机默认密码校验
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        bool CheckUserPassword(string password);

        /// <summary>
        /// 格式化TF卡
        /// </summary>
        /// <returns></returns>
        bool FormatTFCard();

        /// <summary>
        /// 数据区初始化
        /// </summary>
        /// <returns></returns>
        bool RestoreFactorySetting();

        /// <summary>
        /// 向设备中写入CCS中的连线机号，提供给设备可用
        /// </summary>
        /// <param name="seqNumber">内部流水号</param>
        /// <returns></returns>
        bool SetConnectionNumber(int seqNumber);

        /// <summary>
        /// 退出App
        /// </summary>
        /// <returns></returns>
        bool AppExit();

        /// <summary>
        /// 清除水印logo
        /// </summary>
        /// <returns></returns>
        bool ClearWatermarkLogo();

        /// <summary>
        /// 获取硬件的信息
        /// </summary>
        /// <returns></returns>
        HardwareInfo GetHardwareInfo();

        /// <summary>
        /// 获取当前设备的使用的模式
        /// 0：调试模式
        /// 1：磁盘模式
        /// 2：设置模式（需要登录）
        /// 3：调试模式转磁盘模式
        /// 4：设置模式转磁盘模式
        /// 5：磁盘模式转设置模式
        /// 6：磁盘模式转调试模式
        /// </summary>
        /// <returns></returns>
        int GetDeviceUsingMode();

        /// <summary>
        /// 将设备重启成不能做任何业务的状态，同时可以让设备重新枚举C盘,仅可执行ChangeModel方法
        /// </summary>
        /// <returns></returns>
        bool DisableBussinessInMixedMode();

        /// <summary>
        /// 读频
        /// </summary>
        /// <param name="template">读频的参数</param>
        /// <returns></returns>
        bool ReadFrequency(Template template);

        /// <summary>
        /// 写频
        /// </summary>
        /// <param name="template">写频的参数</param>
        /// <param name="upgradePassword">升级密码</param>
        /// <returns></returns>
        bool WriteFrequency(Template template, ref string upgradePassword);

        /// <summary>
        /// 写频
        /// </summary>
        /// <param name="template"></param>
        /// <param name="upgradePassword"></param>
        /// <returns></returns>
        bool WriteFrequency(XTPLTemplate template, ref string upgradePassword);

        /// <summary>
        /// 设置时间
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        bool SetDateTime(DateTime dateTime);

        /// <summary>
        /// 执行挂载
        /// </summary>
        /// <returns></returns>
        bool SetMSDC();

        /// <summary>
        /// 执行挂载
        /// </summary>
        /// <returns></returns>
        bool SetMSDCEx(string strSignatureCode);

        /// <summary>
        /// 发送文件信息
        /// </summary>
        /// <returns>发送是否成功</returns>
        bool SendFileInfo(string fileName, int fileTotalSize, int packageCount, int flag);

        /// <summary>
        /// 发送包文件
        /// </summary>
        /// <param name="packageId">包序号</param>
        /// <param name="dataLen">包大小</param>
        /// <param name="data">包数据</param>
        /// <returns>发送是否成功</returns>
        bool SendPackageData(int packageId, short dataLen, byte[] data);

        /// <summary>
        /// 执行升级（执行安装卸载等其它操作）
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <param name="operateFlag">操作，0：安装 1：卸载</param>
        /// <param name="packageName">包名称</param>
        /// <returns>执行是够成功</returns>
        bool Excute(string fileName, byte operateFlag, string packageName);

        /// <summary>
        /// 获取APK列表
        /// </summary>
        /// <returns></returns>
        IList<ApkInfo> GetApkList();


        /// <summary>
        /// 卸载APK
        /// </summary>
        /// <param name="apk">应用相关信息</param>
        /// <returns></returns>
        bool UnInstallApk(ApkInfo apk);

        /// <summary>
        /// 通知设备是否具备升级的条件
        /// </summary>
        /// <param name="flag">0：具备升级条件 1：不具备升级条件</param>
        /// <returns>是否操作成功</returns>
        bool SendFirmwareCanInstallNotice(int flag);

        /// <summary>
        /// 通知设备关机
        /// </summary>
        /// <returns></returns>
        bool PowerOff();

        /// <summary>
        /// 设置设备的设置模式状态
        /// </summary>
        /// <param name="status">0：进入设置模式  1：退出设置模式</param>
        /// <returns></returns>
        bool SetSettingMode(int status);

        /// <summary>
        /// 获取连接的设备的设置模式状态
        /// </summary>
        /// <returns>0：连接的设备不是设置模式 1：连接的设备是设置模式</returns>
        int GetSettingMode();

        /// <summary>
        /// 设置设备的定位模式状态
        /// </summary>
        /// <param name="status">0关闭  1打开</param>
        /// <returns></returns>
        bool SetLocationMode(int status);

        /// <summary>
        /// 获取设备的定位模式状态。
        /// </summary>
        /// <returns>0：关闭定位模式 1：打开定位模式</returns>
        int GetLocationMode();

        /// <summary>
        /// 发送心跳指令
        /// </summary>
        /// <param name="heartBeatId">心跳编码</param>
        /// <returns></returns>
        bool SendHeartbeatCommand(UInt64 heartBeatId);

        /// <summary>
        /// 发送停止心跳指令
        /// </summary>
        /// <returns></returns>
        bool SendStopHeartbeat();

        /// <summary>
        /// 开始射频参数采集
        /// </summary>
        /// <returns>是否成功开始采集，True：成功，False：失败</returns>
        bool SendStartGatherFlashCommand();

        /// <summary>
        /// 设置设备的音量增益
        /// </summary>
        /// <param name="amplifierValue">音量增益值</param>
        /// <returns>是否执行成功，True：成功 False：失败</returns>
        bool SetVolumeAmplifierValue(int amplifierValue);

        /// <summary>
        /// 读取音量增益值
        /// </summary>
        /// <returns>返回的音量增益值</returns>
        int GetVolumeAmplifierValue();
    }
}
