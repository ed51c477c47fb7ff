/*
 * Combines the statuses of other tests whose class carries Eikon4RequiredAttribute into a single
 * status that this test reports. The constructor registers the instance with
 * InterveneDispatcher.Current and then calls Init, which sets the identifiers and builds the
 * result list. Each ProcessInterveneDataEvent call folds one test's status into _currentStatus,
 * and that value only ever escalates. GetValue later publishes the accumulated status as the raw
 * value.
 */
using System;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using System.Reflection;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    public class Eikon4Ready : Test, InterveneListener<Test>
    {
        /// <summary>
        /// This is the accumulated status, written only by ProcessInterveneDataEvent and read by
        /// GetValue.
        /// </summary>
        private TestStatus _currentStatus;

        public Eikon4Ready()
        {
            // Register to receive test result events
            InterveneDispatcher.Current.RegisterHandler(this);

            Init();
        }

        public void Init()
        {
            this._title = Messages.Messages.TESTMSG_DC_TITLE_TEST_EIKON_4_READY;
            this._groupId = "#group.prerequisites.support";
            this._groupName = "Prerequisites";
            this._testId = "tr.eikon.4.ready";
            this._helpId = "Eikon4Ready";
            this._description = string.Empty;
            this._recommendation = string.Empty;

            // Each result is keyed by a status name such as "FAIL", the same string that GetValue
            // writes to RawValue.
            CreateResultsList();
        }

        protected override void GetValue()
        {
            this.RawValue = _currentStatus.ToString();
        }


        private void CreateResultsList()
        {
            // UNKNOWN is the only result registered without a message.
            this.AddTestResult(new TestResult(TestStatus.UNKNOWN.ToString(),
                "t.eikon.4.ready.unknown", TestStatus.UNKNOWN, null, null));
            this.AddTestResult(new TestResult(TestStatus.PASS.ToString(),
                "t.eikon.4.ready.pass", TestStatus.PASS, null, Messages.Messages.TESTMSG_DC_PASS_EIKON_4_READY));
            this.AddTestResult(new TestResult(TestStatus.ALERT.ToString(),
                "t.eikon.4.ready.alert", TestStatus.ALERT, null, Messages.Messages.TESTMSG_DC_ALERT_EIKON_4_READY));
            this.AddTestResult(new TestResult(TestStatus.WARN.ToString(),
                "t.eikon.4.ready.warning", TestStatus.WARN, null, Messages.Messages.TESTMSG_DC_WARNING_EIKON_4_READY));
            this.AddTestResult(new TestResult(TestStatus.FAIL.ToString(),
                "t.eikon.4.ready.fail", TestStatus.FAIL, null, Messages.Messages.TESTMSG_DC_FAIL_EIKON_4_READY));
        }

        private bool IsEikon4Required(Test test)
        {
            // The check runs on the runtime type of the reporting test, not on its declared type.
            bool required = Attribute.IsDefined(test.GetType(), typeof(Eikon4RequiredAttribute));
            return required;
        }

        public void ProcessInterveneDataEvent(Test test)
        {
            // A null event or a test without the marker leaves _currentStatus unchanged.
            if (test == null || !IsEikon4Required(test))
            {
                return;
            }

            // Status only escalates: FAIL is never replaced, ALERT replaces anything but FAIL,
            // WARN replaces only PASS or UNKNOWN, and PASS replaces only UNKNOWN.
            switch (test.Status)
            {
                case TestStatus.FAIL:
                    _currentStatus = TestStatus.FAIL;
                    break;
                case TestStatus.ALERT:
                    if (_currentStatus != TestStatus.FAIL)
                    {
                        _currentStatus = TestStatus.ALERT;
                    }
                    break;
                // For example, the sequence PASS, WARN, PASS ends at WARN, and a later ALERT
                // raises it to ALERT.
                case TestStatus.WARN:
                    if (_currentStatus == TestStatus.PASS || _currentStatus == TestStatus.UNKNOWN)
                    {
                        _currentStatus = TestStatus.WARN;
                    }
                    break;
                case TestStatus.PASS:
                    if (_currentStatus == TestStatus.UNKNOWN)
                    {
                        _currentStatus = TestStatus.PASS;
                    }
                    break;
                // Any other reported status is ignored.
                default:
                    break;
            }

        }
    }
}
