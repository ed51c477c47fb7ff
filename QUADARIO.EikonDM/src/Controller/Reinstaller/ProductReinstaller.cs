/*
 * Base for reinstallers, whose Run returns an integer result code.
 */
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Controller.Reinstaller
{
	internal abstract class ProductReinstaller
	{
		internal abstract int Run();
	}
}
