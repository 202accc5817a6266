/*
 * Maps a 50-character device model number and a firmware version string to a display model name,
 * and answers yes/no questions about which device family a model number belongs to.
 * GetConvertedModelName validates its inputs, picks a family by testing fixed character positions
 * of the model number (0, 9, 42 and 44), then parses the version with a family-specific regex and
 * builds a new name from the captured groups, falling back to the source name whenever parsing or
 * conversion gives nothing. The lookup methods read the device model configuration returned by
 * AppConfigHolder.ConfigHelper. The class has no fields, so nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GALTANEX.DeviceService.Configs;
namespace GALTANEX.DeviceService.Extensions
{
    public class ModelNumberHelper
    {
        /// <summary>
        /// gets the converted host name.
        /// </summary>
        public static string GetConvertedModelName(string sourceModelName, string sourceModelNumber, string deviceVersion)
        {
            // Null or empty arguments throw ArgumentNullException before the length test, so the
            // length check never sees a null.
            CheckParameters(sourceModelName, sourceModelNumber, deviceVersion);

            // Only exactly 50 characters pass here, although the family predicates below accept
            // any length of 50 or more.
            if (sourceModelNumber.Length != 50)
            {
                throw new ArgumentException("sourceModelNumber is valid");
            }

            // The first matching family decides. The three predicates differ at position 0 or 9,
            // so at most one branch can apply to a given number.
            if (IsVM780Device(sourceModelNumber))
            {
                return GetVM780ModelName(sourceModelName, sourceModelNumber, deviceVersion);
            }

            // A GC550-family number is converted with the six-group version pattern handled by
            // GetSC580ModelName.
            if (IsGC550Device(sourceModelNumber))
            {
                return GetSC580ModelName(sourceModelName, sourceModelNumber, deviceVersion);
            }

            if (IsVM750DDevice(sourceModelNumber))
            {
                return ConvertVM750DModelName(sourceModelName, sourceModelNumber, deviceVersion);
            }

            // Model numbers outside these three families keep their name unchanged.
            return sourceModelName;

        }

        /// <summary>
        /// The checks run number, version, name in that order, so when several are empty the
        /// exception names the first of them. Empty strings also throw ArgumentNullException, not
        /// ArgumentException.
        /// </summary>
        private static void CheckParameters(string sourceModelName, string sourceModelNumber, string deviceVersion)
        {
            if (string.IsNullOrEmpty(sourceModelNumber))
            {
                throw new ArgumentNullException("sourceModelNumber");
            }

            if (string.IsNullOrEmpty(deviceVersion))
            {
                throw new ArgumentNullException("deviceVersion");
            }

            if (string.IsNullOrEmpty(sourceModelName))
            {
                throw new ArgumentNullException("sourceModelName");
            }
        }

        /// <summary>
        /// sourceModelNumber is not consulted here; the new name comes from the version alone.
        /// </summary>
        private static string GetVM780ModelName(string sourceModelName, string sourceModelNumber, string deviceVersion)
        {
            // Text from the first underscore onward is dropped, but only when the underscore is
            // past index 0. The pattern is anchored at the start only, so trailing characters
            // after the fifth group still match. Example: "V1.2.07.001.0203_R" becomes
            // "V1.2.07.001.0203", with groups "1", "2", "07", "001", "0203".
            var deviceVersionMatchs = RegularHelper(deviceVersion.IndexOf("_") > 0 ? deviceVersion.Substring(0, deviceVersion.IndexOf("_")) : deviceVersion, "^V([0-9]{1})\\.([0-9]{1})\\.([0-9]{2})\\.([0-9]{3})\\.([0-9]{4})");
            if (!deviceVersionMatchs.Success)
            {
                return sourceModelName;
            }

            // With those groups ConverModelName yields "VM780 B12(Y)". IsNeedConver then keeps the
            // source name when it is a listed equivalent, such as "DSJ-HYTI6A1(Y)".
            var convertedModelName = ConverModelName(deviceVersionMatchs);
            if (string.IsNullOrEmpty(convertedModelName) || !IsNeedConver(sourceModelName, convertedModelName))
            {
                return sourceModelName;
            }

            return convertedModelName;
        }

        private static string GetSC580ModelName(string sourceModelName, string sourceModelNumber, string deviceVersion)
        {
            // The underscore trimming is the same, but this pattern adds a sixth group of one
            // capital letter and one digit; e.g. "V1.0.05.010.02.A3" gives group 6 "A3".
            var deviceVersionMatchs = RegularHelper(deviceVersion.IndexOf("_") > 0 ? deviceVersion.Substring(0, deviceVersion.IndexOf("_")) : deviceVersion, "^V([0-9]{1})\\.([0-9]{1})\\.([0-9]{2})\\.([0-9]{3})\\.([0-9]{2})\\.([A-Z][0-9])");
            if (!deviceVersionMatchs.Success)
            {
                return sourceModelName;
            }

            // Unlike the VM780 path, there is no IsNeedConver comparison, so any non-empty result
            // replaces the source name.
            var convertedModelName = ConvertGC550ModelName(deviceVersionMatchs);
            if (string.IsNullOrEmpty(convertedModelName))
            {
                return sourceModelName;
            }

            return convertedModelName;
        }

        /// <summary>
        /// Converts only versions whose third group is "17" and whose fifth group is "0103" or
        /// "0106". Every other case, including a regex mismatch, returns sourceModelName.
        /// </summary>
        internal static string ConvertVM750DModelName(string sourceModelName, string sourceModelNumber, string deviceVersion)
        {
            // Any prefix before the first 'V' is cut off, so "XV1.0.17.000.0103" still parses. If
            // the string has no 'V', IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            deviceVersion = deviceVersion.Substring(deviceVersion.IndexOf('V'));
            var deviceVersionMatchs = RegularHelper(deviceVersion.IndexOf("_") > 0 ? deviceVersion.Substring(0, deviceVersion.IndexOf("_")) : deviceVersion, "^V([0-9]{1})\\.([0-9]{1})\\.([0-9]{2})\\.([0-9]{3})\\.([0-9]{4})");
            if (deviceVersionMatchs.Success && deviceVersionMatchs.Groups[3].Value == "17")
            {
                if (deviceVersionMatchs.Groups[5].Value == "0103"
                    || deviceVersionMatchs.Groups[5].Value == "0106")
                {
                    // Both accepted fifth groups start with "01", so the overload below always
                    // picks "(M)" here. For example, "V1.1.17.004.0103" gives "VM750D B11(M)", or
                    // an empty string when the source name already contains "(M)".
                    var modelNumber = ConvertVM750DModelName(sourceModelName, deviceVersionMatchs);
                    if (!string.IsNullOrEmpty(modelNumber))
                    {
                        return modelNumber;
                    }
                    return sourceModelName;
                }
            }

            return sourceModelName;
        }

        /// <summary>
        /// Turns group 6 into a 3-bit tag that selects one of eight names. The letter sets bit 0
        /// for A and nothing for B. The digit adds bit 1 for 1, bit 2 for 2 and both for 3.
        /// Example: "A3" gives 0x01|0x02|0x04 = 7, "DSJ-HYTG5A1(WIE)"; "B0" gives 0,
        /// "DSJ-HYTG5A1(S)".
        /// </summary>
        private static string ConvertGC550ModelName(Match deviceVersionMatchs)
        {
            int modelTag = 0;
            if (deviceVersionMatchs.Groups.Count < 6)
            {
                return string.Empty;
            }

            // Group 6 comes from [A-Z][0-9], so a successful match always supplies two characters
            // here.
            if (deviceVersionMatchs.Groups[6].Value.Length < 2)
            {
                return string.Empty;
            }
            var firstElement = deviceVersionMatchs.Groups[6].Value[0];
            switch (firstElement)
            {
                case 'A':
                case 'a':
                    modelTag |= 0x01;
                    break;
                case 'B':
                case 'b':
                    break;
                default:
                    // Any letter other than A or B, such as in "C1", throws a plain Exception
                    // instead of returning empty. In that case the caller's fallback to the source
                    // name does not apply.
                    throw new Exception("not support this host version");
            }

            switch (deviceVersionMatchs.Groups[6].Value[1])
            {
                case '0':
                    break;
                case '1':
                    modelTag |= 0x02;
                    break;
                case '2':
                    modelTag |= 0x04;
                    break;
                case '3':
                    modelTag |= 0x02;
                    modelTag |= 0x04;
                    break;
                default:
                    // Digits 4 to 9 throw in the same way.
                    throw new Exception("not support this host version");
            }

            switch (modelTag)
            {
                case 0:
                    return "DSJ-HYTG5A1(S)";
                case 1:
                    return "DSJ-HYTG5A1(I)";
                case 2:
                    return "DSJ-HYTG5A1(WS)";
                case 3:
                    return "DSJ-HYTG5A1(WI)";
                case 4:
                    return "DSJ-HYTG5A1(SE)";
                case 5:
                    return "DSJ-HYTG5A1(IE)";
                case 6:
                    return "DSJ-HYTG5A1(WSE)";
                case 7:
                    return "DSJ-HYTG5A1(WIE)";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// gets the model number by host name.
        /// </summary>
        public static string GetModelNumberByModelName(string modelName)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                throw new ArgumentNullException("modelName");
            }

            // Returns an empty string when no configured model has exactly this name.
            return GetMatchModelNumber(modelName);
        }

        /// <summary>
        /// indicates whether the source modelNumber need convert by convert modelNumber
        /// </summary>
        private static bool IsNeedConver(string sourceModelNumber, string converModelNumber)
        {
            // Both parameters receive model names from GetVM780ModelName. The method returns false
            // when the names are equal, or when the converted name, with spaces and "B11"/"B12"
            // removed, pairs with one of the listed source names. For example, "VM780 B11(H)"
            // reduces to "VM780(H)" and so does not replace "DSJ-HYTH7A1(H)".
            if (sourceModelNumber == converModelNumber)
            {
                return false;
            }
            var reducedMvrModelName = converModelNumber.Replace(" ", "").Replace("B11", "").Replace("B12", "");
            if (sourceModelNumber == "DSJ-HYTH7A1(M)" && reducedMvrModelName == "VM780(M)")
            {
                return false;
            }

            if (sourceModelNumber == "DSJ-HYTH7A1(Y)" || sourceModelNumber == "DSJ-HYTI6A1(Y)")
            {
                if (reducedMvrModelName == "VM780(Y)")
                {
                    return false;
                }
            }

            if (sourceModelNumber == "DSJ-HYTH7A1(H)" && reducedMvrModelName == "VM780(H)")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// matches the string
        /// </summary>
        private static Match RegularHelper(string input, string pattern)
        {
            // A new Regex is built on each call. The Match is returned even on failure, so callers
            // test Success before reading groups.
            Regex restful = new Regex(pattern);
            var match = restful.Match(input);
            return match;
        }

        public static bool IsVM580DDevice(string modelNumber)
        {
            // Null, empty or sub-50-character input returns false before any Substring, which
            // keeps the fixed indexes 9, 42 and 44 in range. The same guard opens each predicate
            // below.
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }
            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            // Requires '5' at position 0 and 'F' at 9, 'A' or 'B' at 42, and '0' or 'E' at 44.
            if (deviceSerier.Equals("5") && modelType.Equals("F"))
            {
                if (hardwareVersion.Equals("A") || hardwareVersion.Equals("B"))
                {
                    return hwBoards.Equals("0") || hwBoards.Equals("E");
                }
            }
            return false;
        }

        public static bool IsVM690Device(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }
            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            // Position 44 is not part of this test, so every number IsVM690HKPFDevice accepts also
            // passes here.
            return deviceSerier.Equals("6")
                && modelType.Equals("E")
                && hardwareVersion.Equals("0");
        }

        public static bool IsVM690HKPFDevice(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            // The same test as IsVM690Device, narrowed by requiring 'F' at position 44.
            return deviceSerier.Equals("6")
                && modelType.Equals("E")
                && hardwareVersion.Equals("0")
                && hwBoards.Equals("F");
        }

        public static bool IsVM780Device(string modelNumber)
        {
            // The three variants share '5', 'S' and '0' and differ only at position 42 (A, B, C).
            return IsVM780PoCDevice(modelNumber)
                || IsVM780HHSDevice(modelNumber)
                || IsVM780HytalkDevice(modelNumber);
        }

        public static bool IsVM780PoCDevice(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            return deviceSerier.Equals("5")
                && modelType.Equals("S")
                && hardwareVersion.Equals("A")
                && hwBoards.Equals("0");
        }

        public static bool IsVM780HHSDevice(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            return deviceSerier.Equals("5")
                && modelType.Equals("S")
                && hardwareVersion.Equals("B")
                && hwBoards.Equals("0");
        }

        public static bool IsVM780HytalkDevice(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            return deviceSerier.Equals("5")
                && modelType.Equals("S")
                && hardwareVersion.Equals("C")
                && hwBoards.Equals("0");
        }

        public static bool IsVM750Device(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            // Differs from IsVM750DHHSDevice only at position 44, '5' here against 'H'.
            return deviceSerier.Equals("7")
                && modelType.Equals("S")
                && hardwareVersion.Equals("B")
                && hwBoards.Equals("5");
        }

        public static bool IsVM750DDevice(string modelNumber)
        {
            // The two variants differ only at position 42 ('A' for PoC, 'B' for HHS); both need
            // 'H' at 44.
            return IsVM750DPoCDevice(modelNumber) || IsVM750DHHSDevice(modelNumber);
        }

        public static bool IsVM750DPoCDevice(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            return deviceSerier.Equals("7")
                && modelType.Equals("S")
                && hardwareVersion.Equals("A")
                && hwBoards.Equals("H");
        }

        public static bool IsVM750DHHSDevice(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            return deviceSerier.Equals("7")
                && modelType.Equals("S")
                && hardwareVersion.Equals("B")
                && hwBoards.Equals("H");
        }

        public static bool IsSC580Device(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            // Position 44 may be any of 'N', 'O' or '2'.
            return deviceSerier.Equals("5")
                && modelType.Equals("G")
                && hardwareVersion.Equals("T")
                && (hwBoards.Equals("N") || hwBoards.Equals("O") || hwBoards.Equals("2"));
        }

        public static bool IsGC550Device(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            // Position 44 may be any of 'R', 'X' or '1'.
            return deviceSerier.Equals("5")
                && modelType.Equals("H")
                && hardwareVersion.Equals("0")
                && (hwBoards.Equals("R") || hwBoards.Equals("X") || hwBoards.Equals("1"));
        }

        public static bool IsSC780Device(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            return deviceSerier.Equals("7")
                && modelType.Equals("G")
                && hardwareVersion.Equals("T")
                && hwBoards.Equals("S");
        }

        public static bool IsSC880Device(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 50)
            {
                return false;
            }

            string deviceSerier = modelNumber.Substring(0, 1);
            string modelType = modelNumber.Substring(9, 1);
            string hardwareVersion = modelNumber.Substring(42, 1);
            string hwBoards = modelNumber.Substring(44, 1);
            return deviceSerier.Equals("8")
                && modelType.Equals("I")
                && hardwareVersion.Equals("T")
                && hwBoards.Equals("T");
        }


        /// <summary>
        /// Builds a name only when the third group is "07". The second group adds nothing for "0",
        /// " B11" for "1" and " B12" for "2". The first two digits of the fifth group pick the
        /// suffix. Neither switch has a default, so an unlisted value just leaves that part out;
        /// e.g. fifth group "0700" with second group "1" gives "VM780 B11".
        /// </summary>
        private static string ConverModelName(Match deviceVersionMatchs)
        {
            string middleString = string.Empty;
            if (deviceVersionMatchs.Groups[3].Value == "07")
            {
                middleString = "VM780";
            }
            else
            {
                return string.Empty;
            }

            string vmModelNumSubStr1 = string.Empty;
            switch (deviceVersionMatchs.Groups[2].Value)
            {
                case "0":
                    break;
                case "1":
                    vmModelNumSubStr1 = " B11";
                    break;
                case "2":
                    vmModelNumSubStr1 = " B12";
                    break;
            }

            string endString = string.Empty;
            string ss = deviceVersionMatchs.Groups[5].Value.Substring(0, 2);
            switch (ss)
            {
                case "01":
                case "05":
                    endString = "(M)";
                    break;
                case "02":
                case "04":
                case "06":
                    endString = "(Y)";
                    break;
                case "03":
                    endString = "(H)";
                    break;
            }

            return $"{middleString}{vmModelNumSubStr1}{endString}";
        }

        /// <summary>
        /// Unlike ConverModelName, this returns empty for an unknown second group or suffix prefix.
        /// The space after the family name is always inserted, so second group "0" gives "VM750D
        /// (M)".
        /// </summary>
        private static string ConvertVM750DModelName(string sourceModelName, Match deviceVersionMatchs)
        {
            var middleString = string.Empty;
            switch (deviceVersionMatchs.Groups[3].Value)
            {
                case "07":
                    middleString = "VM780";
                    break;
                case "17":
                    middleString = "VM750D";
                    break;
                default:
                    return string.Empty;
            }

            string vmModelNumSubStr1 = string.Empty;
            switch (deviceVersionMatchs.Groups[2].Value)
            {
                case "0":
                    break;
                case "1":
                    vmModelNumSubStr1 = "B11";
                    break;
                case "2":
                    vmModelNumSubStr1 = "B12";
                    break;
                default:
                    return string.Empty;
            }

            string endString = string.Empty;
            string hwBoardStr = deviceVersionMatchs.Groups[5].Value.Substring(0, 2);
            switch (hwBoardStr)
            {
                case "01":
                case "05":
                    endString = "(M)";
                    break;
                case "02":
                case "04":
                case "06":
                    endString = "(Y)";
                    break;
                case "03":
                    endString = "(H)";
                    break;
                default:
                    return string.Empty;
            }

            // Every path that reaches this point has set a suffix. The result is empty when the
            // source name already carries that suffix, so the caller keeps the source name.
            if (!string.IsNullOrWhiteSpace(endString) && sourceModelName.Contains(endString))
            {
                return string.Empty;
            }

            return $"{middleString} {vmModelNumSubStr1}{endString}";
        }

        /// <summary>
        /// Scans every series and model without stopping, so when several models share a name the
        /// last one in configuration order wins. Name comparison is ordinal and case-sensitive.
        /// </summary>
        private static string GetMatchModelNumber(string modelName)
        {
            var config = AppConfigHolder.ConfigHelper.GetDeviceModelConfig();
            string modelNumber = string.Empty;

            if (config.DeviceSeries == null || config.DeviceSeries.Count == 0)
            {
                return modelNumber;
            }

            config.DeviceSeries.ForEach((devS) =>
            {
                if (devS.DeviceModels == null || devS.DeviceModels.Count == 0)
                {
                    return;
                }
                devS.DeviceModels.ForEach((devM) =>
                {
                    if (devM.ModelName.Equals(modelName))
                    {
                        modelNumber = devM.ModelNumber;
                    }
                });

            });
            return modelNumber;
        }

        /// <summary>
        /// Walks the series in order and collects each series' model numbers. A series without
        /// modelnumberLeft is cleared, and once one contains it, the rest are skipped. The result
        /// is true only when modelNumberRight is in the first series holding modelnumberLeft. With
        /// series [A,B] and [C,D], (C,D) is true, (A,D) is false, and an unknown left is false.
        /// </summary>
        public static bool SameModelNameList(string modelnumberLeft, string modelNumberRight)
        {
            var config = AppConfigHolder.ConfigHelper.GetDeviceModelConfig();
            List<string> modelNumbers = new List<string>();
            bool flag = false;

            config.DeviceSeries.ForEach((devS) =>
            {
                // Skipping the later series keeps their numbers out of the list kept for the
                // matching series.
                if (flag)
                {
                    return;
                }
                if (devS.DeviceModels == null || devS.DeviceModels.Count == 0)
                {
                    return;
                }
                devS.DeviceModels.ForEach((devM) =>
                {
                    // All numbers of the series are added, including those after the match, so
                    // right may come before or after left.
                    modelNumbers.Add(devM.ModelNumber);
                    if (devM.ModelNumber.Equals(modelnumberLeft))
                    {
                        flag = true;
                    }
                });

                if (!flag)
                {
                    modelNumbers.Clear();
                }
            });
            return modelNumbers.Count() > 0 && modelNumbers.Contains(modelNumberRight);
        }
    }
}
