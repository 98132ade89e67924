/*
 * Static helpers convert bytes to and from other forms: marshaled structures, colon-separated MAC
 * text, hex text and byte-swapped 16-bit values. Each method stands alone with no shared state,
 * and the struct conversions copy through a temporary unmanaged buffer sized by Marshal.SizeOf.
 */
using System;
using System.Runtime.InteropServices;
namespace System.Data
{
    public class BaseData
    {

        public static String GetMacString(byte[] src)
        {
            string strRet = "";
            // Only the first six bytes are read, so {0x00,0x1A,0x2B,0x3C,0x4D,0x5E} gives
            // 00:1A:2B:3C:4D:5E, and an array shorter than six throws.
            for (int i = 0; i < 6; i++)
            {
                if (i > 0)
                {
                    strRet += ":";
                }
                strRet += String.Format("{0:X02}", src[i]);
            }
            return strRet;

        }


        public static byte[] StructToBytes(Object structObj, Type type)
        {
            int size = Marshal.SizeOf(type);
            byte[] bytes = new byte[size];

            IntPtr structPtr = Marshal.AllocHGlobal(size);


            Marshal.StructureToPtr(structObj, structPtr, false);
            Marshal.Copy(structPtr, bytes, 0, size);
            Marshal.FreeHGlobal(structPtr);



            return bytes;
        }

        public static Object ByteToStruct(byte[] bytes, Type type)
        {
            if (bytes == null)
            {
                return null;
            }

            int size = Marshal.SizeOf(type);


            // Too-short input returns null instead of reading past the array, and any extra
            // trailing bytes are ignored.
            if (size > bytes.Length)
            {
                return null;
            }


            IntPtr structPtr = Marshal.AllocHGlobal(size);


            Marshal.Copy(bytes, 0, structPtr, size);
            object obj = Marshal.PtrToStructure(structPtr, type);


            Marshal.FreeHGlobal(structPtr);


            return obj;
        }


        public static UInt16 SwitchByte(UInt16 src)
        {
            // Swaps the two bytes, so 0x1234 becomes 0x3412, and the cast drops the bits shifted
            // above 16.
            return (UInt16)(src >> 8 | src << 8);
        }


        public static String ByteToHexString(byte[] btSrc, int offset, int len, String space)
        {
            byte[] btDst = new byte[len];
            Array.Copy(btSrc, offset, btDst, 0, len);
            return ByteToHexString(btDst, space);
        }
        public static String ByteToHexString(byte[] btSrc, String space)
        {
            String string16 = "";

            for (int i = 0; i < btSrc.Length; ++i)
            {
                // The separator follows every byte, including the last, so bytes 01 and 02 with a
                // space give "01 02 " with a trailing space.
                string16 += String.Format("{0:X2}{1}", btSrc[i], space);
            }

            return string16;
        }


        public static byte[] HexStringToByte(String src)
        {
            if (String.IsNullOrEmpty(src))
            {
                return null;
            }

            byte[] bRet = new byte[src.Length / 2];

            int index = 0;
            try
            {

                // An odd-length string makes the last Substring run past the end and throw, so
                // null is returned, as it is for non-hex digits.
                for (int i = 0; i < src.Length; i += 2)
                {
                    bRet[index++] = (byte)Convert.ToInt16(src.Substring(i, 2), 16);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return bRet;
        }
    }
}
