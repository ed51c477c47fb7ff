using System;
using System.Threading;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.InfoNetwork.Tests.NetworkTimeSeries;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// This is Time Series Streaming Availability TestCase.
    /// <para>This TestCase verify timeseries service streaming reply.
    /// It will check ExampleKobra.dll's client.conf
    /// for TimeSeries endpoint. Then uses this endpoint information to
    /// connect timeseries server.
    /// It will make a TimeSeries streaming request (See: timeserivces/TSI/[ric]).
    /// </para>
    /// </summary>
    public class TimeSeriesStreamingAvailability : BaseTestCaseRealtime<bool>
    {
        protected AutoResetEvent TimeoutEvent { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSeriesStreamingAvailability"/> class.
        /// </summary>
        public TimeSeriesStreamingAvailability()
            : base("TSSTRMAVL")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_60;
            _groupId = "#group.tsi";
            _testId = "60";
            _groupName = "network";
        }

        /// <summary>
        /// Check auth or not
        /// Check service down or not
        /// Get response
        /// Check response to be decode
        /// Return result - reur or false
        /// Check CHANGE UPDATE or not
        /// </summary>
        /// <returns></returns>
        protected override bool RunTestCase()
        {
            // Declared outside the try so that finally can release the request on every exit path.
            TimeSeriesCaller caller = null;

            //*** INIT START ***
            try
            {
                //*** INIT CALLER START ***
                //*** INIT CALLER TICK START ***
                var ric = RicSelection.GetRandomRic("TSI");

                //***** DO INIT
                caller = TimeSeriesCaller.CreateInstace();
                // Initialisation uses the TIMESERIES/TSI configuration node. A false result means
                // fail, with no exception.
                if (caller.DoInitialize(Kobra.GetKobraConfigXMLValue("TIMESERIES/TSI")))
                {
                    //*** CREATE REQ START ***

                    //***** DO CREA REQ
                    if (caller.CreateDataRequest(ric) == false)
                    {
                        return false;
                    }


                    //*** CREATE REQ END ***
                }
                else
                {
                    return false;
                }
                //*** INIT CALLER TICK END ***
                //*** INIT CALLER END ***

                //***** DO TEST
                return caller.TestTsi(true);
            }
            catch (Exception ex)
            {
                Logger.Error("TimeSeriesStreamingAvailability.GetValue(): error = " + ex.Message);
                return false;
            }
            finally
            {
                //**** After work ***
                try
                {
                    // Cleanup errors are swallowed so they cannot change the boolean result
                    // already chosen.
                    if (caller != null)
                        caller.DisposeDataRequest();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gets the failed init realtime result.
        /// </summary>
        /// <returns></returns>
        public override bool GetFailedInitRealtimeResult()
        {
            // When real-time initialisation fails, this test reports failure.
            return false;
        }

        /// <summary>
        /// Gets the raw value.
        /// </summary>
        protected override void GetValue()
        {
            //*** IS REALTIME UP & RUNNING? ***
            if (Engine.IsInitialRealtimeSuccess == true)
            {
                //*** INIT START ***
                TimeSeriesCaller caller = null;

                string ric = "";
                try
                {
                    //*** INIT CALLER START ***
                    //*** INIT CALLER TICK START ***
                    ric = RicSelection.GetRandomRic("TSI");
                    // Saved before the request so that the result text can name the instrument,
                    // even when the request fails.
                    SetVariable("RIC", ric);

                    //***** DO INIT
                    caller = TimeSeriesCaller.CreateInstace();
                    if (caller.DoInitialize(Kobra.GetKobraConfigXMLValue("TIMESERIES/TSI")))
                    {
                        //*** CREATE REQ START ***

                        //***** DO CREA REQ
                        if (caller.CreateDataRequest(ric) == false)
                        {
                            // "1" is any non-pass value, and ProcessValue maps it to Fail.
                            RawValue = "1";
                        }
                        else
                        {
                            //*** CREATE REQ END ***
                            RawValue = caller.TestTsi(true) ? "0" : "1";
                        }
                    }
                    else
                    {
                        RawValue = "1";
                    }
                    //*** INIT CALLER TICK END ***
                    //*** INIT CALLER END ***
                }
                catch (Exception ex)
                {
                    Logger.Error("TimeSeriesStreamingAvailability.GetValue(): error = " + ex.Message);
                    SetVariable("ErrorCause", ex.Message);
                    _errorParameter1 = ex.Message;

                    // Only this exact message becomes a Warning. Any other exception leaves
                    // RawValue unchanged.
                    if (ex.Message == "Cannot initialize Real-time")
                        RawValue = ex.Message;
                }
                finally
                {
                    //**** After work ***
                    try
                    {
                        if (caller != null)
                            caller.DisposeDataRequest();
                    }
                    catch (Exception ex2)
                    {
                        // A cleanup error is recorded separately so that it does not overwrite the
                        // main error in _errorParameter1.
                        _errorParameter2 = ex2.Message;
                    }
                }
            }
            else
                RawValue = "Cannot initialize Real-time";
        }

        protected override void ProcessValue()
        {
            _resultID = "tr.60.default";
            // This string must match exactly what GetValue sets. Anything unexpected, including an
            // unset value, falls to Fail.
            switch (RawValue)
            {
                case "0":
                    _status = TestStatus.Pass;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_RST_PASS_WRIC;
                    break;
                case "Cannot initialize Real-time":
                    _status = TestStatus.Warning;
                    _description = Messages.Messages.TESTMSG_DC_TITLE_SYSTEM_PLUGIN_REALTIME_FAILURE;
                    break;
                default:
                    _status = TestStatus.Fail;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC;
                    break;
            }
        }
    }
}
