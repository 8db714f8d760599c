-- The app database: every table the library's SQL and mapped classes use. The bundled database
-- asset of each app head is made from this file.

-- Signed-in user and sync settings
CREATE TABLE UserAccount (PersonID INTEGER, Email TEXT, FullName TEXT, OrgID INTEGER, Password TEXT, PEncrypted TEXT, Salutation TEXT,
    Address TEXT, Country TEXT, JobTitle TEXT, LastSignIn TEXT, PostCode TEXT, UserPermissionIDs TEXT, IsLocalAccount INTEGER,
    CompanyName TEXT, OrgAddress TEXT, OrgPostCode TEXT, OrgCountry TEXT, OrgPhone TEXT, OrgModuleIDs TEXT, Phone TEXT);
CREATE TABLE SyncSettings (ID INTEGER PRIMARY KEY, AutoSync INTEGER, WifiOnly INTEGER, LastSyncDate INTEGER, LastSync TEXT,
    NotificationsEnabled INTEGER, SyncFrequencyMins INTEGER);

-- Tasks, entities and assets (TM, LMV, AA)
CREATE TABLE Task (TaskID INTEGER PRIMARY KEY, OrgID INTEGER, EntityID INTEGER, TaskStatusID INTEGER, Priority INTEGER, DueDate TEXT,
    DueTime TEXT, TaskPlanTitle TEXT, TaskDescription TEXT, Started TEXT, Completed TEXT, CompletionComment TEXT);
CREATE TABLE TaskTrace (TaskTraceID INTEGER PRIMARY KEY AUTOINCREMENT, TaskID INTEGER, Action TEXT);
CREATE TABLE TaskSignatures (TaskID INTEGER, SignatureBase TEXT);
CREATE TABLE Signature (SignatureID INTEGER PRIMARY KEY, SignatureBase TEXT, SignedPerson TEXT, SignedDatetime TEXT);
CREATE TABLE Map_Signature_Task (SignatureID INTEGER, TaskID INTEGER);
CREATE TABLE Map_Entity (EntityID INTEGER PRIMARY KEY, AssetID INTEGER, EntityType TEXT, BuildingID INTEGER);
CREATE TABLE Asset (AssetID INTEGER PRIMARY KEY, Name TEXT, Barcode TEXT, BuildingID INTEGER, AssetTypeID INTEGER, AssetSpaceID INTEGER,
    Description TEXT, FurtherComments TEXT, Flag INTEGER, AssetAreaID INTEGER, AssetStatusID INTEGER);
CREATE TABLE Site (SiteID INTEGER PRIMARY KEY, SiteName TEXT, BuildingID INTEGER, RegionID INTEGER, CountryCode TEXT);
CREATE TABLE Building (BuildingID INTEGER PRIMARY KEY, BuildingName TEXT, AddressLine1 TEXT, AddressLine2 TEXT, City TEXT, Postcode TEXT,
    LongLat TEXT, SiteID INTEGER);
CREATE TABLE Map_TaskObservation (TaskObsID INTEGER PRIMARY KEY, TaskID INTEGER, ObservationID INTEGER);
CREATE TABLE Asset_Response (TaskObsID INTEGER, AssetID INTEGER, Response TEXT, RagResult TEXT);
CREATE TABLE Asset_AttributeValue (AttributeValueID INTEGER PRIMARY KEY, AttributeID INTEGER, AttributeName TEXT, AttributeValue TEXT, AssetID INTEGER);
CREATE TABLE Asset_Observation (ObservationID INTEGER PRIMARY KEY, Observation TEXT, ResponseList TEXT, AssetTypeID INTEGER, OrgID INTEGER);
CREATE TABLE Asset_Space (AssetSpaceID INTEGER PRIMARY KEY, AssetSpaceName TEXT, OrgID INTEGER, AssetAreaID INTEGER);
CREATE TABLE Asset_Sample (SampleID INTEGER PRIMARY KEY, AnalysisTypeID INTEGER, AssetID INTEGER, SampleResultID INTEGER, DateOfResult TEXT, DateOfSample TEXT);
CREATE TABLE Asset_Type (AssetTypeID INTEGER PRIMARY KEY, AssetTypeName TEXT, OrgID INTEGER, AssetCategoryName TEXT, AssetCategoryID INTEGER);
CREATE TABLE Asset_Area (AssetAreaID INTEGER PRIMARY KEY, AssetAreaName TEXT, BuildingID INTEGER, OrgID INTEGER);
CREATE TABLE Org (OrgID INTEGER PRIMARY KEY, CompanyName TEXT, Address TEXT, Postcode TEXT, Country TEXT);
CREATE TABLE sys_DocumentType (DocumentTypeID INTEGER PRIMARY KEY, DocumentTypeName TEXT, DocumentCategoryID INTEGER);
CREATE TABLE Entity_Schematic (EntitySchematicID INTEGER PRIMARY KEY, EntitySchematicName TEXT, OrgID INTEGER);
CREATE TABLE Sys_NoAccessReasons (ReasonID INTEGER PRIMARY KEY, ReasonDescription TEXT);
CREATE TABLE Entity_Photo (PhotoID INTEGER PRIMARY KEY AUTOINCREMENT, EntityID INTEGER, TaskID INTEGER, ImageFileName TEXT, ImageExtension TEXT, Timestamp TEXT);
CREATE TABLE Entity_Note (NoteID INTEGER PRIMARY KEY AUTOINCREMENT, EntityID INTEGER, TaskID INTEGER, Note TEXT, Timestamp TEXT);
CREATE TABLE Entity_Attachment (AttachmentID INTEGER PRIMARY KEY AUTOINCREMENT, EntityID INTEGER);
CREATE TABLE Entity_NoAccess (NoAccessID INTEGER PRIMARY KEY AUTOINCREMENT, EntityID INTEGER, ReasonID INTEGER, Timestamp TEXT, Comment TEXT);
CREATE TABLE ApplicationSettings (ID INTEGER PRIMARY KEY, Site INTEGER, Area INTEGER, Building INTEGER, GroupBy INTEGER, ExpandCollapse INTEGER,
    CompleteTask INTEGER, OrderBy INTEGER, CurrentOrg INTEGER);
INSERT INTO ApplicationSettings (ID, Site, Area, Building, GroupBy, ExpandCollapse, CompleteTask, OrderBy, CurrentOrg) VALUES (1, 0, 0, 0, 0, 0, 0, 0, 0);

-- Incidents (IM); an incident's photos are Entity_Photo rows with EntityID = IncidentID
CREATE TABLE Sys_IncidentType (IncidentTypeID INTEGER PRIMARY KEY, IncidentTypeName TEXT);
CREATE TABLE Sys_SeverityType (SeverityTypeID INTEGER PRIMARY KEY, SeverityTypeName TEXT);
CREATE TABLE Sys_PersonType (PersonTypeID INTEGER PRIMARY KEY, PersonTypeName TEXT);
CREATE TABLE Sys_CountryCode (CountryCode TEXT PRIMARY KEY, CountryName TEXT);
CREATE TABLE Person (PersonID INTEGER PRIMARY KEY, FullName TEXT, Phone TEXT, PersonTypeID INTEGER);
CREATE TABLE Incident (IncidentID INTEGER PRIMARY KEY AUTOINCREMENT, IncidentTypeID INTEGER, SeverityTypeID INTEGER, IncidentDate TEXT,
    IncidentTime TEXT, IncidentStatusID INTEGER, BuildingID INTEGER, RegionID INTEGER, CountryCode TEXT, IncidentDesc TEXT,
    IncidentLocation TEXT, PostCode TEXT, Street TEXT, Town TEXT, InjuriesSustained TEXT, FirstAidTreatment TEXT, ReportedByName TEXT,
    ReportedByPhone TEXT);
CREATE TABLE Map_Incident_Person (MappingID INTEGER PRIMARY KEY AUTOINCREMENT, IncidentID INTEGER, PersonID INTEGER, PersonTypeID INTEGER,
    NonEmployeeName TEXT, NonEmployeePhone TEXT, Signature TEXT);
