/*
 * Observable list of displayable items, some of them tests; it resets every item and counts, adds
 * or removes tests by TestId or TestName. Each Add or Remove raises the collection's change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Displayable List
    /// </summary>
    public class DisplayableList : ObservableCollection<Displayable>
    {
        /// <summary>
        /// Reset test results
        /// </summary>
        public void Reset()
        {
            foreach (var item in this.Items)
            {
                item.Reset();
            }
        }

        /// <summary>
        /// Count how many tests in the collection
        /// </summary>
        public int CountTest()
        {
            // Only items that are Test count; groups and other Displayable entries are ignored.
            var tests = this.Items.Where(x => x is Test).Cast<Test>().ToList();
            return tests.Count;
        }

        /// <summary>
        /// Remove Test by Id
        /// </summary>
        public void RemoveByTestID(string testId)
        {
            // Matches are found in a copied list, so removing them from this collection while
            // looping does not disturb the enumeration; every Test's TestId must be non-null here.
            var tests = this.Items.Where(x => x is Test).Cast<Test>().ToList();
            var targetDisplayable = tests.Where(x => x.TestId.Equals(testId));
            foreach (var test in targetDisplayable)
            {
                Remove(test);
            }
        }

        public void AddByTestID(Displayable[] source, string testId)
        {
            // Every match in source is added, with no check for tests already in this list, so
            // repeated calls add duplicates.
            var tests = source.Where(x => x is Test).Cast<Test>().ToList();
            var targetDisplayable = tests.Where(x => x.TestId.Equals(testId));
            foreach (var test in targetDisplayable)
            {
                Add(test);
            }
        }

        /// <summary>
        /// Remove Test by Name
        /// </summary>
        public void RemoveByTestName(string testName)
        {
            var tests = this.Items.Where(x => x is Test).Cast<Test>().ToList();
            var targetDisplayable = tests.Where(x => x.TestName != null && x.TestName.Equals(testName));
            foreach (var test in targetDisplayable)
            {
                Remove(test);
            }
        }
    }
}
