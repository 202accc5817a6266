/*
 * An exception whose text is kept in a private detail field read through GetDetail, not in the
 * base Exception message.
 */
using System;

namespace ProcessingExceptions
{
    class ProcessingException : System.Exception
    {
        private string _msg;

        internal string GetDetail()
        {
            return _msg;
        }

        void SetDetail(string value)
        {
            _msg = value;
        }

        /// <summary>
        /// The base is built without arguments, so Message stays the default text and the detail is
        /// available only through GetDetail.
        /// </summary>
        internal ProcessingException(string message)
        {
            SetDetail(message);
        }
    }
}
