/*
 * Event data with a copy of count bytes from data starting at offset, a Tx or Rx direction, and a
 * source.
 */
using System;

namespace SwitchRME.Link
{
  public class DataTxRxArgs : EventArgs
  {
    public enum Src
    {
      Unknown = 0,
      Software = 1,
      Basic = 2,
      Recerve = 3,
    }
    public enum TxRx
    {
      Tx,
      Rx,
    }
    public readonly TxRx _txrx;
    public Src _src;
    public readonly Byte[] _data;
    public DataTxRxArgs(TxRx txrx, Byte[] data, Int32 offset, Int32 count)
    {
      _txrx = txrx;
      // Starts as Unknown; the field is writable so the source can be set later.
      _src=Src.Unknown;
      _data = new Byte[count];
      Array.Copy(data, offset, _data, 0, count);
    }
  }
}
