using System;

namespace GALTANEX.DeviceSDK.Exceptions
{
    /// <summary>
    /// A failed SDK call; <see cref="ErrorCode"/> is one of <see cref="Models.SDKCodes"/>.
    /// </summary>
    public class APIException : Exception
    {
        public APIException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
