/*
 * Performs client-side license operations: key activation, validation and revalidation, and
 * floating-slot acquire, release and heartbeat, each sent as an encrypted request to a license
 * server. The network operations first check availability on a fresh INetworkManager. They then
 * build a KeyInfo or FloatingSlotInfo from the environment, session identity and assembly version.
 * Finally they run a delegate chain from _chainsFactory with Run(2), whose four entries target the
 * Original, Gateway, Mirror and UniversalBackupServer server types. Results feed shared state:
 * response stamps go to _stampTracker, Valid answers set or reset the deferred-validation state
 * and may store a renewed key, and definite refusals remove the stored key and clear the cached
 * license info.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Security;
using Soltenor.API.Licenses.Results;
using Soltenor.API.Resources;
using Soltenor.Licenses;
using Soltenor.Licenses.SDK;
using Soltenor.Licenses.Services;
using Soltenor.Utilities;
using Soltenor.Utilities.Enviroments;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Network;
using Soltenor.Utilities.Storages;
using Soltenor.Utilities.System;
using Soltenor.Server.Contracts.Contracts;
using Soltenor.Server.Contracts.Contracts.Results;

namespace Soltenor.API.Licenses
{
    /// <summary>
    /// Exported through MEF under ILicenseApi; the container creates it through the importing
    /// constructor below, so all nine dependencies come from composition.
    /// </summary>
    [Export(typeof (ILicenseApi))]
    internal class LicenseApi : ILicenseApi
    {
        private readonly ILicenseInfoService _licenseInfoService;
        private readonly INetworkFactory _networkFactory;
        private readonly IAssembly _assembly;
        private readonly IEnviromentUtility _enviromentUtility;
        /// <summary>
        /// Holds the typed key text alongside the SDK's own key: SaveKey writes it before the SDK
        /// key, and DeleteKey blanks it to an empty string after the SDK key is removed.
        /// </summary>
        private readonly IKeyStorage _keyStorage;
        /// <summary>
        /// Decides registration (ValidateKey only contacts a server when IsRegistered is true),
        /// stores and removes the SDK key, and can restart the application after a renewed key is
        /// saved.
        /// </summary>
        private readonly IWinlicenseSdk _winlicenseSdk;
        /// <summary>
        /// Deferred-validation state: set after a successful activation, reset after a Valid server
        /// answer, and read in ValidateKey to let offline or failed checks pass.
        /// </summary>
        private readonly IDefferedLicenseValidationService _defferedValidationService;
        /// <summary>
        /// Every Create...Chain method hands this factory four per-server delegates plus a fallback
        /// ChainResult.
        /// </summary>
        private readonly IChainsFactory _chainsFactory;
        /// <summary>
        /// Supplies the session key, instance id, machine id, user SID and uptime that
        /// BuildSlotInfo copies into every floating-slot request.
        /// </summary>
        private readonly ISessionIdentityService _sessionIdentity;
        /// <summary>
        /// Activation and validation results pass their LicenseStamp to Accept here; RevalidateKey
        /// skips it for network-type failures. The same instance is exposed through LicenseStamp.
        /// </summary>
        private readonly LicenseStampTracker _stampTracker = new LicenseStampTracker();

        /// <summary>
        /// Lazily filled cache of the license info; null means the next GetLicenseInfo call asks
        /// _licenseInfoService again. DeleteKey and a renewed key in RevalidateKey set it back to
        /// null.
        /// </summary>
        private ILicenseInfo _licenseInfo;

        [ImportingConstructor]
        public LicenseApi(ILicenseInfoService licenseInfoService, INetworkFactory networkFactory, IAssembly assembly,
            IEnviromentUtility enviromentUtility, IKeyStorage keyStorage, IWinlicenseSdk winlicenseSdk,
            IDefferedLicenseValidationService defferedValidationService, IChainsFactory chainsFactory,
            ISessionIdentityService sessionIdentity)
        {
            _licenseInfoService = licenseInfoService;
            _networkFactory = networkFactory;
            _assembly = assembly;
            _enviromentUtility = enviromentUtility;
            _keyStorage = keyStorage;
            _winlicenseSdk = winlicenseSdk;
            _defferedValidationService = defferedValidationService;
            _chainsFactory = chainsFactory;
            _sessionIdentity = sessionIdentity;
        }

        #region ILicenseApi Members

        public ILicenseInfo GetLicenseInfo()
        {
            // Only a non-null answer stays cached; if the service returns null, it is queried
            // again on the next call.
            return _licenseInfo ?? (_licenseInfo = _licenseInfoService.GetInfo());
        }

        /// <summary>
        /// Returns the same tracker instance for the object's lifetime, so callers also see stamps
        /// accepted by later calls.
        /// </summary>
        public LicenseStampTracker LicenseStamp
        {
            get { return _stampTracker; }
        }

        /// <summary>
        /// Without network it returns NoNetworkConnection before any request; otherwise the
        /// activation chain's status decides success, and only a Valid answer stores the key and
        /// sets the deferral.
        /// </summary>
        public LicenseApiResult ActivateKey(string key, string hardwareId = null)
        {
            using (INetworkManager manager = _networkFactory.Create())
            {
                if (!manager.IsNetworkAvailable())
                {
                    return new LicenseApiResult
                    {
                        IsSuccess = false,
                        Message = LicensesStatus.NoNetworkConnection
                    };
                }

                // A null hardwareId falls back to the environment machine id inside GetKeyInfo.
                KeyInfo keyInfo = GetKeyInfo(key, hardwareId);

                // Reading .Object is possible even after a transport failure, because
                // KeyActivation turns exceptions into NetworkError results instead of throwing.
                ValidateKeyResult result = CreateActivateKeyChain(manager, keyInfo).Run(2).Object;
                _stampTracker.Accept(result.LicenseStamp);

                if (result.Status == ValidationLicenseStatus.Valid)
                {
                    // Stores both the server's SDK key and the typed key; this overload passes
                    // restart: true, so RestartApplication is called when the SDK reports the key
                    // as renewed.
                    SaveKey(result.WinlicenseKey, keyInfo.Key);
                    // Activation sets the deferral that ValidateKey reads when it cannot reach a
                    // server.
                    _defferedValidationService.SetDefferedLicense();
                }

                object[] data = null;
                // VersionNotAvailable is the only status whose message gets format arguments: the
                // allowed limit version as argument 0 and the running assembly version as argument
                // 1.
                if (result.Status == ValidationLicenseStatus.VersionNotAvailable)
                {
                    data = new object[] {result.LimitVersion, _assembly.VersionString};
                }

                return new LicenseApiResult
                {
                    IsSuccess = result.Status == ValidationLicenseStatus.Valid,
                    MaxAvailableVersion = result.LimitVersion,
                    Message = GetLicenseValidationMessage(result.Status, data),
                    UserMessages = result.Status == ValidationLicenseStatus.Valid ? result.UserMessages : null
                };
            }
        }

        /// <summary>
        /// When the SDK reports the application as registered, the decision goes to
        /// ValidateLicense; otherwise the stored key is removed and the SDK status code is appended
        /// to the failure text.
        /// </summary>
        public LicenseApiResult ValidateKey(string key, string hardwareId = null)
        {
            // Only a deferral within its day lets an offline or failed request pass in
            // ValidateLicense; an expired one does not.
            DefferedValidationStatus status = _defferedValidationService.GetStatus();
            var deferred = status == DefferedValidationStatus.Valid;

            if (IsLicenseRegistered())
            {
                // The server is always asked.
                return ValidateLicense(key, deferred, hardwareId);
            }

            // Clears both the SDK key and _keyStorage and drops the cached license info before
            // reporting failure.
            DeleteKey();
            return new LicenseApiResult
            {
                IsSuccess = false,
                Message = "License validation failed. Err no: " + _winlicenseSdk.GetWinLicenseStatus()
            };
        }

        /// <summary>
        /// A non-floating license succeeds at once without any network call; otherwise a network
        /// check precedes the acquire chain.
        /// </summary>
        public LicenseApiResult AcquireFloatingSlot(bool isFloating, string key, string hardwareId = null)
        {
            if (!isFloating)
            {
                return new LicenseApiResult { IsSuccess = true, Message = "License is not floating" };
            }

            using (INetworkManager manager = _networkFactory.Create())
            {
                if (!manager.IsNetworkAvailable())
                {
                    return new LicenseApiResult
                    {
                        IsSuccess = false,
                        Message = LicensesStatus.NoNetworkConnection
                    };
                }

                // The request carries the given hardwareId or the environment machine id together
                // with the session identity values.
                FloatingSlotInfo slotInfo = BuildSlotInfo(key, hardwareId);

                // Among the results built by AcquireSlot, IsSuccess is true only when a server
                // reported a free slot.
                return CreateAcquireSlotChain(manager, slotInfo).Run(2).Object;
            }
        }

        /// <summary>
        /// Same gate as AcquireFloatingSlot: non-floating licenses succeed at once, and a missing
        /// network fails before any request.
        /// </summary>
        public LicenseApiResult ReleaseFloatingSlot(bool isFloating, string key, string hardwareId = null)
        {
            if (!isFloating)
            {
                return new LicenseApiResult { IsSuccess = true, Message = "License is not floating" };
            }

            using (INetworkManager manager = _networkFactory.Create())
            {
                if (!manager.IsNetworkAvailable())
                {
                    return new LicenseApiResult
                    {
                        IsSuccess = false,
                        Message = LicensesStatus.NoNetworkConnection
                    };
                }

                FloatingSlotInfo slotInfo = BuildSlotInfo(key, hardwareId);

                return CreateReleaseSlotChain(manager, slotInfo).Run(2).Object;
            }
        }

        /// <summary>
        /// Assembles the floating-slot request, sending InstanceId in its string form. A null
        /// hardwareId falls back to the environment machine id, which is always the case for the Ex
        /// and heartbeat calls because they pass no hardware id.
        /// </summary>
        private FloatingSlotInfo BuildSlotInfo(string key, string hardwareId = null)
        {
            var slotInfo = new FloatingSlotInfo();
            slotInfo.Key = key;
            slotInfo.HardwareId = hardwareId ?? _enviromentUtility.GetMachineId();
            slotInfo.MachineName = _enviromentUtility.GetMachineName();
            slotInfo.UserName = _enviromentUtility.GetUserName();
            slotInfo.Version = _assembly.VersionString;
            slotInfo.SessionKey = _sessionIdentity.SessionKey;
            slotInfo.InstanceId = _sessionIdentity.InstanceId.ToString();
            slotInfo.MachineId = _sessionIdentity.MachineId;
            slotInfo.UserSid = _sessionIdentity.UserSid;
            slotInfo.UptimeMs = _sessionIdentity.UptimeMs;
            return slotInfo;
        }

        /// <summary>
        /// No floating check is made and the raw AcquireFloatingResult is returned, so callers read
        /// IsSlotAvailable, Status and busy-slot details themselves; no network is reported through
        /// NetworkNotAvailable rather than a message.
        /// </summary>
        public AcquireFloatingResult AcquireFloatingSlotEx(string key)
        {
            using (INetworkManager manager = _networkFactory.Create())
            {
                if (!manager.IsNetworkAvailable())
                {
                    return new AcquireFloatingResult(false)
                    {
                        NetworkNotAvailable = true,
                    };
                }

                FloatingSlotInfo slotInfo = BuildSlotInfo(key);
                return CreateAcquireSlotExChain(manager, slotInfo).Run(2).Object;
            }
        }

        /// <summary>
        /// Sends one heartbeat for this session's slot through the heartbeat chain; an offline
        /// machine gets NetworkNotAvailable without a request.
        /// </summary>
        public FloatingSlotHeartbeatResult FloatingSlotHeartbeat(string key)
        {
            using (INetworkManager manager = _networkFactory.Create())
            {
                if (!manager.IsNetworkAvailable())
                {
                    return new FloatingSlotHeartbeatResult
                    {
                        NetworkNotAvailable = true,
                    };
                }

                FloatingSlotInfo slotInfo = BuildSlotInfo(key);
                return CreateHeartbeatChain(manager, slotInfo).Run(2).Object;
            }
        }

        #endregion

        /// <summary>
        /// Fills the request used for activation, validation and revalidation: key, running
        /// version, hardware id (given or machine id), machine name, OS bitness and version, and
        /// user name.
        /// </summary>
        public KeyInfo GetKeyInfo(string key, string hardwareId)
        {
            var keyInfo = new KeyInfo();
            keyInfo.Key = key;
            keyInfo.Version = _assembly.VersionString;
            keyInfo.HardwareId = hardwareId ?? _enviromentUtility.GetMachineId();
            keyInfo.MachineName = _enviromentUtility.GetMachineName();
            keyInfo.OsBits = _enviromentUtility.GetOsBits();
            keyInfo.OsVersion = _enviromentUtility.GetOs();
            keyInfo.UserName = _enviromentUtility.GetUserName();
            return keyInfo;
        }

        /// <summary>
        /// Overload used by activation and validation; it always permits a restart.
        /// </summary>
        private void SaveKey(string winlicenseKey, string key)
        {
            SaveKey(winlicenseKey, key, restart: true);
        }

        /// <summary>
        /// The typed key goes to _keyStorage first, so if that throws, the SDK save is skipped.
        /// Access, security and IO exceptions are logged to the crash log and swallowed; any other
        /// exception propagates. The return value is the SDK's answer, or a fresh status object
        /// when the SDK returned null or the save failed before answering.
        /// </summary>
        private WinlicenseKeyStatus SaveKey(string winlicenseKey, string key, bool restart)
        {
            var winlicenseKeySaveResult = new WinlicenseKeyStatus();
            try
            {
                _keyStorage.SetKey(key);
                // A null SDK answer keeps the default status object, so the Renewed check below
                // always has an object to read.
                winlicenseKeySaveResult = _winlicenseSdk.SaveKey(winlicenseKey) ?? winlicenseKeySaveResult;
                // A restart happens only when requested and the SDK reports the key renewed;
                // RevalidateKey passes restart: false so it can report KeyChanged instead.
                if (restart && winlicenseKeySaveResult.Renewed)
                {
                    _winlicenseSdk.RestartApplication();
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.Log(ex, "LicenseApi.SaveKey");
            }
            catch (SecurityException ex)
            {
                CrashFileLogger.Log(ex, "LicenseApi.SaveKey");
            }
            catch (IOException ex)
            {
                CrashFileLogger.Log(ex, "LicenseApi.SaveKey");
            }

            return winlicenseKeySaveResult;
        }

        /// <summary>
        /// Removes the SDK key, then blanks _keyStorage; if removal throws one of the logged types,
        /// the storage keeps its old value. The cached license info is dropped whenever the method
        /// returns normally, so GetLicenseInfo re-reads it.
        /// </summary>
        private void DeleteKey()
        {
            try
            {
                _winlicenseSdk.RemoveKey();
                _keyStorage.SetKey(string.Empty);
            }
            catch (UnauthorizedAccessException ex)
            {
                CrashFileLogger.Log(ex, "LicenseApi.DeleteKey");
            }
            catch (SecurityException ex)
            {
                CrashFileLogger.Log(ex, "LicenseApi.DeleteKey");
            }
            catch (IOException ex)
            {
                CrashFileLogger.Log(ex, "LicenseApi.DeleteKey");
            }

            _licenseInfo = null;
        }

        /// <summary>
        /// allowDeffered turns two failures into success: no network at all, and a chain result
        /// flagged as an exception. Definite server refusals listed below delete the key; other
        /// failures only return a message.
        /// </summary>
        private LicenseApiResult ValidateLicense(string key, bool allowDeffered, string hardwareId)
        {
            using (INetworkManager manager = _networkFactory.Create())
            {
                if (!manager.IsNetworkAvailable())
                {
                    // Offline: success when a deferral is active, otherwise NoNetworkConnection;
                    // no request is made and no stamp is recorded.
                    return allowDeffered
                        ? new LicenseApiResult {IsSuccess = true, Message = LicensesStatus.LicenseIsValid}
                        : new LicenseApiResult
                        {
                            IsSuccess = false,
                            Message = LicensesStatus.NoNetworkConnection
                        };
                }

                KeyInfo keyInfo = GetKeyInfo(key, hardwareId);

                IDelegatesChain<ValidateKeyResult> delegatesChain = CreateValidateLicenseChain(manager, keyInfo);
                // The whole ChainResult is kept, not just .Object, because IsException separates a
                // transport failure from a real server answer.
                ChainResult<ValidateKeyResult> chainObject = delegatesChain.Run(2);
                ValidateKeyResult result = chainObject.Object;

                // The stamp is accepted before the status is examined, so it is recorded for
                // refusals as well as for Valid answers.
                _stampTracker.Accept(result.LicenseStamp);

                if (result.Status == ValidationLicenseStatus.Valid)
                {
                    // After this reset, an offline ValidateKey passes only if GetStatus reports
                    // Valid again.
                    _defferedValidationService.ResetDefferedLicense();

                    // The key is rewritten only when the server asks for renewal, and that SaveKey
                    // overload may restart the application.
                    if (result.RenewKey)
                    {
                        SaveKey(result.WinlicenseKey, keyInfo.Key);
                    }

                    return new LicenseApiResult
                    {
                        IsSuccess = true,
                        MaxAvailableVersion = result.LimitVersion, 
                        Message = LicensesStatus.LicenseIsValid,
                        UserMessages = result.UserMessages
                    };
                }

                // A transport failure with an active deferral counts as valid.
                if (chainObject.IsException && allowDeffered)
                {
                    return new LicenseApiResult
                    {
                        IsSuccess = true,
                        MaxAvailableVersion = result.LimitVersion,
                        Message = LicensesStatus.LicenseIsValid
                    };
                }

                // Key removal follows only a real server answer of expired, revoked, not found or
                // too many trials; a transport failure never deletes the key here.
                if (!chainObject.IsException)
                {
                    if (result.Status == ValidationLicenseStatus.ExpirationDate ||
                        result.Status == ValidationLicenseStatus.LicenseRevoked ||
                        result.Status == ValidationLicenseStatus.LicenseNotFound ||
                        result.Status == ValidationLicenseStatus.TooManyTrials)
                    {
                        DeleteKey();
                    }
                }

                object[] data = null;
                if (result.Status == ValidationLicenseStatus.VersionNotAvailable)
                {
                    data = new object[] {result.LimitVersion, _assembly.VersionString};
                }

                // Failure results carry neither MaxAvailableVersion nor user messages.
                return new LicenseApiResult
                {
                    IsSuccess = false,
                    Message = GetLicenseValidationMessage(result.Status, data)
                };
            }
        }

        /// <summary>
        /// Re-checks a key against the revalidation endpoint and reduces the answer to four
        /// outcomes: NetworkError, Valid, Invalid or Restricted.
        /// </summary>
        public RevalidateResult RevalidateKey(string key, string hardwareId = null)
        {
            using (INetworkManager manager = _networkFactory.Create())
            {
                if (!manager.IsNetworkAvailable())
                {
                    return new RevalidateResult {Outcome = RevalidateOutcome.NetworkError};
                }

                KeyInfo keyInfo = GetKeyInfo(key, hardwareId);

                IDelegatesChain<ValidateKeyResult> delegatesChain = CreateValidateLicenseChain(manager, keyInfo, Urls.License.RevalidateKey, "key revalidation");
                ChainResult<ValidateKeyResult> chainResult = delegatesChain.Run(2);
                ValidateKeyResult result = chainResult.Object;

                // Transport exceptions, NetworkError and BusySlots all count as network problems
                // and return before the stamp is accepted.
                if (chainResult.IsException || result.Status == ValidationLicenseStatus.NetworkError || result.Status == ValidationLicenseStatus.BusySlots)
                {
                    return new RevalidateResult {Outcome = RevalidateOutcome.NetworkError};
                }

                _stampTracker.Accept(result.LicenseStamp);

                switch (result.Status)
                {
                    case ValidationLicenseStatus.Valid:
                        _defferedValidationService.ResetDefferedLicense();

                        // Short-circuit: without RenewKey nothing is saved. With it, the key is
                        // saved without restart and KeyChanged mirrors the SDK's Renewed flag; for
                        // example, RenewKey true but Renewed false gives KeyChanged false and the
                        // cache stays.
                        bool keyChanged = result.RenewKey && SaveKey(result.WinlicenseKey, keyInfo.Key, restart: false).Renewed;
                        if (keyChanged)
                        {
                            // A renewed key invalidates the cached license info, so the next
                            // GetLicenseInfo reads the new one.
                            _licenseInfo = null;
                        }

                        return new RevalidateResult {Outcome = RevalidateOutcome.Valid, KeyChanged = keyChanged};

                    case ValidationLicenseStatus.ExpirationDate:
                    case ValidationLicenseStatus.LicenseRevoked:
                    case ValidationLicenseStatus.LicenseNotFound:
                        // DeleteKey clears _licenseInfo; the previous value is kept and restored
                        // afterwards so callers can still read the details of the license that was
                        // just invalidated.
                        ILicenseInfo revokedLicenseInfo = _licenseInfo;

                        DeleteKey();
                        _licenseInfo = revokedLicenseInfo;
                        // Resets the deferral as the Valid case does, after the key has been
                        // removed.
                        _defferedValidationService.ResetDefferedLicense();

                        return new RevalidateResult
                        {
                            Outcome = RevalidateOutcome.Invalid,
                            Message = GetLicenseValidationMessage(result.Status)
                        };

                    // Every other status, including TooManyTrials, ActivationExceeded and
                    // VersionNotAvailable, counts as a restriction: the key is kept and only a
                    // message is returned.
                    default:
                        object[] data = result.Status == ValidationLicenseStatus.VersionNotAvailable
                            ? new object[] {result.LimitVersion, _assembly.VersionString}
                            : null;

                        return new RevalidateResult
                        {
                            Outcome = RevalidateOutcome.Restricted,
                            Message = GetLicenseValidationMessage(result.Status, data)
                        };
                }
            }
        }

        /// <summary>
        /// Registration is whatever the SDK reports; no server is contacted.
        /// </summary>
        private bool IsLicenseRegistered()
        {
            return _winlicenseSdk.IsRegistered();
        }

        /// <summary>
        /// Each status maps to a format string from LicensesStatus; data fills its placeholders.
        /// Without data one empty argument is passed, so a {0} placeholder reads empty.
        /// </summary>
        private static string GetLicenseValidationMessage(ValidationLicenseStatus validationStatus,
            object[] data = null)
        {
            string message;
            switch (validationStatus)
            {
                case ValidationLicenseStatus.Valid:
                    message = LicensesStatus.LicenseIsValid;
                    break;

                case ValidationLicenseStatus.BusySlots:
                    message = LicensesStatus.BusyFloat;
                    break;

                case ValidationLicenseStatus.ActivationExceeded:
                    message = LicensesStatus.ActivationExceeded;
                    break;

                case ValidationLicenseStatus.ExpirationDate:
                    message = LicensesStatus.LicenseExpired;
                    break;

                case ValidationLicenseStatus.NetworkError:
                    message = LicensesStatus.NoNetworkConnection;
                    break;

                case ValidationLicenseStatus.VersionNotAvailable:
                    message = LicensesStatus.NotAvailableVersion;
                    break;

                case ValidationLicenseStatus.LicenseNotFound:
                    message = LicensesStatus.LicenseNotFound;
                    break;

                case ValidationLicenseStatus.LicenseRevoked:
                    message = LicensesStatus.LicenseRevoked;
                    break;

                case ValidationLicenseStatus.TooManyTrials:
                    message = LicensesStatus.TooManyTrials;
                    break;

                // Any status not named above gets the invalid-key text.
                default:
                    message = LicensesStatus.InvalidLicenseKey;
                    break;
            }

            // Example: GeneralAcquireSlot passes BusySlots with a one-element array holding the
            // busy-slot description, which fills argument 0 of the busy-slot text.
            return string.Format(message, data ?? new object[] {string.Empty});
        }

        /// <summary>
        /// Lists eight statuses that are definite server answers and are marked final in the chain
        /// results; NetworkError and any unlisted status are not final.
        /// </summary>
        private static bool IsFinalStatus(ValidationLicenseStatus status)
        {
            return status == ValidationLicenseStatus.Valid
                || status == ValidationLicenseStatus.ExpirationDate
                || status == ValidationLicenseStatus.LicenseRevoked
                || status == ValidationLicenseStatus.ActivationExceeded
                || status == ValidationLicenseStatus.VersionNotAvailable
                || status == ValidationLicenseStatus.TooManyTrials
                || status == ValidationLicenseStatus.BusySlots
                || status == ValidationLicenseStatus.LicenseNotFound;
        }

        /// <summary>
        /// Activation chain order is Original, Gateway, Mirror, UniversalBackupServer; each
        /// delegate's label names its server for the failure text.
        /// </summary>
        private IDelegatesChain<ValidateKeyResult> CreateActivateKeyChain(INetworkManager manager, KeyInfo keyInfo)
        {
            Func<ChainResult<ValidateKeyResult>> baseFunc = ()
                => KeyActivation(manager, keyInfo, ServerType.Original, "Base activation");
            Func<ChainResult<ValidateKeyResult>> mirror1Func = ()
                => KeyActivation(manager, keyInfo, ServerType.Mirror, "Mirror activation");
            Func<ChainResult<ValidateKeyResult>> gatewayFunc = ()
                => KeyActivation(manager, keyInfo, ServerType.Gateway, "Gateway activation");
            Func<ChainResult<ValidateKeyResult>> mirror2Func = ()
                => KeyActivation(manager, keyInfo, ServerType.UniversalBackupServer, "Backup activation");

            // Fallback handed to the chain factory: a non-final NetworkError result carrying the
            // activation failure text.
            var finalResult = new ValidateKeyResult {Status = ValidationLicenseStatus.NetworkError, Message = "Activate key fail"};

            return _chainsFactory.CreateChain(new List<Func<ChainResult<ValidateKeyResult>>> {baseFunc, gatewayFunc, mirror1Func, mirror2Func}, 
                new ChainResult<ValidateKeyResult>(false, finalResult, "Activate key fail"));
        }

        /// <summary>
        /// Makes one activation attempt against one server type. A server answer becomes a
        /// ChainResult whose final flag comes from IsFinalStatus. Any exception becomes a
        /// NetworkError result flagged as an exception.
        /// </summary>
        private ChainResult<ValidateKeyResult> KeyActivation(INetworkManager manager, KeyInfo keyInfo,
            ServerType serverType, string failMessage)
        {
            try
            {
                var url = Urls.License.ActivateKey(serverType);
                ValidateKeyResult result = manager.SendEncrypted<KeyInfo, ValidateKeyResult>(url, keyInfo);
                return new ChainResult<ValidateKeyResult>(IsFinalStatus(result.Status), result, result.Message);
            }
            catch (Exception ex)
            {
                // Example: failMessage "Mirror activation" and an exception message produce
                // "Mirror activation.", a newline, then "Error: " followed by that message.
                var result = new ValidateKeyResult
                {
                    Status = ValidationLicenseStatus.NetworkError,
                    Message = string.Format("{0}.{1}Error: {2}", failMessage, Environment.NewLine, ex.Message)
                };

                return new ChainResult<ValidateKeyResult>(false, result, ex.Message, true);
            }
        }

        /// <summary>
        /// Default validation chain: the ValidateKey endpoint with "license validation" in the
        /// server labels.
        /// </summary>
        private IDelegatesChain<ValidateKeyResult> CreateValidateLicenseChain(INetworkManager manager, KeyInfo keyInfo)
        {
            return CreateValidateLicenseChain(manager, keyInfo, Urls.License.ValidateKey, "license validation");
        }

        /// <summary>
        /// Shared by validation and revalidation: url maps a server type to its endpoint, and
        /// operation is appended to the server label, e.g. "Gateway key revalidation". Order:
        /// Original, Gateway, Mirror, UniversalBackupServer.
        /// </summary>
        private IDelegatesChain<ValidateKeyResult> CreateValidateLicenseChain(INetworkManager manager, KeyInfo keyInfo,
            Func<ServerType, string> url, string operation)
        {
            Func<ChainResult<ValidateKeyResult>> baseFunc = ()
                => Validation(manager, keyInfo, url, ServerType.Original, "Base " + operation);

            Func<ChainResult<ValidateKeyResult>> mirror1Func = ()
                => Validation(manager, keyInfo, url, ServerType.Mirror, "Mirror " + operation);

            Func<ChainResult<ValidateKeyResult>> gatewayFunc = ()
                => Validation(manager, keyInfo, url, ServerType.Gateway, "Gateway " + operation);

            Func<ChainResult<ValidateKeyResult>> mirror2Func = ()
                => Validation(manager, keyInfo, url, ServerType.UniversalBackupServer, "Backup " + operation);

            // Fallback: a non-final NetworkError whose message is the no-connection text.
            var finalResult = new ValidateKeyResult
            {
                Status = ValidationLicenseStatus.NetworkError,
                Message = LicensesStatus.NoNetworkConnection
            };

            return _chainsFactory.CreateChain(new List<Func<ChainResult<ValidateKeyResult>>> {baseFunc, gatewayFunc, mirror1Func, mirror2Func},
                new ChainResult<ValidateKeyResult>(false, finalResult, LicensesStatus.LicenseValidationFailed));
        }

        /// <summary>
        /// Follows the same pattern as KeyActivation, with the endpoint picked by the supplied url
        /// function for this server type.
        /// </summary>
        private ChainResult<ValidateKeyResult> Validation(INetworkManager manager, KeyInfo keyInfo,
            Func<ServerType, string> url, ServerType serverType, string failMessage)
        {
            try
            {
                ValidateKeyResult result = manager.SendEncrypted<KeyInfo, ValidateKeyResult>(url(serverType), keyInfo);
                return new ChainResult<ValidateKeyResult>(IsFinalStatus(result.Status), result, result.Message);
            }
            catch (Exception ex)
            {
                var result = new ValidateKeyResult
                {
                    Status = ValidationLicenseStatus.NetworkError,
                    Message = string.Format("{0}.{1}Error: {2}", failMessage, Environment.NewLine, ex.Message)
                };
                return new ChainResult<ValidateKeyResult>(false, result, ex.Message, true);
            }
        }

        /// <summary>
        /// Makes a single request without a chain, and exceptions from SendEncrypted are not caught
        /// here. Valid resets the deferral and may save a renewed key. With allowDeffered, any
        /// other answer sets the deferral and succeeds. Otherwise, expired, revoked or not-found
        /// licenses delete the key.
        /// </summary>
        private LicenseApiResult KeyValidation(INetworkManager manager, string url, KeyInfo keyInfo,
            bool allowDeffered)
        {
            ValidateKeyResult result = manager.SendEncrypted<KeyInfo, ValidateKeyResult>(url, keyInfo);

            _stampTracker.Accept(result.LicenseStamp);

            if (result.Status == ValidationLicenseStatus.Valid)
            {
                _defferedValidationService.ResetDefferedLicense();

                if (result.RenewKey)
                {
                    SaveKey(result.WinlicenseKey, keyInfo.Key);
                }

                return new LicenseApiResult {IsSuccess = true, Message = LicensesStatus.LicenseIsValid};
            }

            if (result.Status != ValidationLicenseStatus.Valid && allowDeffered)
            {
                _defferedValidationService.SetDefferedLicense();
                return new LicenseApiResult {IsSuccess = true, Message = LicensesStatus.LicenseIsValid};
            }

            if (result.Status == ValidationLicenseStatus.ExpirationDate ||
                result.Status == ValidationLicenseStatus.LicenseRevoked ||
                result.Status == ValidationLicenseStatus.LicenseNotFound)
            {
                DeleteKey();
            }

            object[] data = null;
            if (result.Status == ValidationLicenseStatus.VersionNotAvailable)
            {
                data = new object[] {result.LimitVersion, _assembly.VersionString};
            }

            return new LicenseApiResult {IsSuccess = false, Message = GetLicenseValidationMessage(result.Status, data)};
        }

        /// <summary>
        /// Acquire-slot order is Original, Mirror, Gateway, UniversalBackupServer, whereas the
        /// activation, validation, Ex-acquire and heartbeat chains try Gateway second.
        /// </summary>
        private IDelegatesChain<LicenseApiResult> CreateAcquireSlotChain(INetworkManager manager,
            FloatingSlotInfo slotInfo)
        {
            Func<ChainResult<LicenseApiResult>> basefunc = ()
                => AcquireSlot(manager, slotInfo, ServerType.Original, "Base acquire slot");
            Func<ChainResult<LicenseApiResult>> mirror1Func = ()
                => AcquireSlot(manager, slotInfo, ServerType.Mirror, "Mirror acquire slot");
            Func<ChainResult<LicenseApiResult>> gatewayFunc = ()
                => AcquireSlot(manager, slotInfo, ServerType.Gateway, "Gateway acquire slot");
            Func<ChainResult<LicenseApiResult>> mirror2Func = ()
                => AcquireSlot(manager, slotInfo, ServerType.UniversalBackupServer, "Backup acquire slot");

            var finalResult = new LicenseApiResult
            {
                IsSuccess = false, Message = "Acquire slot fail"
            };

            return _chainsFactory.CreateChain(new List<Func<ChainResult<LicenseApiResult>>> {basefunc, mirror1Func, gatewayFunc, mirror2Func},
                new ChainResult<LicenseApiResult>(false, finalResult, "Acquire slot fail"));
        }

        /// <summary>
        /// A free slot gives a final, successful ChainResult. A busy slot, invalid start or
        /// reported lack of network gives a non-final one. An exception gives a non-final result
        /// flagged as an exception.
        /// </summary>
        private static ChainResult<LicenseApiResult> AcquireSlot(INetworkManager manager, FloatingSlotInfo slotInfo,
            ServerType serverType, string failMessage)
        {
            try
            {
                var url = Urls.License.AcquireFloatingSlot(serverType);
                LicenseApiResult result = GeneralAcquireSlot(manager, slotInfo, url);
                // The same failure text is used whatever the server type.
                var message = result.IsSuccess ? string.Empty : "Base acquire floating slot fail";
                return new ChainResult<LicenseApiResult>(result.IsSuccess, result, message);
            }
            catch (Exception ex)
            {
                var result = new LicenseApiResult
                {
                    IsSuccess = false,
                    Message = string.Format("{0}.{1}Error: {2}", failMessage, Environment.NewLine, ex.Message),
                };

                return new ChainResult<LicenseApiResult>(false, result, ex.Message, true);
            }
        }

        /// <summary>
        /// Converts the server's AcquireFloatingResult into a LicenseApiResult with three message
        /// cases: empty on a free slot, the invalid-start text, or the busy-slot text filled with a
        /// description built from BusySlots and ServerTime.
        /// </summary>
        private static LicenseApiResult GeneralAcquireSlot(INetworkManager manager, FloatingSlotInfo slotInfo,
            string url)
        {
            AcquireFloatingResult result = manager.SendEncrypted<FloatingSlotInfo, AcquireFloatingResult>(url, slotInfo);

            // A NetworkNotAvailable flag in the answer is reported as no connection even though
            // the request itself returned.
            if (result.NetworkNotAvailable)
            {
                return new LicenseApiResult
                {
                    IsSuccess = false,
                    Message = LicensesStatus.NoNetworkConnection,
                };
            }

            string message;
            if (result.IsSlotAvailable)
            {
                message = string.Empty;
            }
            else if (result.Status == AcquireSlotStatus.InvalidStart)
            {
                message = LicensesStatus.LicenseInvalidStart;
            }
            else
            {
                var data = new object[] { FloatingSlotMessages.BusySlotsDescription(result.BusySlots, result.ServerTime) };
                message = GetLicenseValidationMessage(ValidationLicenseStatus.BusySlots, data);
            }

            return new LicenseApiResult
            {
                IsSuccess = result.IsSlotAvailable,
                Message = message
            };
        }

        /// <summary>
        /// Release chain, in the same server order as the acquire chain.
        /// </summary>
        private IDelegatesChain<LicenseApiResult> CreateReleaseSlotChain(INetworkManager manager,
            FloatingSlotInfo slotInfo)
        {
            Func<ChainResult<LicenseApiResult>> baseFunc = ()
                => ReleaseSlot(manager, slotInfo, ServerType.Original, "Base release slot");
            Func<ChainResult<LicenseApiResult>> mirror1Func = ()
                => ReleaseSlot(manager, slotInfo, ServerType.Mirror, "Mirror release slot");
            Func<ChainResult<LicenseApiResult>> gatewayFunc = ()
                => ReleaseSlot(manager, slotInfo, ServerType.Gateway, "Gateway release slot");
            Func<ChainResult<LicenseApiResult>> mirror2Func = ()
                => ReleaseSlot(manager, slotInfo, ServerType.UniversalBackupServer, "Backup release slot");

            var finalResult = new LicenseApiResult {IsSuccess = false, Message = "Release slot fail"};

            return _chainsFactory.CreateChain(new List<Func<ChainResult<LicenseApiResult>>> {baseFunc, mirror1Func, gatewayFunc, mirror2Func},
                new ChainResult<LicenseApiResult>(false, finalResult, "Release slot fail"));
        }

        /// <summary>
        /// The response body is ignored: any call that does not throw counts as a released slot and
        /// is marked final.
        /// </summary>
        private static ChainResult<LicenseApiResult> ReleaseSlot(INetworkManager manager, FloatingSlotInfo slotInfo,
            ServerType serverType, string failMessage)
        {
            try
            {
                string url = Urls.License.ReleaseFloatingSlot(serverType);
                // Uses SendEncryptedSync with an object response type, unlike the other requests
                // in this class.
                manager.SendEncryptedSync<FloatingSlotInfo, object>(url, slotInfo);
                var result = new LicenseApiResult {IsSuccess = true, Message = "Successfully release floating slot"};
                return new ChainResult<LicenseApiResult>(true, result, string.Empty);
            }
            catch (Exception ex)
            {
                var result = new LicenseApiResult
                {
                    IsSuccess = false,
                    Message = string.Format("{0}.{1}Error: {2}", failMessage, Environment.NewLine, ex.Message)
                };
                return new ChainResult<LicenseApiResult>(false, result, ex.Message, true);
            }
        }

        /// <summary>
        /// Keeps the raw AcquireFloatingResult so the caller gets the slot details; the fallback
        /// marks the network as unavailable.
        /// </summary>
        private IDelegatesChain<AcquireFloatingResult> CreateAcquireSlotExChain(INetworkManager manager,
            FloatingSlotInfo slotInfo)
        {
            Func<ChainResult<AcquireFloatingResult>> baseFunc = ()
                => AcquireSlotEx(manager, slotInfo, ServerType.Original, "Base acquire slot");
            Func<ChainResult<AcquireFloatingResult>> mirror1Func = ()
                => AcquireSlotEx(manager, slotInfo, ServerType.Mirror, "Mirror acquire slot");
            Func<ChainResult<AcquireFloatingResult>> gatewayFunc = ()
                => AcquireSlotEx(manager, slotInfo, ServerType.Gateway, "Gateway acquire slot");
            Func<ChainResult<AcquireFloatingResult>> mirror2Func = ()
                => AcquireSlotEx(manager, slotInfo, ServerType.UniversalBackupServer, "Backup acquire slot");

            var finalResult = new AcquireFloatingResult(false)
            {
                NetworkNotAvailable = true,
            };

            return _chainsFactory.CreateChain(new List<Func<ChainResult<AcquireFloatingResult>>> { baseFunc, gatewayFunc, mirror1Func, mirror2Func },
                new ChainResult<AcquireFloatingResult>(false, finalResult, "Acquire slot fail"));
        }

        private static ChainResult<AcquireFloatingResult> AcquireSlotEx(INetworkManager manager, FloatingSlotInfo slotInfo,
            ServerType serverType, string failMessage)
        {
            try
            {
                var url = Urls.License.AcquireFloatingSlot(serverType);
                AcquireFloatingResult result = manager.SendEncrypted<FloatingSlotInfo, AcquireFloatingResult>(url, slotInfo);
                // Any answer that does not report NetworkNotAvailable is marked final, including a
                // busy slot or invalid start.
                return new ChainResult<AcquireFloatingResult>(!result.NetworkNotAvailable, result, string.Empty);
            }
            catch (Exception ex)
            {
                var result = new AcquireFloatingResult(false)
                {
                    NetworkNotAvailable = true,
                };
                return new ChainResult<AcquireFloatingResult>(false, result, string.Format("{0}: {1}", failMessage, ex.Message), true);
            }
        }

        /// <summary>
        /// Heartbeat chain in Original, Gateway, Mirror, UniversalBackupServer order; its fallback
        /// reports no network.
        /// </summary>
        private IDelegatesChain<FloatingSlotHeartbeatResult> CreateHeartbeatChain(INetworkManager manager,
            FloatingSlotInfo slotInfo)
        {
            Func<ChainResult<FloatingSlotHeartbeatResult>> baseFunc = ()
                => HeartbeatOnce(manager, slotInfo, ServerType.Original, "Base heartbeat");
            Func<ChainResult<FloatingSlotHeartbeatResult>> mirror1Func = ()
                => HeartbeatOnce(manager, slotInfo, ServerType.Mirror, "Mirror heartbeat");
            Func<ChainResult<FloatingSlotHeartbeatResult>> gatewayFunc = ()
                => HeartbeatOnce(manager, slotInfo, ServerType.Gateway, "Gateway heartbeat");
            Func<ChainResult<FloatingSlotHeartbeatResult>> mirror2Func = ()
                => HeartbeatOnce(manager, slotInfo, ServerType.UniversalBackupServer, "Backup heartbeat");

            var finalResult = new FloatingSlotHeartbeatResult
            {
                NetworkNotAvailable = true,
            };

            return _chainsFactory.CreateChain(new List<Func<ChainResult<FloatingSlotHeartbeatResult>>> { baseFunc, gatewayFunc, mirror1Func, mirror2Func },
                new ChainResult<FloatingSlotHeartbeatResult>(false, finalResult, "Heartbeat fail"));
        }

        private static ChainResult<FloatingSlotHeartbeatResult> HeartbeatOnce(INetworkManager manager, FloatingSlotInfo slotInfo,
            ServerType serverType, string failMessage)
        {
            try
            {
                var url = Urls.License.FloatingSlotHeartbeat(serverType);
                FloatingSlotHeartbeatResult result = manager.SendEncrypted<FloatingSlotInfo, FloatingSlotHeartbeatResult>(url, slotInfo);
                // As in AcquireSlotEx, any answer without NetworkNotAvailable is final; an
                // exception yields NetworkNotAvailable flagged as an exception, with the server
                // label in the chain message.
                return new ChainResult<FloatingSlotHeartbeatResult>(!result.NetworkNotAvailable, result, string.Empty);
            }
            catch (Exception ex)
            {
                var result = new FloatingSlotHeartbeatResult
                {
                    NetworkNotAvailable = true,
                };
                return new ChainResult<FloatingSlotHeartbeatResult>(false, result, string.Format("{0}: {1}", failMessage, ex.Message), true);
            }
        }

    }
}
