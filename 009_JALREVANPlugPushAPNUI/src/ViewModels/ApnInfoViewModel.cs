/*
 * Backs an editor for a single APN entry, with every field exposed as a bindable property. The
 * setters for display name, APN, MCC, MNC, port and MMS port also recompute a matching watermark:
 * a LanguageReader message when the input fails its check, an empty string when it passes. The
 * constructor creates ConfirmCommand, fixes the GUID, and builds the option lists for
 * authentication types, protocols, MVNO types and bearer checkboxes by reflecting over each enum's
 * members. Bearer choices sit in BearerRangeValues as enum numbers in decimal text;
 * CombineBearerBitmask folds the selected ones into one mask and SetBearerBitmask spreads a mask
 * back over them.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using JALREVAN.Language.LanguageHelper;
using JALREVAN.Plug.PushAPN.UI.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JALREVAN.Plug.PushAPN.UI.ViewModels
{
    public class ApnInfoViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// The Init calls must finish before anyone reads the option dictionaries or calls the
        /// bitmask methods, since BearerRangeValues stays null until InitBearerBitmasks creates it.
        /// Reading GUID here makes the lazily generated id exist from construction on.
        /// </summary>
        public ApnInfoViewModel()
        {
            ConfirmCommand = new RelayCommand(OnConfirm, CanConfirm);

            var guid = GUID;

            InitAuthTypes();
            InitAPNProtocols();
            InitBearerBitmasks();
            InitMVNOTypes();

            //only for ui
            IsShowMore = false;
            IsShowLess = true;
        }

        #endregion

        #region Public Properties

        public string _guid = string.Empty;
        /// <summary>
        /// Generated on first read as a new Guid in its default hyphenated 36-character form.
        /// Because _guid is a public field, setting it to null, empty or whitespace makes the next
        /// read generate a fresh id, while any other value is returned unchanged.
        /// </summary>
        public string GUID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_guid))
                {
                    _guid = Guid.NewGuid().ToString();
                }
                return _guid;
            }
        }

        //only for ui display
        private string _showMoreMessage = string.Empty;
        private bool? _iShowMore;
        /// <summary>
        /// Starts as null, so the constructor's assignment of false runs this setter: IsShowLess
        /// becomes true and ShowMoreMessage gets the "ShowLess" text. Both derived properties raise
        /// their notifications before IsShowMore does.
        /// </summary>
        public bool? IsShowMore
        {
            get
            {
                return _iShowMore;
            }
            set
            {
                if (_iShowMore != value)
                {
                    _iShowMore = value;
                    // null maps to null, true to false and false to true, so IsShowLess follows as
                    // the opposite flag.
                    IsShowLess = _iShowMore.HasValue ? !_iShowMore.GetValueOrDefault() : (bool?)null;
                    // Only true picks the "ShowMore" text; false and null both give "ShowLess".
                    ShowMoreMessage = (_iShowMore.HasValue && _iShowMore.GetValueOrDefault()) ? LanguageReader.GetValue("ShowMore") : LanguageReader.GetValue("ShowLess");
                    RaisePropertyChanged("IsShowMore");
                }
            }
        }

        private bool? _iShowLess;
        public bool? IsShowLess
        {
            get
            {
                return _iShowLess;
            }
            set
            {
                if (_iShowLess != value)
                {
                    _iShowLess = value;
                    RaisePropertyChanged("IsShowLess");
                }
            }
        }

        public string ShowMoreMessage
        {
            get { return _showMoreMessage; }
            set
            {
                if (_showMoreMessage != value)
                {
                    _showMoreMessage = value;
                    RaisePropertyChanged("ShowMoreMessage");
                }
            }
        }

        private bool _isSelected = true;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        private bool _isEnabled = false;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        #region APN Name

        private string _apnDisplayNameWatermark = string.Empty;
        public string ApnDisplayNameWatermark
        {
            get { return _apnDisplayNameWatermark; }
            set
            {
                if (_apnDisplayNameWatermark != value)
                {
                    _apnDisplayNameWatermark = value;
                    RaisePropertyChanged("ApnDisplayNameWatermark");
                }
            }
        }
        private string _apnDisplayName;
        public string ApnDisplayName
        {
            get { return _apnDisplayName; }
            set
            {
                if (_apnDisplayName != value)
                {
                    _apnDisplayName = value;
                    // The watermark is computed only here, so a new instance shows no message even
                    // though CanConfirm is false. Once a blank value is set, the
                    // "ValueCannotBeEmpty" text is formatted with the "ApnDisplayName" text as its
                    // argument; any non-blank value clears it.
                    ApnDisplayNameWatermark = string.IsNullOrWhiteSpace(_apnDisplayName) ? string.Format(LanguageReader.GetValue("ValueCannotBeEmpty"), LanguageReader.GetValue("ApnDisplayName")) : "";
                    RaisePropertyChanged("ApnDisplayName");
                }
            }
        }

        #endregion

        #region APN

        private string _apnWatermark = string.Empty;
        public string ApnWatermark
        {
            get { return _apnWatermark; }
            set
            {
                if (_apnWatermark != value)
                {
                    _apnWatermark = value;
                    RaisePropertyChanged("ApnWatermark");
                }
            }
        }

        private string _apn;
        public string Apn
        {
            get { return _apn; }
            set
            {
                if (_apn != value)
                {
                    _apn = value;
                    // Same rule as the display name: whitespace such as "  " counts as empty, so
                    // the message appears and VerifyApnName fails too.
                    ApnWatermark = string.IsNullOrWhiteSpace(_apn) ? string.Format(LanguageReader.GetValue("ValueCannotBeEmpty"), LanguageReader.GetValue("Apn")) : "";
                    RaisePropertyChanged("Apn");
                }
            }
        }

        #endregion

        #region MCC

        private string _MCCWatermark = string.Empty;
        public string MCCWatermark
        {
            get { return _MCCWatermark; }
            set
            {
                if (_MCCWatermark != value)
                {
                    _MCCWatermark = value;
                    RaisePropertyChanged("MCCWatermark");
                }
            }
        }

        private string _MCC;
        public string MCC
        {
            get { return _MCC; }
            set
            {
                if (_MCC != value)
                {
                    _MCC = value;
                    // VerifyMCC reads _MCC, so the field must be stored first, as it is here;
                    // "460" clears the message, while "46", "4600" or a blank value set it.
                    MCCWatermark = VerifyMCC() ? "" : LanguageReader.GetValue("MCCIncorrectformat");
                    RaisePropertyChanged("MCC");
                }
            }
        }

        #endregion

        #region MNC

        private string _MNCWatermark;
        public string MNCWatermark
        {
            get { return _MNCWatermark; }
            set
            {
                if (_MNCWatermark != value)
                {
                    _MNCWatermark = value;
                    RaisePropertyChanged("MNCWatermark");
                }
            }
        }

        private string _MNC;
        public string MNC
        {
            get { return _MNC; }
            set
            {
                if (_MNC != value)
                {
                    _MNC = value;
                    // Two or three digits pass: "01" and "001" clear the message, "1" and "0001"
                    // set the "MNCIncorrectformat" text.
                    MNCWatermark = VerifyMNC() ? "" : LanguageReader.GetValue("MNCIncorrectformat");
                    RaisePropertyChanged("MNC");
                }
            }
        }

        #endregion

        #region Proxy

        private string _proxy = string.Empty;
        public string Proxy
        {
            get { return _proxy; }
            set
            {
                if (_proxy != value)
                {
                    _proxy = value;
                    RaisePropertyChanged("Proxy");
                }
            }
        }

        #endregion

        #region Port

        private string _proxyPortWatermark = string.Empty;
        public string PortWatermark
        {
            get { return _proxyPortWatermark; }
            set
            {
                if (_proxyPortWatermark != value)
                {
                    _proxyPortWatermark = value;
                    RaisePropertyChanged("PortWatermark");
                }
            }
        }

        private string _proxyPort = string.Empty;
        public string Port
        {
            get { return _proxyPort; }
            set
            {
                if (_proxyPort != value)
                {
                    _proxyPort = value;
                    // An empty value is valid, so the port stays optional; "8080" clears the
                    // message, while "0", "080" or "65536" show the "PortRange" text. CanConfirm
                    // does not check ports, so a port message does not disable ConfirmCommand.
                    PortWatermark = VerifyPort(_proxyPort) ? "" : LanguageReader.GetValue("PortRange");
                    RaisePropertyChanged("Port");
                }
            }
        }

        #endregion

        #region User

        private string _user = string.Empty;
        public string User
        {
            get { return _user; }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    RaisePropertyChanged("User");
                }
            }
        }
        #endregion

        #region Password

        private string _password = string.Empty;
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }


        #endregion

        #region Server

        private string _server = string.Empty;
        public string Server
        {
            get { return _server; }
            set
            {
                if (_server != value)
                {
                    _server = value;
                    RaisePropertyChanged("Server");
                }
            }
        }

        #endregion

        #region MMSC

        private string _MMSC = string.Empty;
        public string MMSC
        {
            get { return _MMSC; }
            set
            {
                if (_MMSC != value)
                {
                    _MMSC = value;
                    RaisePropertyChanged("MMSC");
                }
            }
        }

        #endregion

        #region MMS Proxy

        private string _MMSProxy = string.Empty;
        public string MMSProxy
        {
            get { return _MMSProxy; }
            set
            {
                if (_MMSProxy != value)
                {
                    _MMSProxy = value;
                    RaisePropertyChanged("MMSProxy");
                }
            }
        }

        #endregion

        #region MMS Port

        private string _MMSPortWatermark = string.Empty;
        public string MMSPortWatermark
        {
            get { return _MMSPortWatermark; }
            set
            {
                if (_MMSPortWatermark != value)
                {
                    _MMSPortWatermark = value;
                    RaisePropertyChanged("MMSPortWatermark");
                }
            }
        }

        private string _MMSPort = string.Empty;
        public string MMSPort
        {
            get { return _MMSPort; }
            set
            {
                if (_MMSPort != value)
                {
                    _MMSPort = value;
                    // Same VerifyPort rule as Port: empty is allowed and 65535 is the largest
                    // accepted value.
                    MMSPortWatermark = VerifyPort(_MMSPort) ? "" : LanguageReader.GetValue("PortRange");
                    RaisePropertyChanged("MMSPort");
                }
            }
        }

        #endregion

        #region APN Auth Types

        /// <summary>
        /// Filled once by InitAuthTypes, mapping each AuthenticationType member to its declared
        /// name; the private setter stops replacement, but the dictionary itself stays mutable.
        /// </summary>
        public Dictionary<AuthenticationType, string> APNAuthTypes { get; private set; }

        private AuthenticationType _authTypeValue = AuthenticationType.PAP;
        public AuthenticationType AuthTypeValue
        {
            get { return _authTypeValue; }
            set
            {
                if (_authTypeValue != value)
                {
                    _authTypeValue = value;
                    RaisePropertyChanged("AuthTypeValue");
                }
            }
        }

        #endregion

        #region APN Type

        private string _APNType = "default";
        public string APNType
        {
            get { return _APNType; }
            set
            {
                if (_APNType != value)
                {
                    _APNType = value;
                    RaisePropertyChanged("APNType");
                }
            }
        }

        #endregion

        #region APN Protocols

        public Dictionary<NetProtocol, string> APNProtocols { get; private set; }

        private NetProtocol _APNProtocolValue = NetProtocol.IPV4V6;
        public NetProtocol APNProtocolValue
        {
            get { return _APNProtocolValue; }
            set
            {
                if (_APNProtocolValue != value)
                {
                    _APNProtocolValue = value;
                    RaisePropertyChanged("APNProtocolValue");
                }
            }
        }

        #endregion

        #region Roaming Protocols

        private NetProtocol _roamingProtocolValue = NetProtocol.IPV4V6;
        public NetProtocol RoamingProtocolValue
        {
            get { return _roamingProtocolValue; }
            set
            {
                if (_roamingProtocolValue != value)
                {
                    _roamingProtocolValue = value;
                    RaisePropertyChanged("RoamingProtocolValue");
                }
            }
        }

        #endregion

        #region Carrier Enabled

        private bool _carrierEnabled = true;
        public bool CarrierEnabled
        {
            get { return _carrierEnabled; }
            set
            {
                if (_carrierEnabled != value)
                {
                    _carrierEnabled = value;
                    RaisePropertyChanged("CarrierEnabled");
                }
            }
        }

        #endregion

        #region Bearer Bitmasks

        /// <summary>
        /// Filled by InitBearerBitmasks with one entry per Bearer member, Text holding the member
        /// name and Value its number as decimal text. It must be non-null whenever
        /// CombineBearerBitmask or SetBearerBitmask runs, as both loop over it.
        /// </summary>
        public ObservableCollection<MultiRangeViewModel> BearerRangeValues { get; set; }

        #endregion

        #region MVNO Types

        public Dictionary<MVNOType, string> MVNOTypes { get; private set; }

        /// <summary>
        /// No initializer, so the selection starts at default(MVNOType), the value zero.
        /// </summary>
        private MVNOType _MVNOTypeValue;
        public MVNOType MVNOTypeValue
        {
            get { return _MVNOTypeValue; }
            set
            {
                if (_MVNOTypeValue != value)
                {
                    _MVNOTypeValue = value;
                    RaisePropertyChanged("MVNOTypeValue");
                }
            }
        }

        #endregion

        #region MVNO Match Data

        private string _MVNOMatchData = string.Empty;
        public string MVNOMatchData
        {
            get { return _MVNOMatchData; }
            set
            {
                if (_MVNOMatchData != value)
                {
                    _MVNOMatchData = value;
                    RaisePropertyChanged("MVNOMatchData");
                }
            }
        }

        #endregion

        #region Relay Commands

        /// <summary>
        /// Its can-execute check is CanConfirm, so the command is available only while display
        /// name, APN, MCC and MNC all pass.
        /// </summary>
        public RelayCommand ConfirmCommand { get; private set; }

        #endregion

        #endregion

        #region Private Methods

        private void OnConfirm()
        { }

        /// <summary>
        /// Evaluates left to right and stops at the first failure. Example: "Internet", "internet",
        /// "460", "01" give true; the same with MNC "1" gives false. Proxy, ports, user, password,
        /// server and MMS fields are not checked.
        /// </summary>
        private bool CanConfirm()
        {
            return VerifyDisplayName() && VerifyApnName() && VerifyMCC() && VerifyMNC();
        }

        private bool VerifyDisplayName()
        {
            return !string.IsNullOrWhiteSpace(ApnDisplayName);
        }

        private bool VerifyApnName()
        {
            return !string.IsNullOrWhiteSpace(Apn);
        }

        /// <summary>
        /// Both patterns are anchored. In .NET, \d matches any Unicode decimal digit, not only 0-9,
        /// and $ also matches before a final newline, so "460\n" passes the MCC check.
        /// </summary>
        private const string MCCMatchPatten = "^(\\d{3})$";
        private const string MNCMatchPatten = "^(\\d{2,3})$";

        private bool VerifyMCC()
        {
            // The whitespace test runs first, which also keeps null away from Regex.IsMatch, since
            // that throws ArgumentNullException for a null input.
            return !string.IsNullOrWhiteSpace(_MCC) && Regex.IsMatch(_MCC, MCCMatchPatten);
        }

        private bool VerifyMNC()
        {
            return !string.IsNullOrWhiteSpace(_MNC) && Regex.IsMatch(_MNC, MNCMatchPatten);
        }

        /// <summary>
        /// The first alternative covers 1 to 65535 with no leading zero, split by length and
        /// prefix: [1-9]\d{1,3} gives 10-9999, [1-5]\d{4} gives 10000-59999, and the 6xxxx branches
        /// narrow down to 6553[0-5]. The second alternative matches a string made only of form
        /// feed, newline, carriage return or vertical tab characters, but not spaces or tabs.
        /// </summary>
        private const string PortMatchPatten = "^([1-9]|[1-9]\\d{1,3}|[1-5]\\d{4}|6[0-4]\\d{3}|65[0-4]\\d{2}|655[0-2]\\d|6553[0-5])$|^([\\f\\n\\r\\v]){0,}$";
        private bool VerifyPort(string portString)
        {
            // Null or empty returns true before the regex runs; " " fails because a space fits
            // neither alternative, while "\r\n" passes.
            return string.IsNullOrEmpty(portString) || Regex.IsMatch(portString, PortMatchPatten);
        }

        /// <summary>
        /// On an enum, Type.GetFields also returns the value__ instance field, whose type is the
        /// underlying integer, so the IsEnum filter keeps only the members; each member's value is
        /// then read by InvokeMember as a static field get. Dictionary.Add throws ArgumentException
        /// if two members share a value, which would make the constructor fail.
        /// </summary>
        private void InitAuthTypes()
        {
            APNAuthTypes = new Dictionary<AuthenticationType, string>();
            var fields = typeof(AuthenticationType).GetFields();
            for (int i = 0; i < fields.Count(); i++)
            {
                if (fields[i].FieldType.IsEnum)
                {
                    var key = (AuthenticationType)typeof(AuthenticationType).InvokeMember(fields[i].Name, System.Reflection.BindingFlags.GetField, null, null, null);
                    var item = fields[i].Name;
                    APNAuthTypes.Add(key, item);
                }
            }
        }

        /// <summary>
        /// Same reflection pattern as InitAuthTypes, applied to NetProtocol.
        /// </summary>
        private void InitAPNProtocols()
        {
            APNProtocols = new Dictionary<NetProtocol, string>();
            var fields = typeof(NetProtocol).GetFields();
            for (int i = 0; i < fields.Count(); i++)
            {
                if (fields[i].FieldType.IsEnum)
                {
                    var key = (NetProtocol)typeof(NetProtocol).InvokeMember(fields[i].Name, System.Reflection.BindingFlags.GetField, null, null, null);
                    var item = fields[i].Name;
                    APNProtocols.Add(key, item);
                }
            }
        }

        /// <summary>
        /// Builds the Bearer name map the same way, then appends one MultiRangeViewModel per entry,
        /// unselected and without a ChangeValue handler. Convert.ToInt32 on a boxed enum gives its
        /// underlying number, so a member worth 4 gets Value "4"; a member worth 0 gets "0", which
        /// CombineBearerBitmask skips and SetBearerBitmask never selects.
        /// </summary>
        private void InitBearerBitmasks()
        {
            Dictionary<Bearer, string> bearers = new Dictionary<Bearer, string>();
            var fields = typeof(Bearer).GetFields();
            for (int i = 0; i < fields.Count(); i++)
            {
                if (fields[i].FieldType.IsEnum)
                {
                    var key = (Bearer)typeof(Bearer).InvokeMember(fields[i].Name, System.Reflection.BindingFlags.GetField, null, null, null);
                    var item = fields[i].Name;
                    bearers.Add(key, item);
                }
            }

            if (BearerRangeValues == null)
            {
                BearerRangeValues = new ObservableCollection<MultiRangeViewModel>();
            }
            foreach (var item in bearers)
            {
                BearerRangeValues.Add(new MultiRangeViewModel()
                {
                    Text = item.Value,
                    Value = ConvertToInt32(item.Key).ToString()
                });
            }
        }

        /// <summary>
        /// ORs the numbers of all selected entries into one mask and returns it as decimal text.
        /// Example: selected Values "2" and "8" give 2 | 8 = 10, returned as "10"; nothing selected
        /// gives "0". Blank, unparsable, zero or negative Values add no bits.
        /// </summary>
        public string CombineBearerBitmask()
        {
            int resultBearer = 0;
            foreach (var item in BearerRangeValues)
            {
                if (item.IsSelected && !string.IsNullOrWhiteSpace(item.Value))
                {
                    var cInt = ConvertToInt32(item.Value);
                    if (cInt > 0)
                    {
                        resultBearer = resultBearer | cInt;
                    }
                }
            }
            return resultBearer.ToString();
        }

        /// <summary>
        /// Selects each entry whose number shares at least one bit with mask and clears the rest.
        /// Example: mask 10 selects Values "2" and "8" and clears "4"; with single-bit Values this
        /// reverses CombineBearerBitmask. Each entry whose selection actually changes runs its
        /// ChangeValue handler, if one is set.
        /// </summary>
        public void SetBearerBitmask(int mask)
        {
            foreach (var item in BearerRangeValues)
            {
                var bearer = ConvertToInt32(item.Value);
                item.IsSelected = (bearer & mask) > 0;
            }
        }

        public void SetBearerBitmask(string strBitmask)
        {
            // Null text, non-numeric text or a number outside the Int32 range becomes 0 here,
            // which clears every entry.
            var maxk = ConvertToInt32(strBitmask);
            SetBearerBitmask(maxk);
        }

        /// <summary>
        /// Same reflection pattern, applied to MVNOType.
        /// </summary>
        private void InitMVNOTypes()
        {
            MVNOTypes = new Dictionary<MVNOType, string>();
            var fields = typeof(MVNOType).GetFields();
            for (int i = 0; i < fields.Count(); i++)
            {
                if (fields[i].FieldType.IsEnum)
                {
                    var key = (MVNOType)typeof(MVNOType).InvokeMember(fields[i].Name, System.Reflection.BindingFlags.GetField, null, null, null);
                    var item = fields[i].Name;
                    MVNOTypes.Add(key, item);
                }
            }
        }

        private bool VerifyServer()
        {
            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Convert.ToInt32 turns null into 0 and parses numeric text and enums. Any exception, such
        /// as FormatException for "abc" or OverflowException for "2147483648", is caught and also
        /// gives 0, so callers cannot tell zero from a failed conversion and treat both as no bits.
        /// </summary>
        private int ConvertToInt32(object value)
        {
            try
            {
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion
    }
}
