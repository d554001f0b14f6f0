/*
 * Event data that carries any single object, read back through Obj.
 */
using System;

namespace SwitchRME
{
  public class ObjectEventArgs : EventArgs
  {
    protected Object _obj;
    public Object Obj
    {
      get { return _obj; }
    }

    public ObjectEventArgs(Object obj)
    {
      _obj = obj;
    }
  }
}
