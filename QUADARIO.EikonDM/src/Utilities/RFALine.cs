/*
 * Parses one line of an RFA configuration file into a path and a value, records whether the line
 * is active or a comment, and writes it back out. Decode sorts the raw text into a case. Lines
 * starting with "## " are disabled entries whose path and value are still parsed, so Comment can
 * disable an entry and SetValue can bring it back. GetData returns the stored text for comments
 * and a rebuilt "path = value" for active lines.
 */
using System;

namespace QUADARIO.EikonDM.Utilities
{
	/// <summary>
	/// <information>
	/// Each line in RFA configuration file will be split into 2 parts => comment and path.
	/// If it is not any comment line!!
	/// </information>
	/// </summary>
	internal class RFALine
	{
		/// <summary>
		/// Raw text as last read, or as produced by Comment; GetData returns it only while the line
		/// is a comment.
		/// </summary>
		private String data = "";
		public String path = "";
		public String value = "";
		public bool comment = true;

		public RFALine()
		{
			data = "";
			path = "";
			value = "";
			comment = true;
		}

		public void Decode(String line)
		{
			data = line;
			path = "";
			value = "";
			line = line.Trim();

			/* Commented elements */
			if ((line.Length >= 3) && (line.Substring(0, 3) == "## "))
			{
				// A "## " line is a disabled entry: its path and value are parsed without warnings
				// so IsMycomment can later recognise it.
				comment = true;
				DecodePath(line.Substring(3), false);
			}
			
            /* Comments */
            else if ((line.Length >= 1) && (line.Substring(0, 1) == "#"))
			{
				comment = true;
			}
			
            /* Blank Line */
            else if (line == "")
			{
				comment = true;
			}
			
            /* Actual Line */
            else
            {
                // On a syntax error DecodePath sets comment back to true, so a malformed line is
                // kept verbatim rather than rewritten.
                comment = false;
				DecodePath(line, true);
			}
		}

		private void DecodePath(String line, bool warn)
		{
			/* First we split off path and value */
			int pv = line.IndexOf('=');
			if(pv < 0)
			{
				if (warn)
                {
                    Log.Logger.Instance.Warning("Syntax error in \"" + line + "\" : = expected");
					comment = true;
				}

				return;
			}

			// With warnings off, a missing leading backslash is tolerated and the path and value
			// are still taken; for example "## a = 5" gives path "a" and value "5".
			if(!line.StartsWith(@"\"))
			{
				if (warn)
                {
                    Log.Logger.Instance.Warning("Syntax error in \"" + line + "\" : \\ expected");
					comment = true;
					return;
				}
			}

			path = line.Substring(0, pv).Trim();

			value = line.Substring(pv + 1).Trim();
		}

		public bool IsBlank()
		{
			return ( comment && (data == "") );
		}

		public String GetData()
		{
			if(comment)
			{
				return data;
			}

			// Active lines are rebuilt, so the spacing around = always comes out as single spaces.
			return path + " = " + value;
		}

		public bool match(String path)
		{
			return ( (String.Compare(this.path, path, true) == 0) );
		}

		public void Comment()
		{
			if(comment)
			{
                Log.Logger.Instance.Error("Should not comment [" + data + "]");
			}

			comment = true;
			data = "## " + 
				path + 
				" = " + value;
		}

		public void UpdatePath(String path)
		{
			if(this.path == path)
			{
				return;
			}
            
            Log.Logger.Instance.Trace("Updating path [" + this.path + "] to [" + path + "]");

			this.path = path;
		}

		public bool SetValue(String value)	// return true if changed
		{
			bool retVal = false;

			if(comment)
            {
				// Only a "## " entry with a parsed path can be revived; for any other comment the
				// value below is still stored, but GetData keeps returning the unchanged comment
				// text.
				if(IsMycomment() == false)
				{
                    Log.Logger.Instance.Error("Could not set value [" + value + "] - Invalid comment [" + data + "]");
				}	
				else
				{
					comment = false;
					data = "";
					retVal = true;
                    Log.Logger.Instance.Trace("Uncommenting \"" + path + "\"");
				}
			}

			if(this.value == value)
			{
                Log.Logger.Instance.Trace("Already set: \"" + path + "\" == [" + this.value + "]");
			}
			else
			{
                Log.Logger.Instance.Trace("Replacing: \"" + path + "\" : \"" + this.value + "\" => [" + value + "]");
				this.value = value;
				retVal = true;
			}

			return retVal;
		}

		private bool IsMycomment()
		{
			return comment && (data.Length >= 3) && (data.Substring(0, 3) == "## ") && (path != "");
		}

		public void Init(String path, String value)
		{
			data = "";
			comment = false;
			this.path = path;
			this.value = value;
		}

		/* Return the length of the common path */
		public int CommonPath(String path)
		{
			// Counts the leading characters shared with the given path, ignoring case; for example
			// "\A\bc" against "\a\bd" gives 4. Plain comments score 0.
			if ((comment == true) && (IsMycomment() == false))
			{
				return 0;
			}

			int count = 0;
			int retVal = count;
			String thisC;
			String inC;
			int len = (this.path.Length < path.Length) ? this.path.Length : path.Length;

			for (int i = 0; i < len; i++)
			{
				retVal = count;
				thisC = path.Substring(i, 1).ToLower();
				inC = this.path.Substring(i, 1).ToLower();
				if (thisC != inC)
				{
					return retVal;
				}

				count++;
			}

			retVal = count;

			return retVal;
		}
	}
}
