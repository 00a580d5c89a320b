/*
 * Talks to a native licensing runtime through one text-in, text-out entry point. Each command is a
 * semicolon-separated string: a verb followed by fields such as state, ticket name and security
 * code. QuickExcelLicense pads the command into a buffer, calls the runtime and splits the reply
 * into a licenseResponse by field position. Ticket holds the settings that go into those commands.
 * Validate is the only method that stores a reply and sets Valid, DaysRemaining and
 * FeatureEnabled, while the Get and Remote methods keep their replies local. Configure a Ticket,
 * call Validate, then read its results.
 */
namespace TorveNex
{
    using System;
    using System.Text;
	using System.Windows.Forms;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    #region Excel Licensing wrapper

    /// <summary>
	/// Summary description for ExcelLicense.
	/// </summary>
	public class ExcelLicense
	{
        /// <summary>Internal license response class</summary>
        private class licenseResponse
        {
            /// <summary>Response message</summary>
            public string responseMessage;
            /// <summary>Legacy validation code</summary>
            public string securityCode;
            /// <summary>First validation time</summary>
            public string activationTime;
            /// <summary>Number of times this license has been executed</summary>
            public string ticketCode;
            /// <summary>Build number for this version</summary>
            public string executionCount;
            /// <summary>Request number on this computer</summary>
            public string requestNumber;
            /// <summary>Name of the licensee</summary>
            public string userName;
            /// <summary>Features enabled. Position 1 is 'X' if Pro, '0' if standard</summary>
            public string features;
            /// <summary>Alpha-numeric license identifier for this product/user</summary>
            public string licenseID;
            /// <summary>Random validation code to prevent repeated request answers</summary>
            public string randomCode;
            /// <summary>List of internet response strings</summary>
            public string stringList;
            /// <summary>Return code, normally the same at retCode</summary>
            public string returnCode;

            /// <summary>Return code</summary>
            public long retCode;
            /// <summary>Return message</summary>
            public string returnMessage;

            /// <summary>True if response built from RTX call</summary>
            public bool responseValid;

            /// <summary>Default constructor</summary>
            public licenseResponse()
            {
                // responseValid stays false and retCode stays -1 unless QuickExcelLicense finishes
                // parsing, so a response from a failed call reads as invalid with a negative code.
                responseValid = false;
                responseMessage = "Unknown";
                securityCode = "";
                activationTime = "";
                ticketCode = "";
                executionCount = "";
                requestNumber = "";
                userName = "";
                licenseID = "";
                randomCode = "";
                stringList = "";
                returnCode = "";
                retCode = -1;
                returnMessage = "Unknown";

                // Validate treats a first character of 'X' as the feature being on; this default
                // of '0' means off.
                features = "0"; //not enabled
            }

            /// <summary>Internal consistency check</summary>
            public bool ConsistencyOK()
            {
                // Any parse failure, including empty, non-numeric or overflowing fields, is caught
                // and leaves the result false.
                bool ret = false;
                try
                {
                    //check the security code is kosher
                    long tc = long.Parse(this.ticketCode);
                    long ec = long.Parse(this.executionCount);
                    // For ticketCode 3 and executionCount 5 the expected code is (3 + 5) * 2 + 9 =
                    // 25, so a securityCode of 25 passes and any other value fails.
                    long cs = (tc + ec) * 2 + 9;
                    long sc = long.Parse(this.securityCode);
                    if (cs == sc) { ret = true; }
                    else { ret = false; }
                }
                catch (System.Exception)
                {
                }
                return ret;
            }

            /// <summary>Format the response into a standard string representation</summary>
            public override string ToString()
            {
                // One line per field; StatusDetails returns this text, which the panel shows in a
                // message box.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("responseMessage: {0}", responseMessage));
                sb.AppendLine(string.Format("securityCode: {0}", securityCode));
                sb.AppendLine(string.Format("activationTime: {0}", activationTime));
                sb.AppendLine(string.Format("ticketCode: {0}", ticketCode));
                sb.AppendLine(string.Format("executionCount: {0}", executionCount));
                sb.AppendLine(string.Format("requestNumber: {0}", requestNumber));
                sb.AppendLine(string.Format("userName: {0}", userName));
                sb.AppendLine(string.Format("features: {0}", features));
                sb.AppendLine(string.Format("licenseID: {0}", licenseID));
                sb.AppendLine(string.Format("randomCode: {0}", randomCode));
                sb.AppendLine(string.Format("stringList: {0}", stringList));
                sb.AppendLine(string.Format("returnCode: {0}", returnCode));
                sb.AppendLine(string.Format("retCode: {0}", retCode));
                sb.AppendLine(string.Format("returnMessage: {0}", returnMessage));
                return sb.ToString();
            }
        }

        #region RTX server calls
        /// <summary>Internal external function definition. Used by QuickExcelLicense().
        /// Refer to separate pinvoke.net instructions for complete description parameters</summary>
        /// <returns>integer</returns>
        [DllImport("GBSLicenseRuntime.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int QuickLicenseRTXW(StringBuilder sResp, int nRespBufSize);

        /// <summary>Internal dynamic link library function QuickExcelLicense returns specific license response</summary>
        /// <returns>structure containing information about whether license is valid</returns>
        static private licenseResponse QuickExcelLicense(string licenseRequest)
        {
            // Every path returns this object, so callers never receive null.
            licenseResponse response = new licenseResponse();

            try
            {
                // Requests are padded with spaces to 4096 characters so the StringBuilder passed
                // to the runtime has room for the reply it writes back.
                int msgLength = 1024*4;
                // One chunk of the full size: Mono copies a reply back correctly only into a
                // single-chunk builder.
                StringBuilder sb = new StringBuilder(msgLength);
                string request = licenseRequest;
                int length = request.Length;

                //pad with spaces
                for (int i = length; i < msgLength; i++) { request += " "; }

                // The runtime rewrites the builder's content and returns the reply length; only
                // that many leading characters are kept, and the rest of the padded buffer is
                // dropped.
                length = QuickLicenseRTXW(sb.Append(request), length);
                request = sb.ToString();
                // A returned length below zero or beyond the buffer makes Substring throw. The
                // outer catch turns that into a "Ticket error" message with retCode -1 and
                // responseValid false.
                response.responseMessage = request.Substring(0, length);
                // returnMessage starts as the whole reply and is replaced only if a twelfth field
                // exists.
                response.returnMessage = string.Copy(response.responseMessage);

                try
                {
                    char[] separator = new char[1];
                    separator[0] = ';';
                    // Fields map by position: 0 security code, 1 activation time, 2 ticket code, 3
                    // execution count, 4 request number, 5 user name, 6 features, 7 license ID, 8
                    // random code, 10 return code, 11 return message. Index 9 is never read, so
                    // stringList keeps its empty default.
                    string[] strings = response.responseMessage.Split(separator);


                    // Split always yields at least one element, so a one-word reply such as TRUE
                    // lands in securityCode and leaves returnCode empty.
                    if (strings.Length > 0) { response.securityCode = strings[0]; }
                    if (strings.Length >= 2) { response.activationTime = strings[1]; }
                    if (strings.Length >= 3) { response.ticketCode = strings[2]; }
                    if (strings.Length >= 4) { response.executionCount = strings[3]; }
                    if (strings.Length >= 5) { response.requestNumber = strings[4]; }
                    if (strings.Length >= 6) { response.userName = strings[5]; }
                    if (strings.Length >= 7) { response.features = strings[6]; }
                    if (strings.Length >= 8) { response.licenseID = strings[7]; }
                    if (strings.Length >= 9) { response.randomCode = strings[8]; }
                    // With fewer than eleven fields, returnCode stays empty and is treated as code
                    // 0 below. Validate then depends on the consistency check, which fails when
                    // the ticket code and execution count are missing.
                    if (strings.Length >= 11) { response.returnCode = strings[10]; }
                    if (strings.Length >= 12) { response.returnMessage = strings[11]; }

                    //should always be the last string
                    try
                    {
                        // A non-numeric return code keeps retCode at its default -1 but still
                        // marks the response valid, with the parse error as its message.
                        if (response.returnCode.Length > 0) { response.retCode = long.Parse(response.returnCode); }
                        else if (response.returnCode.Length == 0) { response.retCode = 0; }
                    }
                    catch (System.Exception errorParse)
                    {
                        response.returnMessage = string.Format("Ticket parse error, {0}", errorParse.Message);
                    }

                    //successfully generated here
                    response.responseValid = true;
                }
                catch (System.Exception error)
                {
                    // Reaching this catch skips setting responseValid, so Validate treats the
                    // reply as unusable.
                    response.returnMessage = string.Format("Ticket response error, {0}", error.Message);
                }
            }
            catch (System.Exception errorOuter)
            {
                // retCode is forced to -1 so callers that test for a negative code see the
                // failure.
                response.returnMessage = string.Format("Ticket error, {0}", errorOuter.Message);
                response.retCode = -1;
            }

            return response;
        }
        #endregion

        #region Public access methods
        #region License management

        /// <summary>Current Vendor setting (Third party ActiveX)</summary>
        static public string Vendor = "";

        /// <summary>Current Product setting (Third party ActiveX)</summary>
        static public string Product = "";

        /// <summary>Return the license ticket folder: is of form drive:\Users\user_name\AppData\Roaming\ObsaVan\Tickets</summary>
        static public string SharedTicketFolder()
        {
            // Sends the bare command with no fields and returns the raw reply text. If the call
            // fails before a reply is read, the result is the default "Unknown".
            licenseResponse resp = QuickExcelLicense("SharedTicketFolder");
            return resp.responseMessage;
        }
        #endregion

        #region Ticket object facilitates ticket processing
        /// <summary>Ticket object facilitates ticket processing</summary>
        public class Ticket
        {
            #region Member variables
            private string _title;
            /// <summary>
            /// First field of most commands: "Shared" from the full constructor, empty from the
            /// default one, and "Initialize" only while Initialize runs.
            /// </summary>
            private string _activationState;
            private string _name;
            private string _version;
            private string _securityCode;
            private string _requestNumber;
            private string _customTextFile;
            /// <summary>
            /// Reply from the last Validate, read by Message, RequestNumber and StatusDetails. It
            /// starts as a default response, so those members work before any validation.
            /// </summary>
            private licenseResponse _response;
            private bool _isTrial;
            /// <summary>
            /// Zeroed at the start of each Validate and set from a non-negative return code when
            /// full validation succeeds.
            /// </summary>
            private int _daysRemaining;
            private string _featureName;
            private bool _featureEnabled;
            private bool _ticketValid;
            /// <summary>
            /// When true, Validate sends the short QuickValidate command with the seed instead of
            /// the full ticket string, and skips the consistency check.
            /// </summary>
            private bool _quickValidate;
            private string _quickValidateSeed;
            #endregion

            #region Public access functions
            /// <summary>Returns a previously specified ticket file location</summary>
            public string CustomTextFile
            {
                get { return _customTextFile; }
                set { _customTextFile = value; }
            }

            /// <summary>Days remaining on trial</summary>
            public int DaysRemaining
            {
                get { return _daysRemaining; }
                set { _daysRemaining = value; }
            }

            /// <summary>Gets or sets feature availability</summary>
            public bool FeatureEnabled
            {
                get { return _featureEnabled; }
                set { _featureEnabled = value; }
            }

            /// <summary>Gets or sets feature availability. Enables a feature when read from a
            /// valid ticket. Set to empty string if no features are needed.</summary>
            public string FeatureName
            {
                get { return _featureName; }
                set
                {
                    // Null becomes empty and other values are trimmed, so HasFeature can read
                    // Length without a null check; " X1 " is stored as "X1".
                    if (value == null) { _featureName = ""; }
                    else { _featureName = value.Trim(); }
                }
            }

            /// <summary>True if there's a feature name</summary>
            public bool HasFeature() { return _featureName.Length > 0; }

            /// <summary>True if this is a trial license</summary>
            public bool IsTrial { get { return _isTrial; } set { _isTrial = value; } }

            /// <summary>Message returned</summary>
            public string Message { get { return (string)_response.returnMessage; } }

            /// <summary>Name assigned to the user. Same name as used for the ticket.</summary>
            public string Name { get { return _name; } set { _name = value.Trim(); } }

            /// <summary>True if the fast ticket validation, without checking of internet ticket</summary>
            public bool QuickValidate { get { return _quickValidate; } set { _quickValidate = value; } }

            /// <summary>Seed required for validation in quick mode</summary>
            public string QuickValidateSeed { get { return _quickValidateSeed; } set { _quickValidateSeed = value; } }

            /// <summary>Current validation code. "0" if trial, else a valid number generated
            /// from information in the ticket. If you want to avoid
            /// tampering with the ticket, turn the whole ticket into
            /// an ActiveX and verify this number before allowing users
            /// to run the software.</summary>
            public string SecurityCode
            {
                get { return _securityCode; }
                set { _securityCode = value; }
            }

            /// <summary>Add-in name used for the first part of the licensing algorithm</summary>
            public string Title
            {
                get { return _title; }
                // Trims the value; assigning null throws a NullReferenceException.
                set { _title = value.Trim(); }
            }

            /// <summary>Version can be anything you want. 
            /// FlexFunctions uses it to indicate a build number</summary>
            public string Version { get { return _version; } set { _version = value; } }

            /// <summary>True if the license is valid</summary>
            public bool Valid { get { return _ticketValid; } }

            /// <summary>Returns the request number for this computer
            /// If this is a new computer license there there is no
            /// request number available and this function returns an error.
            /// </summary>
            public string RequestNumber
            {
                get
                {
                    // Comes from field 4 of the reply stored by the last Validate, so it is empty
                    // until Validate gets a reply with at least five fields. GetRequestNumber asks
                    // the runtime afresh instead.
                    return (string)_response.requestNumber;
                }
            }
            #endregion

            #region Constructors and methods
            /// <summary>Default constructor. Make title unique to your add-in!</summary>
            public Ticket()
            {
                // Leaves _activationState empty, so commands from a ticket built this way start
                // with an empty state field.
                _title = "";
                _activationState = "";
                _name = "";
                _version = "";
                _securityCode = "";
                _requestNumber = "";
                _customTextFile = "";
                _featureName = "";
                _response = new licenseResponse();
                _ticketValid = false;
                _quickValidateSeed = "";
                _quickValidate = false;
            }

            /// <summary>Constructor to require feature when verifying license.
            /// Also uses "Shared" licenses stored in FlexFunctions folder</summary>
            /// <param name="title">Unique title for your add-in. Must match web site title.</param>
            /// <param name="name">Ticket file name to be validated.</param>
            /// <param name="version">Version of your add-in. Can be any string.</param>
            /// <param name="securityCode">Security code to validate. Set to "" if unknown.</param>
            /// <param name="customTextFile">Custom ticket. Set to "" if using system ticket folder.</param>
            /// <param name="featureName">Feature name. If non-zero length then a feature is required.</param>
            /// <param name="isTrial">True of this is a trial license</param>
            /// <param name="quick">True if quick license validation</param>
            public Ticket(string title, string name, string version,
                string securityCode, string customTextFile, string featureName,
                bool isTrial, string quick)
            {
                // string.Copy throws ArgumentNullException for null, so every string argument must
                // be non-null; pass "" for unknown values. The Title and Name setters also trim.
                Title = string.Copy(title);
                _activationState = "Shared";
                Name = string.Copy(name);
                Version = string.Copy(version);
                SecurityCode = string.Copy(securityCode);
                _requestNumber = "";
                CustomTextFile = string.Copy(customTextFile);
                FeatureName = string.Copy(featureName);
                _response = new licenseResponse();
                _ticketValid = false;

                _isTrial = isTrial;
                // The quick argument only fills the seed. QuickValidate stays false, so full
                // validation runs until the caller turns it on.
                _quickValidateSeed = quick;
            }

            /// <summary>Converts license info stuffed into a string</summary>
            public override string ToString()
            {
                // For Name Demo, Version 1.0 and the other fields empty, this gives
                // "Shared;Demo;1.0;;;", which Validate sends as the full-mode request.
                return string.Format("{0};{1};{2};{3};{4};{5}",
                    _activationState, Name, Version, SecurityCode, _requestNumber, CustomTextFile);
            }

            /// <summary>Simple ticket validation check</summary>
            public string ToStringQuickValidateString()
            {
                // Gives, for example, "QuickValidate;Demo;abc"; Validate accepts only a reply of
                // TRUE, in any letter case.
                return string.Format("QuickValidate;{0};{1}",
                    Name, QuickValidateSeed);
            }

            /// <summary>Return the entire ticket response details</summary>
            /// <returns>struct containing everything in the ticket response</returns>
            public string StatusDetails() { return _response.ToString(); }

            /// <summary>Writes a feature to the ticket</summary>
            /// <remarks>SecurityCode must be valid (non-zero), otherwise the function will fail.</remarks>
            /// <param name="i">Feature (1-5).</param>
            /// <param name="password">Password for the feature.</param>
            /// <param name="enable">True to enable the feature.</param>
            /// <returns>True if success</returns>
            public bool WriteFeature(int i, string password, bool enable)
            {
                bool ret = false;
                try
                {
                    string feature = "0";
                    if (enable) { feature = "X"; }
                    // For feature 1 enabled this becomes "FeatureWrite;Shared;Demo;" followed by
                    // the security code, ";1;", the password and ";X", or ";0" at the end to
                    // disable. The runtime's reply is not inspected.
                    string request = "FeatureWrite;{0};{1};{2};{3};{4};{5}";
                    string response = string.Format(request,
                          _activationState, Name, SecurityCode,
                          i, password, feature);

                    QuickExcelLicense(response);
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Return a request number for this computer</summary>
            /// <returns>String request number</returns>
            public string GetRequestNumber()
            {
                // Unlike the other getters, a negative return code yields the runtime's error text
                // rather than an empty string, so the caller sees why no number was produced.
                string ret = "";
                try
                {
                    string packet = string.Format("RequestNumber;{0};{1}", _activationState, Name);
                    licenseResponse resp = ExcelLicense.QuickExcelLicense(packet);

                    if (resp.retCode < 0)
                    {
                        ret = resp.returnMessage;
                    }
                    else
                    {
                        ret = resp.responseMessage;
                    }
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Return an activation code for this license</summary>
            /// <returns>String activation code</returns>
            public string GetActivationCode()
            {
                string ret = "";
                try
                {
                    // Empty on a negative return code or any exception; otherwise the whole reply
                    // text, not a parsed field.
                    string packet = string.Format("GetActivationCode;{0};{1};{2}", _activationState, Name, SecurityCode);
                    licenseResponse resp = ExcelLicense.QuickExcelLicense(packet);

                    if (resp.retCode < 0)
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = resp.responseMessage;
                    }
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Return a serial number for this license</summary>
            /// <returns>String serial number</returns>
            public string GetSerialNumber()
            {
                string ret = "";
                try
                {
                    // Same pattern as GetActivationCode with the serial-number command.
                    string packet = string.Format("SerialNumberRead;{0};{1};{2}", _activationState, Name, SecurityCode);
                    licenseResponse resp = ExcelLicense.QuickExcelLicense(packet);

                    if (resp.retCode < 0)
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = resp.responseMessage;
                    }
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Release the license to permit moving to another computer. This calls the license
            /// server which is why it's called "remote"</summary>
            /// <returns>String results based on internet call</returns>
            public string RemoteRelease()
            {
                string ret = "";
                try
                {
                    // Reaches the license server through the runtime. The whole reply text comes
                    // back for display, or an empty string when the code is negative. The reply
                    // goes into a local, so Valid and Message do not change until Validate runs
                    // again.
                    string packet = string.Format("RemoteRelease;{0};{1};{2}", _activationState, Name, SecurityCode);
                    licenseResponse resp = ExcelLicense.QuickExcelLicense(packet);

                    if (resp.retCode < 0)
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = resp.responseMessage;
                    }
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Restore a previously released license. This calls the license
            /// server which is why it's called "remote"</summary>
            /// <returns>String results based on internet call</returns>
            public string RemoteRestore()
            {
                string ret = "";
                try
                {
                    // Same pattern as RemoteRelease with the restore command.
                    string packet = string.Format("RemoteRestore;{0};{1};{2}", _activationState, Name, SecurityCode);
                    licenseResponse resp = ExcelLicense.QuickExcelLicense(packet);

                    if (resp.retCode < 0)
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = resp.responseMessage;
                    }
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Reset a previously activated license. This calls the license
            /// server which is why it's called "remote"</summary>
            /// <returns>String results based on internet call</returns>
            public string RemoteReset()
            {
                string ret = "";
                try
                {
                    // Same pattern as RemoteRelease with the reset command.
                    string packet = string.Format("RemoteReset;{0};{1};{2}", _activationState, Name, SecurityCode);
                    licenseResponse resp = ExcelLicense.QuickExcelLicense(packet);

                    if (resp.retCode < 0)
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = resp.responseMessage;
                    }
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Request features. This calls the license
            /// server which is why it's called "remote"</summary>
            /// <returns>String results based on internet call</returns>
            public string RemoteFeatures()
            {
                string ret = "";
                try
                {
                    // Same pattern as RemoteRelease. The panel ignores this reply and relies on
                    // the Validate that follows to update FeatureEnabled.
                    string packet = string.Format("RemoteFeatures;{0};{1};{2}", _activationState, Name, SecurityCode);
                    licenseResponse resp = ExcelLicense.QuickExcelLicense(packet);

                    if (resp.retCode < 0)
                    {
                        ret = "";
                    }
                    else
                    {
                        ret = resp.responseMessage;
                    }
                }
                catch
                {
                }
                return ret;
            }

            /// <summary>Initialize the license, reseting previously
            /// stored information on this computer.</summary>
            /// <returns>True if initialized OK</returns>
            public bool Initialize()
            {
                // Swaps the state field to "Initialize" so Validate sends that word in place of
                // the usual state. It then restores the old state so later commands are
                // unaffected. In quick mode the state is not part of the request.
                string original = string.Copy(_activationState);
                _activationState = "Initialize";
                bool ret = Validate();
                _activationState = string.Copy(original);
                return ret;
            }

            /// <summary>Validate the license. Looks for a ticket file and gets
            /// another ticket from the server for comparison. If they
            /// agree then the license is considered valid</summary>
            /// <returns>True if license is valid</returns>
            public bool Validate()
            {
                // Cleared first so every failure path ends invalid with zero days.
                _ticketValid = false;
                DaysRemaining = 0;

                if (QuickValidate)
                {
                    string request = ToStringQuickValidateString();

                    _response = QuickExcelLicense(request);
                    // Case-insensitive match. Any other reply, including an error, is reported as
                    // not activated with code -8, and that replaces the runtime's own message.
                    if (string.Compare(_response.responseMessage, "TRUE", true) == 0)
                    {
                        _response.retCode = 0;
                        _response.returnMessage = "Licensed product";
                        _ticketValid = true;
                    }
                    else
                    {
                        _response.retCode = -8;
                        _response.returnMessage = "Ticket not activated";
                        _ticketValid = false;
                    }
                }
                else
                {
                    //get the ticket string
                    string request = ToString();

                    // Replaces the stored reply, so Message and RequestNumber now describe this
                    // call.
                    _response = QuickExcelLicense(request);

                    //look into this response
                    if (_response.responseValid)
                    {
                        // Skipped when parsing failed; Valid stays false and the error text set by
                        // QuickExcelLicense becomes the Message.
                        switch (_response.retCode)
                        {
                            // These negative codes get fixed messages in place of the runtime's
                            // text; any other negative code keeps the runtime's message.
                            case (-8):
                                _response.returnMessage = "Ticket not activated";
                                break;
                            case (-19):
                                _response.returnMessage = "Ticket reset, please run again";
                                break;
                            case (-2):
                                _response.returnMessage = string.Format("'{0}.Ticket' not found", Name);
                                break;
                            default:
                                // A non-negative code is accepted only if the security-code check
                                // passes. The code itself becomes DaysRemaining, so a return code
                                // of 14 gives 14 days.
                                if (_response.retCode >= 0)
                                {
                                    //check the security code is kosher
                                    if (_response.ConsistencyOK())
                                    {
                                        _ticketValid = true;
                                        DaysRemaining = (int)_response.retCode;
                                        // FeatureEnabled changes only when a feature name is set
                                        // and the features field is non-empty; otherwise it keeps
                                        // its earlier value, even after a failed validation.
                                        if (HasFeature() && _response.features.Length > 0)
                                        {
                                            FeatureEnabled = _response.features[0] == 'X';
                                        }
                                    }
                                    else
                                    {
                                        _response.returnMessage = "Ticket invalid";
                                    }
                                }
                                else
                                {
                                    _ticketValid = false;
                                }
                                break;
                        }

                    }

                } //end quick validate

                return _ticketValid;
            }
            #endregion
        }
        #endregion
        #endregion constructor
	}
	#endregion wrapper class
}
