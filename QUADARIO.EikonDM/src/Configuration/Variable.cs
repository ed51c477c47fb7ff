/*
 * Holds one named configuration value as plain strings, along with its type, the source it came
 * from and a save setting. Dirty starts false on construction and is cleared again by ResetDirty.
 */
using System;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Messages;

namespace QUADARIO.EikonDM.Configuration 
{
  public class Variable
  {
      /// <summary>
      /// Save is a string that defaults to "yes", not a bool.
      /// </summary>
      public Variable(string sName, string sType, string sValue, string sFrom, string sSave = "yes")
      {
        Name = sName;
        Type = sType;
        Value = sValue;
        From = sFrom;
        Save = sSave;
        Dirty = false;

      }
      public string Name { get; set; }
      public string Type { get; set; }
      public string Value { get; set; }
      public string From { get; set; }
      public string Save { get; set; }
      public bool Dirty { get; set; }

      public void ResetDirty()
      {
          this.Dirty = false;
      }

      /// <summary>
      /// These three strings are the labels meant for From.
      /// </summary>
      public static readonly string FROMCOMMANDLINE = "command line";
      public static readonly string FROMCONFIGFILE = "config file";
    public static readonly string FROMDEFAULT = "default";
  }
}
