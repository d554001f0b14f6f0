using System;

namespace SwitchRME.Link
{
  public class DataReceivedArgs : EventArgs
  {
    /// <summary>
    /// n bytes received from link.
    /// </summary>
    public readonly Byte[] Data;

    /// <summary>
    /// Create a new instance of DataReceivedArgs initialized with data, offset and count.
    /// </summary>
    public DataReceivedArgs(Byte[] data, Int32 offset, Int32 count)
    {
      // Copies only the given slice, so later reuse of the caller's buffer does not change Data.
      Data = new Byte[count];
      Array.Copy(data, offset, Data, 0, count);
    }

    /// <summary>
    /// Create a new instance of DataReceivedArgs initialized with a copy of data.
    /// </summary>
    public DataReceivedArgs(Byte[] data)
    {
      // The clone decouples Data from the caller's array; a null array throws here.
      Data = (Byte[])data.Clone();
    }
  }
}
