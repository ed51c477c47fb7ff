using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Parse file located at: @"%CP_INITIALCONFIGDIR%cmdfmgr\dacs.env"
    /// </summary>
    internal class DacsEnvParser
    {
        /// <summary>
        /// Comments below use the file's line layout, where each line holds an assignment such as
        /// KEY=value; followed by optional trailing text.
        /// </summary>
        private string dacsEnvFile = string.Empty;
        private string dacsEnvFilePath = string.Empty;
        /// <summary> File loaded property </summary>
        private bool loaded = false;
        /// <summary>
        /// Keys are line indexes, 0 to Count-1 in file order, so the loops and Save can index by
        /// position and new lines must use Count as their key.
        /// </summary>
        private Dictionary<int, string> fileContent = null;
        /// <summary> key/content content modified property </summary>
        private bool modified = false;

        public DacsEnvParser()
        {
            fileContent = new Dictionary<int, string>();
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="dacsEnvFilePath">Full path of Dacs.env file</param>
        /// <returns>-2==> failed, 0 ==> success</returns>
        public int Init( string dacsEnvFilePath )
        {
            this.dacsEnvFilePath = dacsEnvFilePath;
            //
            // Try to read content of dacs.env file.
            // We are using the System.IO.File instead of our QUADARIO.FileSystem.IO TF
            // Because we might use Eikon DM After Opening a session, in this case we could get a QUADARIO.FileSystem
            // Impersonated by eikon and could not access to that file.
            // That problem is not solved yet, because, we are reading the dacs.env during installation process, when 
            // signing on eikon, and user is not imitated.
            // we then may want to use our QUADARIO.FileSystem.IO (if is possible to access those files while the user is not impersonated)
            try
            {
                using( StreamReader sr = System.IO.File.OpenText( dacsEnvFilePath ) )
                {
                    String dacsEnvContent = String.Empty;

                    while( ( dacsEnvContent = sr.ReadLine() ) != null )
                    {
                        // Using Count as the key keeps keys contiguous and in file order.
                        fileContent.Add( fileContent.Count, dacsEnvContent );
                    }

                    sr.Close();

                    // GetKey and SetKey do nothing until this flag is set, so a failed load can
                    // never lead to a file being written.
                    loaded = true;
                    //
                    Logger.Instance.Trace( "Finished loading dacs.env (" + dacsEnvFilePath + ") file.", null);
                    return 0;
                }
            }
            catch( Exception )
            {
                Logger.Instance.Warning( "Dacs.env file could not be open (" + dacsEnvFilePath + ")", null );
                loaded = false;
                return -2;
            }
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
                // An unloaded file and a missing key both return an empty string, so callers
                // cannot tell them apart.
                return "";
            }

            string lineContent = "";

            // The first matching line wins, so a key defined twice reads its earliest value.
            for( int index = 0; index < fileContent.Count; index++ )
            {
                lineContent = fileContent[index];
                //
                string value = string.Empty;

                if( GetDacsValue( lineContent, key, ref value ) )
                {
                    return value;
                }
            }
            //
            Logger.Instance.Warning( "No key with name: [" + key + "]" , null );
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

            string lineContent = "";
            //
            int index;
            //
            for( index = 0; index < fileContent.Count; index++ )
            {
                lineContent = fileContent[index];
                //
                string currentValue = string.Empty;

                if( GetDacsValue( lineContent, key, ref currentValue ) )
                {
                    // Do not allow ';' in variable names
                    String newValue = value;
                    // A value containing ';' is quoted so GetDacsValue, which cuts at the last
                    // ';', cannot split it. For example a;b is written as "a;b".
                    if( newValue.Contains( ";" ) )
                    {
                        newValue = "\"" + newValue + "\"";
                    }
                    //
                    //
                    String lineSuffix = Regex.Match( lineContent, @"([^;\""""]*)$" ).Value;
                    //
                    fileContent[index] = key + "=" + newValue + ";" + lineSuffix;
                    //
                    modified = true;
                    //
                    return errorCode;
                }
            }


            Logger.Instance.Warning( "No key with name: [" + key + "]", null );

            // A missing key is appended as a new line in the same KEY=value; export KEY layout
            // that GetKey can parse.
            String keyValue = string.Empty;
            if( value.Contains( ";" ) )
            {
                keyValue = key + "=\"" + value + "\"; export " + key;
            }
            else
            {
                keyValue = key + "=" + value + "; export " + key;
            }
            // Key does not exist, we create it.
            fileContent.Add( fileContent.Count, keyValue );
            modified = true;

            return errorCode;
        }

        /// <summary>
        /// Returns true only when the line starts with key, has only whitespace up to '=', and has
        /// a ';'. The value is the text between '=' and the last ';' with all quotes removed. For
        /// example FOO = "a;b"; export FOO gives a;b.
        /// </summary>
        private bool GetDacsValue( string lineContent, String key, ref String value )
        {
            bool result = false;
            value = "";
            // StartsWith alone would also match a longer key with this prefix, but the whitespace
            // check below then rejects that line.
            if( !lineContent.StartsWith( key ) )
            {
                return result;
            }
            //
            int index = key.Length;
            int indexq = lineContent.IndexOf( '=' , index);

            if( indexq == -1 )
            {
                return result;
            }


            while( IsSpace( lineContent, index ) && ( index < indexq ) ) index++;
            // Stopping before '=' means some non-space character follows the key, for example
            // FOOBAR= when looking up FOO.
            if( index < indexq )
            {
                return result;
            }


            // The last ';' is used, not the first, so quoted values that contain ';' stay whole.
            int lastq = lineContent.LastIndexOf( @";" );
            if( lastq == -1 )
            {
                return result;
            }

            result = true;

            value = lineContent.Substring( indexq + 1, ( lastq - indexq ) - 1 );

            value = value.Replace( "\"" , "");

            return result;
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
            // An unmodified file is never rewritten, which also covers the case where Init failed.
            if( !modified )
            {
                Logger.Instance.Trace("dacs.env not saved (not modified)", null );
                return 0;
            }

            using( new BlocLog( GetType().Name + "." + MethodBase.GetCurrentMethod().Name ) )
            {
                int result = 0;

                try
                {
                    // The file is overwritten in place. If the write fails part way, the file may
                    // be left truncated.
                    using( StreamWriter writer = new StreamWriter( dacsEnvFilePath ) )
                    {

                        for( int index = 0; index < fileContent.Count; index++ )
                        {
                            writer.WriteLine( fileContent[index] );
                        }

                        writer.Close();


                        Logger.Instance.Trace("{0} -> {1}", GetType().Name + "." + MethodBase.GetCurrentMethod().Name, result );
                    }
                }
                catch( Exception e )
                {
                    Logger.Instance.Error( "Failed to rewrite " + dacsEnvFilePath + " : " + e.Message, null );
                    result = -2;
                }

                return result;
            }
        }
    }
}
