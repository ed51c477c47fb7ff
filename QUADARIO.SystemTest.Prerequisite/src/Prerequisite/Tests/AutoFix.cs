/*
 * Builds the auto-fix section of a displayable list. It first adds an Office add-in case built
 * from the resource provider. Then, for each of six test types, it reuses an instance already in
 * the list or creates a new one, gives it the data and auto-fix providers, and adds it wrapped in
 * an AutoFixTestCase whose flag records whether it was reused. An exception while handling one
 * type is swallowed, so the remaining types are still added.
 */
using System;
using System.Linq;

using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Tests.Prerequisites;
using QUADARIO.SystemTest.External;
using QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware;

namespace QUADARIO.SystemTest.Prerequisite.Tests
{
	public class AutoFix
	{
		public AutoFix(DisplayableList list, IAutoFixProvider provider)
		{
			GeneralGroup autoFixGroup = new GeneralGroup("#group.autofix", list);
			autoFixGroup.GroupName = "Auto Fix";
			autoFixGroup.Title = "Auto Fix";

			// Each type is looked up by its exact runtime type, and only when it is absent from
			// the list is it created through its parameterless constructor.
			var autoFixableTests = new[]
			{
				typeof(IETempFolder),
				typeof(BrowserJavaScript),
				typeof(EnableHTTP11),
				typeof(EnableProxyHTTP11),
				typeof(DeleteBrowsingHistoryOnExit),
				typeof(DotNetCacheSSLPages)
			};

            // The add-in case is always new, so it is flagged as not reused.
            list.Add(new AutoFixTestCase(new PrerequisiteSoftware.OfficeAddIn(provider.Get<IResourceProvider>("ResourceProvider")), false));

            var autoFixDataProvider = provider.Get<IAutoFixDataProvider>("DataProvider");
            foreach (var targetTestType in autoFixableTests)
            {
                try
                {
                    Test targetTest;
                    var isReusedTest = true;

                    // The match compares exact types, so an instance of a subclass is not reused;
                    // when several items match, the first one wins.
                    targetTest = list.FirstOrDefault(item => item.GetType() == targetTestType) as Test;

                    if (targetTest == null)
                    {
                        try
                        {
                            // A type that cannot be constructed leaves targetTest null, and the
                            // check below then skips it.
                            targetTest = Activator.CreateInstance(targetTestType) as Test;
                            isReusedTest = false;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (targetTest == null)
                    {
                        continue;
                    }

                    // A test can implement either provider interface, both or neither; each
                    // interface found receives its own provider.
                    var dataRequired = targetTest as IAutoFixDataConsumer;
                    var resourceRequired = targetTest as IAutoFixable;

                    if (dataRequired != null)
                    {
                        dataRequired.SetDataProvider(autoFixDataProvider);
                    }

                    if (resourceRequired != null)
                    {
                        resourceRequired.SetAutoFixProvider(provider);
                    }

                    // The reused flag is true only when the instance came from the list rather
                    // than from Activator.
                    list.Add(new AutoFixTestCase(targetTest as IAutoFixable, isReusedTest));
                }
                catch (Exception)
                {
                }
            }
		}
	}
}
