/*
 * Contract for saving a class-type model to a file path and loading it back.
 */
namespace GALTANEX.DeviceService.Extensions.SerializerOperation
{
    public interface ISerializerOperation<T> where T:class
    {
        void InitToDocument(string filePath, T model);

        T LoadDocumentToObject(string filePath);
    }
}
