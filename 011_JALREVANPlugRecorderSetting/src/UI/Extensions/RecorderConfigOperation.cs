/*
 * Loads and saves one object of type T as XML at a path the caller gives, using a new
 * XmlOperation<T> on each call. Each closed type T gets its own lazily created instance and lock.
 * The instance keeps no data, so calls for different paths share nothing. Loading has a blocking
 * form and a thread-pool form, and neither catches errors. Saving runs on the thread pool, creates
 * a missing folder first, and turns any failure into a logged warning and a false result.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JALREVAN.Common;
using JALREVAN.Config.SerializerOperation;

namespace JALREVAN.Plug.RecorderSetting.UI.Extensions
{
    /// <summary>
    /// 录制设置保存处理类
    /// </summary>
    public class RecorderConfigOperation<T>where T:class ,new()
    {
        /// <summary>
        ///线程锁可以保证所有线程中修改确保该变量值有效
        /// </summary>
         private static object lockObj = new object();

        private static RecorderConfigOperation<T> _instance = null;


           public static RecorderConfigOperation<T> Instance
           {
                get
                 {
                    //线程锁保证在创建实例的时候不会有其他线程修改该变量值有效，同时不会出现异常
                    lock (lockObj)
                     {
                        if (_instance == null)
                         {
                             _instance = new RecorderConfigOperation<T>();
                         }
                         return _instance;
                     }
                 }
             }
      

         private RecorderConfigOperation()
         {
         }
         public async Task<T> GetConfigDataAsync(string path)
         {
             var xmlOperation = new XmlOperation<T>();
             // Task.Run moves the blocking file read off the calling thread; any exception from
             // the loader reaches the caller when the task is awaited.
             return await Task.Run(() =>
             {
                 return xmlOperation.LoadDocumentToObject(path);
             });
         }
         public T GetConfigData(string path)
         {
             var xmlOperation = new XmlOperation<T>();
             return xmlOperation.LoadDocumentToObject(path);
         }

           /// <summary>
           /// 异步保存配置数据
           /// </summary>
           /// <param name="configData"></param>
           /// <param name="path"></param>
           /// <returns></returns>
           public async Task<bool> SaveConfigDataAsync(T configData,String path)
        {
            bool result;
            try
            {
                var xmlOperation = new XmlOperation<T>();

                // The folder must exist before the file can be written. This check and the
                // creation sit inside the try, so a failure here also gives false.
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));

                await Task.Run(() =>
                {
                    xmlOperation.InitToDocument(path, configData);
                });
                result = true;
            }
            catch (Exception ex)
            {
                // Errors are only logged as a warning and reported through the false return value;
                // they are not rethrown.
                LogHelper.Warn(ex.ToString());
                result = false;
            }
            return result;
        }

    }
}
