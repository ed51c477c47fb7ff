/*
 * Defines the repair statuses and the contracts that automatic repairs are built from. An
 * IAutoFixable carries an IAutoFixableInfo describing it and receives an IAutoFixProvider through
 * SetAutoFixProvider. Its DoRepair returns an IAutoFixResult whose Status is an AutoFixStatus.
 * Other services (settings data, logging, report submission, registry and .reg file access, Office
 * bitness) appear only as interfaces. The two Set methods hand providers to their consumers after
 * construction.
 */
using QUADARIO.SystemTest.Core;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// Members without an initializer take consecutive values from 0, so ErrorOccured is 0 and
    /// NotCryAndNonFixable is 11. Inserting a member shifts every later value, which matters
    /// wherever these are stored or compared as integers.
    /// </summary>
    public enum AutoFixStatus
    {
        ErrorOccured,
        FailedRepair,
        NoNeedRepair,
        NothingRepaired,
        SucceedRepair,
        NotEnoughPermission,
        BitMisMatch, //for excel 32b64
        SkippedRepair,
        Unknown,
        Disable,
        NotApplicable,
        NotCryAndNonFixable,

        /// <summary>
        /// Other spellings callers use for the statuses above.
        /// </summary>
        Error = ErrorOccured,
        /// <summary>
        /// Each alias shares its target's value, so Error == ErrorOccured holds. A switch cannot
        /// list both as separate case labels, and ToString on such a value may return either name.
        /// </summary>
        RepairError = ErrorOccured,
        Failed = FailedRepair,
        FailedFix = FailedRepair,
        NoActionNeeded = NoNeedRepair,
        Healthy = NoNeedRepair,
        Success = SucceedRepair,
        Repaired = SucceedRepair,
        Fixed = SucceedRepair,
        NotEnoughPermissions = NotEnoughPermission,
        NoEnoughPrivilege = NotEnoughPermission
    }

     public interface IAutoFixDataConsumer
    {
        void SetDataProvider(IAutoFixDataProvider dataProvider);
    }

    public interface IAutoFixDataProvider
    {
        bool IsSsoEnable();
        string GetSettingValue(string name);
        string CpUrlToHttpUrl(string cpUrl);
        string GetValue(string name);

        bool IsInstalled();
        bool IsInUpgradeMode();
        bool IsRunningSystemtestStandalone();
    }

    public interface IAutoFixLogger
    {
        void Log(string title, string registryKey, string value, string fixedValue, string result);
        void LogError(string title, string result, string detail);
    }

    public interface IAutoFixProvider
    {
        T Get<T>(string name);
        void InitiaizeList(DisplayableList list);
    }

    public interface IAutoFixReportSubmitter
    {
        string Submit(QUADARIO.SystemTest.Core.TestResultDocument report);
    }

    public interface IAutoFixResult
    {
        AutoFixStatus Status { get; set; }
    }

    public interface IAutoFixable
    {
        void SetAutoFixProvider(IAutoFixProvider autoFixProvider);

        IAutoFixableInfo Info { get; set; }

        /// <summary>
        /// An optional parameter's default is filled in at the call site from the declared type, so
        /// callers through this interface get false even if an implementation declares another
        /// default.
        /// </summary>
        IAutoFixResult DoRepair(bool fixOnly = false);
    }

    public interface IAutoFixableInfo
    {
        string Name { get; set; }
        string Title { get; set; }
        string GroupId { get; set; }
        string TestId { get; set; }
        string DefaultDesctiption { get; set; }
        string DefaultRecommandation { get; set; }
        string GroupName { get; set; }
    }

    public interface IEikonEnvironment
    {
        void Initialize();
        object GetValue(string name);
    }

    public interface IOffice
    {
        string GetBitness();
    }

    public interface IRegFile
    {
        void Load(string path);
        IEnumerable<RegistyKey> GetAllKeys();
    }

    public interface IRegisty
    {
        /// <summary>
        /// RegistryView.Default reads the view matching the calling process's bitness. A 32-bit
        /// process on 64-bit Windows is redirected unless a view is passed explicitly.
        /// </summary>
        object GetValue(string keyName, string valueName, object defaultValue, RegistryView registryView = RegistryView.Default);
        bool SetValue(string keyName, string valueName, object value, RegistryView registryView = RegistryView.Default);
    }

    public interface IResourceProvider
    {
        T Get<T>(string name);
    }

    /// <summary>
    /// Having no access modifier, this interface is internal to its assembly.
    /// </summary>
    interface ISystemTestModule
    {
        IAutoFixable GetRepairableTest(string name);
    }
}
