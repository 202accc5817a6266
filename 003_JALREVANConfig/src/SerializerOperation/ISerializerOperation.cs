namespace JALREVAN.Config.SerializerOperation
{
    /// <summary>
    /// Only the file-based plain operations are shared here. The binary JSON methods are not part
    /// of this interface.
    /// </summary>
    public interface ISerializerOperation<T> where T : class
    {
        /// <summary>
        /// 初始化文档
        /// </summary>
        void InitToDocument(string filePath, T model);

        /// <summary>
        /// 加载文档并转为对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        T LoadDocumentToObject(string filePath);
    }
}
