/*
 * Keeps at most one window open per key. Register maps a key to a Window type in a Hashtable. Show
 * closes the window already running under that key and creates a new instance of the registered
 * type. It then sets the new window's DataContext, title and Tag ("edit" or "detail"), shows it,
 * and records it in a ConcurrentDictionary. Show does nothing for a key that was never registered.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Windows;

namespace JALREVAN.Plug.PushAPN.UI
{
    /// <summary>
    /// Window 帮助程序 满足一个唯一性打开窗口的功能
    /// 打开窗口时会先关闭同一KEY下已打开的窗口
    /// 再打开新的窗口
    /// </summary>
    public static class WindowHelper
    {


        /// <summary>
        /// 注册window
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">需要注册的KEY</param>
        public static void Register<T>(string key)
        {
            // Registering an existing key again keeps the first type; without this check
            // Hashtable.Add would throw on the duplicate key.
            if (!_registerWindow.Contains(key))
            {
                _registerWindow.Add(key, typeof(T));
            }
        }
        /// <summary>
        /// 移除已注册的类型
        /// </summary>
        /// <param name="key"></param>
        public static void Remove(string key)
        {
            // This only drops the type mapping; a window already running under the key stays open
            // and recorded.
            if (_registerWindow.Contains(key))
            {
                _registerWindow.Remove(key);
            }
        }

        public static void Show(string key, object vm,string title,bool isEdit)
        {
            if (_registerWindow.Contains(key))
            {
                CloseOther(key);
                // The registered type must derive from Window and have a public parameterless
                // constructor, otherwise creation or the cast throws.
                Window w = (Window)System.Activator.CreateInstance((Type)_registerWindow[key]);
                w.DataContext = vm;
                w.Activate();
                w.Title = title;
                w.Tag = isEdit ? "edit" : "detail";
                w.Show();
                // CloseOther has just removed any earlier entry for this key. The new entry stays
                // until the next Show for the same key closes and replaces it.
                _RunningWindow.TryAdd(key, w);
            }
        }

        private static void CloseOther(string key)
        {
            if (_RunningWindow.ContainsKey(key))
            {
                Window win;
                _RunningWindow.TryRemove(key, out win);
                win?.Close();
            }
        }
        private static ConcurrentDictionary<string, Window> _RunningWindow = new ConcurrentDictionary<string, Window>();
        private static Hashtable _registerWindow = new Hashtable();

    }
}
