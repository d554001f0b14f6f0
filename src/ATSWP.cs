/*
 * Builds and parses frames that begin with 0xC0 and end with 0xC1. PackToATSWP_00 wraps raw bytes
 * with two length fields and escapes delimiter bytes, and PackToATSWP_C6A wraps an ASCII id.
 * UnpackFromATSWP checks the delimiters, branches on the type byte, and returns null with type
 * 0xFF when any check fails. All methods are static and share no state.
 */
namespace SwitchRME
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class ATSWP
    {
        public ATSWP() { }

        #region 打包函数集

        /// <summary>
        /// 打包二进制到ATSWP-T00协议格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] PackToATSWP_00(byte[] data)
        {
            List<byte> list = new List<byte>();
            // The header is C0, type 00, the raw payload length (big-endian), then two bytes that
            // are filled with the whole frame length at the end.
            list.Add(0xC0);
            list.Add(0x00);
            list.Add((byte)(data.Length >> 8));
            list.Add((byte)(data.Length));
            list.Add(0x00);
            list.Add(0x00);
            foreach (byte b in data)
            {
                // Any C0, C1 or C3 byte becomes C3 followed by the byte with bit 0x20 set (C0
                // becomes E0), so C0 and C1 appear only at the frame edges.
                if (b == 0xC0 || b == 0xC1 || b == 0xC3)
                {
                    list.Add(0xC3);
                    list.Add((byte)(b | 0x20));
                }
                else
                    list.Add(b);
            }
            list.Add(0xC1);
            // The total length counts header, escaped payload and trailer, so payload 12 C0 gives
            // C0 00 00 02 00 0A 12 C3 E0 C1; only the low 16 bits of each length are kept.
            list[4] = (byte)(list.Count >> 8);
            list[5] = (byte)list.Count;
            return list.ToArray();
        }

        /// <summary>
        /// 打包设备ID到ATSWP-TC6协议格式
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static byte[] PackToATSWP_C6A(string id)
        {
            List<byte> list = new List<byte>();
            // Seven framing bytes plus one per id character, so this field equals the whole frame
            // length: id "AB" gives 9. The id bytes are not escaped.
            ushort length = (ushort)(7 + id.Length);
            list.Add(0xC0);
            list.Add(0xC6);
            list.Add((byte)(length >> 8));
            list.Add((byte)(length));
            list.Add(0x01);
            list.AddRange(Encoding.ASCII.GetBytes(id));
            list.Add(0x0A);
            list.Add(0xC1);
            return list.ToArray();
        }

        #endregion

        #region 解包函数集

        /// <summary>
        /// 解包ATSWP到二进制
        /// </summary>
        /// <param name="data"></param>
        /// <param name="T">数据类型，ATSWP-00返回0x00, ATSWP-TC6返回0xc6, 其余返回0xFF</param>
        /// <returns></returns>
        public static byte[] UnpackFromATSWP(byte[] data, out byte T)
        {
            T = 0xFF;
            byte[] bytes = null;
            if (data.Length < 3 || data[0] != 0xC0 || data[data.Length - 1] != 0xC1)
                return bytes;
            switch (data[1])
            {
                case 0x00:
                    if (data.Length >= 7)
                    {
                        ushort wLen = (ushort)(data[3] | data[2] << 8);
                        ushort wSubLen = (ushort)(data[5] | data[4] << 8);
                        // The stored total must equal the received length, and the escaped region
                        // (total minus 7 framing bytes) can never be shorter than the raw payload.
                        if (wSubLen == data.Length && wSubLen - 7 >= wLen)
                        {
                            List<byte> list = new List<byte>();
                            int i = 6;
                            while (i < wSubLen - 1)
                            {
                                // An escape byte consumes the byte after it and clears bit 0x20,
                                // so C3 E0 yields C0; a result that does not match wLen exactly is
                                // rejected.
                                if (data[i] == 0xC0 || data[i] == 0xC1 || data[i] == 0xC3)
                                {
                                    list.Add((byte)(data[++i] & 0xDF));
                                }
                                else
                                    list.Add(data[i]);
                                i++;
                            }
                            if (list.Count == wLen)
                            {
                                bytes = list.ToArray();
                                T = data[1];
                            }
                        }
                    }
                    break;
                case 0xC6:
                    if (data.Length >= 8)
                    {
                        ushort wLen = (ushort)(data[3] | data[2] << 8);
                        if (wLen == data.Length && data[4] == 0x00)
                        {
                            // Here the length field is the whole frame length and byte 4 must be
                            // zero; every byte from index 5 up to the trailing C1 is returned,
                            // e.g. 3 bytes for a 9-byte frame.
                            bytes = new byte[data.Length - 6];
                            Array.Copy(data, 5, bytes, 0, bytes.Length);
                            T = data[1];
                        }
                    }
                    break;
            }
            return bytes;
        }

        #endregion
    }
}
