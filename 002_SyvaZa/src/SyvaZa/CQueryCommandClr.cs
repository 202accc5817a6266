/*
 * Wraps a native 8212-byte query command block built for one opcode. GetQuerryResult copies the
 * command's reply into a caller buffer through a temporary zeroed native buffer. The finalizer
 * frees the command block.
 */
using Interop.Native;

namespace SyvaZa
{
    public class CQueryCommandClr
    {
        public unsafe CQueryCommandClr(ushort opcode)
        {
            QueryCommand* memory = (QueryCommand*)Module1.AllocateMemory(8212u);
            try
            {
                m_commad = memory != null ? Module1.ConstructQueryCommand(memory, opcode) : null;
            }
            catch
            {
                Module1.delete(memory);
                throw;
            }
        }

        /// <summary>
        /// Frees the native command block once the object is collected.
        /// </summary>
        unsafe ~CQueryCommandClr()
        {
            Module1.delete(m_commad);
        }

        /// <summary>
        /// Zeroes the buffer first and copies at most resultBuff.Length bytes. For example, with a
        /// 16-byte buffer and a native length of 20, 16 bytes are copied and 16 returned. A zero or
        /// negative native length copies nothing and is returned unchanged.
        /// </summary>
        public unsafe int GetQuerryResult(sbyte[] resultBuff)
        {
            for (int i = 0; i < resultBuff.Length; i++)
            {
                resultBuff[i] = 0;
            }
            sbyte* desPtr = (sbyte*)Module1.AllocateZeroed((uint)resultBuff.Length);

            int copyLength = Module1.GetQueryData(m_commad, desPtr, resultBuff.Length);
            int nLength = copyLength > resultBuff.Length ? resultBuff.Length : copyLength;

            for (int i = 0; i < nLength; i++)
            {
                resultBuff[i] = desPtr[i];
            }

            // 释放内存
            Module1.DestroyObject(desPtr);

            return nLength;
        }

        private unsafe QueryCommand* m_commad;
    }
}
