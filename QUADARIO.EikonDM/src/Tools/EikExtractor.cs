/*
 * Unpacks an archive into a target folder. It first makes sure the folder exists through the
 * IDirectory service, then calls the native 7-Zip decompression from INativeMethods. Both services
 * are resolved from ObjectProvider on each call. Only a native return of 0 gives true; a folder
 * failure, a nonzero code or any exception is logged and gives false.
 */
namespace QUADARIO.EikonDM.Tools
{
    using global::System;

    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.PInvokes;

    using Factory = QUADARIO.EikonDM.Factory;

    /// <summary>
    /// Extracts an target EIK file.
    /// </summary>
    internal class EikExtractor : IEikExtractor
    {
        /// <summary>
        /// Extracts an target EIK file.
        /// </summary>
        /// <param name="sourceFile">The target EIK file.</param>
        /// <param name="targetFolder">The target folder.</param>
        /// <returns>Returns true if succeeded; otherwise false.</returns>
        public bool Extract(string sourceFile, string targetFolder)
        {
            // Services are looked up on every call rather than stored in fields.
            IDirectory directory = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IDirectory>();
            ILogger logger = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<ILogger>();

            try
            {
                logger.Information("Extract({0}, {1})", sourceFile, targetFolder);


                // create target folder if it doesn't exist.
                if (!directory.CreateDirectory(targetFolder))
                {
                    logger.Trace("Failed to create the target folder.");
                    return false;
                }

                var native = Factory.ObjectProvider.GetInstance<INativeMethods>();
                // Target folder comes first, then the source archive; a return of 0 leads to true,
                // and any other value, such as 2, is logged and gives false.
                var retval = native.Uncompress7Zip(targetFolder, sourceFile);

                if (retval == 0)
                {
                    logger.Information("Extract succeeded.");
                    return true;
                }

                logger.Trace("Extract failed (uncompress returned an error code {0}).", retval);

                return false;
            }
            catch (global::System.BadImageFormatException e)
            {
                // This is typically thrown when the native library's bitness does not match the
                // process; it is handled the same way as any other exception.
                logger.Trace("There is an exception occur during the call to compression library : {0}", e.Message);
                return false;
            }
            catch (Exception e)
            {
                // This catch-all keeps every exception inside Extract, so callers only ever see
                // false.
                logger.Trace("There is an exception occur during the call to compression library : {0}", e.Message);
                return false;
            }
        }
    }
}
