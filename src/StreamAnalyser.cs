/*
 * Splits a serial byte stream into frames that run from 0xC0 to 0xC1. _residue holds a partial
 * frame between calls, so a frame split across reads is still returned whole, e.g. {C0 01} then
 * {02 C1} yields C0 01 02 C1.
 */
namespace SwitchRME
{
    using System;
    using System.Collections.Generic;

    internal class StreamAnalyser
    {
        protected List<byte> _residue = new List<byte>();

        public StreamAnalyser() { }

        public byte[][] AnalyseATSWP(byte[] bytes, int startIndex, int length)
        {
            byte[] destinationArray = new byte[length];
            Array.Copy(bytes, startIndex, destinationArray, 0, length);
            return this.AnalyseATSWP(destinationArray);
        }

        public byte[][] AnalyseATSWP(byte[] bytes)
        {
            List<byte[]> list = new List<byte[]>();
            foreach (byte b in bytes)
            {
                // A C0 starts a new frame and drops any unfinished one. Bytes outside a frame are
                // skipped, and a frame longer than 1024 bytes is discarded.
                if ((b == 0xc0) && (this._residue.Count != 0))
                {
                    this._residue.Clear();
                }
                else if ((b != 0xc0) && (this._residue.Count == 0))
                {
                    continue;
                }
                this._residue.Add(b);
                if (b == 0xc1)
                {
                    list.Add(this._residue.ToArray());
                    this._residue.Clear();
                }
                if (this._residue.Count > 0x400)
                {
                    this._residue.Clear();
                }
            }
            return list.ToArray();
        }
    }
}
