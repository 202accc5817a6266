/*
 * Reads an Android APK, which is a zip archive, with DotNetZip. It keeps two entries as raw bytes:
 * the root AndroidManifest.xml and a META-INF signature file ending in .rsa. LoadFile must run
 * first, either directly or through the path constructor, to fill the private byte fields.
 * GetPackageInfo then converts the binary manifest to text with AndroidXmlDecompress, reads the
 * package and version attributes of the manifest element, and attaches the signature bytes as
 * Certificate. Each entry is copied out through a temporary file that is deleted afterwards.
 */
using System;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;
using System.Xml;
using System.Text.RegularExpressions;

namespace GALTANEX.DeviceService.Extensions
{
  /// <summary>
  /// Android的apk壳
  /// </summary>
  public class AndroidPackage
  {
    /// <summary>
    /// 构造Android的apk壳
    /// </summary>
    public AndroidPackage()
    {
      // \w allows only letters, digits and underscore, so META-INF/CERT.RSA matches but
      // META-INF/my-key.RSA does not.
      Sig_File_Regex = new Regex(@"^META\-INF/\w+\.rsa$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    }
    /// <summary>
    /// 构造Android的apk壳
    /// </summary>
    /// <param name="apkfile"></param>
    public AndroidPackage(string apkfile)
    {
      Sig_File_Regex = new Regex(@"^META\-INF/\w+\.rsa$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
      // The boolean result of LoadFile is dropped here, so a bad path just leaves both byte fields
      // null.
      LoadFile(apkfile);
    }

    /// <summary>
    /// 从apk中加载包内容
    /// </summary>
    /// <param name="apkfile"></param>
    /// <returns></returns>
    public bool LoadFile(string apkfile)
    {
      try
      {
        using (FileStream fs = File.OpenRead(apkfile))
        {
          try
          {
            ZipInputStream zipin = new ZipInputStream(fs);
            ZipEntry zipEntry;
            // Entries are visited in archive order. If several entries match the signature
            // pattern, the last one read wins.
            while ((zipEntry = zipin.GetNextEntry()) != null)
            {
              //取得androidmanifest.xml
              if (!zipEntry.IsDirectory && zipEntry.FileName != null && zipEntry.FileName.ToLower() == "androidmanifest.xml")
              {
                // The ZipInputStream is positioned on the current entry's data, so
                // ReadEntryFromZip reads exactly that entry.
                this._AndroidManifestXmlBody = ReadEntryFromZip(zipin);
              }
              else if (!zipEntry.IsDirectory && zipEntry.FileName != null && this.Sig_File_Regex.IsMatch(zipEntry.FileName))//"META-INF/CERT.RSA"
              {
                this._CSN = ReadEntryFromZip(zipin);
              }
            }
          }
          catch (Exception ex)
          {
            // Fields set by entries read before the failure stay set. A second LoadFile call also
            // keeps earlier values for any entry the new archive lacks.
            return false;
          }
          return true;
        }
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// 按照xml Pull解析数据
    /// </summary>
    /// <returns></returns>
    public AndroidPackageInfo GetPackageInfo()
    {

      AndroidPackageInfo info = new AndroidPackageInfo();
      // Without a manifest, the info is still returned, with its name and version fields null.
      if (this._AndroidManifestXmlBody != null)
      {

        try
        {
          // The binary manifest is turned into plain XML text first; namespace prefixes are not kept.
          using (XmlReader reader = XmlReader.Create(new StringReader(AndroidXmlDecompress.DecompressXML(_AndroidManifestXmlBody))))
          {
            while (reader.Read())
            {
              XmlNodeType nodeType = reader.NodeType;
              if (nodeType == XmlNodeType.Element)
              {
                // Only attributes of elements named manifest are examined, and a later matching
                // attribute overwrites an earlier one.
                if (reader.Name == "manifest")
                {
                  for (int i = 0; i < reader.AttributeCount; i++)
                  {
                    reader.MoveToAttribute(i);

                    if (reader.Name == "package")
                    {
                      info.PackageName = reader.Value;
                    }
                    else if (reader.Name == "android:versionCode")
                    {
                      info.VersionCode = reader.Value;
                    }
                    else if (reader.Name == "android:versionName")
                    {
                      info.VersionName = reader.Value;
                    }
                  }
                  // Moves the reader from the last attribute back to its element so the next Read
                  // continues with the following node.
                  reader.MoveToElement();
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          // A decompression or XML parse failure returns null, so any certificate bytes are
          // discarded too.
          return null;
        }
      }

      if (this._CSN != null)
      {
        info.Certificate = _CSN;
      }
      return info;
    }
    /// <summary>
    /// Android包信息
    /// </summary>
    public class AndroidPackageInfo
    {
      /// <summary>
      /// 构造保信息
      /// </summary>
      public AndroidPackageInfo()
      {
        this.Certificate = null;
      }

      /// <summary>
      /// 版本名
      /// </summary>
      public string VersionName { get; set; }
      /// <summary>
      /// 版本号
      /// </summary>
      public string VersionCode { get; set; }
      /// <summary>
      /// 包名
      /// </summary>
      public string PackageName { get; set; }
      /// <summary>
      /// 证书签名数据
      /// </summary>
      public byte[] Certificate { get; set; }
    }
    /// <summary>
    /// 读取当前压缩项的内容
    /// </summary>
    /// <param name="zipStream"></param>
    /// <returns></returns>
    private byte[] ReadEntryFromZip(ZipInputStream zipStream)
    {
      FileStream fs = null;
      BinaryWriter bw = null;
      FileStream tempfs = null;
      BinaryReader br = null;
      string fileTemp = null;
      try
      {
        // GetTempFileName creates an empty file, which lets FileMode.Truncate open it below.
        fileTemp = Path.GetTempFileName();
        fs = new FileStream(fileTemp, FileMode.Truncate);
        bw = new BinaryWriter(fs);
        //分步读取
        byte[] buffer = new byte[1024];
        int pos = 0;
        // Read returns 0 at the end of the current entry. A 2500-byte entry, for example, is
        // copied in reads of 1024, 1024 and 452 bytes.
        while ((pos = zipStream.Read(buffer, 0, 1024)) != 0)
        {
          //写入到内存中
          bw.Write(buffer, 0, pos);
        }
        //从文件中读取
        bw.Close();
        fs.Close();

        tempfs = new FileStream(fileTemp, FileMode.Open);
        br = new BinaryReader(tempfs);
        // An empty entry returns null, the same as a failure.
        if (tempfs.Length > 0)
        {
          byte[] b = new byte[tempfs.Length];
          br.Read(b, 0, b.Length);
          return b;
        }
        else
        {
          return null;
        }
      }
      catch (Exception ex)
      {
        return null;
      }
      finally
      {
        if (fs != null) fs.Close();
        if (bw != null) bw.Close();
        if (tempfs != null) tempfs.Close();
        if (br != null) br.Close();
        // Runs on every path, including after the returns above, so no temp file is left behind.
        if (fileTemp != null) File.Delete(fileTemp);
      }
    }


    /// <summary>
    /// Raw binary manifest bytes, or null when none was found.
    /// </summary>
    private byte[] _AndroidManifestXmlBody;
    /// <summary>
    /// Raw bytes of the matched signature entry, or null.
    /// </summary>
    private byte[] _CSN;
    private Regex Sig_File_Regex;
  }
}
