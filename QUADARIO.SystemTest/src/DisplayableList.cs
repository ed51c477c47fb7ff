/*
 * Keeps an observable list of Displayable items, resets them all, counts Test items and adds or
 * removes Test items by matching TestId; changes go through the collection's own Add and Remove,
 * so change notifications are raised.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QUADARIO.SystemTest
{
    public class DisplayableList : ObservableCollection<Displayable>
    {
        public void Reset()
        {
            foreach (Displayable item in base.Items)
            {
                item.Reset();
            }
        }

        public int CountTest()
        {
            var listTests = base.Items.Where(x => x is Test).Cast<Test>().ToList();
            
            return listTests.Count;
        }

        public void RemoveByTestID(string testId)
        {
            // Matches are copied into a separate list first, so removing them below does not
            // disturb the sequence being enumerated.
            var listTests = base.Items.Where(x => x is Test).Cast<Test>().ToList();

            var testsToRemove = listTests.Where(x => x.TestId.Equals(testId));
            foreach (var test in testsToRemove)
            {
                base.Remove(test);
            }
        }

        public void AddByTestID(Displayable[] source, string testId)
        {
            var listTests = source.Where(x => x is Test).Cast<Test>().ToList();

            var testsToAdd = listTests.Where(x => x.TestId.Equals(testId));
            foreach (var test in testsToAdd)
            {
                base.Add(test);
            }
        }
    }
}
