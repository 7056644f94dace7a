/*
 * Wraps one handle into a native parameter library (LibDll/LibParam) and exposes it through the
 * plugin's parameter-vector interfaces, versions one to five, exported through MEF. The
 * constructor creates the handle and Dispose frees it, and almost every query passes it to a
 * LibParam call. Values cross the interface as ints: floats are multiplied by a power of ten from
 * GetScale, bools become 0 or 1, and GetP5InternalResultVariant reverses that mapping on writes.
 * Discrete choices are addressed by index, with the minimum, maximum and step methods reading
 * neighbouring indices. The program methods temporarily switch the viewed or active program and
 * then switch back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using log4net;
using GALSAREN.Plugin;
using GALSAREN.Plugin.ParameterSet;
using GALSAREN.Plugin.V2.ParameterSet;
using GALSAREN.Plugin.V3.ParameterSet;
using Elvifen.P5.Plugin.Constants;
using Elvifen.P5.Plugin.FirmwareLib;
using Elvifen.P5.Plugin.Parameters.Constants;
using ParameterResult = GALSAREN.Plugin.V5.Constants.ParameterResult;
using IParameterVectorV5 = GALSAREN.Plugin.V5.ParameterSet.IParameterVectorV5;
using PsgConfiguration = GALSAREN.Plugin.V3.ParameterSet.PsgConfiguration;
using RawParameter = GALSAREN.Plugin.V4.ParameterSet.RawParameter;
using IParameterVectorV4 = GALSAREN.Plugin.V4.ParameterSet.IParameterVectorV4;
using IParameterVectorV3 = GALSAREN.Plugin.V3.ParameterSet.IParameterVectorV3;
using IParameterVectorV2 = GALSAREN.Plugin.V2.ParameterSet.IParameterVectorV2;

namespace Elvifen.P5.Plugin.Parameters
{
    /// <summary>
    /// Exporting the one class under each interface version lets a host that asks for any of them
    /// get this implementation; InterfaceVersion 5 matches the newest interface implemented.
    /// </summary>
    [PluginMetadata(Version = "1.0.1", InterfaceVersion = 5, AcceptanceVersion = "1.2")]
    [Export(typeof(IParameterVector))]
    [Export(typeof(IParameterVectorV2))]
    [Export(typeof(IParameterVectorV3))]
    [Export(typeof(IParameterVectorV4))]
    [Export(typeof(IParameterVectorV5))]
    public class ParameterVector : IParameterVectorV5, IDisposable
    {
        /// <summary>
        /// Of these events, only SetCurrentProgram raises any, and it raises ModeChanged,
        /// ModeListChanged and ParametersChanged.
        /// </summary>
        public event EventHandler ModeChanged;
        public event EventHandler ParametersChanged;
        public event EventHandler ScopeChanged;
        public event EventHandler StructureChanged;
        public event EventHandler ModeListChanged;
        /// <summary>
        /// Resource path passed to DynamicGuiInfoProvider.GetParameterGroups by
        /// GetTherapyInfoParameterGroups.
        /// </summary>
        private string TherapyInfoGroupsPath = "Elvifen.P5.Plugin.Parameters.ParameterSet.P5.TherapyInfoGroups.xml";

        // Filled using "Activator.CreateInstance". This is what PTS / PTSlab does.
        public ParameterVector()
        {
            // Unlike the private constructor, no device product type is set here; Clone uses this
            // constructor and then fills the handle through ImportExchangeFormat.
            _handle = LibDll.createHandle();
        }

        // Create an specified lib handle.
        private ParameterVector(DeviceProductType deviceProductType)
        {
            _handle = LibDll.createHandle();
            // Setting the product type right after creating the handle ties this instance to that
            // device, which GetDeviceType, GetDeviceTypeAsString and GetTherapyInfoParameterGroups
            // later read back.
            LibParam.config_setDeviceProductType(_handle, deviceProductType);
        }

        /// <summary>
        /// Native handle owned by this instance; it is IntPtr.Zero after Dispose, and every
        /// LibParam call here except config_parameterIds receives it.
        /// </summary>
        public nint _handle;

        // Free the unmanaged resource backed by libdll.
        public void Dispose()
        {
            // Free unmanaged resource only once, when it is used.
            if (_handle != IntPtr.Zero)
            {
                LibDll.freeHandle(_handle);
                // Zeroing the field makes a second Dispose call skip freeHandle, so the handle is
                // freed at most once.
                _handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Deprecated in version V2. Please use CreateForDevice(string) instead.
        /// </summary>
        public IParameterVector CreateForDevice(int type)
        {
            throw new System.Exception("deprecated in version V2. Please use CreateForDevice(string) instead");
        }

        public IParameterVector Clone()
        {
            var ret = new ParameterVector();
            // The copy is a JSON round trip: this handle's state is serialized and loaded into a
            // fresh handle, and the ImportResult is not checked.
            ret.ImportExchangeFormat(GetExchangeFormat());
            return ret;
        }

        public List<string> GetAllAvailableParameters()
        {
            // The library writes a comma-separated id list into a buffer of at most 4000
            // characters; no handle is passed, so the list does not depend on this instance.
            var sb = new StringBuilder(4000);
            LibParam.config_parameterIds(sb, sb.Capacity);
            if (sb.Length != 0)
            {
                // RemoveEmptyEntries drops empty items, so a buffer of "a,,b," yields just a and
                // b.
                var strings = sb.ToString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                return strings.ToList();
            }

            return new List<string>();
        }

        public List<string> GetAvailableModes()
        {
            // Each therapyMode index holds one selectable mode; its int value is turned into a
            // ModeId name, and Enum.GetName gives null for an int ModeId does not define.
            var count = LibParam.config_indexCount(_handle, ParameterId.therapyMode.ToString());
            List<string> strings = new List<string>();
            for (int i = 0; i < count; i++)
            {
                ResultVariant variant = new ResultVariant();
                LibParam.config_valueOfIndex(_handle, ParameterId.therapyMode.ToString(), i, ref variant);
                strings.Add(Enum.GetName(typeof(ModeId), variant.IntValue));
            }

            return strings;
        }

        public int GetDeviceType()
        {
            return (int)LibParam.config_deviceProductType(_handle);
        }

        public string GetExchangeFormat()
        {
            // The capacity is passed along so the library writes at most 10000 characters of JSON.
            var sb = new StringBuilder(10 * 1000);
            LibParam.config_saveToJson(_handle, sb, sb.Capacity);
            return sb.ToString();
        }

        public string GetMasterExchangeFormat()
        {
            throw new NotImplementedException();
        }

        public ImportResult ImportExchangeFormat(string exchangeFormat)
        {
            // The length passed is the string's character count; a false result from the library
            // becomes InvalidInput.
            if (LibParam.config_loadFromJson(_handle, exchangeFormat, exchangeFormat.Length))
                return ImportResult.Success;

            return ImportResult.InvalidInput;
        }

        public int SetParameterValue(string paramId, int value)
        {
            // The ParameterResult of the generic setter is cast to int for the older interface.
            return (int)SetParameterValue<int>(paramId, value);
        }

        public int GetParameterValue(string paramId)
        {
            return GetParameterValue<int>(paramId);
        }

        public int GetMaximumValue(string paramId)
        {
            // The maximum is taken as the value at the last index, count - 1; only Int32 values
            // pass, so Float or Bool parameters throw here rather than being scaled as
            // GetParameterValue does.
            var count = LibParam.config_indexCount(_handle, paramId);
            ResultVariant result = new ResultVariant();
            LibParam.config_valueOfIndex(_handle, paramId, count - 1, ref result);
            if (result.TypeValue == ResultVariantType.Int32)
            {
                return result.IntValue;
            }

            throw new Exception("Maximum value is not an integer.");
        }

        public int GetMinimumValue(string paramId)
        {
            ResultVariant result = new ResultVariant();
            // The minimum is taken as the value at index 0, with the same Int32-only rule as
            // GetMaximumValue.
            LibParam.config_valueOfIndex(_handle, paramId, 0, ref result);
            if (result.TypeValue == ResultVariantType.Int32)
            {
                return result.IntValue;
            }

            throw new Exception("Minimum value is not an integer.");
        }

        public int GetNextLowerValue(string paramId)
        {
            var currentIdx = LibParam.config_index(_handle, paramId);
            // At index 0 the current index is kept, so the returned value equals the current one;
            // CanStepDown and TryStepDown use that equality to detect the bottom. Example: current
            // index 3 reads index 2.
            var newIdx = currentIdx > 0 ? currentIdx - 1 : currentIdx;
            ResultVariant result = new ResultVariant();
            LibParam.config_valueOfIndex(_handle, paramId, newIdx, ref result);
            if (result.TypeValue == ResultVariantType.Int32)
            {
                return result.IntValue;
            }

            throw new Exception("Next lower value is not an integer.");
        }

        public int GetNextUpperValue(string paramId)
        {
            var currentIdx = LibParam.config_index(_handle, paramId);
            var count = LibParam.config_indexCount(_handle, paramId);
            // At the last index the current index is kept; with count 5 and current index 4 the
            // value at index 4 comes back, so CanStepUp returns false.
            var newIdx = currentIdx < count - 1 ? currentIdx + 1 : currentIdx;
            ResultVariant result = new ResultVariant();
            LibParam.config_valueOfIndex(_handle, paramId, newIdx, ref result);
            if (result.TypeValue == ResultVariantType.Int32)
            {
                return result.IntValue;
            }

            throw new Exception("Next upper value is not an integer.");
        }

        public string GetParameterGroup(string id)
        {
            return "Therapy";
        }

        public List<int> GetValuesForParam(string paramId)
        {
            return new List<int>() { 0 };
        }

        public List<int> GetAllAvailableValuesForParam(string paramId)
        {
            var count = LibParam.config_indexCount(_handle, paramId);

            List<int> ret = new List<int>();
            // Only indices the library flags as Valid are returned, so the list can be shorter
            // than the index count.
            for (int i = 0; i < count; i++)
            {
                var state = LibParam.config_stateOfIndex(_handle, paramId, i);
                if (state.flag != ValueFlags.Valid)
                    continue;

                ResultVariant result = new ResultVariant();
                LibParam.config_valueOfIndex(_handle, paramId, i, ref result);
                if (result.TypeValue == ResultVariantType.Bool)
                {
                    // Bools become 0 or 1, matching GetParameterValue<int>.
                    ret.Add(result.BoolValue == 0 ? 0 : 1);
                }
                else if (result.TypeValue == ResultVariantType.Float)
                {
                    // The same scale as GetParameterValue is used, so these ints compare equal to
                    // current values; with scale 10, a float of 0.5 becomes 5.
                    var scale = GetScale(paramId);
                    ret.Add((int)Math.Round(result.FloatValue * scale));
                }
                else if (result.TypeValue == ResultVariantType.String)
                {
                }
                else
                    ret.Add(result.IntValue);
            }

            return ret;
        }

        public int GetParameterUnit(string parameterId, int value)
        {
            // A value that maps to a special-value name is reported without a unit.
            if (IsSpecialValue(parameterId, value))
                return (int)Unit.Non_Unit;

            return (int)LibParam.config_unit(_handle, parameterId);
        }

        public Version GetModuleVersion()
        {
            var ver = LibDll.version();
            // Major, minor and patch from the native library become a System.Version, so
            // GetRevision yields text such as "2.4.1".
            return new Version((int)ver.Major, (int)ver.Minor, (int)ver.Patch);
        }

        public string GetRevision()
        {
            return GetModuleVersion().ToString();
        }

        public void SetScope(int value)
        {
            // no scopes yet - nothing needed in here.
        }

        public int? GetScope()
        {
            return null;
        }

        public List<int> GetScopesForMode(string modeId)
        {
            return new List<int>();
        }

        public bool IsSpecialValue(string parameterId, int value)
        {
            // GetSpecialValue returns an empty string when no name matches, so any non-blank name
            // means special.
            return !string.IsNullOrWhiteSpace(GetSpecialValue(parameterId, value));
        }

        /// <summary>
        /// Gets the special value.
        /// Returns with the name of the internal special value, if available in internal parameters (ex.: NonActive, Off...)
        /// Else returns with the name of the special-value type enum.
        /// If no internal special value is not assigned to the value, empty string is returned.
        /// </summary>
        public string GetSpecialValue(string parameterId, int value)
        {
            // The API int is turned back into the native variant, with float scaling, so the
            // library can compare it with its own special values.
            ResultVariant rv = GetP5InternalResultVariant(parameterId, value);

            SpecialValue internalSpecialValue = LibParam.config_specialValueFromValue(_handle, parameterId, ref rv);
            if (internalSpecialValue != SpecialValue.None)
            {
                // A library-defined special value wins and is named as the parameter id, an
                // underscore and the SpecialValue name.
                return parameterId + "_" + internalSpecialValue.ToString();
            }
            else
            {
                ResultVariant variant = new ResultVariant();
                // The current value is read only for its variant type, which picks the enum used
                // to name the given int below.
                LibParam.config_value(_handle, parameterId, ref variant);

                string apiObjectClassEnumText = null;

                // vtcEnabled and autoF choose their enum by parameter id, whatever their variant
                // type.
                if (parameterId == ParameterId.vtcEnabled.ToString())
                {
                    apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.VtcEnabled>(value);
                }
                else if (parameterId == ParameterId.autoF.ToString())
                {
                    apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.AutoF>(value);
                }
                else
                {
                    switch (variant.TypeValue)
                    {
                        // An Invalid type is handled like ExpRamp; variant types not listed leave
                        // the text null.
                        case ResultVariantType.Invalid:
                        case ResultVariantType.ExpRamp:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.ExpRamp>(value);
                            break;
                        case ResultVariantType.InspRamp:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.InspRamp>(value);
                            break;
                        case ResultVariantType.RateVtc:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.RateVtc>(value);
                            break;
                        case ResultVariantType.BackgroundPicture:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.BackgroundPicture>(value);
                            break;
                        case ResultVariantType.DateFormat:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.DateFormat>(value);
                            break;
                        case ResultVariantType.DisplayOrientationControl:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.DisplayOrientationControl>(value);
                            break;
                        case ResultVariantType.HoseSystem:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.HoseSystem>(value);
                            break;
                        case ResultVariantType.Language:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.Language>(value);
                            break;
                        case ResultVariantType.PatientType:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.PatientType>(value);
                            break;
                        case ResultVariantType.PressureUnit:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.PressureUnit>(value);
                            break;
                        case ResultVariantType.StatusControl:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.StatusControl>(value);
                            break;
                        case ResultVariantType.SystemInterfaceClient:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.SystemInterfaceClient>(value);
                            break;
                        case ResultVariantType.TherapyMode:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.TherapyMode>(value);
                            break;
                        case ResultVariantType.TimeFormat:
                            apiObjectClassEnumText = TryGetNameFromEnum<P5InternalSpecialValues.TimeFormat>(value);
                            break;
                    }
                }

                // Null becomes empty so IsSpecialValue treats unmatched values as not special.
                return apiObjectClassEnumText ?? String.Empty;
            }
        }

        /// <summary>
        /// Returns null for ints the enum does not define; otherwise the enum type name, an
        /// underscore and the member name with one leading underscore removed, so a PressureUnit
        /// member named "_X" yields "PressureUnit_X".
        /// </summary>
        private string TryGetNameFromEnum<T>(int value) where T : Enum
        {
            if (Enum.IsDefined(typeof(T), value))
            {
                var apiObjectClassEnumText = Enum.GetName(typeof(T), value);
                if (apiObjectClassEnumText.StartsWith("_"))
                    apiObjectClassEnumText = apiObjectClassEnumText.Substring(1);
                return typeof(T).Name + "_" + apiObjectClassEnumText;
            }

            return null;
        }

        public bool IsAllowedCombination(string modeId)
        {
            throw new NotImplementedException();
        }

        public bool IsFreezed(string id)
        {
            return false;
        }

        public bool IsLocked(string id, int value)
        {
            return false; // Identical to PTSLab
        }

        public bool IsReadonly(string id)
        {
            // A parameter the library reports as not enabled is shown as read-only.
            return !LibParam.config_isEnabled(_handle, id); // Identical to PTSLab
        }

        public bool IsVisible(string id)
        {
            return true; // Identical to PTSLab
        }

        public bool ParameterExists(string id)
        {
            return LibParam.config_isAvailable(_handle, id);
        }

        public string GetModeVariantCombination()
        {
            ResultVariant variant = new ResultVariant();
            LibParam.config_value(_handle, ParameterId.therapyMode.ToString(), ref variant);
            // The current therapy mode's int is named through ModeId, giving null when ModeId does
            // not define it.
            return Enum.GetName(typeof(ModeId), variant.IntValue);
        }

        public void SetModeVariantCombination(string modeId)
        {
        }

        public string GetDeviceTag()
        {
            return "";
        }

        public string GetModeTag()
        {
            return "";
        }

        // Identical to PTSLab
        public List<string> GetAdressableAttributes(string id)
        {
            return new List<string>();
        }

        /// <summary>
        /// Returns empty string, because there is no name assigned for parameters.
        /// </summary>
        public string GetParameterName(string id)
        {
            return string.Empty;
        }

        // Identical to PTSLab
        public string GetAttributeValue(string id, string attributeName, string defaultValue)
        {
            return string.Empty;
        }

        // Identical to PTSLab
        public bool SetAttributeValue(string id, string attributeName, string value)
        {
            return false;
        }

        public bool HasSpecialValues(string parameterId)
        {
            // Every index is checked and the first special value returns true; a parameter with no
            // indices returns false.
            var count = LibParam.config_indexCount(_handle, parameterId);

            for (int i = 0; i < count; i++)
            {
                ResultVariant result = new ResultVariant();
                LibParam.config_valueOfIndex(_handle, parameterId, i, ref result);

                if (IsSpecialValue(parameterId, result.IntValue))
                    return true;
            }

            return false;
        }

        public void TryStepUp(string parameterId)
        {
            // Works only for parameters whose neighbouring values are Int32, since
            // GetNextUpperValue throws otherwise; at the top index the neighbour equals the
            // current value and nothing is written.
            var nextUpperVal = GetNextUpperValue(parameterId);
            var act = GetParameterValue(parameterId);

            if (nextUpperVal != act)
            {
                SetParameterValue(parameterId, nextUpperVal);
            }
        }

        public void TryStepDown(string parameterId)
        {
            // Mirrors TryStepUp downward: at index 0 the lower value equals the current value and
            // no write happens.
            var lowerVal = GetNextLowerValue(parameterId);
            var act = GetParameterValue(parameterId);

            if (lowerVal != act)
            {
                SetParameterValue(parameterId, lowerVal);
            }
        }

        public bool CanStepUp(string parameterId)
        {
            var nextUpperVal = GetNextUpperValue(parameterId);
            var act = GetParameterValue(parameterId);

            // False exactly when the current index is the last one, where GetNextUpperValue
            // returns the current value.
            return nextUpperVal != act;
        }

        public bool CanStepDown(string parameterId)
        {
            var lowerVal = GetNextLowerValue(parameterId);
            var act = GetParameterValue(parameterId);

            // False exactly when the current index is 0.
            return lowerVal != act;
        }

        // Identical to PTSLab
        public int GetStepSize(string id)
        {
            return 1;
        }

        // Identical to PTSLab
        public List<string> GetDifferences(IParameterVector other)
        {
            return new List<string>();
        }

        // Identical to PTSLab
        public List<GroupInfo> GetMiniAppParameterGroups()
        {
            return new List<GroupInfo>();
        }

        // Identical to PTSLab
        public List<GroupInfo> GetMiniAppTherapyParameterGroups()
        {
            return new List<GroupInfo>();
        }

        // Identical to PTSLab
        public List<GroupInfo> GetWTSParameterGroups()
        {
            return new List<GroupInfo>();
        }

        public List<GroupInfo> GetTherapyInfoParameterGroups()
        {
            ResultVariant therapyModeResult = new ResultVariant();
            // The therapy mode must come back as a TherapyMode variant; any other type throws
            // before the product type is checked.
            LibParam.config_value(_handle, ParameterId.therapyMode.ToString(), ref therapyModeResult);

            if (therapyModeResult.TypeValue != ResultVariantType.TherapyMode)
            {
                throw new Exception("Dll returns wrong type. Should be TherapyMode, but returned " + therapyModeResult.TypeValue);
            }

            int therapyModeResultIntValue = therapyModeResult.IntValue;

            var deviceProductType = LibParam.config_deviceProductType(_handle);

            // Only these three product types have therapy-info groups; the provider gets the
            // handle, the XML resource path and the mode's int value.
            switch (deviceProductType)
            {
                case DeviceProductType.Amadeus:
                case DeviceProductType.Luisa:
                case DeviceProductType.Marco:
                    return DynamicGuiInfoProvider.GetParameterGroups(_handle, TherapyInfoGroupsPath, therapyModeResultIntValue);
            }
            throw new NotImplementedException();
        }

        public string GetSpecialValueText(string id, int value)
        {
            return "";
        }

        // Identical to PTSLab
        public List<GroupInfo> GetParameterGroups(string target)
        {
            return new List<GroupInfo>();
        }

        // Identical to PTSLab
        public bool HasGraphicalRepresentation(string parameterId, int value)
        {
            throw new NotImplementedException();
        }

        public int GetScale(string parameterName)
        {
            var retMax = 0f;

            // Non-float parameters use scale 1, so their ints pass through unchanged.
            var type = GetParameterType(parameterName);
            if (type != typeof(float))
                return 1;

            var count = LibParam.config_indexCount(_handle, parameterName);

            for (int i = 0; i < count; i++)
            {
                ResultVariant result = new ResultVariant();
                LibParam.config_valueOfIndex(_handle, parameterName, i, ref result);

                // The largest digit count over all indexed values sets the scale, so every choice
                // of the parameter maps to a whole int.
                var digits = MathHelper.GetDigits(result.FloatValue, 0);
                if (digits > retMax)
                    retMax = digits;
            }

            // Example: if the largest count is 2 the scale is 100, and a float of 1.25 becomes
            // 125; with no indices retMax stays 0 and the scale is 1.
            return (int)Math.Pow(10d, retMax);
        }

        public IParameterVectorV2 CreateForDevice(string type)
        {
            var deviceType = type.Map(DeviceProductType.Luisa);
            // The string is mapped to a product type, given DeviceProductType.Luisa, and a new
            // instance with its own handle is built for it.
            return new ParameterVector(deviceType);
        }

        public string GetDeviceTypeAsString()
        {
            return LibParam.config_deviceProductType(_handle).ToString();
        }

        public bool IsVentimode(string mode)
        {
            return false;
        }

        public PsgConfiguration GetPsgConfiguration()
        {
            // These PSG settings are constants and are not read from the handle.
            var psgConfig = new PsgConfiguration()
            {
                BytesPerPackage = 2,
                ChannelCount = 13,
                PackagesPerChannel = 10,
                SamplingRate = 100
            };
            return psgConfig;
        }

        public string GetExchangeFormatObligatoriesOnly()
        {
            // P5 does not have a subset of obligatory parameters, so we just return the entire set
            return GetExchangeFormat();
        }

        public bool LoadRawParameter(List<RawParameter> parameters)
        {
            return false;
        }

        public int GetParameterId(string parameterName)
        {
            // Enum.Parse throws on a name ParamId does not define, so unknown names raise instead
            // of returning a sentinel id.
            return (int)Enum.Parse(typeof(ParamId), parameterName);
        }

        public string GetParameterName(int parameterId)
        {
            // Enum.GetName gives null for an id ParamId does not define.
            return Enum.GetName(typeof(ParamId), (ParamId)parameterId);
        }

        public BitmapSource GetGraphicalRepresentation(string parameterId, int value)
        {
            return null;
        }

        public Type GetParameterType(string parameterName)
        {
            ResultVariant variant = new ResultVariant();
            var ret = LibParam.config_value(_handle, parameterName, ref variant);
            // A false result from config_value means the parameter could not be read and leads to
            // the exception below.
            if (ret)
            {
                if (variant.TypeValue == ResultVariantType.String)
                    return typeof(string);
                if (variant.TypeValue == ResultVariantType.UInt32)
                    return typeof(uint);
                if (variant.TypeValue == ResultVariantType.Float)
                    return typeof(float);
                if (variant.TypeValue == ResultVariantType.Bool)
                    return typeof(bool);
                // Int32 and every enum-like variant type, such as TherapyMode, are reported as
                // int.
                return typeof(int);
            }

            throw new Exception("The Parameter \"" + parameterName + "\" cannot be loaded.");
        }

        public T GetParameterValue<T>(string parameterName)
        {
            ResultVariant variant = new ResultVariant();
            var ret = LibParam.config_value(_handle, parameterName, ref variant);
            if (ret)
            {
                // The caller's type must match the native type for strings; asking for string on a
                // non-string parameter throws.
                if (typeof(T) == typeof(string))
                {
                    if (variant.TypeValue != ResultVariantType.String)
                    {
                        throw new InvalidOperationException($"Type missmatch. PTS expects string, got {variant.TypeValue}");
                    }

                    return (T)(object)variant.StringValue;
                }

                if (typeof(T) == typeof(int))
                {
                    if (variant.TypeValue == ResultVariantType.Float)
                    {
                        var scale = GetScale(parameterName);
                        // Floats are scaled and rounded to the nearest int: with scale 100, 0.35
                        // becomes 35, and SetParameterValue divides by the same scale to go back.
                        return (T)(object)(int)Math.Round(variant.FloatValue * scale);
                    }

                    if (variant.TypeValue == ResultVariantType.Int32)
                    {
                        return (T)(object)variant.IntValue;
                    }

                    if (variant.TypeValue == ResultVariantType.UInt32)
                    {
                        // UInt32 values are read through the IntValue field, the same as Int32.
                        return (T)(object)variant.IntValue;
                    }

                    if (variant.TypeValue == ResultVariantType.Bool)
                    {
                        return (T)(variant.BoolValue == 0 ? (object)0 : (object)1);
                    }

                    // Enum-like variant types return their raw int, the same value
                    // SetParameterValue stores back with the original type tag.
                    return (T)(object)variant.IntValue;
                }

                // Only string and int are supported as T; any other type throws even when the
                // parameter was read.
                throw new InvalidOperationException("We expect PTS / PTSlab to always use int as type as previously. Mapping is done internally on this shared component.");
            }

            throw new Exception("The Parameter " + parameterName + " cannot be loaded.");
        }

        public ParameterResult SetParameterValue<T>(string parameterName, T parameterValue)
        {
            ResultVariant rv;

            if (typeof(T) == typeof(string))
            {
                // Strings are sent unchanged, tagged as String.
                rv = new ResultVariant() { TypeValue = ResultVariantType.String, StringValue = (string)(object)parameterValue };
            }
            else if (typeof(T) == typeof(int))
            {
                var paramInt = (int)(object)parameterValue;

                // Int writes look up the parameter's current native type, so the parameter must be
                // readable for the conversion to pick the right type.
                rv = GetP5InternalResultVariant(parameterName, paramInt);
            }
            else
            {
                throw new InvalidOperationException("We expect PTS / PTSlab to always use int as type as previously. Mapping is done internally on this shared component.");
            }

            // A false result from the library is reported as InvalidValue.
            return LibParam.config_setValue(_handle, parameterName, ref rv)
                ? ParameterResult.Success
                : ParameterResult.InvalidValue;
        }

        /// <summary>
        /// Returns actual internal type, which should match API type.
        /// </summary>
        private ResultVariantType GetP5InternalResultVariantType(string parameterName)
        {
            ResultVariant variant = new ResultVariant();
            // Only the type tag of the current value is used; the boolean result of config_value
            // is not checked.
            LibParam.config_value(_handle, parameterName, ref variant);
            return variant.TypeValue;
        }

        private ResultVariant GetP5InternalResultVariant(string parameterName, int parameterValue)
        {
            ResultVariant rv;

            var t = GetP5InternalResultVariantType(parameterName);

            if (t == ResultVariantType.Float)
            {
                var scale = GetScale(parameterName);
                // Inverse of the read scaling: with scale 100, an int of 35 becomes 0.35f.
                rv = new ResultVariant() { TypeValue = ResultVariantType.Float, FloatValue = (float)parameterValue / scale };
            }
            else if (t == ResultVariantType.UInt32)
            {
                // The int is cast to uint, so a negative input wraps; -1 becomes 4294967295.
                rv = new ResultVariant() { TypeValue = ResultVariantType.UInt32, UIntValue = (uint)parameterValue };
            }
            else if (t == ResultVariantType.Bool)
            {
                rv = new ResultVariant()
                {
                    TypeValue = ResultVariantType.Bool,
                    BoolValue = parameterValue == 0 ? (byte)0 : (byte)1
                };
            }
            else
            {
                // The native type tag is kept so enum-like types such as TherapyMode are written
                // as their own type and not as plain Int32.
                rv = new ResultVariant() { TypeValue = t, IntValue = parameterValue };
            }

            return rv;
        }

        public List<T> GetValuesForParam<T>(string id)
        {
            if (typeof(T) == typeof(int))
                return GetValuesForParam(id) as List<T>;
            throw new InvalidOperationException("Cannot convert this parameter currently");
        }
        public List<T> GetAllAvailableValuesForParam<T>(string id)
        {
            if (typeof(T) == typeof(int))
                return GetAllAvailableValuesForParam(id) as List<T>;
            throw new InvalidOperationException("Cannot convert this parameter currently");
        }

        public List<int> GetAvailablePrograms()
        {
            List<int> knownPrograms = new List<int>();
            // The number of activeProgram indices is taken as the number of programs.
            var availablePrograms = LibParam.config_indexCount(_handle, ParameterId.activeProgram.ToString());
            if (availablePrograms != 0)
            {
                for (int progIndex = 0; progIndex < availablePrograms; progIndex++)
                {
                    ResultVariant enabledResult = new ResultVariant();
                    // Each program is viewed in turn to read its programEnabled flag, then the
                    // view returns to the active program so later reads see the active program
                    // again.
                    LibParam.config_viewProgram(_handle, progIndex);
                    LibParam.config_value(_handle, ParameterId.programEnabled.ToString(), ref enabledResult);
                    LibParam.config_viewActiveProgram(_handle);

                    // Any non-zero BoolValue counts as enabled here, while IsProgramEnabled
                    // accepts only exactly 1.
                    if (enabledResult.BoolValue > 0)
                        knownPrograms.Add(progIndex);
                }

                // An empty list means programs exist but none is enabled; null means the library
                // reports no program indices at all.
                return knownPrograms;
            }
            else
                return null;
        }

        public string GetProgramName(int index)
        {
            // The active index is captured first so GetProgramNameByIndex can restore it after
            // reading the name.
            var originProgIndex = LibParam.config_index(_handle, ParameterId.activeProgram.ToString());
            string actualProgName;
            if (IsProgramEnabled(index))
            {
                actualProgName = GetProgramNameByIndex(index, originProgIndex);
            }
            else
            {
                // A disabled program is enabled only long enough to read its name and then
                // disabled again, leaving its flag as it was.
                SwitchAndEnableProgram(true, index);
                actualProgName = GetProgramNameByIndex(index, originProgIndex);
                SwitchAndEnableProgram(false, index);
            }
            return actualProgName;
        }

        private string GetProgramNameByIndex(int index, int originIndex)
        {
            ResultVariant progNameResult = new ResultVariant();
            // The active program is switched to read programName and then set back to originIndex,
            // so the active program is unchanged afterwards.
            LibParam.config_setIndex(_handle, ParameterId.activeProgram.ToString(), index);
            LibParam.config_value(_handle, ParameterId.programName.ToString(), ref progNameResult);
            LibParam.config_setIndex(_handle, ParameterId.activeProgram.ToString(), originIndex);
            return progNameResult.StringValue;
        }

        private bool IsProgramEnabled(int index)
        {
            ResultVariant enabledResult = new ResultVariant();
            LibParam.config_viewProgram(_handle, index);
            LibParam.config_value(_handle, ParameterId.programEnabled.ToString(), ref enabledResult);
            LibParam.config_viewActiveProgram(_handle);
            // Only a BoolValue of exactly 1 counts as enabled.
            return enabledResult.BoolValue.Equals((byte)1);
        }

        private void SwitchAndEnableProgram(bool enable, int index)
        {
            var boolSetValue = enable ? 1 : 0;
            LibParam.config_viewProgram(_handle, index);
            // The flag is written through setIndex with index 1 or 0 while the program is viewed,
            // then the view returns to the active program.
            LibParam.config_setIndex(_handle, ParameterId.programEnabled.ToString(), boolSetValue);
            LibParam.config_viewActiveProgram(_handle);
        }

        public int GetCurrentProgram()
        {
            // The current program is the selected index of activeProgram.
            return LibParam.config_index(_handle, ParameterId.activeProgram.ToString());
        }

        public bool SetCurrentProgram(int newProgramIndex)
        {
            // The events below fire whether or not setIndex succeeded; the library's result is
            // returned afterwards.
            var result = LibParam.config_setIndex(_handle, ParameterId.activeProgram.ToString(), newProgramIndex);

            ModeChanged?.Invoke(this, EventArgs.Empty);
            ModeListChanged?.Invoke(this, EventArgs.Empty);
            ModeChanged?.Invoke(this, EventArgs.Empty);
            ParametersChanged?.Invoke(this, EventArgs.Empty);
            return result;
        }
    }
}
