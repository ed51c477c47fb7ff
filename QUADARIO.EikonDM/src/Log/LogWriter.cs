using System;
using System.IO;
using System.Text;
using System.Collections.Generic;


namespace QUADARIO.EikonDM.Log
{
    /// <summary>
    /// Class to help manager or writing log statements, opening and closing
    /// log files.
    /// </summary>
    class LogWriter
    {
        string filename = String.Empty;
        bool ready;
        List<string> stack = new List<string>();
        FileStream hFile;
        /// <summary>
        /// Nonzero means PreClose has written closing data at this offset; the next Open seeks back
        /// here so later lines overwrite that data.
        /// </summary>
        long position; //Track previous position for preclose method

        /// <summary>
        /// Protected constructor
        /// </summary>
        protected LogWriter()
        {
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~LogWriter()
        {
        }

        /// <summary>
        /// Sets the filename to the passed perams.  Must happen before any other file
        /// activity can take place.
        /// </summary>
        protected void SetFilename(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Called by sink derivatives prior to any log writing shinanigans.
        /// </summary>
        protected bool Begin(bool recreate)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                return false;
            }

            // Set before Open so the header Open writes goes to the file rather than into the
            // pending list, ahead of any lines FlushPending writes later.
            ready = true;
            return Open(recreate);
        }

        /// <summary>
        /// Call this method to kill the log sink.  No further logging will take place.
        /// </summary>
        protected bool End()
        {
            Close();
            ready = false;
            return true;
        }        

        /// <summary>
        /// Writes any pending data from the log.
        /// </summary>
        protected void FlushPending()
        {
            // Write's results are ignored and the list is cleared regardless, so pending lines
            // that fail to write are dropped.
            for (int i = 0; i < stack.Count; i++)
            {
                Write(stack[i]);
            }

            stack.Clear();
        }        

        /// <summary>
        /// Informs the sink about the pending end of the log.
        /// </summary>
        protected bool PreClose(string data)
        {
            if (!ready)
            {
                return false;
            }

            // A second PreClose before the file is reopened does nothing, and the first offset
            // stays in place.
            if (position != 0)
            {
                return true;
            }

            try
            {
                if (hFile != null)
                {
                    hFile.Flush();
                }
                FileInfo info = new FileInfo(filename);
                position = info.Length;
            }
            catch (Exception)
            {
                // With an unreadable or zero length no rewind happens later, and the data written
                // below stays in the log.
                position = 0;
            }

            bool ok = Write(data);
            ok &= Close();

            return ok;
        }

        #region Private functions

        /// <summary>
        /// Tries to oepn the log file for writing.
        /// </summary>
        /// <param name="recreate">True if we must create a new empty log.  Only set on startup</param>
        bool Open(bool recreate)
        {
            if (hFile != null)
            {
                return true;
            }

            bool needsHeader = false;

            //Recreate is a one shot intented to happen once at startup - this avoids issues if user has the log
            //file open in notepad or another app and we are restarted this flag means we will never delete the log file
            if (recreate)
            {
                try
                {
                    if (!System.IO.Directory.Exists(Path.GetDirectoryName(filename)))
                    {
                        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(filename));
                    }

                    //Open it for read and write - this will destroy any existing file
                    hFile = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite); 
                    needsHeader = true;
                }
                catch (Exception)
                {
                    hFile = null;
                }
            }
            else //Never open log for write only as it will assert if we open it twice accidentally
            {
                try
                {
                    // FileShare.ReadWrite lets other programs read the log while it is held open.
                    hFile = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite); 
                    FileInfo info = new FileInfo(filename);

                    //Seek to end of file on existing log which we did not delete.
                    if (info.Length > 0)
                    {
                        // Append to existing content; only an empty file gets the XML header.
                        hFile.Position = info.Length;
                    }
                    else
                    {
                        needsHeader = true;
                    }
                }
                catch (Exception)
                {
                    hFile = null;
                }
            }

            if (hFile == null)
            {
                return false;
            }

            //If we rewrite the log due to precloses then seek to position to rewrite it
            if (position > 0)
            {
                // Overrides the seek to the end so the closing data from PreClose is overwritten.
                hFile.Position = position;
                position = 0;
            }

            if (needsHeader)
            {
                Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine);
            }            

            return true;
        }

        /// <summary>
        /// Closes the log file if any is open.
        /// </summary>
        bool Close()
        {
            if (hFile != null)
            {
                hFile.Close();
                hFile = null;
            }
            return true;
        }
 
        #endregion

        #region Protected function

        /// <summary>
        /// Sink impl used to flush the line to the writer
        /// </summary>
        /// <param name="data">Data to write</param>
        /// <returns>True if written, false on failure or could not open log for write.</returns>
        protected bool Write(string data)
        {
            if (!ready)
            {
                // Until Begin succeeds, lines are held in memory and reported as written.
                stack.Add(data);
                return true;
            }

            if (!Open(false))
            {
                return false;
            }

            UTF8Encoding utf8Encoding = new UTF8Encoding();                        
            byte[] dataArray = null;
            bool failed = false;

            try
            {
                // GetBytes never adds a byte order mark, so each appended line is plain UTF-8.
                dataArray = utf8Encoding.GetBytes(data);
                hFile.Write(dataArray, 0, dataArray.Length);

                // Unless the setting equals "1", bytes may stay in the FileStream buffer until the
                // file is closed.
                if (EikonDM.Instance.parameters.GetValue("_forceLogFlush") == "1")
                {
                    hFile.Flush();
                }
            }
            catch (Exception)
            {
                failed = true;
            }

            return !failed;
        }

        #endregion
    }
}
