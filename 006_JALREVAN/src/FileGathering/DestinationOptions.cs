namespace FileGathering
{
    /// <summary>
    /// The kind of a file gathered from the device; FileHandlerFactory picks the gatherer by it.
    /// </summary>
    internal enum DestinationOptions
    {
        /// <summary>
        /// MISC\metas.data
        /// </summary>
        Metas,
        /// <summary>
        /// Video, photo, audio and other DCIM files
        /// </summary>
        Media,
        /// <summary>
        /// MISC log and timespan files
        /// </summary>
        Log,
        /// <summary>
        /// GPS\*.gps
        /// </summary>
        Gps,
        /// <summary>
        /// *.gpx
        /// </summary>
        Gpx,
        /// <summary>
        /// *.meta.xml companions of media and log files
        /// </summary>
        MetaXml
    }
}
