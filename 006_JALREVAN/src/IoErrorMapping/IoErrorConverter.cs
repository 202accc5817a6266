/*
 * Wraps an IOException in a FileOperationException for a device context. If the message contains
 * "IO exception:", the code is parsed from it; otherwise the code is -1.
 */
using System;
using System.IO;
using System.Linq;

namespace IoErrorMapping
{
    class IoErrorConverter
    {
        public static FileOperations.FileOperationException ConvertIoException(FileOperations.DeviceContext e, IOException ioException)
        {
            Int32 ioErrorCode = -1;
            if(ioException.Message.Contains("IO exception:"))
            {
                string[] ioErrorCodeStr = ioException.Message.Split(new char[] { ':' });
                if (ioErrorCodeStr.Length == 2 && !string.IsNullOrEmpty(ioErrorCodeStr[1]))
                {
                    // A code is parsed only when the message holds exactly one colon. For example,
                    // "IO exception: 5" splits into two parts and parses to 5. A non-numeric tail
                    // makes Int32.Parse throw a FormatException.
                    ioErrorCode = Int32.Parse(ioErrorCodeStr[1]);
                }
            }
            return new FileOperations.FileOperationException(e,ioErrorCode, ioException.Message); 

        }
    }
}
