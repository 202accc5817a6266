/*
 * Keeps three user lists as XML files in plug\LocalUserData under the application base folder:
 * user.xml, writeuser.xml and unwriteuser.xml. The single instance fixes the three paths when it
 * is first created. Each get or save method passes its path to the shared RecorderConfigOperation
 * for UserModelCollection. Reads therefore pass on any exception from loading, while saves log a
 * failure and return false.
 */
using System;
using System.Threading.Tasks;
using JALREVAN.Plug.RecorderSetting.UI.Models;
using System.IO;

namespace JALREVAN.Plug.RecorderSetting.UI.Extensions
{
    /// <summary>
    /// 本地存储用户数据处理类
    /// </summary>
    public class UserConfigOperation
    {
        /// <summary>
        /// 访问Object用的
        /// </summary>
        private static object lockObj = new object();

        private static UserConfigOperation _instance = null;

        private String localUserPath;
        private String unwritelocalUserPath;
        private String writelocalUserPath;

        /// <summary>
        /// 获取本地用户数据处理类的唯一实例。
        /// </summary>
        public static UserConfigOperation Instance
        {
            get
            {
                // Same lazy, locked creation as the generic store, so the three paths are computed
                // only once.
                lock (lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new UserConfigOperation();
                    }
                    return _instance;
                }
            }
        }

        private UserConfigOperation() {

            localUserPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug\\LocalUserData", "user.xml");
            unwritelocalUserPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug\\LocalUserData", "unwriteuser.xml");
            writelocalUserPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug\\LocalUserData", "writeuser.xml");
        }

        /// <summary>
        /// 异步获取本地保存的用户信息
        /// </summary>
        /// <returns></returns>
        public async Task<UserModelCollection> GetLocalUsersAsync()
        {
            UserModelCollection users;

            // The loaded value is returned as it is, with no replacement for a null result.
            users = await RecorderConfigOperation<UserModelCollection>.Instance.GetConfigDataAsync(localUserPath);

            return users;

        }
        public async Task<UserModelCollection> GetLocalwriteUsersAsync()
        {
            UserModelCollection users;
             users = await RecorderConfigOperation<UserModelCollection>.Instance.GetConfigDataAsync(writelocalUserPath);
             // Only this getter replaces a null result with an empty collection. Its UserModels
             // list is still null, because the model gives it no starting value.
             users = users ?? new UserModelCollection();          
            return users;
        }
        public async Task<UserModelCollection> GetLocalunwriteUsersAsync()
        {
            UserModelCollection users;
            // Unlike the write list, a null load result reaches the caller unchanged.
            users = await RecorderConfigOperation<UserModelCollection>.Instance.GetConfigDataAsync(unwritelocalUserPath);
            return users;

        }
        /// <summary>
        /// 异步保存本地用户信息
        /// </summary>
        /// <param name="localUserModelCollection"></param>
        /// <returns></returns>
        public async Task<bool> SaveLocalUsersAsync(UserModelCollection localUserModelCollection)
        {
            bool res;

            // Saving creates plug\LocalUserData if it is missing and returns false if writing
            // fails; a save to one file leaves the other two untouched.
            res = await RecorderConfigOperation<UserModelCollection>.Instance.SaveConfigDataAsync(localUserModelCollection, localUserPath);

            return res;
        }

        public async Task<bool> SaveLocalwriteUsersAsync(UserModelCollection localUserModelCollection)
        {
            bool res;
            
            res = await RecorderConfigOperation<UserModelCollection>.Instance.SaveConfigDataAsync(localUserModelCollection, writelocalUserPath);
            return res;
        }

        public async Task<bool> SaveLocalunwriteUsersAsync(UserModelCollection localUserModelCollection)
        {
            bool res;

            res = await RecorderConfigOperation<UserModelCollection>.Instance.SaveConfigDataAsync(localUserModelCollection, unwritelocalUserPath);

            return res;
        }



    }
}
