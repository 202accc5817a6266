/*
 * Stores each device as an XML file named after its SN and volume label, inside a storage
 * directory beside the application folder. GetStorageDirectory works out that directory once and
 * caches it in a static field. On that first call it also creates the directory and moves in files
 * from a legacy Devices folder under the base directory. LoadDevice finds a record by reading file
 * names through ParseDeviceFileName, then reads it with the shared XML serializer and maps it with
 * ModelMapper. SaveDevice maps a device the other way and writes the file. SaveVolumeLabel and
 * DeleteDevice remove files for an SN whose label differs.
 */
using GALTANEX.DeviceService.Extensions;
using GALTANEX.DeviceService.Extensions.SerializerOperation;
using GALTANEX.DeviceService.Model;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TemplateMapping;

namespace App.DeviceStorage
{
    static class DeviceStore
    {
        /// <summary>
        /// Cached storage path. While it is null or whitespace, the next GetStorageDirectory call
        /// computes it again and repeats the legacy move.
        /// </summary>
        internal static string storageDirectory = null;

        internal static string GetStorageDirectory()
        {
            if (string.IsNullOrWhiteSpace(storageDirectory))
            {
                // The path is a sibling of the base folder. For a base of C:\Apps\Tool\ this gives
                // C:\Apps\Tool\..\Devices\Tool, which is C:\Apps\Devices\Tool.
                storageDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Devices", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Name);
                if (!Directory.Exists(storageDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(storageDirectory);
                    }
                    catch (Exception e)
                    {
                        // A failed create is only logged. The path is still cached and returned,
                        // so the callers below may hit the missing directory.
                        AppLogger.LogHelper.LogErrorWithException("faild to create folder: " + storageDirectory, e);
                    }
                }

                string legacyDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices");
                if (Directory.Exists(legacyDirectory))
                {
                    // Runs only on a call that computes the path, so files reaching the legacy
                    // folder later are not moved until the cache is cleared.
                    FileSystemHelpers.FileHelper.MoveFiles(legacyDirectory, storageDirectory);
                }
            }

            return storageDirectory;
        }

        /// <summary>
        /// One XML serializer for DeviceSerialization, shared by every load and save.
        /// </summary>
        internal static readonly ISerializerOperation<DeviceSerialization> serializer = new XmlOperation<DeviceSerialization>();

        internal static Device LoadDevice(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier");
            }

            if (!Directory.Exists(GetStorageDirectory()))
            {
                Directory.CreateDirectory(GetStorageDirectory());
            }

            // The first file whose name matches wins. GetFiles gives no ordering, so if several
            // files share an SN or label, which one loads is not fixed.
            var path = Directory.GetFiles(GetStorageDirectory());
            if (path == null || path.Count() == 0)
            {
                return null;
            }

            var filePath = string.Empty;

            foreach (var file in path)
            {
                var nameTuple = ParseDeviceFileName(file);
                if (nameTuple != null)
                {
                    // The identifier may be either part of the name, compared with case-sensitive
                    // ordinal Equals. For ABC_VOL1.xml, both "ABC" and "VOL1" find it.
                    if (identifier.Equals(nameTuple.Item1) || identifier.Equals(nameTuple.Item2))
                    {
                        filePath = file;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            var serialization = serializer.LoadDocumentToObject(filePath);
            return ModelMapper.ToDevice(serialization);
        }

        internal static void SaveDevice(Device device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            var serialization = ModelMapper.ToSerialization(device);
            if (serialization == null)
            {
                return;
            }

            // Gives, for example, SN ABC and label VOL1 the file ABC_VOL1.xml. An existing record
            // with the same SN and label is overwritten by InitToDocument.
            var filePath = Path.Combine(GetStorageDirectory(), string.Format("{0}_{1}.xml", device.SN, device.VolumeLabel));
            serializer.InitToDocument(filePath, serialization);
        }

        /// <summary>
        /// Pairs the SN with its current volume label: records kept for the SN under another label
        /// are removed, so a lookup by SN finds the record SaveDevice writes next.
        /// </summary>
        internal static void SaveVolumeLabel(string sn, string volumeLabel)
        {
            // This does nothing, rather than throwing, for an empty SN or a missing storage
            // directory.
            if (string.IsNullOrEmpty(sn) || !Directory.Exists(GetStorageDirectory()))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(GetStorageDirectory()))
            {
                var nameTuple = ParseDeviceFileName(file);
                // Deletes every file for this SN whose label differs, case-sensitively. If
                // volumeLabel is null, no label equals it, so every file for the SN is removed.
                if (nameTuple != null && sn.Equals(nameTuple.Item1) && !nameTuple.Item2.Equals(volumeLabel))
                {
                    DeleteDevice(sn, nameTuple.Item2);
                }
            }
        }

        internal static void DeleteDevice(string sn, string volumeLabel)
        {
            if (string.IsNullOrEmpty(sn))
            {
                throw new ArgumentNullException("sn");
            }

            if (string.IsNullOrEmpty(volumeLabel))
            {
                throw new ArgumentNullException("volumeLabel");
            }

            // Rebuilds the same name SaveDevice uses. A file that is not there is ignored.
            var filePath = Path.Combine(GetStorageDirectory(), string.Format("{0}_{1}.xml", sn, volumeLabel));
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        private static Tuple<string, string> ParseDeviceFileName(string fileName)
        {
            fileName = Path.GetFileName(fileName);
            // The greedy first group splits at the last underscore, so A_B_C.xml parses as SN A_B
            // and label C. IgnoreCase also accepts .XML.
            var pattern = @"^(.+)_(.+)\.xml$";
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            var match = regex.Match(fileName);
            if (match == null || !match.Success)
            {
                return null;
            }

            return new Tuple<string, string>(match.Groups[1].Value, match.Groups[2].Value);
        }
    }
}
