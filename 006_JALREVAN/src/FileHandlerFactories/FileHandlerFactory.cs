/*
 * Chooses the file gatherer for one category of gathered file and passes the USB mount directory
 * to it. Callers get back an IFileGatherer, so the copy and delete behaviour changes with the
 * category without the caller having to check it.
 */
namespace FileHandlerFactories {
    using UsbFileHandling;
    
    
    /// <summary>
    /// 根据文件类别创建文件操作类
    /// </summary>
    internal class FileHandlerFactory {
        
        internal static FileGathering.IFileGatherer CreateHandler(FileGathering.DestinationOptions devCate, string usbMountDir) {
            switch (devCate) {
                case FileGathering.DestinationOptions.Metas:
                    return new Gathering.Meta.MetaFileGatherer(usbMountDir);
                case FileGathering.DestinationOptions.Media:
                    // Media files use DefaultFileHandler, which only passes the mount directory on
                    // to UsbFileHandler, so media files behave like the fallback below.
                    return new DefaultFileHandling.DefaultFileHandler(usbMountDir);
                case FileGathering.DestinationOptions.Log:
                    return new Gathering.Log.DefaultGatherer(usbMountDir);
                case FileGathering.DestinationOptions.Gps:
                    return new Gathering.Gps.TimestampedGatherer(usbMountDir);
                case FileGathering.DestinationOptions.Gpx:
                    return new GpxFileHandling.GpxFileHandler(usbMountDir);
                case FileGathering.DestinationOptions.MetaXml:
                    return new Gathering.MetaXml.SimpleGatherer(usbMountDir);
                default:
                    break;
            }

            // Any other category value reaches the plain USB handler, which copies to the file's
            // relative path and deletes the source after gathering.
            return new UsbFileHandler(usbMountDir);
        }
    }
} // end of namespace FileHandlerFactories
