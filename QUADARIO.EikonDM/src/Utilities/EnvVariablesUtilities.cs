/*
 * Writes a snapshot of the process's environment variables to an XML file as Variable elements
 * with Name and Value attributes, adding one extra entry saying whether the operating system is
 * 64-bit. It can later read back a single value from such a file by name, ignoring ASCII letter
 * case. Each lookup rereads the whole file, and the lazily created singleton is the only shared
 * state. Both methods swallow exceptions, reporting failure as -2 or an empty string.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Xml;

namespace QUADARIO.EikonDM.Utilities
{
  class EnvVariablesUtilities : IEnvVariablesUtilities
  {
    private static EnvVariablesUtilities instance = null;

    public static EnvVariablesUtilities Instance
    {
      get
      {
        if( instance == null )
          instance = new EnvVariablesUtilities( );

        return instance;
      }
    }

    public int SaveCurrentToFile( string path )
    {
      try
      {
        StreamWriter streamWriter = new StreamWriter( path, false );

        streamWriter.WriteLine( @"<?xml version=""1.0"" encoding=""UTF-8""?>" );
        streamWriter.WriteLine( @"<Root>" );
        IDictionary environmentVariables = Environment.GetEnvironmentVariables( );
        foreach( DictionaryEntry environmentVariable in environmentVariables )
        {
          // SecurityElement.Escape replaces quotes, ampersands and angle brackets, so a value
          // holding them still gives a well-formed attribute.
          streamWriter.WriteLine( @"<Variable Name=""{0}"" Value=""{1}""/>", SecurityElement.Escape( environmentVariable.Key.ToString( ) ), SecurityElement.Escape( environmentVariable.Value.ToString( ) ) );
        }
        // The boolean is written through its string form, True or False, which needs no escaping.
        streamWriter.WriteLine( @"<Variable Name=""{0}"" Value=""{1}""/>", "Is64BitOperatingSystem", Environment.Is64BitOperatingSystem );
        streamWriter.WriteLine( @"</Root>" );

        streamWriter.Dispose( );
      }
      catch( Exception )
      {
        // Any failure, such as an unwritable path, returns -2, while success returns 0.
        return -2;
      }

      return 0;
    }

    public string GetValue( string path, string variable )
    {
      XmlDocument document;

      if( FileUtilities.FileExists( path ) )
      {
        try
        {
          document = new XmlDocument( );

          using( StreamReader streamReader = new StreamReader( path ) )
          {
            document.LoadXml( streamReader.ReadToEnd( ) );

            streamReader.Dispose( );
          }

          // Should be case insensitive
          String translate = "translate(@Name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')";
          // Both sides are lowercased, so looking up "Path" builds 'path' and matches Name="PATH".
          String xpath = "//Root/Variable[" + translate + "=" + ToXPathLiteral( variable.ToLowerInvariant() ) + "]";

          XmlNode nodeApplicationSettings = document.SelectSingleNode( xpath );
          return XmlUtilities.GetNodeAttribute( nodeApplicationSettings, "Value", "" );
        }
        catch( Exception )
        {
        }
      }

      // Reached when the file is absent or loading or querying it throws.
      return string.Empty;
    }

    /// <summary>
    /// XPath 1.0 literals have no escape character, so the method picks whichever quote the value
    /// lacks. When the value holds both, it splits at apostrophes and joins the pieces with concat,
    /// so it's "x" becomes concat('it', "'", 's "x"').
    /// </summary>
    private static string ToXPathLiteral( string value )
    {
      if( !value.Contains( "'" ) )
        return "'" + value + "'";

      if( !value.Contains( "\"" ) )
        return "\"" + value + "\"";

      return "concat('" + value.Replace( "'", "', \"'\", '" ) + "')";
    }
  }
}
