/*
 * Defines the event argument types for the start, progress and completion of a test run. Each
 * copies its constructor arguments into private fields and exposes them through read-only
 * properties. Start passes the test list grouped by group. Progress reduces a displayed item to
 * its title and a kind. Completion carries the results sorted by status and by group, the test ID,
 * the latest result file path and a cancel flag.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Groups;
using QUADARIO.SystemTest.SubGroups;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// TestStart Event用引数
    /// </summary>
    public class TestStartEventArgs : EventArgs
    {
        private DisplayableList _testListSortByGroup;

        public TestStartEventArgs(DisplayableList testListSortByGroup)
        {
            this._testListSortByGroup = testListSortByGroup;
        }

        public DisplayableList TestListSortByGroup
        {
            get { return this._testListSortByGroup; }
        }

    }

    /// <summary>
    /// TestProgress Event用引数
    /// </summary>
    public class TestProgressEventArgs : EventArgs
    {
        private string _title;

        private DisplayableType _type;

        /// <summary>
        /// The kind is chosen by checking Group, then SubGroup, then Test in that order. An item
        /// matching none of them leaves Type at the enum's default value. Title is read without a
        /// null check, so a null item throws NullReferenceException.
        /// </summary>
        public TestProgressEventArgs(IDisplayable item)
        {
            if (item is Group)
            {
                this._type = DisplayableType.Group;
            }
            else if (item is SubGroup)
            {
                this._type = DisplayableType.SubGroup;
            }
            else if (item is QUADARIO.SystemTest.Test)
            {
                this._type = DisplayableType.Test;
            }
            this._title = item.Title;
        }

        public string Title
        {
            get { return this._title; }
        }
        public DisplayableType Type
        {
            get { return this._type; }
        }
    }

    /// <summary>
    /// TestComplete Event用引数
    /// </summary>
    public class TestCompleteEventArgs : EventArgs
    {
        private DisplayableList _testResultSortByStatus;

        private DisplayableList _testResultSortByGroup;

        private string _testID;

        private string _latestTestResultFilepath;

        private bool _isCancel;

        /// <summary>
        /// The two lists are stored as passed, so later changes to them are visible through the
        /// properties.
        /// </summary>
        public TestCompleteEventArgs(DisplayableList testResultSortByStatus, DisplayableList testResultSortByGroup, string testID, string latestTestResultFilepath, bool isCancel)
        {
            this._testResultSortByStatus = testResultSortByStatus;
            this._testResultSortByGroup = testResultSortByGroup;
            this._testID = testID;
            this._latestTestResultFilepath = latestTestResultFilepath;
            this._isCancel = isCancel;
        }

        public DisplayableList ResultSortByStatus
        {
            get { return this._testResultSortByStatus; }
        }
        public DisplayableList ResultSortByGroup
        {
            get { return this._testResultSortByGroup; }
        }

        public string TestID
        {
            get { return this._testID; }
        }

        public string LatestTestResultFilepath
        {
            get { return this._latestTestResultFilepath; }
        }

        /// <summary>
        /// Returns the isCancel flag given to the constructor.
        /// </summary>
        public bool IsCalcel
        {
            get { return this._isCancel; }
        }
    }
}
