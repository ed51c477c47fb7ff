/*
 * Reads a JSON metadata file that names the test cases to run, optionally with parameters, the
 * result folder, a dedicated group and an optional parent process id. ReadMetadata deserializes
 * the file and deletes it. It then turns ResultPath from a folder into the full path of a
 * time-stamped .ops result file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace QUADARIO.SystemTest.OpsConsole.Core
{
    [DataContract]
    public class Metadata
    {
        [DataMember(Name = "path")]
        public string ResultPath { get; set; }

        [DataMember(Name = "test")]
        public HashSet<string> SelectedTestCaseNames { get; set; }

        [DataMember(Name = "testWithParams")]
        public HashSet<TestCaseWithParams> SelectedTestCaseNameWithParams { get; set; }

        /// <summary>
        /// Although private, it is still filled from parentProcessId in the JSON; it is used only
        /// in the result file name.
        /// </summary>
        [DataMember(Name = "parentProcessId")]
        private int? ProcessId { get; set; }

        [DataMember(Name = "dedicatedGroup")]
        public string DedicatedGroup { get; set; }

        /// <summary>
        /// The file is deleted before the null check, so it is removed even when deserialization
        /// yields no Metadata; a failed delete is only logged. With ProcessId 1234, the name is
        /// techsupport_, then a 14-digit local timestamp, then _1234.ops; without a ProcessId, it
        /// ends in .ops directly after the timestamp.
        /// </summary>
        public static Metadata ReadMetadata(string metadataFilePath)
        {
            Metadata md;

            using (var fs = new FileStream(metadataFilePath, FileMode.Open))
            {
                var ser = new DataContractJsonSerializer(typeof(Metadata));
                md = ser.ReadObject(fs) as Metadata;
            }
            try
            {
                File.Delete(metadataFilePath);
            }
            catch (Exception ex)
            {
                Logger.Information("[ReadMetadata] Unable to remove file : {0}", metadataFilePath);
                Logger.Information("[ReadMetadata] Error message : {0}", ex.Message);
            }

            if (md == null)
            {
                throw new Exception("Metadata.ReadMetadata(): Cannot read the meta data file at " + metadataFilePath);
            }

            string fileName;

            if (md.ProcessId == null)
            {
                fileName = string.Format("techsupport_{0}.ops", DateTime.Now.ToLocalTime().ToString("yyyyMMddHHmmss"));
            }
            else
            {
                fileName = string.Format("techsupport_{0}_{1}.ops",
                                        DateTime.Now.ToLocalTime().ToString("yyyyMMddHHmmss"), md.ProcessId);
            }

            md.ResultPath = System.IO.Path.Combine(md.ResultPath, fileName);

            return md;
        }
    }
}
