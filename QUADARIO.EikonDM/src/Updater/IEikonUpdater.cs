/*
 * An internal updater that exposes a single parameterless Initialize step.
 */
namespace QUADARIO.EikonDM.Updater
{
    internal interface IEikonUpdater
    {
        void Initialize();
    }
}
