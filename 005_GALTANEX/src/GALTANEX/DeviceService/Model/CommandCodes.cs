/*
 * Defines a flat table of integer operation codes, with one public static readonly field per
 * operation, so other code can refer to each operation by name instead of writing the number
 * inline. The class holds no mutable state and no methods, and each field is fixed when the type
 * is initialized. Many items come as a GET and SET pair on neighbouring values. Which half of a
 * pair takes the lower value changes through the table, and near the end the fields are no longer
 * declared in ascending order. The number, not the position, identifies each operation.
 */
namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// The class is static, so it cannot be instantiated or derived from. The fields are readonly
    /// rather than const, so they cannot serve as constant case labels or attribute arguments and
    /// must be compared with ordinary equality checks. Another assembly that reads them gets the
    /// value at run time instead of a copy baked in at compile time.
    /// </summary>
    public static class CommandCodes
    {
        /// <summary>
        /// The first block climbs by exactly one per field from 0x01 to 0x53, so each decimal value
        /// is its hex suffix. For example, 0x0A is 10 and 0x0F is 15.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_INIT_DEVICE = 0x00000001;
        public static readonly int PC_OPERATOR_CODE_GET_ID_CODE = 0x00000002;
        public static readonly int PC_OPERATOR_CODE_SET_MSDC = 0x00000003;
        public static readonly int PC_OPERATOR_CODE_GET_BATTERY_ENERGY = 0x00000004;
        /// <summary>
        /// INPUT and SET for the same item are separate codes. The super password uses 0x05 (5) and
        /// 0x06 (6), and the ordinary password uses 0x07 (7) and 0x08 (8), so the code must be
        /// chosen by the operation as well as the item.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_INPUT_SUPER_PASSWORD = 0x00000005;
        public static readonly int PC_OPERATOR_CODE_SET_SUPER_PASSWORD = 0x00000006;
        public static readonly int PC_OPERATOR_CODE_INPUT_PASSWORD = 0x00000007;
        public static readonly int PC_OPERATOR_CODE_SET_PASSWORD = 0x00000008;
        public static readonly int PC_OPERATOR_CODE_GET_SERIAL = 0x00000009;
        /// <summary>
        /// Here GET takes the even value and SET the next odd one. User number is GET 0x0A (10) and
        /// SET 0x0B (11), and the same holds up to the alias pair at 0x12 (18) and 0x13 (19).
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_GET_USER_NO = 0x0000000a;
        public static readonly int PC_OPERATOR_CODE_SET_USER_NO = 0x0000000b;
        public static readonly int PC_OPERATOR_CODE_GET_USER_NAME = 0x0000000c;
        public static readonly int PC_OPERATOR_CODE_SET_USER_NAME = 0x0000000d;
        public static readonly int PC_OPERATOR_CODE_GET_UNIT_NO = 0x0000000e;
        public static readonly int PC_OPERATOR_CODE_SET_UNIT_NO = 0x0000000f;
        public static readonly int PC_OPERATOR_CODE_GET_UNIT_NAME = 0x00000010;
        public static readonly int PC_OPERATOR_CODE_SET_UNIT_NAME = 0x00000011;
        public static readonly int PC_OPERATOR_CODE_GET_ALIAS = 0x00000012;
        public static readonly int PC_OPERATOR_CODE_SET_ALIAS = 0x00000013;
        /// <summary>
        /// The product id has only a GET at 0x14 (20), which shifts the parity: from here GET lands
        /// on odd values, as with LCD off time at 0x15 (21). The uppercase 0X prefix is the same
        /// hexadecimal literal as 0x, so 0X0000001A is still 26.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_GET_PRODUCT_ID = 0X00000014;
        public static readonly int PC_OPERATOR_CODE_GET_LCD_OFF_TIME = 0X00000015;
        public static readonly int PC_OPERATOR_CODE_SET_LCD_OFF_TIME = 0X00000016;
        public static readonly int PC_OPERATOR_CODE_GET_VIDEO_RES = 0X00000017;
        public static readonly int PC_OPERATOR_CODE_SET_VIDEO_RES = 0X00000018;
        public static readonly int PC_OPERATOR_CODE_GET_PHOTO_RES = 0X00000019;
        public static readonly int PC_OPERATOR_CODE_SET_PHOTO_RES = 0X0000001A;
        public static readonly int PC_OPERATOR_CODE_GET_PHOTO_QUALITY = 0X0000001B;
        public static readonly int PC_OPERATOR_CODE_SET_PHOTO_QUALITY = 0X0000001C;
        public static readonly int PC_OPERATOR_CODE_GET_G_SENSOR_SENSITIVITY = 0X0000001D;
        public static readonly int PC_OPERATOR_CODE_SET_G_SENSOR_SENSITIVITY = 0X0000001E;
        public static readonly int PC_OPERATOR_CODE_GET_STAMP = 0X0000001F;
        public static readonly int PC_OPERATOR_CODE_SET_STAMP = 0X00000020;
        public static readonly int PC_OPERATOR_CODE_GET_DATE_TIME = 0X00000021;
        public static readonly int PC_OPERATOR_CODE_SET_DATE_TIME = 0X00000022;
        public static readonly int PC_OPERATOR_CODE_GET_IR_SENSITIVITY = 0X00000023;
        public static readonly int PC_OPERATOR_CODE_SET_IR_SENSITIVITY = 0X00000024;
        public static readonly int PC_OPERATOR_CODE_GET_VOLUME_CON = 0X00000025;
        public static readonly int PC_OPERATOR_CODE_SET_VOLUME_CON = 0X00000026;
        public static readonly int PC_OPERATOR_CODE_GET_SPLIT_TIME = 0X00000027;
        public static readonly int PC_OPERATOR_CODE_SET_SPLIT_TIME = 0X00000028;
        public static readonly int PC_OPERATOR_CODE_GET_LANGUAGE = 0X00000029;
        public static readonly int PC_OPERATOR_CODE_SET_LANGUAGE = 0X0000002A;
        public static readonly int PC_OPERATOR_CODE_GET_BLE_STATUS = 0X0000002B;
        public static readonly int PC_OPERATOR_CODE_SET_BLE_STATUS = 0X0000002C;
        public static readonly int PC_OPERATOR_CODE_GET_WIFI_MODE = 0X0000002D;
        public static readonly int PC_OPERATOR_CODE_SET_WIFI_MODE = 0X0000002E;
        public static readonly int PC_OPERATOR_CODE_GET_PLATFORM_INFO = 0X0000002f;
        public static readonly int PC_OPERATOR_CODE_SET_PLATFORM_INFO = 0X00000030;
        /// <summary>
        /// SET_DEFAULT at 0x31 (49) has no GET partner. The reads that follow, at 0x32 through 0x35
        /// (50 to 53), likewise have no SET partner in this class.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_DEFAULT = 0x00000031;
        public static readonly int PC_OPERATOR_CODE_GET_FW_VERSION = 0x00000032;
        public static readonly int PC_OPERATOR_CODE_GET_HW_VERSION = 0x00000033;
        public static readonly int PC_OPERATOR_CODE_GET_TF_CAPACITY = 0x00000034;
        public static readonly int PC_OPERATOR_CODE_GET_TF_REMAINED_CAPACITY = 0x00000035;
        /// <summary>
        /// WRITE_PRODUCT_ID at 0x36 (54) is far from GET_PRODUCT_ID at 0x14 (20). Each name must
        /// therefore be looked up on its own, not found by adding or subtracting one from its
        /// counterpart.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_WRITE_PRODUCT_ID = 0x00000036;
        public static readonly int PC_OPERATOR_CODE_GET_WIFI_MAC = 0X00000037;
        public static readonly int PC_OPERATOR_CODE_SET_WIFI_MAC = 0X00000038;
        public static readonly int PC_OPERATOR_CODE_GET_BT_MAC = 0X00000039;
        public static readonly int PC_OPERATOR_CODE_SET_BT_MAC = 0X0000003A;
        public static readonly int PC_OPERATOR_CODE_GET_PRE_RECORD_TIME = 0X0000003B;
        public static readonly int PC_OPERATOR_CODE_SET_PRE_RECORD_TIME = 0X0000003C;
        public static readonly int PC_OPERATOR_CODE_GET_POST_RECORD_TIME = 0X0000003D;
        public static readonly int PC_OPERATOR_CODE_SET_POST_RECORD_TIME = 0X0000003E;
        public static readonly int PC_OPERATOR_CODE_GET_WIFI_SSID = 0X0000003F;
        public static readonly int PC_OPERATOR_CODE_SET_WIFI_SSID = 0X00000040;
        /// <summary>
        /// SET_WIFI_PASSWORD is 0x41 (65), but its GET is 0x4D (77) further down. In the same way,
        /// GET_DST_BLE_MAC at 0x5C (92) is far from SET_DST_BLE_MAC at 0x44 (68).
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_WIFI_PASSWORD = 0X00000041;
        public static readonly int PC_OPERATOR_CODE_GET_DST_BLE_ID = 0X00000042;
        public static readonly int PC_OPERATOR_CODE_SET_DST_BLE_ID = 0X00000043;
        public static readonly int PC_OPERATOR_CODE_SET_DST_BLE_MAC = 0X00000044;
        public static readonly int PC_OPERATOR_CODE_GET_SECURITY_CODE = 0X00000045;
        public static readonly int PC_OPERATOR_CODE_INPUT_SECURITY_CODE = 0X00000046;
        public static readonly int PC_OPERATOR_CODE_SET_CONNECTION_NUM = 0X00000047;
        /// <summary>
        /// The admin and user key authentication codes are adjacent, at 0x48 (72) and 0x49 (73),
        /// and neither has a GET or SET partner.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_ADMIN_KEY_AUTHENTICATION = 0X00000048;
        public static readonly int PC_OPERATOR_CODE_USER_KEY_AUTHENTICATION = 0X00000049;
        /// <summary>
        /// From here many pairs put SET first. SET_SEC_VIDEO_RES is 0x4A (74) and its GET is 0x4B
        /// (75); PIV resolution follows the same order at 0x50 (80) and 0x51 (81).
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_SEC_VIDEO_RES = 0x0000004A;
        public static readonly int PC_OPERATOR_CODE_GET_SEC_VIDEO_RES = 0x0000004B;
        public static readonly int PC_OPERATOR_CODE_SAVE_SETTING_DATA = 0x0000004C;
        public static readonly int PC_OPERATOR_CODE_GET_WIFI_PASSWORD = 0x0000004D;
        public static readonly int PC_OPERATOR_CODE_GET_BT_PASSWORD = 0x0000004E;
        public static readonly int PC_OPERATOR_CODE_CARD_FORMAT = 0X0000004F;
        public static readonly int PC_OPERATOR_CODE_SET_PIV_RES = 0x00000050;
        public static readonly int PC_OPERATOR_CODE_GET_PIV_RES = 0x00000051;
        public static readonly int PC_OPERATOR_CODE_SET_DEV_SN = 0X00000052;
        public static readonly int PC_OPERATOR_CODE_GET_DEV_SN = 0x00000053;
        /// <summary>
        /// Values jump from 0x53 (83) to 0x58 (88), and 0x54 through 0x57 have no field in this
        /// class.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_DEV_CODE = 0x00000058;
        public static readonly int PC_OPERATOR_CODE_GET_DEV_CODE = 0x00000059;
        public static readonly int PC_OPERATOR_CODE_SET_DEV_NAME = 0x0000005A;
        public static readonly int PC_OPERATOR_CODE_GET_DEV_NAME = 0x0000005B;
        public static readonly int PC_OPERATOR_CODE_GET_DST_BLE_MAC = 0x0000005C;
        public static readonly int PC_OPERATOR_CODE_GET_BT_STATUS = 0x0000005D;
        public static readonly int PC_OPERATOR_CODE_SET_BT_STATUS = 0x0000005E;
        public static readonly int PC_OPERATOR_CODE_GET_BT_ID = 0x0000005F;
        public static readonly int PC_OPERATOR_CODE_SET_BT_ID = 0x00000060;
        /// <summary>
        /// APP_EXIT at 0x61 (97) is followed by SET_ENCRYPT_ENABLE at 0x63 (99), so 0x62 (98) is
        /// left without a name here.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_APP_EXIT = 0x00000061;
        public static readonly int PC_OPERATOR_CODE_SET_ENCRYPT_ENABLE = 0x00000063;	
        public static readonly int PC_OPERATOR_CODE_GET_ENCRYPT_ENABLE = 0x00000064;
        public static readonly int PC_OPERATOR_CODE_SET_VIDEO_CIRCULATE_RECORD = 0x00000065;
        public static readonly int PC_OPERATOR_CODE_GET_VIDEO_CIRCULATE_RECORD = 0x00000066;
        public static readonly int PC_OPERATOR_CODE_SET_PROGRAMMEKEY = 0x00000067;
        public static readonly int PC_OPERATOR_CODE_GET_PROGRAMMEKEY = 0x00000068;
        /// <summary>
        /// The flicker pair starts at 0x6B (107), which leaves 0x69 and 0x6A (105 and 106)
        /// unassigned after the programme key pair at 0x67 and 0x68.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_FLICKER = 0x0000006B;	
        public static readonly int PC_OPERATOR_CODE_GET_FLICKER = 0x0000006C;
        public static readonly int PC_OPERATOR_CODE_SET_IMPACK_SENSITIVITY = 0x0000006D;
        public static readonly int PC_OPERATOR_CODE_GET_IMPACK_SENSITIVITY = 0x0000006E;
        /// <summary>
        /// GET_CONFIG_VER at 0x6F (111) stands alone, between the impact sensitivity pair below it
        /// and the PB_PWD pair above it.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_GET_CONFIG_VER = 0x0000006F;
        public static readonly int PC_OPERATOR_CODE_SET_PB_PWD = 0x00000070;
        public static readonly int PC_OPERATOR_CODE_GET_PB_PWD = 0x00000071;
        public static readonly int PC_OPERATOR_CODE_SET_VIDEO_QUALITY = 0x00000072;
        public static readonly int PC_OPERATOR_CODE_GET_VIDEO_QUALITY = 0x00000073;
        public static readonly int PC_OPERATOR_CODE_SET_USB_MODE = 0x00000074;
        public static readonly int PC_OPERATOR_CODE_GET_GPS_STATUS = 0x00000073;
        public static readonly int PC_OPERATOR_CODE_SET_GPS_STATUS = 0x00000074;
        /// <summary>
        /// The next group starts at 0x101 (257), so nothing from 0x75 (117) to 0x100 (256) is
        /// named. Every value in the class stays far below int.MaxValue; the largest is 0x294
        /// (660).
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_WATER_MARK = 0x00000101;
        public static readonly int PC_OPERATOR_CODE_GET_WATER_MARK = 0x00000102;
        public static readonly int PC_OPERATOR_CODE_SET_CHAR_MARK = 0x00000103;	
        public static readonly int PC_OPERATOR_CODE_GET_CHAR_MARK = 0x00000104;	
        public static readonly int PC_OPERATOR_CODE_SET_VIDEO_CODEC = 0x00000105;	
        public static readonly int PC_OPERATOR_CODE_GET_VIDEO_CODEC = 0x00000106;	
        public static readonly int PC_OPERATOR_CODE_SET_BOOT_LOGO = 0x00000107;	
        public static readonly int PC_OPERATOR_CODE_GET_BOOT_LOGO = 0x00000108;
        public static readonly int PC_OPERATOR_CODE_SET_POC_USER_NAME = 0x00000109;	
        public static readonly int PC_OPERATOR_CODE_GET_POC_USER_NAME = 0x0000010a;
        public static readonly int PC_OPERATOR_CODE_SET_POC_USER_PASSWD = 0x0000010b;
        public static readonly int PC_OPERATOR_CODE_GET_POC_USER_PASSWD = 0x0000010c;
        public static readonly int PC_OPERATOR_CODE_SET_POC_SERVER_IP = 0x0000010d;
        public static readonly int PC_OPERATOR_CODE_GET_POC_SERVER_IP = 0x0000010e;
        public static readonly int PC_OPERATOR_CODE_SET_POC_PORT = 0x0000010f;	
        public static readonly int PC_OPERATOR_CODE_GET_POC_PORT = 0x00000110;
        public static readonly int PC_OPERATOR_CODE_SET_POC_DOMAIN_NAME = 0x00000111;	
        public static readonly int PC_OPERATOR_CODE_GET_POC_DOMAIN_NAME = 0x00000112;
        /// <summary>
        /// After the POC domain name pair at 0x111 and 0x112 (273 and 274), the codes 0x113 through
        /// 0x116 (275 to 278) are skipped.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_DEV_PWR_PASSWD = 0x00000117;	
        public static readonly int PC_OPERATOR_CODE_GET_DEV_PWR_PASSWD = 0x00000118;
        public static readonly int PC_OPERATOR_CODE_SET_DEV_PWR_PASSWD_STATUS = 0x00000119;
        public static readonly int PC_OPERATOR_CODE_GET_DEV_PWR_PASSWD_STATUS = 0x0000011a;
        public static readonly int PC_OPERATOR_CODE_SET_DEV_PWR_AUTO_REC = 0x0000011b;
        public static readonly int PC_OPERATOR_CODE_GET_DEV_PWR_AUTO_REC = 0x0000011c;
        public static readonly int PC_OPERATOR_CODE_SET_COMPANY_IC = 0x0000011d;	
        public static readonly int PC_OPERATOR_CODE_GET_COMPANY_IC = 0x0000011e;
        public static readonly int PC_OPERATOR_CODE_SET_POC_LANDING_MODE = 0x0000011f;	
        public static readonly int PC_OPERATOR_CODE_GET_POC_LANDING_MODE = 0x00000120;
        public static readonly int PC_OPERATOR_CODE_SET_POC_AUDIO_RECORD_ENABLE = 0x00000121;
        public static readonly int PC_OPERATOR_CODE_GET_POC_AUDIO_RECORD_ENABLE = 0x00000122;
        public static readonly int PC_OPERATOR_CODE_SET_SLEEP_TIME = 0x00000123;
        public static readonly int PC_OPERATOR_CODE_GET_SLEEP_TIME = 0x00000124;
        public static readonly int PC_OPERATOR_CODE_SET_SPLIT_SPECIAL = 0x00000125;
        public static readonly int PC_OPERATOR_CODE_GET_SPLIT_SPECIAL = 0x00000126;
        public static readonly int PC_OPERATOR_CODE_SET_AUTO_COLLECT_BY_WIFI = 0x00000127;	
        public static readonly int PC_OPERATOR_CODE_GET_AUTO_COLLECT_BY_WIFI = 0x00000128;	
        public static readonly int PC_OPERATOR_CODE_SET_RECORD_WITH_WIFI = 0x00000129;	
        public static readonly int PC_OPERATOR_CODE_GET_RECORD_WITH_WIFI = 0x0000012A;	
        public static readonly int PC_OPERATOR_CODE_SET_DEM_SERVER_IP = 0x0000012B;	
        public static readonly int PC_OPERATOR_CODE_GET_DEM_SERVER_IP = 0x0000012C;	
        public static readonly int PC_OPERATOR_CODE_SET_DEM_PORT = 0x0000012D;	
        public static readonly int PC_OPERATOR_CODE_GET_DEM_PORT = 0x0000012E;	
        public static readonly int PC_OPERATOR_CODE_SET_MDM_SERVER_IP = 0x0000012F;	
        public static readonly int PC_OPERATOR_CODE_GET_MDM_SERVER_IP = 0x00000130;
        public static readonly int PC_OPERATOR_CODE_SET_MDM_PORT = 0x00000131;	
        public static readonly int PC_OPERATOR_CODE_GET_MDM_PORT = 0x00000132;
        /// <summary>
        /// The SSL pair at 0x133 (307) and 0x134 (308) continues the SET-first pattern of this
        /// block, which keeps adding one per field from 0x11B (283).
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_SSL_ENABLE = 0x00000133;
        public static readonly int PC_OPERATOR_CODE_GET_SSL_ENABLE = 0x00000134;
        public static readonly int PC_OPERATOR_CODE_SET_MOTIONLESS_ALARM = 0x00000135;	
        public static readonly int PC_OPERATOR_CODE_GET_MOTIONLESS_ALARM = 0x00000136;
        /// <summary>
        /// POWER_OFF at 0x137 (311) has no partner. The next declared value jumps to 0x17D (381),
        /// and the three file codes and two APK codes then run consecutively up to 0x181 (385).
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_POWER_OFF = 0x00000137;
        public static readonly int PC_OPERATOR_CODE_FILE_TRANSMIT_INFO = 0x0000017d;
        public static readonly int PC_OPERATOR_CODE_FILE_TRANSMIT = 0x0000017e;
        public static readonly int PC_OPERATOR_CODE_FILE_EXECUTE = 0x0000017f;
        public static readonly int PC_OPERATOR_CODE_GET_INSTALLED_APK = 0x00000180;
        public static readonly int PC_OPERATOR_CODE_REMOVE_APK = 0x00000181;
        /// <summary>
        /// GET_POC_TYPE at 0x162 (354) is declared after 0x181 (385). Declaration order stops
        /// following value order here, so check every field by value before taking a new code.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_GET_POC_TYPE = 0x00000162;
        public static readonly int PC_OPERATOR_CODE_SET_WLAN_INFO = 0x000001a3;
        public static readonly int PC_OPERATOR_CODE_SET_FILE_CAN_INSTALL_NOTICE = 0x000001b3;
        public static readonly int PC_OPERATOR_CODE_START_SETTING_DATA = 0x000001b4;
        /// <summary>
        /// SET_TIME_ZONE is 0x1B7 (439) while the _EX variant is 0x294 (660). They are two
        /// unrelated numbers, 221 apart, not one code with a flag bit set.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_TIME_ZONE = 0x000001B7;
        public static readonly int PC_OPERATOR_CODE_SET_TIME_ZONE_EX = 0x00000294;
        public static readonly int PC_OPERATOR_CODE_SET_VPN_INFO = 0x000001f3;
        public static readonly int PC_OPERATOR_CODE_CLEAR_WATERMARK_LOGO = 0x00000207;
        public static readonly int PC_OPERATOR_CODE_GET_HARDWARE_INFO = 0x00000234;
        public static readonly int PC_OPERATOR_CODE_SET_VOLUME_AMPLIFIER_VALUE = 0x0000028A;
        public static readonly int PC_OPERATOR_CODE_GET_VOLUME_AMPLIFIER_VALUE = 0x0000028B;
        /// <summary>
        /// This value is 0x22C (556), with its GET at 0x22D (557), and both sit between the VPN
        /// code at 0x1F3 (499) and CLEAR_WATERMARK_LOGO at 0x207 (519) in numeric order.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_SETTING_MODE_STATUS = 0x00000022c; 
        public static readonly int PC_OPERATOR_CODE_GET_SETTING_MODE_STATUS = 0x00000022d;
        public static readonly int PC_OPERATOR_CODE_SET_DEM_USER_NAME = 0x000001ec;
        public static readonly int PC_OPERATOR_CODE_GET_DEM_USER_NAME = 0x000001ed;
        public static readonly int PC_OPERATOR_CODE_SET_DEM_USER_PASSWD = 0x000001ee;
        public static readonly int PC_OPERATOR_CODE_GET_DEM_USER_PASSWD = 0x000001ef;
        /// <summary>
        /// The DEM domain name pair at 0x1EA (490) and 0x1EB (491) is declared after the DEM user
        /// name pair at 0x1EC (492), yet takes the lower values.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_DEM_DOMAIN_NAME = 0x000001ea;
        public static readonly int PC_OPERATOR_CODE_GET_DEM_DOMAIN_NAME = 0x000001eb;
        /// <summary>
        /// The police position and rank pairs put GET on the even value and fill 0x13A through
        /// 0x13D (314 to 317), just above POWER_OFF at 0x137 (311).
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_GET_POLICE_POSITION = 0x0000013A;
        public static readonly int PC_OPERATOR_CODE_SET_POLICE_POSITION = 0x0000013B;
        public static readonly int PC_OPERATOR_CODE_GET_POLICE_RANK = 0x0000013C;
        public static readonly int PC_OPERATOR_CODE_SET_POLICE_RANK = 0x0000013D;
        /// <summary>
        /// Codes 0x24D to 0x24F (589 to 591) are consecutive: a SET, a GET, and a standalone
        /// disable code with no matching enable code in this class.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_DEVICE_USING_MODE = 0x0000024D;
        public static readonly int PC_OPERATOR_CODE_GET_DEVICE_USING_MODE = 0x0000024E;
        public static readonly int PC_OPERATOR_CODE_DISABLE_DEVICE_BUSSINISS = 0x0000024F;
        /// <summary>
        /// The GPS mode pair at 0x1B5 (437) and 0x1B6 (438) lies between START_SETTING_DATA at
        /// 0x1B4 (436) and SET_TIME_ZONE at 0x1B7 (439), so that range is fully taken.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_GPS_MODE = 0x000001B5;
        public static readonly int PC_OPERATOR_CODE_GET_GPS_MODE = 0x000001B6;
        /// <summary>
        /// The heartbeat start and stop codes are adjacent, at 0x26E (622) and 0x26F (623).
        /// START_GATHER_FLASH at 0x274 (628) has no stop counterpart here.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_START_HEARTBEAT = 0x0000026E;
        public static readonly int PC_OPERATOR_CODE_STOP_HEARTBEAT = 0x0000026F;
        public static readonly int PC_OPERATOR_CODE_START_GATHER_FLASH = 0x00000274;
        /// <summary>
        /// SET_MSDC_EX at 0x281 (641) is its own code, separate from SET_MSDC at 0x03 (3), and this
        /// class defines no GET for either.
        /// </summary>
        public static readonly int PC_OPERATOR_CODE_SET_MSDC_EX = 0x00000281;
    }
}
