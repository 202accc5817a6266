/*
 * Value type holding one file's source path, relative path, size and name, with no behaviour of
 * its own.
 */
using FileOperations;
using Logging;
using JALREVAN.StructInfo;

namespace JALREVAN.WsJalrevanG10.Commom
{
    public struct FileDetail
    {
        public string SourceFile;
        public string RelativePath;
        public double FileSize;
        public string FileName
        {
            get;
            set;
        }
    }
}
