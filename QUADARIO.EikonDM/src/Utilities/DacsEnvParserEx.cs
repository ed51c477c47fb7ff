/*
 * Loads a dacs.env-style file as numbered lines, lets callers read or replace the value of a
 * `KEY=value;` entry, and writes the lines back. Init must succeed first: it fills fileContent and
 * sets loaded, and without that GetKey returns an empty string and SetKey returns -2. GetKey and
 * SetKey both scan the lines in order with GetDacsValue, so the first matching line wins. SetKey
 * only changes the in-memory lines and sets modified. Save rewrites the file through IFile only
 * when that flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Parse file located at: @"%CP_INITIALCONFIGDIR%cmdfmgr\dacs.env"
    /// </summary>
    internal class DacsEnvParserEx : IDacsEnvParser
    {
        /// <summary>
        /// Kept from Init so Save writes back to the same path that was read.
        /// </summary>
        private string dacsEnvFilePath = string.Empty;
        /// <summary>
        /// File's content
        /// </summary>
        private readonly Dictionary<int, string> fileContent;
        /// <summary> key/ content content modified property </summary>
        private bool modified;
        /// <summary> File loaded property </summary>
        private bool loaded;
        /// <summary>
        /// Constructor
        /// </summary>
        public DacsEnvParserEx()
        {
            // Keys are line numbers from 0 upward, each assigned as fileContent.Count at the time
            // of the add; the index loops in GetKey and SetKey rely on this contiguous numbering.
            fileContent = new Dictionary<int, string>();
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="aDacsEnvFilePath">Full path of Dacs.env file</param>
        /// <returns>-2==> failed, 0 ==> success</returns>
        public int Init( string aDacsEnvFilePath )
        {
            dacsEnvFilePath = aDacsEnvFilePath;
            //
            // Try to read content of dacs.env file.
            var lLogger = ObjectProvider.GetInstance<ILogger>();

            var lText = ObjectProvider.GetInstance<IFile>().ReadAllLines( dacsEnvFilePath );

            // A missing or unreadable file (null) and an empty file both count as a failed load,
            // which leaves loaded false.
            if( lText == null ||
                lText.Length == 0 )
            {
                lLogger.Warning( "Dacs.env file could not be open (" + dacsEnvFilePath + ")" );
                loaded = false;
                return -2;
            }

            foreach( var lString in lText )
            {
                fileContent.Add( fileContent.Count, lString );
            }

            loaded = true;

            lLogger.Trace( "Finished loading dacs.env (" + dacsEnvFilePath + ") file." );
            return 0;
        }

        /// <summary>
        /// GetKey
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetKey( string key )
        {
            if( !loaded )
            {
                return "";
            }

            for( int index = 0; index < fileContent.Count; index++ )
            {
                string lineContent = fileContent[index];
                //
                string value = string.Empty;

                // Returns at the first match, so a key that appears on several lines only ever
                // yields its earliest line.
                if( GetDacsValue( lineContent, key, ref value ) )
                {
                    return value;
                }
            }
            //
            ObjectProvider.GetInstance<ILogger>().Warning( "No key with name: [" + key + "]" );
            // A failed load, an absent key and a key set to an empty value all return an empty
            // string.
            return "";
        }

        /// <summary>
        /// SetKey
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int SetKey( string key, string value )
        {
            if( !loaded )
            {
                return -2; //Failed
            }

            int errorCode = 0;//Success

            //
            int index;
            //
            for( index = 0; index < fileContent.Count; index++ )
            {
                var lineContent = fileContent[index];
                //
                var currentValue = string.Empty;

                // On a match the line is rebuilt from the key, the new value and the trailing text
                // after the last ';' or quote. For example, setting FOO to new on "FOO=old; export
                // FOO" keeps the suffix " export FOO" and gives "FOO=new; export FOO".
                if( GetDacsValue( lineContent, key, ref currentValue ) )
                {
                    // Do not allow ';' in variable names
                    var newValue = value;
                    // A value containing ';' is quoted so that GetDacsValue, which ends the value
                    // at the last ';', does not cut it short; the quotes are stripped again on
                    // read.
                    if( newValue.Contains( ";" ) )
                    {
                        newValue = "\"" + newValue + "\"";
                    }
                    //
                    var lineSuffix = Regex.Match( lineContent, @"([^;\""""]*)$" ).Value;
                    //
                    fileContent[index] = key + "=" + newValue + ";" + lineSuffix;
                    //
                    modified = true;
                    //
                    return errorCode;
                }
            }


            ObjectProvider.GetInstance<ILogger>().Warning( "No key with name: [" + key + "]" );

            // An unknown key is appended as a new line in the same form, e.g. FOO with bar gives
            // "FOO=bar; export FOO".
            var keyValue = value.Contains(";") ? key + "=\"" + value + "\"; export " + key : key + "=" + value +"; export " + key;
            // Key does not exist, we create it.
            fileContent.Add( fileContent.Count, keyValue );
            modified = true;

            return errorCode;
        }

        /// <summary>
        /// A line matches only if it starts with key, the characters between key and the first '='
        /// after it are blank, and the line contains a ';'. The value is the text between that '='
        /// and the last ';', with double quotes removed.
        /// </summary>
        private bool GetDacsValue( string lineContent, String key, ref String value )
        {
            if (value == null)
            { return false; }
            value = "";
            if( !lineContent.StartsWith( key ) )
            {
                return false;
            }
            //
            int index = key.Length;
            int indexq = lineContent.IndexOf( '=' , index);

            if( indexq == -1 )
            {
                return false;
            }


            while( IsSpace( lineContent, index ) && ( index < indexq ) ) index++;
            // Rejects prefix matches: key FO against "FOO=1;" stops at 'O' before '=', so index
            // stays below indexq and the line does not match.
            if( index < indexq )
            {
                return false;
            }


            int lastq = lineContent.LastIndexOf( @";", StringComparison.Ordinal );
            if( lastq == -1 )
            {
                return false;
            }

            // For "FOO=bar; export FOO", indexq is 3 and lastq is 7, so Substring(4, 3) yields
            // bar.
            value = lineContent.Substring( indexq + 1, ( lastq - indexq ) - 1 );

            value = value.Replace( "\"" , "");

            return true;
        }

        private bool IsSpace( String data, int pos )
        {
            String s = data.Substring( pos, 1 );
            return String.IsNullOrWhiteSpace( s );
        }

        /// <summary>
        /// SaveFile
        /// </summary>
        /// <returns></returns>
        public int Save()
        {
            var lLogger = ObjectProvider.GetInstance<ILogger>();

            if( !modified )
            {
                lLogger.Trace("dacs.env not saved (not modified)" );
                return 0;
            }

            using( new BlocLog( "DacsEnvParserEx.Save" ) )
            {
                int result;

                // Nothing is written when no lines are held, even if modified is set.
                if (fileContent.Count == 0)
                {
                    result = 0;
                    return result;
                }

                // Lines are written in the dictionary's enumeration order rather than by looping
                // over keys 0..Count-1.
                var lContent = fileContent.Values.ToArray();

                // A false result from WriteAllLines is reported as -2. modified is not cleared
                // here, so a later Save writes again.
                if( !ObjectProvider.GetInstance<IFile>().WriteAllLines( dacsEnvFilePath, lContent ) )
                {
                    lLogger.Error( "Failed to rewrite " + dacsEnvFilePath );
                    result = -2;
                    return result;
                }

                lLogger.Trace("{0} -> {1}", GetType().Name + ".DacsEnvParserEx.Save", 0 );

                result = 0;

                return result;
            }
        }
    }
}
