/*
 * Writes test results to one text file, one line per entry. Initialize empties the file only if it
 * already exists. Each Append opens the file in append mode, creating it when missing, writes one
 * line and closes it again. Every failure, such as a bad path or a locked file, is logged at trace
 * level and swallowed, so callers get no signal that a write was lost.
 */
using System;
using System.IO;

namespace QUADARIO.SystemTest.OpsConsole.Core
{
    public class ResultWriter
    {
        private readonly string _resultFilePath;

        public ResultWriter(string resultFilePath)
        {
            _resultFilePath = resultFilePath;
        }
        /// <summary>
        /// File.Create truncates an existing file to zero length; when the file does not exist,
        /// nothing is created here, and the first Append creates it.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (File.Exists(_resultFilePath))
                {
                    using (FileStream fs = File.Create(_resultFilePath))
                    {
                        Logger.Information("ResultWriter.Initialize(), {0} has been create successfully", _resultFilePath);
                    }
                }
                else
                {
                    Logger.Trace("ResultWriter.Initialize(), ResultFilePath is not initialized when constructing - Couldn't create result file.");
                }
            }
            catch (Exception ex)
            {
               Logger.Trace("ResultWriter.Initialize(), Can not create file path: {0}", ex.Message);
            }
        }

        public void Append(string content)
        {
            try
            {
                using (var fs = new FileStream(_resultFilePath, FileMode.Append))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(content);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Trace("ResultWriter.Append(content), Can not Append result: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Writes the same Name and value JSON shape as BaseTestCase.ToJson, built from statName
        /// and result.
        /// </summary>
        public void Append<TResult>(string statName, TResult result)
        {
            try
            {
                using (var fs = new FileStream(_resultFilePath, FileMode.Append))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        var json = new JsonResultDataContract<TResult>
                                    {
                                        StatName = statName,
                                        Value = result
                                    };

                        string jsonResult = json.ToJsonString();

                        sw.WriteLine(jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Trace("ResultWriter.Append(statName, result), Can not Append result: {0}", ex.Message);
            }
        }
    }
}
