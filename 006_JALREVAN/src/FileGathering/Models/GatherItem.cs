using System.Collections.Generic;
using JALREVAN.WsJalrevanG10.Commom;

namespace FileGathering.Models
{
    /// <summary>
    /// One file on the device to gather: its kind, its details, the host folders it may be copied
    /// to, and the companion files (metadata, GPX) gathered before it.
    /// </summary>
    internal class GatherItem
    {
        private DestinationOptions _destinationOptions;

        private FileDetail _fileDetail;

        private IList<string> _destDirPaths;

        /// <summary>
        /// The file on the device.
        /// </summary>
        public FileDetail Detail
        {
            get { return _fileDetail; }
        }

        /// <summary>
        /// The host folders the file may be copied to, tried in order.
        /// </summary>
        public IList<string> Paths
        {
            get { return _destDirPaths; }
        }

        /// <summary>
        /// Companion files gathered before this one.
        /// </summary>
        public IList<GatherItem> Dependencies { get; set; }

        /// <summary>
        /// True when this item is gathered as the companion of another.
        /// </summary>
        public bool IsDependency { get; set; }

        /// <summary>
        /// GpxFileHandler keeps the device-relative path of an enabled item and puts the others in
        /// a flat GPX folder. Not set anywhere, so false.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// The full host path the file was copied to.
        /// </summary>
        public string RealDestPath { get; set; }

        public DestinationOptions Kind()
        {
            return _destinationOptions;
        }

        public void SetDestinationOptions(DestinationOptions value)
        {
            _destinationOptions = value;
        }

        public FileDetail GetFileDetail()
        {
            return _fileDetail;
        }

        public void SetFileDetail(FileDetail value)
        {
            _fileDetail = value;
        }

        public void SetDestDirPaths(IList<string> value)
        {
            _destDirPaths = value;
        }

        /// <summary>
        /// The full path of the file on the device.
        /// </summary>
        public string SourcePath()
        {
            return _fileDetail.SourceFile;
        }

        public IList<GatherItem> GetMetaItems()
        {
            return Dependencies;
        }
    }
}
