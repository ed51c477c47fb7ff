/*
 * Builds a WPF view source that holds only the Test entries of a list and groups them by their
 * GroupName property.
 */
using System.Windows.Data;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest {
    class ViewModel {
        public CollectionViewSource TestResults { get; set; }

        public ViewModel(DisplayableList data)
        {
            TestResults = new CollectionViewSource();

            // Copying into a new list leaves the passed list unchanged, and later additions to it
            // do not appear.
            DisplayableList list = new DisplayableList();

            foreach( Displayable item in data ) {
                if ( item is Test ) list.Add( item );
            }

            TestResults.Source = list;
            TestResults.GroupDescriptions.Clear();
            TestResults.GroupDescriptions.Add(
                new PropertyGroupDescription( "GroupName" ) );
        }
    }
}
