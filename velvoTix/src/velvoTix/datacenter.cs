/*
 * Defines byte layouts packed for marshaling, plus shared helpers for database values, logging,
 * hashing and token encryption. Every struct uses Pack = 1, so its marshaled size is the plain sum
 * of its fields. Encrypt and Decrypt form a pair that derives the AES key the same way from the
 * key string. Decrypt reads Encrypt's output, IV first, and ReqHandler uses it on login tokens.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace velvoTix
{
    /// <summary>
    /// Pack = 1 removes padding, so Flag sits at offset 1. The struct marshals to 17 bytes: 1+2+1,
    /// then seven date-time bytes, four work-time bytes and the 2-byte Crc.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CacheResult_t
    {
        public byte AckType;
        public UInt16 Flag;
        public byte CanUpdateDateTime;
        public byte SysDateTimeYear;
        public byte SysDateTimeMonth;
        public byte SysDateTimeDay;
        public byte SysDateTimeHour;
        public byte SysDateTimeMinute;
        public byte SysDateTimeSecond;
        public byte SysDateTimeWeek;

        public byte WorkTimeOpenHour;
        public byte WorkTimeOpenMinute;
        public byte WorkTimeCloseHour;
        public byte WorkTimeCloseMinute;
        public UInt16 Crc;
    }
    /// <summary>
    /// Marshals to 53 bytes: SN takes 4, fifteen single bytes run through DisplayType, three 6-byte
    /// MAC blocks each followed by a strength byte take 21, then come seven date-time bytes, four
    /// work-time bytes and Crc 2.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Parameter_t
    {
        public UInt32 SN;
        public byte CmdType;
        public byte Speed;
        public byte RecordCycle;
        public byte UploadCycle;
        public byte FixedUpload;
        public byte UploadTimeHour1;
        public byte UploadTimeMinute1;
        public byte UploadTimeHour2;
        public byte UploadTimeMinute2;
        public byte UploadTimeHour3;
        public byte UploadTimeMinute3;
        public byte UploadTimeHour4;
        public byte UploadTimeMinute4;
        public byte Model;
        public byte DisplayType;
        /// <summary>
        /// ByValArray with SizeConst 6 marshals Mac1 inline as six bytes rather than as a pointer;
        /// Mac2 and Mac3 are laid out the same way.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Mac1;
        public byte signal_strength1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Mac2;
        public byte signal_strength2;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Mac3;
        public byte signal_strength3;

        public byte SysDateTimeYear;
        public byte SysDateTimeMonth;
        public byte SysDateTimeDay;
        public byte SysDateTimeHour;
        public byte SysDateTimeMinute;
        public byte SysDateTimeSecond;
        public byte SysDateTimeWeek;

        public byte WorkTimeOpenHour;
        public byte WorkTimeOpenMinute;
        public byte WorkTimeCloseHour;
        public byte WorkTimeCloseMinute;
        public UInt16 Crc;

    }

    /// <summary>
    /// Embeds Parameter_t inline, so the whole struct is 1+2+53+2 = 58 bytes, with its own Crc
    /// after the nested one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RetParameter_t
    {
        public byte AckType;
        public UInt16 Flag;
        public Parameter_t Parameter;

        public UInt16 Crc;
    }
    // CacheData_t: 数据缓冲区和命令应答随机共用
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CacheData_t
    {
        /// <summary>
        /// Seven time bytes, two 4-byte counters and Crc make 17 bytes with no padding.
        /// </summary>
        public byte Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;
        public byte Focus;

        public uint dxIn;
        public uint dxOut;
        public UInt16 Crc;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DevStatus_t
    {
        /// <summary>
        /// DevStatus_t marshals to 2+4+6+2 = 14 bytes.
        /// </summary>
        public short Version;				// 1=1.99; 501 = 5.01;
        public UInt32 DeviceSN;			    // 高24位是SN, 低8位是版本: 501
        public byte Focus;				    // 对准: 0=对准; 1=未对准
        public byte IrBatPer;				// 红外电池电量: %
        public byte BatVoltage;			    // 设备电池电量: %
        public byte CtBatPer;				// 计数电池电量: %
        public byte Charage;				// 设备是否正在充电 0=没有;1=正在充电
        public byte InWorkTime;			    // 在工作时间中 0=否;1=是
        public UInt16 Crc;
    }

    public static class DataCenter
    {
        public static string DbConvertToString(object value)
        {
            // null and DBNull.Value both become an empty string. The Int and DateTime converters
            // build on this, so either input ends as 0 or DateTime.MinValue.
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static int DbConvertToInt(object value)
        {
            int ret;
            // Any text int.TryParse rejects, such as "12.5" or an out-of-range "3000000000", also
            // gives 0, the same as a stored zero.
            return int.TryParse(DbConvertToString(value), out ret) ? ret : 0;
        }

        public static DateTime DbConvertToDateTime(object value)
        {
            DateTime ret;
            return DateTime.TryParse(DbConvertToString(value), out ret) ? ret : DateTime.MinValue;
        }

        public static void SaveToLogFile(string text)
        {
            // Writes nothing itself; it only forwards the text to SysMsg.AddMsg.
            SysMsg.AddMsg(text);
        }

        //32位 MD5，UTF-8
        public static string GetMD5_32(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // A null text is hashed as empty. The 16-byte digest is hex-encoded through
                // BaseData.ByteToHexString with no separator.
                return BaseData.ByteToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")), "");
            }
        }

        //AES 加密，密钥取 key 的 MD5，随机 IV 放在密文前，结果为十六进制
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                // MD5 of the key string yields 16 bytes, which selects AES-128. The IV is the
                // random one Aes.Create generates, and the default CBC mode with PKCS7 padding
                // applies, so 5 plaintext bytes become one 16-byte block and 16 bytes become two.
                aes.Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // The 16-byte IV is emitted before the ciphertext, which is where Decrypt looks
                // for it.
                return BaseData.ByteToHexString(aes.IV, "") + BaseData.ByteToHexString(cipher, "");
            }
        }

        //解密，不是 Encrypt 的结果时抛出异常
        public static string Decrypt(string text, string key)
        {
            byte[] data = BaseData.HexStringToByte(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
                // The first 16 bytes become the IV and the rest is decrypted. With fewer than 16
                // bytes, data.Length - 16 is negative and TransformFinalBlock throws.
                aes.IV = data.Take(16).ToArray();
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
            }
        }
    }

    /// <summary>
    /// Each member's value equals the channel count in its name, so casting to int gives 1, 2, 4 or
    /// 8.
    /// </summary>
    public enum UsbRelayDeviceType
    {
        OneChannel = 1,
        TwoChannel = 2,
        FourChannel = 4,
        EightChannel = 8,
    }
}
