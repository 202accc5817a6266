/*
 * Adds a WriteAndRead overload that passes 0 for the extra argument, plus a static per-opcode
 * send-length lookup.
 */
namespace SyvaZa
{
    public partial class CReadWriteCommandClr
    {
        public int WriteAndRead(sbyte[] sndata, int opcode, sbyte[] paramDatas, sbyte[] returndata, int bufferSize, ref int returnLen)
        {
            return WriteAndRead(sndata, opcode, paramDatas, returndata, bufferSize, 0, ref returnLen);
        }

        public static short GetSendMsgLenByOpCode(int opcode)
        {
            return Module1.GetOperatorMsgBufferLength(opcode);
        }
    }
}
