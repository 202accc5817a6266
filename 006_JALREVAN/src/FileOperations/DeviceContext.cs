namespace FileOperations
{
    /// <summary>
    /// The file operation on the device that raised an IO error.
    /// </summary>
    internal enum DeviceContext
    {
        /// <summary>
        /// Copying a file from the device
        /// </summary>
        Copy,
        /// <summary>
        /// Deleting a gathered file on the device
        /// </summary>
        Delete
    }
}
