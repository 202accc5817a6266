/*
 * Converts between model-number descriptions, in-memory Templates, stored CommonTemplates and
 * device serialization objects. ToTemplate builds a Template in three steps: it turns the basic
 * params into a flat list, turns each row block into a OneDimensionalParamItem, and swaps each
 * block's row items for value-filled clones of matching flat entries. FillTemplateValues and
 * ApplyPublicTemplate overwrite template values from a stored CommonTemplate or a public template
 * config. ToCommonTemplate writes the values back. Plain params are addressed as block 0, row -1,
 * and row items by their block id and row number.
 */
using System.Collections.Generic;
using System.Linq;
using GALTANEX.DeviceService.Configs;
using GALTANEX.DeviceService.Model;
using JALREVAN.Config.TemplateConfig;

namespace TemplateMapping
{
    internal static class ModelMapper
    {
        /// <summary>
        /// Returns null for a null model. Blocks are appended to t.Params first and plain params
        /// after them, so a template's param order is always blocks then basic params.
        /// </summary>
        internal static Template ToTemplate(this ModelNumberParamsModel m, string version)
        {
            if (m == null)
            {
                return null;
            }

            Template t = new Template();
            t.ConfigurationVersion = version;
            t.ModelNumber = m.ModelNumber;
            // Holds every basic param, including those that also appear in row blocks. Entries
            // claimed by a block get their ParamType changed while the blocks are resolved, and
            // the filter below drops them.
            List<ParamBase> pis = new List<ParamBase>();

            if (m.BasicParamDatas != null && m.BasicParamDatas.Count > 0)
            {
                m.BasicParamDatas.ForEach(param =>
                {
                    if (param == null)
                    {
                        return;
                    }

                    ParamItem v = ParamItemFactory.CreateParam(param);
                    pis.Add(v);

                });
            }

            if (m.RowParamDatas != null && m.RowParamDatas.Count > 0)
            {
                m.RowParamDatas.ForEach(rowParam =>
                {
                    if (rowParam == null)
                    {
                        return;
                    }
                    OneDimensionalParamItem oneDItem = rowParam.ToOneDimensionalItem();

                    if (oneDItem == null)
                    {
                        return;
                    }
                    // The block is kept even when it has no rows or there are no basic params to
                    // resolve its items against; in those cases its row items stay as plain
                    // RowParamItems from ToRowParamItem.
                    t.Params.Add(oneDItem);

                    if (oneDItem.RowParams == null || oneDItem.RowParams.Count == 0)
                    {
                        return;
                    }

                    if (pis == null || pis.Count == 0)
                    {
                        return;
                    }

                    oneDItem.RowParams.ForEach(r =>
                    {
                        GetRowsParamItems(r, pis);
                    });


                });
            }


            // Drops the basic entries that GetRowsParamItems re-marked as OneDimensionalParam, so
            // a param used inside a block is not listed again as a standalone param.
            var vs = from c in pis where c.ParamType != ParamType.OneDimensionalParam select c;

            foreach (var v in vs)
            {
                t.Params.Add(v);
            }

            return t;
        }

        /// <summary>
        /// Assumes a non-null RowParamData; ToTemplate skips nulls before calling. The CN alias
        /// doubles as ParamName, and MinCount is fixed at 1 whatever the source says.
        /// </summary>
        internal static OneDimensionalParamItem ToOneDimensionalItem(this RowParamData c)
        {
            OneDimensionalParamItem oneD = new OneDimensionalParamItem();
            oneD.ParamId = c.BlockID;
            oneD.MaxCount = c.MaxCount;
            oneD.ParamNameCN = c.AliasCn;
            oneD.ParamNameEN = c.AliasEn;
            oneD.ParamName = c.AliasCn;
            oneD.MinCount = 1;
            oneD.ParamType = ParamType.OneDimensionalParam;
            if (c.Rows == null || c.Rows.Count == 0)
            {
                return oneD;
            }

            c.Rows.ForEach(row =>
            {
                if (row == null)
                {
                    return;
                }
                RowParam rParam = row.ToRowParam();

                oneD.RowParams.Add(rParam);
            });
            return oneD;
        }

        /// <summary>
        /// RowIndex is copied unchanged into RowNo. Later code subtracts 1 from it, which treats
        /// row numbers as starting at 1.
        /// </summary>
        internal static RowParam ToRowParam(this RowModel row)
        {
            RowParam rParam = new RowParam();
            rParam.RowNo = row.RowIndex;
            if (row.ColumnParams == null || row.ColumnParams.Count == 0)
            {
                return rParam;
            }

            row.ColumnParams.ForEach(cparam =>
            {
                if (cparam == null)
                {
                    return;
                }
                RowParamItem v = cparam.ToRowParamItem();
                rParam.AddParamItem(v);

            });
            return rParam;
        }

        internal static RowParamItem ToRowParamItem(this RowParamModel c)
        {
            RowParamItem it = new RowParamItem()
            {
                ParamId = c.Id,
                ParamName = c.Name_cn,
                ParamNameCN = c.Name_cn,
                ParamNameEN = c.Name_en,
                RAMValue = c.Value,
                DataLength = c.Len
            };
            return it;
        }

        /// <summary>
        /// Replaces each row item, in order, with a clone of the flat entry that has the same
        /// ParamId. The clone takes the row's RAM value, and its serial number is the row number
        /// minus one.
        /// </summary>
        private static void GetRowsParamItems(this RowParam r, IList<ParamBase> pis)
        {
            RowParamItem v = null;
            for (int i = 0; i < r.RowParamItem.Count; i++)
            {
                v = pis.FirstOrDefault(p => p.ParamId == r.RowParamItem[i].ParamId) as RowParamItem;

                // A missing match, or a match that is not a RowParamItem, ends processing of the
                // whole row. Items after that point keep their unresolved originals.
                if (v == null)
                {
                    return;
                }
                // This marks the shared original in the flat list, not the clone, and that is how
                // ToTemplate's filter learns to exclude it. The clone copies the new type because
                // the change happens before Clone.
                v.ParamType = ParamType.OneDimensionalParam;
                v = v.Clone() as RowParamItem;
                v.SetValue(r.RowParamItem[i].RAMValue);
                // For example, row 3 gives SeriaNumber 2.
                v.SeriaNumber = r.RowNo - 1;
                r.RowParamItem[i] = v;
            }
        }

        /// <summary>
        /// When an existing item is passed, the same instance is overwritten and returned.
        /// Otherwise a new ParamItem is created. EncodingType starts as ASCII and is changed only
        /// for Unicode strings.
        /// </summary>
        internal static ParamItem ToParamItem(this BasicParam c, ParamItem v = null)
        {

            if (v == null)
            {
                v = new ParamItem();
            }

            v.ParamId = c.Id;
            v.ParamNameCN = c.AliasCn;
            v.ParamNameEN = c.AliasEn;
            v.ParamName = c.AliasCn;
            v.DataLength = c.Len;
            v.RAMValue = c.DefaultValueCn;
            v.ParamType = ParamType.BaseParam;
            v.EncodingType = EncodingType.ASCII;



            if (c.RangeCns != null && c.RangeCns.Count > 0)
            {
                // The CN ranges seed RangeValues. Each accepted entry is parsed a second time for
                // the Add, so the stored object is a fresh instance with the same contents.
                c.RangeCns.ForEach(param =>
                {
                    if (param == null)
                    {
                        return;
                    }
                    RangeValue rangeValue = param.ToRangeValue(0);

                    if (rangeValue == null)
                    {
                        return;
                    }

                    v.RangeValues.Add(param.ToRangeValue(0));

                });
            }

            if (c.RangeEns != null && c.RangeEns.Count > 0)
            {
                // EN ranges never add entries. Each one only enriches the CN entry whose RAMValue
                // equals its own RAM text. EN entries with no CN counterpart are discarded, and if
                // no CN ranges exist, all of them are.
                c.RangeEns.ForEach(param =>
                {
                    if (param == null)
                    {
                        return;
                    }
                    RangeValue rangeValue = param.ToRangeValue(1);

                    if (rangeValue == null)
                    {
                        return;
                    }
                    if (v.RangeValues == null || v.RangeValues.Count == 0)
                    {
                        return;
                    }

                    // Matching uses the RAM part, so "RAM:1,UI:On" in CN and "RAM:1,UI:Open" in EN
                    // merge into one entry with UIValue "On" and UIValueEN "Open".
                    RangeValue r = v.RangeValues.FirstOrDefault(p => p.RAMValue.Equals(rangeValue.RAMValueEN));
                    if (r == null)
                    {
                        return;
                    }
                    r.RAMValueEN = rangeValue.RAMValueEN;

                    r.UIValueEN = rangeValue.UIValueEN;

                });
            }

            // Unit type 3 maps to Int, 8 to ASCIIString and 9 to UnicodeString with Unicode
            // encoding. Any other code also falls back to Int with ASCII encoding.
            switch (c.DataUnitType)
            {

                case 3:
                    v.ValueType = ValueType.Int;
                    break;
                case 8:
                    v.ValueType = ValueType.ASCIIString;
                    break;
                case 9:
                    v.ValueType = ValueType.UnicodeString;
                    v.EncodingType = EncodingType.Unicode;
                    break;

                default:
                    v.ValueType = ValueType.Int;
                    break;
            }

            // The default value is applied last, after the value type and encoding have been
            // decided.
            v.SetValue(c.DefaultValueCn);
            return v;
        }

        /// <summary>
        /// 获取Rangevalue时的规则
        /// rangeValue 字符串格式为 RAM:{0},UI:{1}，默认是cn的，如果ens有对应值，将对应的值取出
        /// </summary>
        /// <param name="m"></param>
        /// <param name="index">如果index 为0 中文，1 英文</param>
        /// <returns></returns>
        internal static RangeValue ToRangeValue(this ParamRangeModel m, int index)
        {
            // Null or empty range text, or text not in the RAM/UI form, yields null. Callers skip
            // such entries.
            if (string.IsNullOrEmpty(m.RangeValue))
            {
                return null;
            }


            RangeValue p = new RangeValue();
            // Both groups are greedy, so "RAM:a,b,UI:c" gives a RAM part of "a,b". With several
            // ",UI:" markers, the split happens at the last one.
            string pattern = @"^RAM:(.+),UI:(.+)$";
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
            System.Text.RegularExpressions.Match match = regex.Match(m.RangeValue);



            if (match == null || !match.Success)
            {
                return null;
            }



            // Index 0 fills the neutral and CN fields. Any other index fills only the EN fields,
            // which ToParamItem then copies onto the matching CN entry.
            if (index == 0)
            {
                p.RAMValue = match.Groups[1].Value;
                p.UIValue = match.Groups[2].Value;
                p.RAMValueCN = match.Groups[1].Value;
                p.UIValueCN = match.Groups[2].Value;
            }
            else
            {
                p.RAMValueEN = match.Groups[1].Value;
                p.UIValueEN = match.Groups[2].Value;
            }

            return p;
        }

        /// <summary>
        /// Mutates and returns the given template. It returns null instead of the template when the
        /// template is null or has no params.
        /// </summary>
        internal static Template FillTemplateValues(this CommonTemplate ct, Template t)
        {

            if (t == null)
            {
                return null;
            }

            if (t.Params == null || t.Params.Count == 0)
            {
                return null;
            }

            t.Params.ForEach(param =>
            {
                if (param.ParamType == ParamType.BaseParam)
                {
                    // Plain params are read from block 0, row -1. If nothing is stored, the value
                    // set when the template was built is kept.
                    DBParam dBParam = ct.GetParamStoreValue(param.ParamId, 0, -1);
                    if (dBParam == null)
                    {
                        return;
                    }

                    ParamItem item = param as ParamItem;
                    item.SetValue(dBParam.Value);

                }
                else // 数据库中找不到列表对应的IParam则设置为空
                {
                    // Non-base params that are not OneDimensionalParamItems are skipped. A block
                    // row item with no stored value is cleared to an empty string, unlike plain
                    // params, which keep their defaults.
                    var oneD = param as OneDimensionalParamItem;

                    if (oneD == null || oneD.RowParams == null || oneD.RowParams.Count == 0)
                    {
                        return;
                    }

                    oneD.RowParams.ForEach(c =>
                    {
                        if (c.RowParamItem == null || c.RowParamItem.Count == 0)
                        {
                            return;
                        }
                        c.RowParamItem.ForEach(r =>
                        {
                            DBParam p = ct.GetParamStoreValue(r.ParamId, oneD.ParamId, c.RowNo);

                            if (p == null)
                            {
                                r.SetValue("");
                                return;
                            }
                            r.SetValue(p.Value);


                        });
                    });
                }

            });


            return t;
        }

        /// <summary>
        /// Maps each template param through CPSParamMappings to an id in the public config, whose
        /// ParamId strings are parsed as integers. Params that cannot be mapped or found are
        /// removed from the template.
        /// </summary>
        internal static Template ApplyPublicTemplate(this PublicTemplateConfig ptc, Template t)
        {
            if (t == null)
            {
                return null;
            }
            if (t.Params == null || t.Params.Count == 0)
            {
                return null;
            }
            // Removal is deferred until after the ForEach, because changing a List while
            // List.ForEach runs over it throws InvalidOperationException.
            List<int> deleteParamIds = new List<int>();
            t.Params.ForEach(param =>
            {
                if (param.ParamType == ParamType.BaseParam)
                {
                    var mp = CPSParamMappings.ParamMappings.FirstOrDefault(c => c.CPSParamId == param.ParamId);

                    if (mp == null)
                    {
                        deleteParamIds.Add(param.ParamId);
                        return;
                    }
                    var v = ptc.Params.FirstOrDefault(c => int.Parse(c.ParamId) == mp.ParamIdV1_0);

                    if (v == null)
                    {
                        deleteParamIds.Add(param.ParamId);
                        return;
                    }

                    ParamItem item = param as ParamItem;
                    item.SetValue(v.ParamValue);

                }
                else // 数据库中还没有维护好的就清空
                {
                    // Params that are neither base params nor blocks are left untouched and kept.
                    var oneD = param as OneDimensionalParamItem;

                    if (oneD == null)
                    {
                        return;
                    }

                    if (oneD.RowParams == null || oneD.RowParams.Count == 0)
                    {
                        deleteParamIds.Add(oneD.ParamId);
                        return;
                    }

                    // Only the block's presence in the mapping table is checked here. The row
                    // items are then resolved through their own per-param mappings.
                    var mpV0 = CPSParamMappings.ParamMappings.FirstOrDefault(c => c.CPSBlockId == oneD.ParamId);
                    if (mpV0 == null)
                    {
                        deleteParamIds.Add(oneD.ParamId);
                        return;
                    }

                    oneD.RowParams.ForEach(c =>
                    {
                        if (c.RowParamItem == null || c.RowParamItem.Count == 0)
                        {
                            return;
                        }
                        c.RowParamItem.ForEach(r =>
                        {
                            var mp = CPSParamMappings.ParamMappings.FirstOrDefault(m => m.CPSParamId == r.ParamId);
                            if (mp == null)
                            {
                                r.SetValue("");
                                return;
                            }
                            // ParamIdV1_0s holds one config id per row and is indexed from zero.
                            // Row 1 uses element 0 and row 2 uses element 1.
                            var v = ptc.Params.FirstOrDefault(p => int.Parse(p.ParamId) == mp.ParamIdV1_0s[c.RowNo - 1]);
                            if (v == null)
                            {
                                r.SetValue("");
                                return;
                            }
                            r.SetValue(v.ParamValue);
                        });
                    });
                }
            });
            // Each queued id removes only the first param with that id.
            foreach (var deleteParamId in deleteParamIds)
            {
                var p = t.Params.FirstOrDefault(c => c.ParamId == deleteParamId);
                if (p != null)
                {
                    t.Params.Remove(p);
                }
            }


            return t;
        }

        /// <summary>
        /// Writes into the CommonTemplate passed in and returns that same instance. For a null or
        /// empty template it returns null, and ct is not written.
        /// </summary>
        internal static CommonTemplate ToCommonTemplate(this Template t, CommonTemplate ct)
        {

            if (t == null)
            {
                return null;
            }

            if (t.Params == null || t.Params.Count == 0)
            {
                return null;
            }

            t.Params.ForEach(param =>
            {
                if (param.ParamType == ParamType.BaseParam)
                {
                    DBParam dBParam = new DBParam()
                    {
                        Id = param.ParamId,
                        NameCN = param.ParamNameCN,
                        NameEN = param.ParamNameEN
                    };
                    ParamItem item = param as ParamItem;
                    dBParam.Value = item.RAMValue;
                    // Plain params are stored under block 0, row -1, the same address
                    // FillTemplateValues reads from, so a value written here is read back there.
                    ct.SetParamStoreValue(dBParam, 0, -1);

                }
                else
                {
                    var oneD = param as OneDimensionalParamItem;

                    if (oneD == null || oneD.RowParams == null || oneD.RowParams.Count == 0)
                    {
                        return;
                    }

                    oneD.RowParams.ForEach(c =>
                    {
                        if (c.RowParamItem == null || c.RowParamItem.Count == 0)
                        {
                            return;
                        }

                        // A row whose items all have null or empty RAM values is removed from
                        // storage rather than saved as blanks. Once any item has a value, every
                        // item in the row is written, including empty ones.
                        RowParamItem filledItem = c.RowParamItem.FirstOrDefault(r => !string.IsNullOrEmpty(r.RAMValue));
                        if (filledItem == null)
                        {
                            ct.RemoveDBListRow(oneD.ParamId, c.RowNo);
                            return;
                        }

                        c.RowParamItem.ForEach(r =>
                        {

                            DBParam dBParam = new DBParam()
                            {
                                Id = r.ParamId,
                                NameCN = r.ParamNameCN,
                                NameEN = r.ParamNameEN
                            };
                            dBParam.Value = r.RAMValue;
                            ct.SetParamStoreValue(dBParam, oneD.ParamId, c.RowNo);

                        });
                    });
                }
            });
            return ct;
        }

        /// <summary>
        /// Each differing param is written as a plain param at block 0, row -1, on top of whatever
        /// the CommonTemplate already holds. Nothing is written to block rows.
        /// </summary>
        internal static CommonTemplate ApplyDifferentTemplate(this CommonTemplate ct, DifferentTemplate diffTemplate)
        {
            if (diffTemplate == null || diffTemplate.DBParams == null || diffTemplate.DBParams.Count == 0)
            {
                return ct;
            }

            foreach (DBParam p in diffTemplate.DBParams)
            {
                ct.SetParamStoreValue(p, 0, -1);
            }

            return ct;
        }

        internal static Device ToDevice(this DeviceSerialization s)
        {
            return new Device(s);
        }

        /// <summary>
        /// Makes a new DeviceSerialization and copies each listed Device property into it, one
        /// field at a time.
        /// </summary>
        internal static DeviceSerialization ToSerialization(this Device p_Device)
        {
            DeviceSerialization r_DeviceSerializable = new DeviceSerialization();

            r_DeviceSerializable.Guid = p_Device.Guid;
            r_DeviceSerializable.IdCode = p_Device.IdCode;
            r_DeviceSerializable.ProductId = p_Device.ProductId;
            r_DeviceSerializable.SN = p_Device.SN;
            r_DeviceSerializable.ModelName = p_Device.ModelName;
            r_DeviceSerializable.ModelNumber = p_Device.ModelNumber;
            r_DeviceSerializable.VirtualModelNumber = p_Device.VirtualModelNumber;
            r_DeviceSerializable.ConfigurationVersion = p_Device.ConfigurationVersion;
            r_DeviceSerializable.HostVersion = p_Device.HostVersion;
            r_DeviceSerializable.CSRVersion = p_Device.CSRVersion;
            r_DeviceSerializable.DeviceAlias = p_Device.DeviceAlias;
            r_DeviceSerializable.SeqNum = p_Device.SeqNum;
            r_DeviceSerializable.HubIndex = p_Device.HubIndex;
            r_DeviceSerializable.PortIndex = p_Device.PortIndex;
            r_DeviceSerializable.DiskDrive = p_Device.DiskDrive;
            r_DeviceSerializable.DiskVolume = p_Device.DiskVolume;
            r_DeviceSerializable.VolumeLabel = p_Device.VolumeLabel;
            r_DeviceSerializable.OldVolumeLabel = p_Device.OldVolumeLabel;
            r_DeviceSerializable.UserName = p_Device.UserName;
            r_DeviceSerializable.UserId = p_Device.UserId;
            r_DeviceSerializable.UnitName = p_Device.UnitName;
            r_DeviceSerializable.UnitId = p_Device.UnitId;

            return r_DeviceSerializable;
        }
    }
}
