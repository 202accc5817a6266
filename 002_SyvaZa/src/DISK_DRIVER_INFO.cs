/// <summary>
/// Plain holder pairing a volume's name with its path.
/// </summary>
public class DISK_DRIVER_INFO
{
    public string VolumeName;
    public string VolumePath;
}
