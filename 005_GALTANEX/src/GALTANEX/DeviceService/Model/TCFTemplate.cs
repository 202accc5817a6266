/*
 * Defines two template models: CommonTemplate holds a list of ParamStore objects, and
 * DifferentTemplate holds one flat DBParam list. CommonTemplate reads, writes and removes
 * parameter values by parameter Id, using blockId and rowIndex to choose where to look. A rowIndex
 * of -1 selects the stores' flat DBParams lists and ignores blockId. Any other rowIndex picks a
 * store whose DBList.DBBlockId equals blockId, then the DBParamCollection entry whose Row equals
 * rowIndex. Set creates missing rows and parameters, Get hands back the stored DBParam object
 * itself, and RemoveDBListRow deletes one row entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALTANEX.DeviceService.Configs;
using System.IO;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 保存配置數據的模板類[每個機型的配置參數都不相同]
    /// </summary>
    [Serializable]
    public class CommonTemplate : DataTemplateBase
    {
        /// <summary>
        /// TCF文件后綴
        /// </summary>
        public static readonly string TCFFileExtension = ".tcf";
        /// <summary>
        /// TPL文件后綴
        /// </summary>
        public static readonly string TPLFileExtension = ".tpl";
        /// <summary>
        /// TCF模板文件或TPL模板文件所在的文件夾路徑
        /// </summary>
        public static readonly string FolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "TCFTemplate");

        /// <summary>
        /// TCF模板的版本說明
        /// </summary>
        public GALTANEX.DeviceService.Configs.TCFReadMe TCFReadMe { get; set; }
        /// <summary>
        /// TCF模板的身份描述
        /// </summary>
        public GALTANEX.DeviceService.Configs.TPHeader TPHeader { get; set; }
        /// <summary>
        /// TCF參數模板的參數存放對象
        /// </summary>
        public IList<ParamStore> ParamStores { get; set; }

        /// <summary>
        /// 初始化 <see cref="CommonTemplate"/> 類的新實例
        /// </summary>
        public CommonTemplate()
            : base()
        {
            // Starts empty, so until stores are added Set does nothing, Get returns null and
            // RemoveDBListRow returns true.
            this.ParamStores = new List<ParamStore>();
        }

        /// <summary>
        /// 通過設置上下文信息來設置參數庫中參數的值，值的類型為object
        /// </summary>
        /// <param name="dbParam">參數對象</param>
        /// <param name="blockId">參數所在BLOCK的ID</param>
        /// <param name="rowIndex">參數如果存在DBList，對應的DBList的某行數據索引</param>
        public void SetParamStoreValue(DBParam dbParam, int blockId, int rowIndex = -1)
        {
            // With no stores there is nowhere to write, and the call silently does nothing.
            if (this.ParamStores == null || this.ParamStores.Count == 0)
            {
                return;
            }
            for (int i = 0; i < this.ParamStores.Count; i++)
            {
                ParamStore ps = this.ParamStores[i];
                // In this branch blockId is not used; every store's flat list is searched in
                // order.
                if (rowIndex == -1)//沒有DBList或DBList是單行
                {
                    if (ps.DBParams == null)
                    {
                        continue;
                    }
                    // The first store whose flat list has this Id wins; later stores holding the
                    // same Id are left unchanged.
                    var param = ps.DBParams.FirstOrDefault(p => p.Id == dbParam.Id);
                    if (param == null)
                    {
                        continue;
                    }
                    // Only Value is copied onto the existing object; the passed dbParam itself is
                    // not stored.
                    param.Value = dbParam.Value;
                    break;
                }
                else  //DBList多行
                {
                    // For a multi-row lookup only a store whose DBList belongs to blockId is used;
                    // it may have no rows left, e.g. after its only row was removed.
                    if (ps.DBList == null || ps.DBList.DBParamCollection == null || ps.DBList.DBBlockId != blockId)
                    {
                        continue;
                    }
                    // Rows are matched by their Row value, not by position, so Row values need not
                    // be contiguous.
                    var listItem = ps.DBList.DBParamCollection.FirstOrDefault(d => d.Row == rowIndex);
                    if (listItem == null)
                    {
                        // A missing row is created on demand; for example, setting row 5 in an
                        // empty DBList adds a single entry with Row = 5.
                        listItem = new DBParamCollection() { Row = rowIndex };
                        ps.DBList.DBParamCollection.Add(listItem);
                    }
                    if (listItem.DBParams == null)
                    {
                        listItem.DBParams = new List<DBParam>();
                    }
                    var param = listItem.DBParams.FirstOrDefault(p => p.Id == dbParam.Id);
                    if (param == null)
                    {
                        // When the Id is new to the row, the caller's own object is added, so
                        // later changes to dbParam also show in the store.
                        listItem.DBParams.Add(dbParam);
                        break;
                    }
                    else
                    {
                        param.Value = dbParam.Value;
                        // Only the first store matching blockId is updated; a second store with
                        // the same DBBlockId is never reached.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 通過設置上下文信息來獲取參數庫中參數的值，值的類型為object
        /// </summary>
        /// <param name="paramId">參數Id</param>
        /// <param name="blockId">參數所在BLOCK的ID</param>
        /// <param name="rowIndex">參數如果存在DBList，對應的DBList的某行數據索引</param>
        /// <returns>返回參數的值及其相關信息</returns>
        public DBParam GetParamStoreValue(int paramId, int blockId, int rowIndex = -1)
        {
            if (this.ParamStores == null || this.ParamStores.Count == 0)
            {
                return null;
            }
            // Stays null when no store has the parameter, and that null is what the caller
            // receives.
            DBParam dbp = null;
            foreach (ParamStore ps in this.ParamStores)
            {
                if (rowIndex == -1)//沒有DBList或DBList是單行
                {
                    if (ps.DBParams == null)
                    {
                        continue;
                    }
                    // Returns the stored object, not a copy, so setting its Value changes the
                    // template directly.
                    dbp = ps.DBParams.FirstOrDefault(p => p.Id == paramId);
                    if (dbp == null)
                    {
                        continue;
                    }
                    break;
                }
                else  //DBList多行
                {
                    // Unlike SetParamStoreValue, this also skips stores whose DBList has no rows
                    // at all.
                    if (ps.DBList == null || ps.DBList.DBParamCollection == null || ps.DBList.DBParamCollection.Count == 0 || ps.DBList.DBBlockId != blockId)
                    {
                        continue;
                    }
                    var super = ps.DBList.DBParamCollection.FirstOrDefault(d => d.Row == rowIndex);
                    if (super == null)
                    {
                        // A missing row ends the search at once with null; later stores with the
                        // same DBBlockId are not checked.
                        return null;
                    }
                    if (super.DBParams == null || super.DBParams.Count == 0)
                    {
                        return null;
                    }
                    dbp = super.DBParams.FirstOrDefault(p => p.Id == paramId);
                    // If the row exists but lacks this Id, the loop goes on to later stores for
                    // the same block.
                    if (dbp != null)
                    {
                        break;
                    }
                }
            }
            return dbp;
        }

        /// <summary>
        /// 移除某個參數集合為DBList中某一行的集合
        /// </summary>
        /// <param name="rowIndex">需要移除集合在DBList中的索引</param>
        /// <returns>返回是成功</returns>
        public bool RemoveDBListRow(int blockId, int rowIndex)
        {
            // The empty-store check comes first, so RemoveDBListRow(b, -1) returns true here
            // rather than false.
            if (this.ParamStores == null || this.ParamStores.Count == 0)
            {
                return true;
            }
            foreach (ParamStore ps in this.ParamStores)
            {
                if (rowIndex == -1)//沒有DBList或DBList是單行
                {
                    // A rowIndex of -1 is rejected as soon as the first store is reached, whatever
                    // that store contains.
                    return false;
                }
                else  //DBList多行
                {
                    if (ps.DBList == null || ps.DBList.DBParamCollection == null || ps.DBList.DBParamCollection.Count == 0 || ps.DBList.DBBlockId != blockId)
                    {
                        continue;
                    }
                    // Remaining rows keep their Row values; removing Row 1 from rows 0, 1 and 2
                    // leaves rows 0 and 2, and a later Get for row 1 returns null.
                    DBParamCollection item = ps.DBList.DBParamCollection.FirstOrDefault(d => d.Row == rowIndex);
                    if (item == null)
                    {
                        // Returns true even though nothing was removed, so true only means the row
                        // is not in this store.
                        return true;
                    }
                    ps.DBList.DBParamCollection.Remove(item);
                    break;
                }
            }
            // Also reached when no store has a DBList for blockId, in which case nothing was
            // removed.
            return true;
        }
    }

    /// <summary>
    /// 保存差異配置數據的模板類
    /// </summary>
    public class DifferentTemplate : DataTemplateBase
    {
        /// <summary>
        /// DCF文件后綴
        /// </summary>
        public static readonly string DCFFileExtension = ".dcf";
        /// <summary>
        /// DTPL文件后綴
        /// </summary>
        public static readonly string DTPLFileExtension = ".dtpl";
        /// <summary>
        /// DCF模板文件或DTPL模板文件所在的文件夾路徑
        /// </summary>
        public static readonly string FolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "DCFTemplate");

        /// <summary>
        /// DCF參數模板參數存放對象
        /// </summary>
        public IList<DBParam> DBParams { get; set; }

        /// <summary>
        /// Starts with an empty DBParams list so parameters can be added at once.
        /// </summary>
        public DifferentTemplate()
            : base()
        {
            this.DBParams = new List<DBParam>();
        }
    }
}
