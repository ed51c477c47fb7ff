/*
 * Writes result lines to a file whose path is fixed at construction. Initialize creates the file
 * through IFile and logs success. Each Append call then opens the file in append mode, writes one
 * line and closes it again. The generic Append wraps the stat name and value in
 * OpsConsoleResultDataContract and writes its JSON. Failures are logged at Trace level and never
 * thrown.
 */
using System;
using System.IO;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Tools.OpsConsole
{
    /// <summary>
    /// provides a Result writer class
    /// </summary>
    public class ResultWriter
    {
        /// <summary>
        /// The result file path
        /// </summary>
        private readonly string _resultFilePath;

        /// <summary>
        /// The path is not checked here. With a null or empty path, Initialize logs and skips, and
        /// Append fails and logs.
        /// </summary>
        public ResultWriter(string resultFilePath)
        {
            _resultFilePath = resultFilePath;
        }

        /// <summary>
        /// Initialize file resource
        /// </summary>
        public void Initialize()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();

            try
            {
                var fileTool = ObjectProvider.GetInstance<IFile>();

                // Without a path (the constructor was given none) only the else branch runs.
                if (!string.IsNullOrEmpty(this._resultFilePath))
                {
                    // The using block disposes whatever Create returns at once, so the file is
                    // left closed for the Append calls.
                    using (fileTool.Create(this._resultFilePath))
                    {
                        logger.Information("ResultWriter.Initialize(), {0} has been create successfully", this._resultFilePath);
                    }
                }
                else
                {
                    logger.Trace("ResultWriter.Initialize(), ResultFilePath is not initialized when constructing - Couldn't create result file.");
                }
            }
            catch (Exception ex)
            {
                // Any failure to create the file is only traced, so later Append calls may still
                // run against a missing path.
                logger.Trace("ResultWriter.Initialize(), Can not create file path: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Append the log content
        /// </summary>
        /// <param name="content">the log content instance</param>
        public void Append(string content)
        {
            try
            {
                // FileMode.Append creates the file if it is missing, so Append also works without
                // Initialize. A null or empty path throws and is only logged.
                using (var fs = new FileStream(this._resultFilePath, FileMode.Append))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        // Each call adds exactly one line, ended by the platform newline.
                        sw.WriteLine(content);
                    }
                }
            }
            catch (Exception ex)
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                logger.Trace("ResultWriter.Append(content), Can not Append result: {0}", ex.Message);
            }
        }

        /// <summary>
        /// append the OPS console result
        /// </summary>
        /// <typeparam name="TResult">Result type, e.g Boolean, String, Int, Double...</typeparam>
        /// <param name="statName">Stat name</param>
        /// <param name="result">Value</param>
        public void Append<TResult>(string statName, TResult result)
        {
            try
            {
                // The file is opened and closed on every call, so each result is on disk once the
                // call returns.
                using (var fs = new FileStream(this._resultFilePath, FileMode.Append))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        OpsConsoleResultDataContract<TResult> dataContract = new OpsConsoleResultDataContract<TResult>() 
                        {
                            StatName = statName, 
                            Value = result,
                        };

                        // For example, Append("Installed", true) writes
                        // {"Name":"Installed","value":true} as one line.
                        var content = dataContract.ToJsonString();

                        sw.WriteLine(content);
                    }
                }
            }
            catch (Exception ex)
            {
                // The logger is fetched only on failure.
                var logger = ObjectProvider.GetInstance<ILogger>();
                logger.Trace("ResultWriter.Append(statName, result), Can not Append result: {0}", ex.Message);
            }
        }
    }
}
