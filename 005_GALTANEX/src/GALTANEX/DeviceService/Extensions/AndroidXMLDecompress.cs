/*
 * Converts Android binary XML, as stored in an APK manifest, into indented plain XML text.
 * DecompressXML reads header counts to find the string index table at byte 36 and the string data
 * after it, then skips to the first start-tag chunk. From there it walks start and end tag chunks,
 * resolving tag and attribute names through compXMLString and compXMLStringAt. LEW reads every
 * 32-bit little-endian field. Walking stops at the end-document chunk or at any other chunk type,
 * so text nodes are never emitted.
 */
using System;
using System.Linq;
using System.Text;

namespace GALTANEX.DeviceService.Extensions
{
    public class AndroidXmlDecompress
    {
        public static string DecompressXML(byte[] xml)
        {
            StringBuilder resultXml = new StringBuilder();
            // 压缩XML文件头是13625000H+ 文件长度(4B)+ 01 04 01 1C + 字符总数*2+ 01 04 01 1C
            // 读取字符总数
            int numbStrings = LEW(xml, 4 * 4);
            // 字符串索引从文件偏移36字节处开始，总共占numbStrings*4字节
            int sitOff = 0x24;//36
            // 字符串资源偏移 = 偏移 +字符总数*4
            int stOff = sitOff + numbStrings * 4;
            // 扩展XML标志 13080000H
            int xmlTagOff = LEW(xml, 3 * 4);
            // 从扩展XML标志后开始搜索开始标识 00100102H

            // 扩展XML头可能存在非法字符，可以通过寻找开始标记进行略过，不影响数据解析
            for (int i = xmlTagOff; i < xml.Length - 4; i += 4)
            {
                // Searches in 4-byte steps from the header-given offset. If no start tag is found,
                // xmlTagOff keeps that header value.
                if (LEW(xml, i) == 0x00100102)
                {
                    xmlTagOff = i;
                    break;
                }
            }
            int offset = xmlTagOff;
            int depth = 0;
            while (offset < xml.Length)
            {
                // 区块类型
                int tag0 = LEW(xml, offset);
                // 区块大小
                int size0 = LEW(xml, offset + 2 * 4);
                // 第6*4字节存储tag名索引
                int tag6 = LEW(xml, offset + 5 * 4);

                if (tag0 == 0x00100102)	// START_TAG: 成对的开始标签
                {
                    // 第8*4字节存储属性个数
                    int tagStart = LEW(xml, offset + 7 * 4);

                    // The start-tag header is 36 bytes and each attribute adds 20 more, so a tag
                    // with 2 attributes consumes 76 bytes in total.
                    offset += 0x24;
                    // 根据tag6的值定位在字符串资源中的位置
                    String tag0_name = compXMLString(xml, sitOff, stOff, tag6);

                    String attribute = "";
                    // tagStart条目的个数+ 属性的字节数
                    for (int i = 0; i < tagStart; ++i)
                    {
                        LEW(xml, offset);	// attribute namespace
                        int attr_name = LEW(xml, offset + 4);	// attribute name
                        int attr_value = LEW(xml, offset + 2 * 4);	// attribute value or string table index
                        LEW(xml, offset + 3 * 4);	// attribute flags
                        int attr_res = LEW(xml, offset + 4 * 4);	// attribute resourceId

                        offset += 5 * 4;
                        String attr_name_str = compXMLString(xml, sitOff, stOff, attr_name);
                        // A value index of -1 means there is no string value, so the resourceId
                        // word is printed in decimal instead.
                        String attr_value_str = attr_value != -1 ? compXMLString(xml, sitOff, stOff, attr_value) : attr_res.ToString();

                        attribute += " " + attr_name_str + "=\"" + attr_value_str + "\"";
                    }
                    // Each tag is written on its own line, indented by its depth.
                    indent(resultXml, depth, "<" + tag0_name + attribute + ">");
                    depth++;

                }
                else if (tag0 == 0x00100103)	// END_TAG: 成对的结束标签
                {
                    // The depth is decremented before writing, so a closing tag lines up with its
                    // opening tag.
                    depth--;

                    // 跳过结束标签头
                    offset += 6 * 4;
                    // tag6 was read from the same position in the chunk header, so it names the
                    // closing tag as well.
                    String tag00 = compXMLString(xml, sitOff, stOff, tag6);
                    indent(resultXml, depth, "</" + tag00 + ">");

                }
                else if (tag0 == 0x00100101)	// END_DOC_TAG: 结束标识
                {
                    break;
                }
                else
                {
                    break;
                }
            }
            return resultXml.ToString();
        }
        // 四个一字节是小端顺序
        private static String compXMLString(byte[] xml, int sitOff, int stOff, int strInd)
        {
            // 获取资源字符串偏移量
            if (strInd < 0) return null;
            // String index i reads table entry 36 + i*4, and that relative offset is added to
            // stOff. For example, with 10 strings stOff is 76, and index 2 reads the offset word
            // at byte 44.
            int strOff = stOff + LEW(xml, sitOff + strInd * 4);
            return compXMLStringAt(xml, strOff);
        }
        private static void indent(StringBuilder resultXml, int depth, String str)
        {
            // Two spaces per level, capped at 12: depth 3 gives 6 spaces, and depth 8 gives 12.
            resultXml.AppendLine("            ".Substring(0, Math.Min(depth * 2, "            ".Length)) + str);
        }

        private static String compXMLStringAt(byte[] arr, int strOff)
        {
            // The first two bytes give the character count in little-endian order: bytes 03 00
            // mean 3 characters.
            int strLen = arr[strOff + 1] << 8 & 0xff00 | arr[strOff] & 0xff;
            byte[] chars = new byte[strLen];
            for (int ii = 0; ii < strLen; ii++)
            {
                // Keeps only the low byte of each 2-byte character, so the bytes "a\0b\0c\0"
                // become "abc".
                chars[ii] = arr[strOff + 2 + ii * 2];
            }
            return Encoding.ASCII.GetString(chars);
        }
        /// <summary>
        /// 四个字节转成int
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="off"></param>
        /// <returns></returns>
        private static int LEW(byte[] arr, int off)
        {
            // Little-endian: bytes 02 01 10 00 give 0x00100102. Reading past the end of the array
            // throws IndexOutOfRangeException.
            return arr[off + 3] << 24 & unchecked((int)0xff000000) | arr[off + 2] << 16 & 0xff0000 | arr[off + 1] << 8 & 0xff00 | arr[off] & 0xFF;
        }
    }
}
