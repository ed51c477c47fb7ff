/*
 * Serializes test runs on a lock taken on the class's Type object. RunTest exports the named
 * test's data to a string, passes it by reference to Run, and imports the possibly updated string
 * back. Any exception is shown in a message box instead of propagating.
 */
using System;
using System.Windows.Forms;

namespace QUADARIO.SystemTest.Utils
{
	class CppPlugins
	{
		static private void Init() {
		}

		static private void Term() {
		}

		static private int Run(ref string data) {
			return 0;
		}

		public static void InitTests() {
			lock (typeof(CppPlugins)) {
				Init ();
			}
		}

		public static void TermTests() {
			lock (typeof(CppPlugins)) {
				Term ();
			}
		}

		public static int RunTest(string testName, Test test) {
			lock (typeof(CppPlugins)) {
				var data = test.Export (testName);

				int err = 0;
				try {
					Run (ref data);
					test.Import (data);
				}
				catch (Exception e) {
					MessageBox.Show (e.Message);
				}
				return err;
			}
		}
	}
}
