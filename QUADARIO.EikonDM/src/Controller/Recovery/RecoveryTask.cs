/*
 * Defines single-step recovery actions that share one contract: Run returns 0 on success or when
 * there is nothing to do, and a nonzero code otherwise. Each subclass keeps the one input it was
 * built with, and a null or blank input makes Run return 0 without acting. The MSI and registry
 * actions pass through the code of the underlying call, while the shortcut and control-panel
 * actions map a false result to -2.
 */
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Controller.Recovery
{
	internal abstract class RecoveryTask
	{
		internal abstract int Run();
	}

	internal class RecoveryTaskForMSI : RecoveryTask
	{
		private readonly string _pathToMSI;

		public RecoveryTaskForMSI(string pathToMSI)
		{
			_pathToMSI = pathToMSI;
		}

		internal override int Run()
		{
			// A null, empty or whitespace path is treated as having no MSI to run.
			if (string.IsNullOrWhiteSpace(_pathToMSI))
			{
				return 0;
			}
			// Runs the file at the path and returns the executor's code unchanged.
			var runTaskExecutor = new RunTaskExecutor {Task = new RunTask {Filename = _pathToMSI}};
			return runTaskExecutor.Execute();
		}
	}

	internal class RecoveryTaskForShortcuts : RecoveryTask
	{
		private readonly ShortcutInfo _shortcutInfo;

		public RecoveryTaskForShortcuts(ShortcutInfo shortcutInfo)
		{
			_shortcutInfo = shortcutInfo;
		}

		internal override int Run()
		{
			if (_shortcutInfo == null)
			{
				return 0;
			}
			var shortcutManager = ObjectProvider.GetInstance<IShortcutManagerEx>();
			// A blank StringId selects the core shortcuts, and any other value installs that
			// add-on's shortcuts.
			var result = string.IsNullOrWhiteSpace(_shortcutInfo.StringId)
			             	? shortcutManager.InstallCoreShortcuts(_shortcutInfo.InstallFolder, _shortcutInfo.SetupFolder)
			             	: shortcutManager.InstallAddOnShortcuts(_shortcutInfo.InstallFolder, _shortcutInfo.SetupFolder,
			             		_shortcutInfo.StringId);
			if (!result)
			{
				return -2;
			}
			return 0;
		}
	}

	internal class RecoveryTaskForControlPanel : RecoveryTask
	{
		private readonly ControlPanelInfo _controlPanelInfo;

		public RecoveryTaskForControlPanel(ControlPanelInfo controlPanelInfo)
		{
			_controlPanelInfo = controlPanelInfo;
		}

		internal override int Run()
		{
			if (_controlPanelInfo == null)
			{
				return 0;
			}
			var controlPanelManager = ObjectProvider.GetInstance<IControlPanelManagerEx>();
			// This uses the same core/add-on split as the shortcuts, passing the per-machine flag
			// to either call.
			var result = string.IsNullOrWhiteSpace(_controlPanelInfo.StringId)
			             	? controlPanelManager.InstallCoreProperties(_controlPanelInfo.InstallFolder, _controlPanelInfo.SetupFolder,
			             		_controlPanelInfo.IsPerMachine)
			             	: controlPanelManager.InstallAddOnProperties(_controlPanelInfo.InstallFolder, _controlPanelInfo.SetupFolder,
			             		_controlPanelInfo.StringId, _controlPanelInfo.IsPerMachine);
			if (!result)
			{
				return -2;
			}
			return 0;
		}
	}

	internal class RecoveryTaskForRegistry : RecoveryTask
	{
		private readonly EikonDMRegFile regFile;

		public RecoveryTaskForRegistry(EikonDMRegFile eikonDMRegFile)
		{
			regFile = eikonDMRegFile;
		}

		internal override int Run()
		{
			if (regFile != null)
			{
				// Installs the registry file with a null argument and returns its result as the
				// task's code.
				return regFile.Install(null);
			}
			return 0;
		}
	}
}
