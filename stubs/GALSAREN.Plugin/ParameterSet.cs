// Stand-in for the host's SDK assembly GALSAREN.Plugin (namespaces GALSAREN.Plugin.ParameterSet and
// GALSAREN.Plugin.V2 to V5): only the types and members that the P5 plug-in uses.
using System;
using System.Collections.Generic;

namespace GALSAREN.Plugin.ParameterSet
{
    public enum ImportResult
    {
        Success,
        InvalidInput,
    }

    public enum Unit
    {
        Non_Unit,
    }

    public class GroupInfo
    {
        public string Id { get; set; }

        public string LocalizerKey { get; set; }

        public List<string> ParameterIds { get; set; }
    }

    /// <summary>
    /// The parameters of a device, as the host edits them.
    /// </summary>
    public interface IParameterVector
    {
        event EventHandler ModeChanged;

        event EventHandler ParametersChanged;

        event EventHandler ScopeChanged;

        event EventHandler StructureChanged;

        event EventHandler ModeListChanged;

        IParameterVector CreateForDevice(int type);

        IParameterVector Clone();

        List<string> GetAllAvailableParameters();

        List<string> GetAvailableModes();

        int GetDeviceType();

        string GetExchangeFormat();

        string GetMasterExchangeFormat();

        ImportResult ImportExchangeFormat(string exchangeFormat);

        int SetParameterValue(string paramId, int value);

        int GetParameterValue(string paramId);

        int GetMaximumValue(string paramId);

        int GetMinimumValue(string paramId);

        int GetNextLowerValue(string paramId);

        int GetNextUpperValue(string paramId);

        string GetParameterGroup(string id);

        List<int> GetValuesForParam(string paramId);

        List<int> GetAllAvailableValuesForParam(string paramId);

        int GetParameterUnit(string parameterId, int value);

        Version GetModuleVersion();

        string GetRevision();

        void SetScope(int value);

        int? GetScope();

        List<int> GetScopesForMode(string modeId);

        bool IsSpecialValue(string parameterId, int value);

        string GetSpecialValue(string parameterId, int value);

        bool IsAllowedCombination(string modeId);

        bool IsFreezed(string id);

        bool IsLocked(string id, int value);

        bool IsReadonly(string id);

        bool IsVisible(string id);

        bool ParameterExists(string id);

        string GetModeVariantCombination();

        void SetModeVariantCombination(string modeId);

        string GetDeviceTag();

        string GetModeTag();

        List<string> GetAdressableAttributes(string id);

        string GetParameterName(string id);

        string GetAttributeValue(string id, string attributeName, string defaultValue);

        bool SetAttributeValue(string id, string attributeName, string value);

        bool HasSpecialValues(string parameterId);

        void TryStepUp(string parameterId);

        void TryStepDown(string parameterId);

        bool CanStepUp(string parameterId);

        bool CanStepDown(string parameterId);

        int GetStepSize(string id);

        List<string> GetDifferences(IParameterVector other);

        List<GroupInfo> GetMiniAppParameterGroups();

        List<GroupInfo> GetMiniAppTherapyParameterGroups();

        List<GroupInfo> GetWTSParameterGroups();

        List<GroupInfo> GetTherapyInfoParameterGroups();

        string GetSpecialValueText(string id, int value);

        List<GroupInfo> GetParameterGroups(string target);

        bool HasGraphicalRepresentation(string parameterId, int value);

        int GetScale(string parameterName);
    }
}

namespace GALSAREN.Plugin.V2.ParameterSet
{
    using GALSAREN.Plugin.ParameterSet;

    public interface IParameterVectorV2 : IParameterVector
    {
        IParameterVectorV2 CreateForDevice(string type);

        string GetDeviceTypeAsString();

        bool IsVentimode(string mode);
    }
}

namespace GALSAREN.Plugin.V3.ParameterSet
{
    using GALSAREN.Plugin.V2.ParameterSet;

    public class PsgConfiguration
    {
        public int BytesPerPackage { get; set; }

        public int ChannelCount { get; set; }

        public int PackagesPerChannel { get; set; }

        public int SamplingRate { get; set; }
    }

    public interface IParameterVectorV3 : IParameterVectorV2
    {
        PsgConfiguration GetPsgConfiguration();

        string GetExchangeFormatObligatoriesOnly();
    }
}

namespace GALSAREN.Plugin.V4.ParameterSet
{
    using GALSAREN.Plugin.V3.ParameterSet;

    public class RawParameter
    {
    }

    public interface IParameterVectorV4 : IParameterVectorV3
    {
        bool LoadRawParameter(List<RawParameter> parameters);

        int GetParameterId(string parameterName);

        string GetParameterName(int parameterId);

        Type GetParameterType(string parameterName);
    }
}

namespace GALSAREN.Plugin.V5.Constants
{
    public enum ParameterResult
    {
        Success,
        InvalidValue,
    }
}

namespace GALSAREN.Plugin.V5.ParameterSet
{
    using GALSAREN.Plugin.V4.ParameterSet;
    using GALSAREN.Plugin.V5.Constants;

    public interface IParameterVectorV5 : IParameterVectorV4
    {
        T GetParameterValue<T>(string parameterName);

        ParameterResult SetParameterValue<T>(string parameterName, T parameterValue);

        List<T> GetValuesForParam<T>(string id);

        List<T> GetAllAvailableValuesForParam<T>(string id);

        List<int> GetAvailablePrograms();

        string GetProgramName(int index);

        int GetCurrentProgram();

        bool SetCurrentProgram(int newProgramIndex);
    }
}
