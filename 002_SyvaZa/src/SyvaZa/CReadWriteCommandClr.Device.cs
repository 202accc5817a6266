// The command member whose native core is lost: here it reaches the simulated recorder
// (stubs/RecorderSimulator).
using System;
using RecorderSimulator;

namespace SyvaZa
{
    public partial class CReadWriteCommandClr
    {
        /// <summary>
        /// Sends a command to the recorder with that serial number (sndata: its ANSI bytes, up to
        /// the first zero) and copies its reply into returndata.
        /// </summary>
        /// <param name="paramDatas">The payload; its first bufferSize bytes are sent.</param>
        /// <param name="timeout">Milliseconds to wait for the reply, 0 for the default; the
        /// simulated recorder answers at once.</param>
        /// <param name="returnLen">The number of reply bytes copied (at most returndata's length).</param>
        /// <returns>0 when the recorder accepted the command, -1 when no recorder with that serial
        /// number answers (unplugged, in disk mode or off), 4 when a password or security code did
        /// not match, 5 when the recorder cannot carry it out (file data before any file).</returns>
        public int WriteAndRead(sbyte[] sndata, int opcode, sbyte[] paramDatas, sbyte[] returndata, int bufferSize, int timeout, ref int returnLen)
        {
            returnLen = 0;
            int snLength = Array.IndexOf(sndata, (sbyte)0);
            string sn = System.Text.Encoding.Default.GetString((byte[])(Array)sndata, 0, snLength < 0 ? sndata.Length : snLength);
            Recorder recorder = Recorders.FindDevice(sn);
            if (recorder == null)
            {
                return Recorder.NotPresent;
            }
            byte[] payload = new byte[paramDatas == null ? 0 : Math.Max(0, Math.Min(bufferSize, paramDatas.Length))];
            Buffer.BlockCopy(paramDatas ?? new sbyte[0], 0, payload, 0, payload.Length);
            byte[] reply;
            int status = recorder.Execute(opcode, payload, out reply);
            if (returndata != null)
            {
                returnLen = Math.Min(reply.Length, returndata.Length);
                Buffer.BlockCopy(reply, 0, returndata, 0, returnLen);
            }
            return status;
        }
    }
}
