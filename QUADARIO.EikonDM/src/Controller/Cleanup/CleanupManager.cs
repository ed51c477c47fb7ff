/*
 * Gathers cleanup tasks into four ordered lists and runs them later in batches. The AddTask
 * overloads route each input by kind: registry files go to the registry list; control-panel
 * entries, shortcuts and ".msi" paths go to the MSI list; other paths go to the normal or 3X path
 * list. Each Do method runs its lists in a fixed order, then empties every list, so tasks must be
 * registered before the matching Do call.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.Cleanup
{
	internal class CleanupManager : ICleanupManager
	{
		#region Singleton part

		private static ICleanupManager _Instance = null;
		internal static ICleanupManager Instance
		{
			// Created on first access; the constructor is protected, so this property is the usual
			// way in.
			get { return _Instance ?? (_Instance = new CleanupManager()); }
		}

		protected CleanupManager()
		{
			_registryList = new List<ICleanupTask>();
			_msiList = new List<ICleanupTask>();
			_pathList = new List<ICleanupTask>();
			_pathListFor3X = new List<ICleanupTask>();
		}
		#endregion Singleton part

		private readonly List<ICleanupTask> _registryList;
		private readonly List<ICleanupTask> _msiList;
		private readonly List<ICleanupTask> _pathList;
		private readonly List<ICleanupTask> _pathListFor3X;

		#region ICleanupManager Members

		#region Task registration
		
		/// <summary>
		///		Append task to Cleanup regFile
		/// </summary>
		/// <param name="regFile"></param>
		public void AddTask(EikonDMRegFile regFile)
		{
			_registryList.Add(new CleanupTaskForRegistry(regFile));
		}

		public void AddTask(ControlPanelInfo controlPanelInfo)
		{
			_msiList.Add(new CleanupTaskForControlPanel(controlPanelInfo));
		}
	
		/// <summary>
		///		Append task to Cleanup path
		/// </summary>
		/// <param name="pathToFile"></param>
		public void AddTask(string pathToFile, bool isFor3X = false)
		{
			IPath tools = ObjectProvider.GetInstance<IPath>();
			// Lowercased so ".MSI" also matches; any other extension becomes a path task.
			var extension = tools.GetExtension(pathToFile).ToLower();
			switch (extension)
			{
				case ".msi":
					_msiList.Add(new CleanupTaskForMsi(pathToFile));
					break;
				default:
					CleanupTaskForPath path = new CleanupTaskForPath(pathToFile);
					if (!isFor3X)
						_pathList.Add(path);
					else
						_pathListFor3X.Add(path);
					break;
			}
		}
		#endregion Task registration

		public void DoCleanup()
		{
			foreach (var task in _registryList)
				task.Run();
			
			foreach (var task in _msiList)
				task.Run();
			
			foreach (var task in _pathList)
				task.Run();
			
			// Also empties the 3X list, which this method never runs, so pending 3X tasks are
			// dropped.
			ClearTask();
		}

		public void DoCleanUpFor3X()
		{
			foreach (var task in _pathListFor3X)
				task.Run();
			// Registry, MSI and normal path tasks not yet run are discarded here too.
			ClearTask();
		}

		public void DoCleanupForRecovery()
		{
			foreach (var task in _registryList)
			{
				// Set before Run so each task runs in recovery mode.
				task.IsForRecovery = true;
				task.Run();
			}
			foreach (var task in _msiList)
			{
				task.IsForRecovery = true;
				task.Run();
			}
			foreach (var task in _pathList)
			{
				task.IsForRecovery = true;
				task.Run();
			}
			ClearTask();
		}

		public void ClearTask()
		{
			_registryList.Clear();
			_msiList.Clear();
			_pathList.Clear();
			_pathListFor3X.Clear();
		}

		public void AddTask(ShortcutInfo shortcutInfo)
		{
			// Shortcut tasks share the MSI list, so they run after all registry tasks.
			_msiList.Add(new CleanupTaskForShortcuts(shortcutInfo));
		}

		#endregion ICleanupManager Members
	}
}
