using System;
using System.ComponentModel.Composition;

namespace SolvaLia.PlugFrame
{
    /// <summary>
    /// 插件启动接口
    /// </summary>
    public interface IPlugStarter
    {
        /// <summary>
        /// 插件名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 插件唯一Key
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Exporters are gathered into PlugCollector.StarterPlugs; the collector itself never calls
        /// Start or Stop, nor sorts by Index.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// 启动
        /// </summary>
        void Start();

        void Stop();

        /// <summary>
        /// 插件状态
        /// </summary>
        StarterStatus Status { get; }

        bool IsExistsIfFail { get; }

        bool IsExistsIfRun { get; }

        bool IsNoLoadIfRun { get;  }

        /// <summary>
        /// 插件状态改变事件
        /// </summary>
        event EventHandler<StarterEventArgs> OnStatusChanged;
    }
}
