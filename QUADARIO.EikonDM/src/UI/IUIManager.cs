/*
 * Runs a command against an IEikonDM and returns an int result.
 */
using QUADARIO.EikonDM.Command;

namespace QUADARIO.EikonDM.UI
{
	public interface IUIManager
	{
		int Execute(ICommand command, IEikonDM theEikonDM);
	}
}
