/*
 * Builds a two-level lookup in memory. ResourceDictionary indexes ParamString entries by id, and
 * each ParamString indexes its ParamStringItem values by id. Both levels create their dictionary
 * only on the first Add, so Contains and GetValue return false and null on an empty instance
 * instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GALTANEX.DeviceService.Configs;

namespace GALTANEX.DeviceService.Configs
{
    public class ResourceDictionary
    {
        private Dictionary<string, ParamString> _dict;
        /// <summary>
        /// Keeps the first entry for an id and silently drops later ones: after adding two entries
        /// with id "a", GetValue("a") returns the first. A null id makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public void Add(ParamString paramString)
        {
            if (this._dict == null)
            {
                this._dict = new Dictionary<string, ParamString>();
            };

            if (!this._dict.ContainsKey(paramString.id))
                this._dict.Add(paramString.id, paramString);

        }

        /// <summary>
        /// Returns null both for an unknown key and before any Add has run, so callers cannot tell
        /// those two cases apart.
        /// </summary>
        public ParamString GetValue(string key)
        {
            if (this.Contains(key))
                return _dict[key];
            else
                return null;
        }

        public bool Contains(string key)
        {
            return this._dict != null && this._dict.ContainsKey(key);
        }


    }

    [Serializable]
    public class ParamString
    {
        public string id;
        private string _name;
        private Dictionary<string, ParamStringItem> _items;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        private Dictionary<string, ParamStringItem> items
        {
            get { return _items; }
            set { _items = value; }
        }
        /// <summary>
        /// Applies the same first-wins rule as ResourceDictionary.Add, separately within each
        /// ParamString.
        /// </summary>
        public void Add(ParamStringItem paramStringItem)
        {
            if (this._items == null)
            {
                this._items = new Dictionary<string, ParamStringItem>();
            };

            if (!this._items.ContainsKey(paramStringItem.id))
                this._items.Add(paramStringItem.id, paramStringItem);

        }

        public ParamStringItem GetValue(string key)
        {
            if (this.Contains(key))
                return _items[key];
            else
                return null;
        }

        public bool Contains(string key)
        {
            return this._items != null && this._items.ContainsKey(key);
        }





    }


    public class ParamStringItem
    {
        public string id;
        private string _value;
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }


    }
}
