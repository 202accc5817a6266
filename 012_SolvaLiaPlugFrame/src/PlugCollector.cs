/*
 * Creates one shared collector on first access, which uses MEF to scan a "plug" folder beside the
 * application and fill its lists of menu and starter plug-ins. Loading failures are never thrown.
 * They are stored in Exception, so callers should check it before relying on the lists, which stay
 * empty when loading fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;

namespace SolvaLia.PlugFrame
{
    public class PlugCollector
    {
        private static object _lockObj = new object();

        private static PlugCollector _instance = null;

        /// <summary>
        /// Uses double-checked locking: the outer test skips the lock once the instance exists, and
        /// the inner test stops a second instance when two threads pass the first check together.
        /// </summary>
        public static PlugCollector _Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new PlugCollector();
                        }
                    }
                }
                return _instance;
            }
        }

        [ImportMany(AllowRecomposition = true)]
        private List<IMenuPlug> menuPlugs = new List<IMenuPlug>();

        [ImportMany(AllowRecomposition = true)]
        private List<IPlugStarter> starterPlugs = new List<IPlugStarter>();

        private PlugCollector()
        {
            try
            {
				LoadPlugs();
            }
            catch(Exception e)
            {
                this.Exception = e;
            }
        }

        public Exception Exception { get; private set; }
        private void LoadPlugs()
        {
            string p = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug");
            // A missing folder is reported through Exception rather than thrown, which leaves both
            // lists empty.
            if (!Directory.Exists(p))
            {
                this.Exception = new FileNotFoundException("插件文件夹plug不存在或被删除，请重新安装或与管理员联系！");
                return;
            }
            AggregateCatalog aggregateCatalog = new AggregateCatalog(new DirectoryCatalog(p + @"\"));
            CompositionContainer container = new CompositionContainer(aggregateCatalog);
            // Fills the ImportMany fields on this instance from the exports found in the folder's
            // assemblies.
            container.ComposeParts(this);
        }

        public List<IMenuPlug> MenuPlugs
        {
            get
            {
                return menuPlugs;
            }
        }

        public List<IPlugStarter> StarterPlugs
        {
            get
            {
                return starterPlugs;
            }
        }
    }
}
