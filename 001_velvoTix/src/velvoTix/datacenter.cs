using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace velvoTix
{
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

    public enum UsbRelayDeviceType
    {
        OneChannel = 1,
        TwoChannel = 2,
        FourChannel = 4,
        EightChannel = 8,
    }
}
