/*
 * Keeps one process-wide dictionary of serial port objects keyed by their PortName, reached
 * through the lazily created Instance. Ports are registered with Add and fetched with GetValue.
 * Close shuts a port but keeps its entry, Remove closes it and then drops it, and CloseAll applies
 * Remove to every key. RemoveColsed drops only entries that already report closed, without closing
 * anything. Each close or remove path catches and logs its own exceptions instead of passing them
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppLogger;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 设备信息集合
    /// </summary>
    public class SerialPortCollection
    {                    
        private static SerialPortCollection mInstance;

        public static SerialPortCollection Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new SerialPortCollection();
                }
                return mInstance;
            }
        }

        private SerialPortCollection()
        {
            this.SerialPorts = new Dictionary<string, SerialPortClassBase>();
        }

        private Dictionary<string, SerialPortClassBase> mSerialPorts;

        /// <summary>
        /// 设备列表
        /// </summary>
        public Dictionary<string, SerialPortClassBase> SerialPorts
        {
            get { return mSerialPorts; }
            set { mSerialPorts = value; }
        }

        /// <summary>
        /// 添加一个串口
        /// </summary>
        /// <param name="serialPort"></param>
        public void Add(SerialPortClassBase serialPort)
        {
            // A port name already present keeps its original object, and the new one is ignored,
            // neither opened nor closed; a null serialPort throws when its PortName is read.
            if (this.SerialPorts.ContainsKey(serialPort.PortName))
            {
                return;
            }
            this.SerialPorts.Add(serialPort.PortName, serialPort);
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public SerialPortClassBase GetValue(string key)
        {
            if (this.SerialPorts.ContainsKey(key))
            {
                return this.SerialPorts[key];
            }
            // Missing names yield null, so callers must check before use.
            return null;
        }
        
        /// <summary>
        /// 关闭所有的串口
        /// </summary>
        public void CloseAll()
        {
            // Keys are copied to a list first because Remove edits the dictionary, which cannot
            // change while its own key collection is being enumerated.
            List<string> listTemp = SerialPorts.Keys.ToList<string>();
            foreach (string portName in listTemp)
            {             
                try
                {
                    this.Remove(portName);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("remove port {0} failed,  error mesage: {1}", portName, ex.ToString()));
                }
            }
        }

        /// <summary>
        /// 关闭指定的串口
        /// </summary>
        /// <param name="portName"></param>
        public void Close(string portName)
        {
            try
            {
                if (this.SerialPorts.ContainsKey(portName))
                {
                    SerialPortClassBase serialPort = this.SerialPorts[portName];
                    // Only ports still open are closed; the entry stays registered either way.
                    if (serialPort != null && serialPort.IsOpen())
                    {
                        serialPort.Close();
                    }
                }                
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("remove port {0} failed,  error mesage: {1}", portName, ex.ToString()));
            }
        }

        /// <summary>
        /// 移除指定的串口
        /// </summary>
        /// <param name="portName"></param>
        public void Remove(string portName)
        {
            try
            {
                // Close runs first so the port is shut before the object leaves the collection; a
                // name not present makes both steps a no-op.
                Close(portName);                
                if (this.SerialPorts.ContainsKey(portName))
                {                   
                    this.SerialPorts.Remove(portName);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("remove port {0} failed,  error mesage: {1}", portName, ex.ToString()));
            }
        }

        /// <summary>
        /// 移除已经关闭了的设备
        /// </summary>
        public void RemoveColsed()
        {
            try
            {
                // Names are gathered in a first pass and removed in a second, since removing
                // entries while enumerating Values would throw; any exception is logged and the
                // remaining entries stay.
                List<string> listTemp = new List<string>();
                foreach (SerialPortClassBase serialPort in this.SerialPorts.Values)
                {
                    if (!serialPort.IsOpen())
                    {
                        listTemp.Add(serialPort.PortName);
                    }
                }

                foreach (string portName in listTemp)
                {
                    if (this.SerialPorts.ContainsKey(portName))
                    {
                        this.SerialPorts.Remove(portName);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("{0} - {1}  error message:{2}",
                    this.GetType(), MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
        }
    }
}
