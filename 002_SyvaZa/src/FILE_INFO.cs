/// <summary>
/// Plain record of one file's full path, its path without the volume part, and its size.
/// </summary>
public class FILE_INFO
{
    public string FilePath;
    public string FilePathNoVolume;
    public long FileSize;
}
