/*
 * Turns a failed file copy or delete into a status string for reporting. The constructors store
 * the operation kind and a numeric status code, and the private setters mean neither changes
 * afterwards. BuildErrorMessage compares the code with five named constants and picks a
 * TaskExecutedStatusCodes entry. For some codes the choice also depends on whether the operation
 * was Copy. Depending on showErrorCode, it returns either that entry's text alone or a MsgCode
 * serialised to JSON by JsonHelper, which also carries the numeric code.
 */
using System;
using JsonSerialization;

namespace FileOperations
{
    class FileOperationException : System.IO.IOException
    {
        /// <summary>
        /// BuildErrorMessage checks for exact equality with these values, so any other code falls
        /// through to the generic copy or delete IO branch.
        /// </summary>
        private const int ErrorFileNotFound = 2;
        private const int ErrorPathNotFound = 3;
        private const int ErrorAccessDenied = 5;
        private const int ErrorSharingViolation = 32;
        private const int ErrorFileCorrupt = 1392;

        /// <summary>
        /// Tells copy from delete when choosing the status code; any value other than Copy is
        /// treated as delete.
        /// </summary>
        private DeviceContext _actionType;

        /// <summary>
        /// Returns the operation kind given to the constructor; it is compared with
        /// DeviceContext.Copy, and every other value counts as delete.
        /// </summary>
        public DeviceContext GetOperation()
        {
            return _actionType;
        }

        private void SetOperation(DeviceContext value)
        {
            _actionType = value;
        }

        /// <summary>
        /// Holds the constructor's hResult argument as given, kept apart from the base class
        /// HResult; BuildErrorMessage branches on it and writes it out as the errcode text.
        /// </summary>
        private int _ErrorCode;

        public int GetStatusCode()
        {
            return _ErrorCode;
        }

        private void SetStatusCode(int value)
        {
            _ErrorCode = value;
        }

        /// <summary>
        /// The message goes to the IOException base, while the operation and status code are kept
        /// in this class's own fields.
        /// </summary>
        public FileOperationException(DeviceContext actionType, int hResult, string message)
            : base(message)
        {
            SetOperation(actionType);
            SetStatusCode(hResult);
        }

        /// <summary>
        /// Same as the other constructor, but also passes the inner exception to the base class.
        /// </summary>
        public FileOperationException(DeviceContext actionType, int hResult, string message, Exception inner)
            : base(message, inner)
        {
            SetOperation(actionType);
            SetStatusCode(hResult);
        }

        /// <summary>
        /// For file-not-found and path-not-found codes the bare status text is returned and
        /// showErrorCode is ignored; every other branch returns JSON when showErrorCode is true.
        /// </summary>
        public string BuildErrorMessage(bool showErrorCode)
        {
			string  erroCode = string.Empty;
            if (GetStatusCode() == ErrorFileNotFound)
            {
                // The operation kind is not consulted here, so copy and delete failures get the
                // same result.
                erroCode = JALREVAN.StructInfo.TaskExecutedStatusCodes.DataGatheringCheckDeviceConnection.ToString();
            }
            else if (GetStatusCode() == ErrorPathNotFound)
            {
                erroCode = JALREVAN.StructInfo.TaskExecutedStatusCodes.GatherPathNotFound.ToString();
            }
            else if (GetStatusCode() == ErrorAccessDenied)
            {
                // Access denied is the only named code whose result depends on the operation;
                // anything other than Copy is reported as a delete failure.
                if (GetOperation() == DeviceContext.Copy)
                {
                    if (showErrorCode)
                    {
                        JALREVAN.WsJalrevanG10.Exceptions.MsgCode msg = new JALREVAN.WsJalrevanG10.Exceptions.MsgCode();
                        msg.msgcode = JALREVAN.StructInfo.TaskExecutedStatusCodes.CopyFileNoAuthority.ToString();
                        msg.errcode = GetStatusCode().ToString();

                        // With code 5 on a Copy, this gives a JSON object whose errcode is "5" and
                        // whose msgcode is the CopyFileNoAuthority text.
                        erroCode = JsonHelper.SerializeMsgCode(msg);
                    }
                    else
                    {
                        erroCode = JALREVAN.StructInfo.TaskExecutedStatusCodes.CopyFileNoAuthority.ToString();
                    }
                }
                else
                {
                    if (showErrorCode)
                    {
                        JALREVAN.WsJalrevanG10.Exceptions.MsgCode msg = new JALREVAN.WsJalrevanG10.Exceptions.MsgCode();
                        msg.msgcode = JALREVAN.StructInfo.TaskExecutedStatusCodes.DeleteFileNoAuthority.ToString();
                        msg.errcode = GetStatusCode().ToString();

                        erroCode = JsonHelper.SerializeMsgCode(msg);
                    }
                    else
                    {
                        erroCode = JALREVAN.StructInfo.TaskExecutedStatusCodes.DeleteFileNoAuthority.ToString();
                    }

                }

            }
            else if (GetStatusCode() == ErrorFileCorrupt)
            {
                // Corrupt files map to one status whether the operation was a copy or a delete.
                if (showErrorCode)
                {
                    JALREVAN.WsJalrevanG10.Exceptions.MsgCode msg = new JALREVAN.WsJalrevanG10.Exceptions.MsgCode();
                    msg.msgcode = JALREVAN.StructInfo.TaskExecutedStatusCodes.FileCorrupted.ToString();
                    msg.errcode = GetStatusCode().ToString();

                    erroCode = JsonHelper.SerializeMsgCode(msg);
                }
                else
                {
                    erroCode = JALREVAN.StructInfo.TaskExecutedStatusCodes.FileCorrupted.ToString();
                }
            }
            else if (GetStatusCode() == ErrorSharingViolation)
            {
                // Sharing violations, like corrupt files, ignore the operation kind.
                if (showErrorCode)
                {
                    JALREVAN.WsJalrevanG10.Exceptions.MsgCode msg = new JALREVAN.WsJalrevanG10.Exceptions.MsgCode();
                    msg.msgcode = JALREVAN.StructInfo.TaskExecutedStatusCodes.FileOccupied.ToString();
                    msg.errcode = GetStatusCode().ToString();

                    erroCode = JsonHelper.SerializeMsgCode(msg);
                }
                else
                {
                    erroCode = JALREVAN.StructInfo.TaskExecutedStatusCodes.FileOccupied.ToString();
                }
            }
            else
            {
                //copy
                if (GetOperation() == DeviceContext.Copy)
                {
                    JALREVAN.WsJalrevanG10.Exceptions.MsgCode msg = new JALREVAN.WsJalrevanG10.Exceptions.MsgCode();
                    msg.msgcode = JALREVAN.StructInfo.TaskExecutedStatusCodes.CopyFileIOError.ToString();
                    msg.errcode = GetStatusCode().ToString();

                    // The MsgCode is built in both cases, and only its msgcode is returned when
                    // the number is not wanted; for example, code 1 on a delete gives either the
                    // DeleteFileIOError text or JSON with errcode "1".
                    erroCode = showErrorCode ? JsonHelper.SerializeMsgCode(msg) : msg.msgcode;
                }
                else
                {
                    JALREVAN.WsJalrevanG10.Exceptions.MsgCode msg = new JALREVAN.WsJalrevanG10.Exceptions.MsgCode();
                    msg.msgcode = JALREVAN.StructInfo.TaskExecutedStatusCodes.DeleteFileIOError.ToString();
                    msg.errcode = GetStatusCode().ToString();

                    erroCode = showErrorCode ? JsonHelper.SerializeMsgCode(msg) : msg.msgcode;
                }

            }

            return erroCode;
        }
    }
}
