/*
 * Keeps one process-wide string-to-string table of commands keyed by a device key, reached through
 * the lazily created Instance. Each write first checks the key without the lock and then changes
 * the dictionary inside mLockRoot. Add only inserts new keys, UpdateValue only replaces existing
 * ones, and RemoveDevice only deletes present ones; missing or duplicate keys are silently
 * ignored.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace GALTANEX.DeviceService.Model
{
   public class CommandCollection
    {
       private static CommandCollection mInstance;

       private object mLockRoot;

       /// <summary>
       /// Created on the first read of Instance; every later caller shares the same dictionary.
       /// </summary>
       public static CommandCollection Instance
       {
           get
           {
               if (mInstance == null)
               {
                   mInstance = new CommandCollection();
               }
               return mInstance;
           }
       }

       private CommandCollection()
        {
            this.mLockRoot = new object();
            this.Commands = new ConcurrentDictionary<string, string>();
        }

       private ConcurrentDictionary<string, string> mCommands;

       /// <summary>
       /// 抓拍命令列表
       /// </summary>
       private ConcurrentDictionary<string, string> Commands
       {
           get { return mCommands; }
           set { mCommands = value; }
       }

       /// <summary>
       /// 增加一条命令
       /// </summary>
       /// <param name="key"></param>
       /// <param name="command"></param>
       public void Add (string key , string command)
       {
           // An existing key keeps its first command; UpdateValue is the way to change it.
           if (this.Commands.ContainsKey(key))
           {
               return;
           }

           lock (mLockRoot)
           {
               this.Commands.TryAdd(key, command);
           }
       }

       /// <summary>
       /// 获取某个设备的抓拍命令
       /// </summary>
       /// <param name="key"></param>
       /// <returns></returns>
       public string GetValue(string key)
       {
           // A missing key yields null, the same result as a key whose stored command is null.
           if (!this.Commands.ContainsKey(key))
           {
               return null;
           }

           string command;         
           lock (mLockRoot)
           {
               this.Commands.TryGetValue(key, out command);
           }
           return command;
       }

       public void UpdateValue(string key, string command)
       {
           // UpdateValue never inserts: an unknown key is dropped, so Add must come first.
           if (!this.Commands.ContainsKey(key))
           {
               return;
           }

           lock (mLockRoot)
           {     
               this.Commands[key] = command;
           }
       }

       /// <summary>
       /// 从设备集合中移除该设备
       /// </summary>
       /// <param name="key"></param>
       public void RemoveDevice(string key)
       {
           if (!this.Commands.ContainsKey(key))
           {
               return;
           }
          
           string command;  
           lock (mLockRoot)
           {
               this.Commands.TryRemove(key, out command);
           }
       }

       
       public bool Contains(string key)
       {
           return this.Commands.ContainsKey(key);
       }
    }
}
