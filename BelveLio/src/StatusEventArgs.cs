/*
 * Carries a name and an optional type string as event data; with the one-argument constructor,
 * Type stays the empty string.
 */
using System;

namespace BelveLio
{
 public class StatusEventArgs : EventArgs
 {
  string _name = "";
  string _type = "";
  public string Name
  {
   get{ return(_name);}
   
  }
  public string Type
  {
   get{ return(_type);}
   
  }
  public StatusEventArgs(string name)
  {
   _name = name;
  }
                public StatusEventArgs(string name, string type)
                {
                    _name = name;
                    _type = type;
                }
 }
}
