using System;
using System.Data;

namespace SDNetConfig
{
    /// <summary>
    /// One command frame as hex text: AA DevId Cmd Len Data Sum 55. DevId, Cmd, Len and Sum are one
    /// byte each; Len counts the bytes of Data, and Sum is the low byte of the sum of DevId, Cmd,
    /// Len and the Data bytes.
    /// </summary>
    class MessageBase
    {
        public int DevId { get; set; }
        public int Cmd { get; set; }
        public string Data { get; set; } = "";

        public string GetCmdData()
        {
            // Data goes into the frame as it stands, so a field written with three digits shifts
            // the ones after it, as Command's comments say.
            string body = string.Format("{0:X2}{1:X2}{2:X2}{3}", DevId & 0xFF, Cmd & 0xFF, Data.Length / 2, Data);
            int sum = 0;
            foreach (byte b in BaseData.HexStringToByte(body) ?? new byte[0])
            {
                sum += b;
            }
            return string.Format("AA{0}{1:X2}55", body, sum & 0xFF);
        }

        //解析一帧，帧头、帧尾、长度或校验不对时返回 false
        public bool FromCmdString(string frame)
        {
            byte[] bytes = BaseData.HexStringToByte(frame);
            if (bytes == null || bytes.Length < 6 || bytes[0] != 0xAA || bytes[bytes.Length - 1] != 0x55 || bytes[3] != bytes.Length - 6)
            {
                return false;
            }
            int sum = 0;
            for (int i = 1; i < bytes.Length - 2; i++)
            {
                sum += bytes[i];
            }
            if ((sum & 0xFF) != bytes[bytes.Length - 2])
            {
                return false;
            }
            DevId = bytes[1];
            Cmd = bytes[2];
            Data = BaseData.ByteToHexString(bytes, 4, bytes[3], "");
            return true;
        }
    }
}
