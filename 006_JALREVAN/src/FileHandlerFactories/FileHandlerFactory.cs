namespace FileHandlerFactories {
    using UsbFileHandling;
    
    
    /// <summary>
    /// 根据文件类别创建文件操作类
    /// </summary>
    internal class FileHandlerFactory {
        
        /// <summary>
        /// Maps each destination kind to its gatherer; every one of them is given the same USB
        /// mount directory as its root.
        /// </summary>
        internal static FileGathering.IFileGatherer CreateHandler(yyZRprGY8I5lRBcqjblB.DestinationOptions devCate, string usbMountDir) {
            switch (devCate) {
                case yyZRprGY8I5lRBcqjblB.DestinationOptions.Metas:
                    return new Gathering.Meta.MetaFileGatherer(usbMountDir);
                case yyZRprGY8I5lRBcqjblB.DestinationOptions.Media:
                    return new DefaultFileHandling.DefaultFileHandler(usbMountDir);
                case yyZRprGY8I5lRBcqjblB.DestinationOptions.Log:
                    return new qYGCUjGSkI6oXr7VVMBB.DefaultGatherer(usbMountDir);
                case yyZRprGY8I5lRBcqjblB.DestinationOptions.Gps:
                    return new Ru5S5jGSBWOC5i4qgid8.TimestampedGatherer(usbMountDir);
                case yyZRprGY8I5lRBcqjblB.DestinationOptions.Gpx:
                    return new GpxFileHandling.GpxFileHandler(usbMountDir);
                case yyZRprGY8I5lRBcqjblB.DestinationOptions.MetaXml:
                    return new bIL72XGYmQM9hpllSJ4p.SimpleGatherer(usbMountDir);
                default:
                    break;
            }

            // Any value not listed above falls back to the base USB handler.
            return new UsbFileHandler(usbMountDir);
        }
    }
} // end of namespace FileHandlerFactories
