/*
 * Gathers details of video adapters and renders them either as numbered text lines or as a
 * five-column text table. VideoAdapterDetails stores each adapter's name, memory size in bytes,
 * color depth and driver data. It also derives display strings that read "n/a" when the memory or
 * depth is zero. Both renderings use those derived strings, so an unknown memory size is left out
 * of the numbered lines but shown as "n/a" in the table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUADARIO.SystemTest.Core.Fxt
{
    using Utils;

    public class VideoAdapterResult
    {
        private List<VideoAdapterDetails> _adapterList;
        public VideoAdapterResult()
        {
        }

        public List<VideoAdapterDetails> AdapterList
        {
            get
            {
                // The list is created on first access, so AdapterList is never null and AddAdapter
                // works on a new instance.
                return _adapterList ?? (_adapterList = new List<VideoAdapterDetails>());
            }
        }

        public void AddAdapter(VideoAdapterDetails adapter)
        {
            AdapterList.Add(adapter);
        }

        // 1. video adapter name x RAM (bytes) x bits/pixel
        public string GetDescription()
        {
            var sb = new StringBuilder();
            var index = 1;
            foreach (var a in AdapterList)
            {
                sb.Append(string.Format("{0}. {1}", index, a.Name));
                // Memory is left out when AdapterRam is zero, which AdapterRamWithUnit reports as
                // "n/a", and color depth is left out when it is zero. For example, a 32-bit
                // adapter with unknown memory gives "1. Name, Color depth 32 bits".
                if (!string.IsNullOrEmpty(a.AdapterRamWithUnit) 
                    && !"n/a".Equals(a.AdapterRamWithUnit))
                {
                    sb.Append(string.Format(", Memory {0}", a.AdapterRamWithUnit));
                }
                if (!a.BitPerpixel.Equals(0))
                {
                    sb.Append(string.Format(", Color depth {0} bits", a.BitPerpixel));
                }
                sb.Append("\n");
                index++;
            }

            return sb.ToString();
        }

        public string GetTableFormatDesc()
        {
            string[] colNames = new string[] { "Video Adapter Name", "Video RAM", "Color Depth (Bits)", "Adapter Drivers", "Driver Version" };
            // Unlike the screen table, an empty list still produces a table with only the header.
            // Every Name, DriverName and DriverVersion must be non-null, because DrawTextTable
            // reads each cell's Length.
            string[,] data = new string[this.AdapterList.Count, 5];
            for (int i = 0; i < this.AdapterList.Count; i++)
            {
                VideoAdapterDetails rec = this.AdapterList[i];
                data[i, 0] = rec.Name;
                data[i, 1] = rec.AdapterRamWithUnit;
                data[i, 2] = rec.BitPerpixelDisplay;
                data[i, 3] = rec.DriverName;
                data[i, 4] = rec.DriverVersion;


            }
            return TestResultUtil.DrawTextTable(colNames, data);
        }
    }

    public class VideoAdapterDetails
    {
        public long AdapterRam
        {
            get;
            private set;
        }

        public string AdapterRamWithUnit
        {
            get 
            {
                string retVal = "n/a";
               if (!AdapterRam.Equals(0))
               {
                   // Scales the byte count through the bytes, KB, MB, GB unit list with base 1024.
                   retVal = Utils.Format.FormatNumeric(AdapterRam.ToString(), "bytes,KB,MB,GB", 1024, 1);
               }
               return retVal;
            }
        }

        public int BitPerpixel
        {
            get;
            private set;
        }

        public string BitPerpixelDisplay
        {
            get
            {
                string retVal = "n/a";
                // A depth of zero or less shows as "n/a".
                if (BitPerpixel > 0)
                {
                    retVal = BitPerpixel.ToString();
                }
                return retVal;
            }
        }

        public string Name
        {
            get;
            private set;
        }
        public string DriverName
        {
            get;
            set;
        }
        public string DriverVersion
        {
            get;
            set;
        }

        public string Resolution
        {
            get;
            private set;
        }

        public VideoAdapterDetails(string name, string resolution, long ram, int bitPerpixel, string driverName, string driverVersion)
        {
            this.Name = name;
            this.Resolution = resolution;
            this.AdapterRam = ram;
            this.BitPerpixel = bitPerpixel;

            this.DriverName = driverName;
            this.DriverVersion = driverVersion;
        }
    }
}
