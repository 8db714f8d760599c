namespace Eldavel.Mobile
{
    /// <summary>
    /// Shared UI text, formats, limits and codes for the app. All members are const, so each value
    /// is compiled into the code that uses it. Any other assembly that reads one keeps the old
    /// value until it is rebuilt.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Common date time format for file naming
        /// </summary>
        public const string FORMAT_DATEFILE = "yyyyMMdd";

        /// <summary>
        /// Common date time format for ax formation
        /// </summary>
        public const string FORMAT_DATETIME = "yyyy/MM/dd - HH:mm";

        /// <summary>
        /// Common date time format for DATES
        /// </summary>
        public const string FORMAT_DATEDISPLAY = "dd/MM/yyyy HH:mm";
        
        /// <summary>
        /// Common date time format for DATES
        /// </summary>
        public const string FORMAT_DATEONLYDISPLAY = "dd/MM/yyyy";

        /// <summary>
        /// Date Time String format used for Guids
        /// </summary>
        public const string FORMAT_DATETIMEDEFAULT = "yyyyMMddHHmmss";

        /// <summary>
        /// Date Time String format used for syncing between client and server
        /// </summary>
        public const string FORMAT_DATETIMESYNC = "yyyy-MM-ddTHH:mm:00.000";

        /// <summary>
        /// Date Time String format used for locally storing completion dates etc.
        /// </summary>
        public const string FORMAT_DATESAVEFORMAT = "dd/MM/yyyy HH:mm:ss.000";

        /// <summary>
        /// Title of that is shown in notification menu
        /// </summary>
        public const string NOTIFY_NEWAUDITS = "New Tasks have arrived on your device";

        /// <summary>
        /// Title of that is shown in notification menu
        /// </summary>
        public const string NOTIFY_PENDINGUPLOADS = "You have Tasks waiting to be uploaded, please synchronise as soon as possible";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_CHANGESSAVED = "Changes saved";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_NOTHINGSAVED = "Nothing was saved";

        /// <summary>
        /// Toast Message shown after asset has been saved
        /// </summary>
        public const string ALERT_ASSETSAVED = "Asset details saved";

        /// <summary>
        /// Alert Text on delete image
        /// </summary>
        public const string ALERT_DELETEPHOTO = "Delete this Photo?";

        /// <summary>
        /// Alert message shown when sucessfully signed out
        /// </summary>
        public const string ALERT_SIGNEDOUT = "You have now signed out";

        /// <summary>
        /// Alert Title shown when tasks must be synchronised before sign out
        /// </summary>
        public const string ALERT_TITLE_YOUMUSTSYNC = "Sync before sign out";

        /// <summary>
        /// Toast Message shown after complition of deleting asset
        /// </summary>
        public const string ALERT_ASSETDELETED = "Asset details deleted";

        /// <summary>
        /// Toast Message shown after if asset not saved
        /// </summary>
        public const string ALERT_ASSETNOTSAVED = "Asset details not saved";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_PUSHSAVECHANGES = "Please save the changes";

        /// <summary>
        /// Toast Message shown if schematic table is empty
        /// </summary>
        public const string ALERT_SCHEMATICEMPTY = "Schematic table is empty";

        /// <summary>
        /// Toast Message shown when all tasks are completed
        /// </summary>
        public const string ALERT_TASKNOACCESS = "Tasks completed - No Access";

        /// <summary>
        /// Toast Message shown when all tasks are completed
        /// </summary>
        public const string ALERT_NOACCESSTOBUILDING = "No Access To Building";

        /// <summary>
        /// Toast Message shown if request is not larger than 3 hours
        /// </summary>
        public const string ALERT_CANNOTSIGNIN = "Cannot sign in at this time";

        /// <summary>
        /// Toast Message shown if debuging mode is enabled
        /// </summary>
        public const string ALERT_ONEMORECLICK = "App info with one more click...";

        /// <summary>
        /// Toast Message shown after completing all audits on a building
        /// </summary>
        public const string ALERT_AUDITCOMPLETE = "Building Audit is now complete";

        /// <summary>
        /// Toast Message shown after marking an asset as No Access
        /// </summary>
        public const string ALERT_ASSETNOACCESS = "Asset has been marked [No Access]";

        /// <summary>
        /// Toast Message shown to confirm user if the sync has not completed, and wishes to proceed
        /// </summary>
        public const string ALERT_WARNUSERSYNCNOTCOMPLETEDCONFORMATION = "The sync has not completed. Do you wish to proceed?";

        /// <summary>
        /// Toast Message shown if credentials are not valid
        /// </summary>
        public const string ALERT_ERRORDURINGLOGIN = "An error occurred during sign in";

        /// <summary>
        /// Toast Message shown when user trys to complete audit, without selecting the Schematic
        /// </summary>
        public const string ALERT_PLEASESELECTTHEBUILDING = "Please select the building";

        /// <summary>
        /// Toast Message shown if credentials are not valid
        /// </summary>
        public const string ALERT_INVALIDEMAILANDPWD = "Invalid email address or password";

        /// <summary>
        /// Toast Message shown after marking a building as No Access
        /// </summary>
        public const string ALERT_BUILDINGNOACCESS = "Building has been marked [No Access]";

        /// <summary>
        /// Alert shown when user about to delete a note
        /// </summary>
        public const string ALERT_CONFIRMDELETENOTE = "You won't be able to recover this Note";

        /// <summary>
        /// Alert shown when user about to delete a photo
        /// </summary>
        public const string ALERT_CONFIRMDELETEIMAGE = "You won't be able to recover this Photo";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_CLOSETASKAUDIT = "Mark all current tasks as completed?(Click No if a visit is to be rearranged)";

        /// <summary>
        /// Toast Message shown when a password reminder cannot be sent
        /// </summary>
        public const string ALERT_CANNOTSENDFORGOTTENPASS = "Cannot send password reminder at this time, please check internet connection";

        /// <summary>
        /// Alert shown when completed tasks must be uploaded before sign out
        /// </summary>
        public const string ALERT_SYNCREQUIREDTOLOGOUT = "You have completed Tasks waiting to be uploaded. Please synchronise before you sign out";

        /// <summary>
        /// Toast Message shown if not all of the assets are complete during an audit close
        /// </summary>
        public const string ALERT_INCOMPLETEASSETLIST = "The following audits must be completed";

        /// <summary>
        /// Alert message shown when pressing the back button on the toolbar
        /// </summary>
        public const string ALERT_SAVECHANGES = "Do you want to exit without saving your changes?";

        /// <summary>
        /// Toast Message shown if user tries to continue without selecting atleast a require tasks
        /// </summary>
        public const string ALERT_PLEASESELECTATLEASTTHEBUILDING = "Please select atleast one task";

        /// <summary>
        /// Toast Message shown if user's device/tablet does not have an internet connection
        /// </summary>
        public const string ALERT_CHECKINTERNETCONNECTIVITY = "Please check your internet connectivity";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_CLOSEAUDIT = "This will complete the Audit on this Building. Continue?";

        /// <summary>
        /// String shown when the App needs a permissions requests from the device and user need to be alerted
        /// </summary>
        public const string ALERT_REQUESTTOENABLEPERMISSION = "Kindly enable all required permissions.";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_CLOSEASSETAUDIT = "This will complete the Audit on this Asset. Continue?";

        /// <summary>
        /// Toast Message shown when user has no internet connection, therefore was unable to sync data
        /// </summary>
        public const string ALERT_CANNOTSYNC = "Cannot sync at this time, please check internet connection";

        /// <summary>
        /// Toast Message shown when user tries to add a note, after completing an audit on a building
        /// </summary>
        public const string ALERT_AUDITCOMPLETECANNOTADDNOTE = "Cannot add note when the audit is completed";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_CLOSEAUDITMSG = "This will complete the Audit on this Building. Continue?";

        /// <summary>
        /// Toast Message shown when user tries to add a photo, after completing an audit on a building
        /// </summary>
        public const string ALERT_AUDITCOMPLETECANNOTADDPHOTO = "Cannot add photo when the audit is completed";

        /// <summary>
        /// Toast Message shown when app searches for an asset based on the selected item from the autosuggest, but couldn't find the asset.
        /// </summary>
        public const string ALERT_UNABLETOPROCESSASSET = "Unable to process, selected asset is not available on DB";

        /// <summary>
        /// Toast Message shown if a user tries to sync while a current Sync is in progress
        /// </summary>
        public const string ALERT_SYNCRUNNING = "Sync already running, please wait for the current sync to complete";

        /// <summary>
        /// Toast Message shown when device is connected to mobile network, therefore will be unable to sync data if the setting to sync over wifi only is enabled
        /// </summary>
        public const string ALERT_TURNONWIFI = "Cannot sync at this time, please check internet connection [Turn on WIFI]";

        /// <summary>
        /// Alert shown when completing audit on an asset
        /// </summary>
        public const string ALERT_ASSETCONFIRMSAVE = "Are you sure all Assets have been audited and Observations recorded?";

        /// <summary>
        /// Text Shown programmatically; no visibility in UI
        /// </summary>
        public const string ALERT_CLOSETASKNOACCESSAUDIT = "Mark all current Tasks for this Asset as Completed? (Click No if a visit is to be rearranged)";

        /// <summary>
        /// Toast Message shown if user tries to capture more then the allowd number of photos against asset
        /// </summary>
        public const string ALERT_MAXIMUMASSETPHOTOSREACHED = "Maximum number of photos for this asset reached. Please delete one and retake if necessary";

        /// <summary>
        /// Alert shown when user is about to delete an asset from the building
        /// </summary>
        public const string ALERT_ASSETCONFIRMDELETE = "Are you sure? All details will be deleted including Observations and Photos associated with this Asset";

        /// <summary>
        /// Alert shown when user is about to delete an incomplete asset from the building on sign out
        /// </summary>
        public const string ALERT_DELETEINCOMPLETEAUDITCONFORMATION = "If a Task is unfinished it's details will be Deleted. Are you sure you want to sign out?";

        /// <summary>
        /// Toast Message shown if user tries to capture more then the allowd number of photos against building
        /// </summary>
        public const string ALERT_MAXIMUMBUILDINGPHOTOSREACHED = "Maximum number of photos for this building reached. Please delete one and retake if necessary";

        /// <summary>
        /// Toast Message shown if asset upload process fails
        /// </summary>
        public const string ALERT_PROBLEMUPLOADING = "There was a problem uploading your Task. All Tasks must be uploaded in order to Sign Out, please try again.";

        /// <summary>
        /// Incident saved
        /// </summary>
        public const string ALERT_COMPLETEINCIDENT = "The Incident has been saved sucessfully";

        /// <summary>
        /// Item has max length
        /// </summary>
        public const string ALERT_MAXLENGTH = "Maximum {0} characters long";

        /// <summary>
        /// Item has min length
        /// </summary>
        public const string ALERT_MINLENGTH = "Minimum {0} characters long";

        /// <summary>
        /// Item has min value
        /// </summary>
        public const string ALERT_INTMINLENGTH = "Minimum value allowed is {0}";

        /// <summary>
        /// Item has max value
        /// </summary>
        public const string ALERT_INTMAXLENGTH = "Maximum value allowed is {0}";

        /// <summary>
        /// Message for select multiple option
        /// </summary>
        public const string ALERT_SELECTATLEASTONEOPTION = "Select at least 1 option";

        /// <summary>
        /// Message for select multiple option
        /// </summary>
        public const string ALERT_SELECTATLEASTMINIMUMOPTION = "Select at least {0} options";

        /// <summary>
        /// Data cannot include the mentioned values
        /// </summary>
        public const string ALERT_DATACANNOTINCLUDE = "Cannot include {0}";

        /// <summary>
        /// Data Should include {dataname}
        /// </summary>
        public const string ALERT_DATASHOULDINCLUDE = "Data Should include {0}";

        /// <summary>
        /// Data Should not match the below pattern
        /// </summary>
        public const string ALERT_DATASHOULDNOTMATCH = "Data Should not match {0}";

        /// <summary>
        /// Should match the following data {..}
        /// </summary>
        public const string ALERT_DATASHOULDMATCH = "Should match the following data {0}";

        /// <summary>
        /// Cannot select more than designated options
        /// </summary>
        public const string ALERT_CANNOTCHECKMORE = "Cannot select more than {0} options";
        
        /// <summary>
        /// Please select any one a organisation
        /// </summary>
        public const string ALERT_SELECTANYORGANIZATION = "Please select any one of the organisation";

        #region VALIDATION_*

        /// <summary>
        /// Validation text for ASSET reason dropdown
        /// </summary>
        public const string VALIDATION_SELECTREASON = "Please select a Reason";

        /// <summary>
        /// Validation text for ASSET barcode field
        /// </summary>
        public const string VALIDATION_BARCODEEXISTS = "Barcode already exists";

        /// <summary>
        /// Validation text for No Access ASSET comment field
        /// </summary>
        public const string VALIDATION_COMPLETECOMMENTS = "Please add a Comment";

        /// <summary>
        /// Validation text for schematic Button
        /// </summary>
        public const string VALIDATION_CONFIRMSCHEMATIC = "Please select a Schematic";

        /// <summary>
        /// Validation text for ASSET Asset Type dropdown
        /// </summary>
        public const string VALIDATION_SELECTASSETTYPE = "Please select the Asset Type";

        /// <summary>
        /// Validation text for ASSET Asset Space dropdown
        /// </summary>
        public const string VALIDATION_SELECTASSETSPACE = "Please select the Asset Space";

        /// <summary>
        /// Validation text for ASSET Analysis Type dropdown
        /// </summary>
        public const string VALIDATION_SELECTANALYSISTYPE = "Please select the Analysis Type";

        /// <summary>
        /// Toast Message shown when email or password field is empty
        /// </summary>
        public const string VALIDATION_COMPLETEEMAILANDPWD = "Please enter an Email and Password";

        /// <summary>
        /// Toast Message shown when the To date is lesser than From date during filter
        /// </summary>
        public const string VALIDATION_TODATEGTFROMDATE = "The [To] date should be after the [From] date";

        /// <summary>
        /// Toast Message shown when Organisation was not selected
        /// </summary>
        public const string VALIDATION_SELECTORG = "Please select Organisation";
        #endregion

        #region DROPDOWN_*

        /// <summary>
        /// Shown inside the reason dropdown
        /// </summary>
        public const string DROPDOWN_SELECTREASON = "Select a Reason";

        /// <summary>
        /// Placeholder for confirm schematic
        /// </summary>
        public const string DROPDOWN_CONFIRMSCHEMATIC = "Select a Schematic";

        /// <summary>
        /// Placeholder for ASSET Asset Type dropdown
        /// </summary>
        public const string DROPDOWN_SELECTASSETTYPE = "Select the Asset Type";

        /// <summary>
        /// Placeholder for ASSET Asset Space dropdown
        /// </summary>
        public const string DROPDOWN_SELECTASSETSPACE = "Select the Asset Space";

        /// <summary>
        /// Placeholder for CONFIRM SCHEMATIC Site dropdown
        /// </summary>
        public const string DROPDOWN_SELECTSITE = "Select Site";

        /// <summary>
        /// Placeholder for CONFIRM SCHEMATIC Building dropdown
        /// </summary>
        public const string DROPDOWN_SELECTBUILDING = "Select Building";

        /// <summary>
        /// Placeholder for CONFIRM SCHEMATIC Area dropdown
        /// </summary>
        public const string DROPDOWN_SELECTAREA = "Select Area";

        /// <summary>
        /// Placeholder for AssetDetailsActivity Analysis Type dropdown
        /// </summary>
        public const string DROPDOWN_SELECTANALYSISTYPE = "Select the Analysis Type";

        /// <summary>
        /// Placeholder for org selection
        /// </summary>
        public const string DROPDOWN_SELECTALLORG = "Select Organisation";

        #endregion

        #region HEADING_*

        /// <summary>
        /// Exit Heading
        /// <summary>
        public const string HEADING_EXIT = "Exit";

        /// <summary>
        /// No Data Heading
        /// <summary>
        public const string HEADING_NODATA = "No Data";

        /// <summary>
        /// Warning Heading
        /// <summary>
        public const string HEADING_WARNING = "Warning";

        /// <summary>
        /// heading for site name
        /// <summary>
        public const string HEADING_ADDSITE = "Add Site";

        /// <summary>
        /// Heading for add photo
        /// <summary>
        public const string HEADING_ADDPHOTO = "Add Photo";

        /// <summary>
        /// Heading for "striked incident"
        /// <summary>
        public const string HEADING_VIEWEXIT = "View/Edit";

        /// <summary>
        /// Heading for signature page title
        /// <summary>
        public const string HEADING_SIGNATURE = "Signature";

        /// <summary>
        /// Heading for add witness page title
        /// <summary>
        public const string HEADING_ADDWITNESS = "Add Witness";

        /// <summary>
        /// Heading for Notes List Activity page title
        /// <summary>
        public const string HEADING_NOTELIST = "Building Notes";

        /// <summary>
        /// Heading for Confirm delete image
        /// <summary>
        public const string HEADING_DELETEPHOTO = "Delete Photo";

        /// <summary>
        /// heading for add employee title
        /// <summary>
        public const string HEADING_ADDEMPLOYEE = "Add Employee";

        /// <summary>
        /// Heading for add incident title
        /// <summary>
        public const string HEADING_ADDINCIDENT = "Add Incident";

        /// <summary>
        /// Heading for Photo List Activity page title
        /// <summary>
        public const string HEADING_PHOTOLIST = "Building Photos";

        /// <summary>
        /// Heading for Notes List inside Asset details Activity page title
        /// <summary>
        public const string HEADING_ASSETNOTELIST = "Asset Notes";

        /// <summary>
        /// Heading for App logo in title bar
        /// <summary>
        public const string HEADING_APPTITLE = "Site Safety App";

        /// <summary>
        /// Heading for getting the location
        /// <summary>
        public const string HEADING_LOACATION = "Incident Location";

        /// <summary>
        /// Heading for main page title
        /// <summary>
        public const string HEADING_MAINPAGETITLE = "Asset Auditor";

        /// <summary>
        /// Heading for Photo List inside Asset  Activity page title
        /// <summary>
        public const string HEADING_ASSETPHOTOLIST = "Asset Photos";

        /// <summary>
        /// Heading for Report Preiew
        /// <summary>
        public const string HEADING_REPORTPREVIEW = "Report Preview";

        /// <summary>
        /// Heding for deleting an incident
        /// <summary>
        public const string HEADING_DELETEINCIDENT = "Delete Incident";

        /// <summary>
        /// Heading for observations page title
        /// <summary>
        public const string HEADING_OBSERVATIONSTITLE = "Observations";

        /// <summary>
        /// Heading for New Sample
        /// <summary>
        public const string HEADING_SAMPLESTAKEN = "New Sample - ({0})";

        /// <summary>
        /// Heading for Asset Details page title
        /// <summary>
        public const string HEADING_ASSETDETAILSTITLE = "Asset Details";

        /// <summary>
        /// Heading for Building Assets List page title
        /// <summary>
        public const string HEADING_BUILDINGASSETTITLE = "Building Assets";

        /// <summary>
        /// Heading for main page sub title
        /// <summary>
        public const string HEADING_MAINPAGESUBTITLE = "Insert Organisation Name Here";

        /// <summary>
        /// Heading for Synchronizer page title
        /// <summary>
        public const string HEADING_SYNCHRONISATIONTITLE = "Synchronisation";

        /// <summary>
        /// Heading for Add New Asset Page
        /// <summary>
        public const string HEADING_ADDNEWASSETDETAILSTITLE = "Add New Asset";

        /// <summary>
        /// Heading for Building Details Page
        /// <summary>
        public const string HEADING_BUILDINGDETAILSTITLE = "Building Details";

        /// <summary>
        /// Heading for Audit Completion Page
        /// <summary>
        public const string HEADING_AUDITCOMPLETIONTITLE = "Audit Completion";

        /// <summary>
        /// Heading for No Access to Asset Page
        /// <summary>
        public const string HEADING_NOACCESSASSETTITLE = "No Access to Asset";

        /// <summary>
        /// shown while adding the witness information in the incident
        /// <summary>
        public const string HEADING_ADDWITNESSDETAILS = "Add Witness Details";

        /// <summary>
        /// shown while adding non-employee information in the incident
        /// <summary>
        public const string HEADING_ADDNONEMPLOYEE = "Add Non-Employee Details";

        /// <summary>
        /// shown while exiting from the content view
        /// <summary>
        public const string HEADING_ADDPERSONDETAILS = "Affected Person Details";

        /// <summary>
        /// shown during adding the incident description
        /// <summary>
        public const string HEADING_INJURESANDFIRSTAID = "Injuries and First Aid";

        /// <summary>
        /// Heading for No Access to Building Page
        /// <summary>
        public const string HEADING_NOACCESSBUILDINGTITLE = "No Access to Building";

        /// <summary>
        /// Heading for add employee details
        /// <summary>
        public const string HEADING_ADDEMPLOYEEDETAILS = "Affected Employee Details";

        /// <summary>
        /// Heading for Mark No Access Note
        /// <summary>
        public const string HEADING_MARKNOACCESSTOTASKS = "Mark No Access to Tasks";

        #endregion

        #region MSG_*

        /// <summary>
        /// Count msg for NOTE
        /// </summary>
        public const string MSG_SINGULARNOTE = "Note";

        /// <summary>
        /// Note messge in asset details
        /// </summary>
        public const string MSG_BUILDINGNOTE = "Notes";

        /// <summary>
        /// Count msg for Photo
        /// </summary>
        public const string MSG_SINGULARPHOTO = "Photo";

        /// <summary>
        /// No access Photo count msg for Photo
        /// </summary>
        public const string MSG_NOACCESSPHOTO = "Photos";

        /// <summary>
        /// Note messge in asset details
        /// </summary>
        public const string MSG_BUILDINGPHOTO = "Photos";

        /// <summary>
        /// msg for No Access Note Dropdown
        /// </summary>
        public const string MSG_SELECTANYOPTION = "Select";

        /// <summary>
        /// Label for new tasks
        /// <summary>
        public const string MSG_NEWTASKS = "New Tasks";

        /// <summary>
        /// Shown when the note details are empty
        /// </summary>
        public const string MSG_EMPTYNOTE = "Please enter a Note";

        /// <summary>
        /// Shown if there are no Recommendations
        /// </summary>
        public const string NORECOMMENDATION = "No Recommendations";

        /// <summary>
        /// Text shown when app is searching for tasks
        /// </summary>
        public const string MSG_SEARCHINGFORTASKS = "Searching for Tasks";

        /// <summary>
        /// Shown when the intent details are empty
        /// </summary>
        public const string MSG_EMPTYINTENT = "Intent is a required field";

        /// <summary>
        /// Shown when there are tasks waiting to be uploaded to the server
        /// </summary>
        public const string MSG_TASKSAWAITINGUPLOAD = "Tasks Awaiting Upload";

        /// <summary>
        /// Shown when page not constructed
        /// </summary>
        public const string MSG_PAGECONSTRUCTING = "Page under construction";

        /// <summary>
        /// Shown when web service respons with no data
        /// </summary>
        public const string MSG_DATAISNOTAVAILABLE = "Data is not available";

        /// <summary>
        /// Shown when a Task does not exist for a building, therefore an audit is required
        /// </summary>
        public const string MSG_AUDITREQUIRED = "A Building Audit is Required";

        /// <summary>
        /// Shown when Date Range was not selected
        /// </summary>
        public const string MSG_SELECTDATERANGE = "Please select a date range";

        /// <summary>
        /// Shown when camera is not available
        /// </summary>
        public const string MSG_CAMERANOTAVAILABLE = "Camera is not available";

        /// <summary>
        /// Shown when user tries to filter and no site was selected
        /// </summary>
        public const string MSG_SELECTSITEFROMABOVE = "Select a site from above";

        /// <summary>
        /// Shown when the custom date range was cancelled
        /// </summary>
        public const string MSG_DATERANGECANCELLED = "Custom date range cancelled";

        /// <summary>
        /// Shown when user continue without completing the fields
        /// </summary>
        public const string MSG_SELECTITEMS = "Please complete the mandatory items";

        /// <summary>
        /// Incident contactno
        /// </summary>
        public const string MSG_DUPLICATECONTACTNUMBER = "Duplicate Contact Number";

        /// <summary>
        /// Building Audit Page -> On Image Not save Exception
        /// </summary>
        public const string MSG_IMAGENOTSAVED = "Captured Image has not been saved";

        /// <summary>
        /// Shown when user task have photo count = o
        /// </summary>
        public const string MSG_TAKEPHOTO = "Please take a Building Photo to proceed";

        /// <summary>
        /// Shwn when pressed password account
        /// </summary>
        public const string MSG_ENTEREMAILADDRESS = "Please enter your email address";

        /// <summary>
        /// Building Audit->Photo->AddPhotoCommand: Error
        /// </summary>
        public const string MSG_IMAGENOTAVAILABLE = "Selected Image is not available";

        /// <summary>
        /// Filtering--> Continue without date range
        /// </summary>
        public const string MSG_SELECTANYONEDATERANGE = "Please select a date range";

        /// <summary>
        /// Email is not in valid format
        /// </summary>
        public const string MSG_INVALIDEMAILADDRESS = "The email entered is not a valid email address";

        /// <summary>
        /// Todate is not small than from dates
        /// </summary>
        public const string MSG_TODATEISNOTLESSERTHANFROMDATE = "To date is not lesser than from date";

        /// <summary>
        /// From date is not high than to date
        /// </summary>
        public const string MSG_FROMDATEISNOTGREATERTHANTODATE = "From date is not greater than to date";

        /// <summary>
        /// Building Asset->Barcode Scan Mismatch
        /// </summary>
        public const string MSG_ASSETBARCODEDOESNOTMATCH = "Barcode scanned does not match the Asset barcode";

        /// <summary>
        /// Shown when this application failed to retrieve users current location
        /// </summary>
        public const string MSG_ENABLEGPS = "Please enable the GPS and Location Services to access your current location";

        /// <summary>
        /// Shown when asking for permission to use users current location
        /// </summary>
        public const string MSG_ENABLEPERMISSIONFORGPS = "Please grant permission for this application to access your current location";
        /// <summary>
        /// Shown when forget password is requested
        /// </summary>
        public const string MSG_RESETMAILADDRESS = "Please check your email for instructions on how to reset your password. If the email doesn't arrive soon, please check your spam folder";

        /// <summary>
        /// Shown when no information available 
        /// </summary>
        public const string MSG_NOTAVAILABLE = "Not Available";

        /// <summary>
        /// Add Signature literal
        /// </summary>
        public const string MSG_SIGNATURETITLE = "Add Signature";

        /// <summary>
        /// Invalid Post code content for the label inside content page
        /// </summary>
        public const string MSG_INVALIDPOSTCODE = "Invalid Postcode";

        /// <summary>
        /// Message shown on exceed max photo count exception
        /// </summary>
        public const string MSG_CANNOTADDPHOTOS = "You cannot add photos";

        /// <summary>
        /// Message shown when no employees are available
        /// </summary>
        public const string MSG_NOEMPLOYEES = "No employees are available";

        /// <summary>
        /// Message shown before deleting a photo
        /// </summary>
        public const string MSG_DELETEPHOTO = "Do you want delete the photo?";

        /// <summary>
        /// Thrown when delete file exception
        /// </summary>
        public const string MSG_CANNOTDELETEPHOTO = "Cannot delete the photo.";

        /// <summary>
        /// Message shown on exceed max signature count exception
        /// </summary>
        public const string MSG_CANNOTADDSIGNATURE = "You cannot add signature";

        /// <summary>
        /// Content verification message
        /// </summary>
        public const string MSG_FILLTOWN = "Please enter the town and continue.";

        /// <summary>
        /// Check all the fileds
        /// </summary>
        public const string MSG_FIELDVERIFICATION = "Please fill all the fields.";

        /// <summary>
        /// Select the employee
        /// </summary>
        public const string MSG_EMPLOYEEVERIFIATION = "Please select the employee.";

        /// <summary>
        /// shown during enpty postcode
        /// </summary>
        public const string MSG_POSTCODE = "Please enter the postcode and continue.";

        /// <summary>
        /// Content verification message
        /// </summary>
        public const string MSG_FILLSTREET = "Please enter the street and continue.";

        /// <summary>
        /// If same witness added twice during incident inspection
        /// </summary>
        public const string MSG_CHECKEXISTINGWITNESS = "This witness already exists";

        /// <summary>
        /// Confirmation before deleting the incident
        /// </summary>
        public const string MSG_DELETEINCIDENT = "Do you want to delete the incident?";

        /// <summary>
        /// Content verification message
        /// </summary>
        public const string MSG_FILLLOCATION = "Please enter the location and continue.";

        /// <summary>
        /// On exit while selecting a site informations in create incident
        /// </summary>
        public const string MSG_CLEARSITE = "Do you want to clear the site information?";
 
        /// <summary>
        /// Confirmation before viewing or editing the incident
        /// </summary>
        public const string MSG_EDITINCIDENT = "Do you want to view/edit this incident?";

        /// <summary>
        /// Content verification message
        /// </summary>
        public const string MSG_CHOOSECOUNTRY = "Please choose the country and continue.";

        /// <summary>
        /// Shown on adding a non-employee
        /// </summary>
        public const string MSG_CHECKEXISTINGEMPLOYEE = "This non-employee already exists";

        /// <summary>
        /// Checks the incident time
        /// </summary>
        public const string MSG_CHECKTIME = "Please select the incident time and continue.";

        /// <summary>
        /// Verification content for the label inside content page
        /// </summary>
        public const string MSG_WITNESSFIELDVERIFICATION = "Please select any one Witness.";

        /// <summary>
        /// Select the type of severity while reporting the incident
        /// </summary>
        public const string MSG_CHECKSEVERITY = "Please select the severity type and continue.";

        /// <summary>
        /// Checks type of incident while reporting the incident
        /// </summary>
        public const string MSG_CHECKINCIDENT = "Please choose the incident type and continue.";

        /// <summary>
        /// Verification content for the label inside title widget
        /// </summary>
        public const string MSG_BACKCONFIRMATION = "Do you want to exit without saving your changes?";

        /// <summary>
        /// Content verification message
        /// </summary>
        public const string MSG_FILLFIRSTAID = "Please enter the first aid/treatment field and continue.";

        /// <summary>
        /// Enter the description while reporting incident
        /// </summary>
        public const string MSG_INCIDENTDESCRIPTION = "Please enter the incident description and continue.";

        /// <summary>
        /// Content verification message
        /// </summary>
        public const string MSG_CHECKVALIDTIME = "Time of incident should be lesser than the current time.";

        /// <summary>
        /// Content verification message
        /// </summary>
        public const string MSG_FILLINJURIESSUSTAINED = "Please enter the injuries sustained field and continue.";

        /// <summary>
        /// Toast Message shown if appliction does not have any data from the server
        /// </summary>
        public const string MSG_NODATAAVAILABLE = "No Data available. Please sync the app for downloading the data.";

        /// <summary>
        /// Toast Message shown while a sync is in progress
        /// </summary>
        public const string MSG_SYNCINPROGRESS = "Sync in - progress, Please try after the sync process is completed";

        /// <summary>
        /// Verification content for the label inside content page
        /// </summary>
        public const string MSG_CHECKEMPLOYE = "Please add the information of affected employee/non-employee and continue.";

        /// <summary>
        /// Message shown on exceed max photo count exception
        /// </summary>
        public const string MSG_PHOTOCOUNTREACHED = "Maximum number of photos for this incident reached. Please delete one and retake if necessary";

        #endregion

        #region IMG_*
        /// <summary>
        /// Signature image file suffix
        /// </summary>
        public const string IMG_SIGNFORMAT = "_Sign.jpg";

        /// <summary>
        /// Thumbnail image file suffix
        /// </summary>
        public const string IMG_THUMBFORMAT = "_thumb.jpg";

        /// <summary>
        /// Image checkbox
        /// </summary>
        public const string IMG_RBCHECKED = "rb_checked.png";

        /// <summary>
        /// Image checkbox
        /// </summary>
        public const string IMG_RBUNCHECKED = "rb_unchecked.png";

        /// <summary>
        /// Image check bacground img
        /// </summary>
        public const string IMG_PROPERTYCOMPLETE = "property_complete.png";

        /// <summary>
        /// Image check bacground img
        /// </summary>
        public const string IMG_PROPERTYINPROGRESS = "property_inprogress.png";

        #endregion

        #region ERRORS

        /// <summary>
        /// Error occured during bulding asset data bind
        /// </summary>
        public const string ERR_NORECORDSFOUND = "No Records Found";

        /// <summary>
        /// Building Audit->Photo->DeleteImage: Error
        /// </summary>
        public const string ERR_IMAGENOTDELETED = "Image has not been deleted";

        /// <summary>
        /// Building Audit->Photo->AddPhotoCommand: Error
        /// </summary>
        public const string ERR_IMAGENOTLOADED = "Selected Image has not been loaded";

        /// <summary>
        /// Email address is not recognized during forget password
        /// </summary>
        public const string ERR_ACCNOTFOUND = "Sorry but that Email address is not recognised";

        /// <summary>
        /// Email address is locked during forget password
        /// </summary>
        public const string ERR_ACCLOCKED = "Password cannot be reset as the account is locked";

        /// <summary>
        /// Email address is retired during forget password
        /// </summary>
        public const string ERR_ACCRETIRED = "Password cannot be reset as the account is retired";

        /// <summary>
        /// No observations available for the asset type
        /// </summary>
        public const string ERR_CONTROLNOTAVAILABLE = "There are no observations for this asset type";

        /// <summary>
        /// Email not sent during forget password
        /// </summary>
        public const string ERR_ACCCOULDNOTSEND = "Could not send password reminder, please try again";

        /// <summary>
        /// Account not activated during forget password
        /// </summary>
        public const string ERR_ACCNEVERBEENSIGNEDIN = "Password cannot be reset as the account has not been activated";

        /// <summary>
        /// Empty search result notice
        /// </summary>
        public const string ERR_EMPTYTEXT = "Scan an Asset Barcode \r\n or \r\n enter search text";

        #endregion

        #region LABELS

        /// <summary>
        /// Lable for NONE
        /// </summary>
        public const string LABEL_NONE = "NONE";

        /// <summary>
        /// text label for app information
        /// </summary>
        public const string LABEL_INFO = "App Info";

        /// <summary>
        /// text label for version header
        /// </summary>
        public const string LABEL_VERSION = "Version {0}";

        /// <summary>
        /// OK Button
        /// </summary>
        public const string LABEL_BTN_OK = "OK";

        /// <summary>
        /// CANCEL Button
        /// </summary>
        public const string LABEL_CANCEL = "CANCEL";

        /// <summary>
        /// DELETE Button
        /// </summary>
        public const string LABEL_DELETE = "DELETE";

        /// <summary>
        /// Shown on the screen if there are no audit requrements
        /// </summary>
        public const string LABEL_NOAUDITS = "No Tasks at this time";

        /// <summary>
        /// Shown when the app is up to date with the Server
        /// </summary>
        public const string LABEL_STATUS_SYNCCOMPLETE = "Up to date";

        /// <summary>
        /// Shown when there are outstanding audits
        /// </summary>
        public const string LABEL_RECOMMENDATION = "Recommendations";

        /// <summary>
        /// Shown when an outstanding audit is required to keep the app up to date
        /// </summary>
        public const string LABEL_STATUS_SYNCREQUIRED = "Sync required";

        /// <summary>
        /// Shown if there are no Recommendations
        /// </summary>
        public const string LABEL_NORECOMMENDATION = "No Recommendations";

        /// <summary>
        /// Shown when the app is retriving, either by uploading or downloading, data from the server
        /// </summary>
        public const string LABEL_STATUS_SYNCINPROGRESS = "Synchronising...";

        /// <summary>
        /// Shown when the app is up to date, but the app knows there are tasks available
        /// </summary>
        public const string LABEL_STATUS_SYNCREQUIREDDOWNLOADS = "Sync required (new Tasks available)";

        /// <summary>
        /// Label shown if audit is incomplete
        /// </summary>
        public const string AUDIT_INCOMPLETE = "AUDIT INCOMPLETE";

        /// <summary>
        /// Label shown if audit is completed
        /// </summary>
        public const string AUDIT_COMPLETED = "AUDIT COMPLETED";

        /// <summary>
        /// Label on the asset
        /// </summary>
        public const string NO_ACCESS = "NO ACCESS";

        /// <summary>
        /// Label to show assets are reserved in LVM
        /// </summary>
        public const string RESERVED = "RESERVED";

        #endregion

        #region MENUS

        /// <summary>
        /// Heading for hamburger menu: Sync 
        /// </summary>
        public const string MENU_SYNCHRONISE = "Synchronise";

        /// <summary>
        /// Heading for hamburger menu: Select Client 
        /// </summary>
        public const string MENU_SELECTCLIENT = "Select Client";

        /// <summary>
        /// Heading for hamburger menu: Manage Locations 
        /// </summary>
        public const string MENU_MANAGELOCATIONS = "Manage Locations";

        /// <summary>
        /// Heading for hamburger menu: Risk Assessments 
        /// </summary>
        public const string MENU_RISKASSESSMENTS = "Risk Assessments";

        /// <summary>
        /// Heading for hamburger menu: Mark No Access 
        /// </summary>
        public const string MENU_MARKNOACCESS = "Mark No Access";

        /// <summary>
        /// Heading for hamburger menu: Site Visit Signature 
        /// </summary>
        public const string MENU_TASKSIGNATURE = "Task Signature";

        /// <summary>
        /// Heading for hamburger menu: Asset Register 
        /// </summary>
        public const string MENU_ASSETREGISTER = "Asset Register";

        /// <summary>
        /// Heading for hamburger menu: Settings 
        /// </summary>
        public const string MENU_SETTINGS = "Settings";

        /// <summary>
        /// Heading for hamburger menu: Sign Out 
        /// </summary>
        public const string MENU_SIGNOUT = "Sign Out";

        /// <summary>
        /// Menu back
        /// </summary>
        public const string MENU_BACK = "Back";

        /// <summary>
        /// Menu footer
        /// </summary>
        public const string MENU_FOOTER = "Footer";

        /// <summary>
        /// Menu header
        /// </summary>
        public const string MENU_HEADER = "Header";

        #endregion

        #region COUNT
        /// <summary>
        /// Maximum Images allows to attach with building
        /// </summary>
        public const int COUNT_BUILDINGMAXPHOTO = 6;

        /// <summary>
        /// Maximum Images allows to attach with asset
        /// </summary>
        public const int COUNT_ASSETMAXPHOTO = 6;

        /// <summary>
        /// Barcode not defaul status
        /// </summary>
        public const string NOBARCODE = "No Barcode";
        #endregion

        #region ACT_CODE
        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_LOGINACTIVITY = 1001;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_PHOTOLISTACTIVITY = 1002;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_PHOTOVIEWACTIVITY = 1003;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_NOTESLISTACTIVITY = 1004;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_NOTEACTIVITY = 1005;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_BARCODEACTIVITY = 1006;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_SIGNATUREACTIVITY = 1007;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_MAINACTIVITY = 2001;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_BUILDINGDETAILSACTIVITY = 2002;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_BUILDINGASSETSLISTACTIVITY = 2003;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_BUILDINGAUDITCOMPLETIONACTIVITY = 2004;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_NOACCESSBUILDINGACTIVITY = 2005;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_ASSETDETAILSACTIVITY = 2006;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_ASSETDETAILSACTIVITY_ADDNEW = 20061;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_OBSERVATIONACTIVITY = 2008;

        /// <summary>
        /// Activity Code for logging activity
        /// </summary>
        public const int ACT_NOACCESSASSETACTIVITY = 2009;

        /// <summary>
        /// Activity Code for LVM asset completion acitivty
        /// </summary>
        public const int ACT_LVMASSETCOMPLETIONACTIVITY = 3001;
        /// <summary>
        /// The LVM activity codes continue the 3000 series from 3001. Every ACT_* value must be
        /// unique for logged activities to be told apart; ACT_ASSETDETAILSACTIVITY_ADDNEW uses
        /// 20061 to sit outside the 2000 run.
        /// </summary>
        public const int ACT_LVMASSETDETAILSACTIVITY = 3002;
        public const int ACT_LVMNOACCESSASSETACTIVITY = 3003;
        public const int ACT_LVMASSETLISTACTIVITY = 3004;
        public const int ACT_LVMBARCODEACTIVITY = 3005;
        public const int ACT_LVMTASKNOACCESSACTIVITY = 3006;

        /// <summary>
        /// GPS access settings
        /// </summary>
        public const int SYS_GPSSETTINGS = 100;

        /// <summary>
        /// Check the camera and storage permission
        /// </summary>
        public const int SYS_REQUESTPERMISSION = 101;

        /// <summary>
        /// Enable the application state settings
        /// </summary>
        public const int SYS_ACTIONAPPLICATIONDETAILSSETTINGS = 102;
        #endregion

        #region SYS_*

        /// <summary>
        /// \r\n
        /// </summary>
        public const string SYS_NEWLINE = "\r\n";

        /// <summary>
        /// \r\n \r\n
        /// </summary>
        public const string SYS_NEWLINES = "\r\n \r\n";
        #endregion

        #region RAG_*

        /// <summary>
        /// Hex value for color green
        /// </summary>
        public const string RAG_GREENCOLOR = "#00AE3F";

        /// <summary>
        /// Hex value for color amber
        /// </summary>
        public const string RAG_AMBERCOLOR = "#FFB800";

        /// <summary>
        /// Hex value for color red
        /// </summary>
        public const string RAG_REDCOLOR = "#FF2635";
        #endregion

        #region WEB_*

        /// <summary>
        /// Method describes the called web method
        /// </summary>
        public const string WEB_REPORTMETHOD = "POST";

        /// <summary>
        /// Content type describes the request type
        /// </summary>
        public const string WEB_REPORTCONTENTTYPE = "application/x-www-form-urlencoded";

        /// <summary>
        /// Json Content Type
        /// </summary>
        public const string WEB_CONTENTTYPE_JSON = "application/json";
        #endregion

        #region PARAM_*
        /// <summary>
        /// Parameter for service call
        /// </summary>
        public const string PARAM_MIMETYPE = "mimetype";

        /// <summary>
        /// Parameter name
        /// </summary>
        public const string PARAM_MANDATORY = "Mandatory";

        /// <summary>
        /// Parameter name
        /// </summary>
        public const string PARAM_ISNAMESHOWN = "IsNameShown";

        /// <summary>
        /// Parameter name
        /// </summary>
        public const string PARAM_DATA = "data";

        /// <summary>
        /// Parameter name
        /// </summary>
        public const string PARAM_GETNAME = "getName";

        #endregion

        #region REGEX_*
        /// <summary>
        /// Regex for address number part
        /// </summary>
        public const string REGEX_NUMBER = "^[0-9]+$";
        
        /// <summary>
        /// Regex for email address
        /// </summary>
        public const string REGEX_EMAIL = "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$";
        
        /// <summary>
        /// Regex for postocde
        /// </summary>
        public const string REGEX_POSTCODE = "^(([AC-FHKNPRTV-Y]{1}[0-9]{1}[0-9W]{1}[ \\-]?[0-9AC-FHKNPRTV-Y]{4})|((([gG][iI][rR] {0,}0[aA]{2})|((([a-pr-uwyzA-PR-UWYZ][a-hk-yA-HK-Y]?[0-9][0-9]?)|(([a-pr-uwyzA-PR-UWYZ][0-9][a-hjkstuwA-HJKSTUW])|([a-pr-uwyzA-PR-UWYZ][a-hk-yA-HK-Y][0-9][abehmnprv-yABEHMNPRV-Y]))) {0,}[0-9][abd-hjlnp-uw-zABD-HJLNP-UW-Z]{2}))))$";
        #endregion
    }
}
