using System;

using QUADARIO.SystemTest;
using QUADARIO.SystemTest.Utils;
using QUADARIO.SystemTest.Messages;


namespace QUADARIO.SystemTest.Tests.Information
{
	/// <summary>
	/// Reports the machine identifier as product information: a read value shows as info, a failed
	/// read as a critical failure.
	/// </summary>
	public class MachineId : Test
	{
		public MachineId()
		{
			// Init sets the title, ids and result list, so the test is usable right after
			// construction.
			Init();
		}

		/// <summary>
		/// This method gets the test's value.
		/// </summary>
		protected override void GetValue()
		{
			// Any exception is caught here so a failed read becomes a result value rather than
			// stopping the run.
			try
			{
				RawValue = ComputerInfoUtils.GetMachineId();
			}
			catch (Exception ex)
			{
				Logger.Error("MachineId.GetValue(): exception message = " + ex.Message);
				// This string must match the value of the "unableToRetrieveDataError" result added
				// in CreateResultsList, so the failure is reported as critical instead of falling
				// through to the "*" default.
				RawValue = "unableToRetrieveDataError";
			}
		}

		public void Init()
		{
			_title = Messages.Messages.TESTMSG_DC_TITLE_TEST_129;
			_groupId = "#group.product-information";
			_testId = "129";
			_defaultDescription = null;
			_defaultRecommendation = null;
			_groupName = "information";

			//Create a list of TestResult objects for this test
			//The TestStatus value indicates the severity of the test result.

			CreateResultsList();
		}

		private void CreateResultsList()
		{
			//Set description and recommendation for the "*" (default) match.

			AddTestResult(new TestResult("*", // the value for this result.
				"tr.129.default",										// a key for this result (unique within this test only)
				TestStatus.pass_info,								// the severity of this result.
				Messages.Messages.TESTMSG_RUN_DESCRIPTION_TR_129, // the description for this result.
				null));																	// the recommendation for this result.

			//Set description and recommendation for the unableToRetrieveData.

			AddTestResult(new TestResult("unableToRetrieveDataError", // the value for this result.
				"tr.error.unable_to_retrieve_data",		// a key for this result (unique within this test only)
				TestStatus.fail_critical,					// the severity of this result.
				Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA, // the description for this result
				null));																	// the recommendation for this result.
		}
	}
}
