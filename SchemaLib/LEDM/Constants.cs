/*
 * Holds string constants that model the resources of a device that speaks the LEDM job and scan
 * schemas. It has no state and no logic. The constants fall into a few groups: composite-format
 * XML templates for print, scan, calibration and fax job documents; relative paths of device
 * resource files; XPath expressions with their prefixes and namespace URIs; and fixed value sets
 * for job, page, printer and consumable states. Callers fill a template's numbered placeholders
 * and get a complete XML document back. The fax XPaths only find nodes in the fax job template
 * because that template declares the same namespace URIs that FaxData lists, so the two must
 * change together.
 */
namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    using System;

    /// <summary>
    /// Every member is a const, so C# copies each value into any assembly that uses it when that
    /// assembly is compiled. Changing a value here therefore has no effect on callers in other
    /// assemblies until those assemblies are rebuilt.
    /// </summary>
    public static class Constants
    {
        // Time the imaging device spends on a job while it is processing
        public const int JOB_PROCESSING_TIME = 5000;

        /// <summary>
        /// The suffix starts with a space so it can be appended straight to a colour name; for
        /// example, "cyan" plus this suffix gives "cyan ink".
        /// </summary>
        public const String LEDM_MARKER_NAME_SUFFIX = " ink";
        /// <summary>
        /// The case must match exactly: "inkCartridge" and "InkCartridge" are different strings
        /// under ordinal comparison.
        /// </summary>
        public const String LEDM_MARKER_TYPE = "inkCartridge";

        /// <summary>
        /// Used by sync file access messages
        /// </summary>
        public const string LEDM_FILE_ACCESS = "LEDM_FILE_ACCESS";
        /// <summary>
        /// Unlike the two scan paths below, this one has no trailing slash, so it names the list
        /// itself rather than a prefix for a job ID.
        /// </summary>
        public const string LEDM_JOB_URL = "/Jobs/JobList";
        /// <summary>
        /// Ends with a slash so a job identifier can be appended directly; for example, appending
        /// "3" gives "/Scan/Jobs/3".
        /// </summary>
        public const string LEDM_SCAN_JOB_BINARYURL = "/Scan/Jobs/";
        /// <summary>
        /// Follows the same rule as the scan binary URL: it ends with a slash, so appending "7"
        /// yields "/eSCL/ScanJobs/7".
        /// </summary>
        public const string LEDM_ESCL_SCAN_JOB = "/eSCL/ScanJobs/";

        /// <summary>
        /// Takes three placeholders: {0} the job URL, {1} the JobStateUpdate value, and {2} a
        /// fragment placed after JobSource. The fragment is inserted verbatim, so it must be
        /// well-formed markup or empty; nothing escapes it or the other values. Any literal brace
        /// added to this text must be written doubled ({{ or }}), otherwise String.Format throws
        /// FormatException.
        /// </summary>
        public const string LEDM_JOB_FILECONTENT_PROCESSING = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Print</j:JobCategory>\r\n" +
        "    <j:JobState>Processing</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "    {2}\r\n" +
        "  </j:Job>";

        /// <summary>
        /// Uses only {0} and {1} and has no slot for an extra fragment. Passing extra arguments is
        /// harmless, because String.Format ignores unused ones.
        /// </summary>
        public const string LEDM_JOB_FILECONTENT_COMPLETED = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Print</j:JobCategory>\r\n" +
        "    <j:JobState>Completed</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "  </j:Job>";

        /// <summary>
        /// Needs five arguments: {0} URL, {1} state update, {2} the ProductStatusAlertID value, {3}
        /// the StringId value, and {4} a verbatim trailing fragment. The alert and string-ID
        /// elements each declare their own default namespace, so XPath queries for them need
        /// prefixes mapped to those URIs, not to the job namespace.
        /// </summary>
        public const string LEDM_JOB_FILECONTENT_PROCESSING_ERROR = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Print</j:JobCategory>\r\n" +
        "    <j:JobState>ProcessingError</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "    <ProductStatusAlertID xmlns=\"http://www.hp.com/schemas/imaging/con/ledm/alertdetails/2007/10/31\">{2}</ProductStatusAlertID>\r\n" +
        "    <StringId xmlns=\"http://www.hp.com/schemas/imaging/con/ledm/localizationids/2007/10/31\">{3}</StringId>\r\n" +
        "    {4}\r\n" +
        "  </j:Job>";

        /// <summary>
        /// Placeholders are filled out of textual order: {4} (CalibrationState) appears before {3},
        /// so at least five arguments are needed. {2} fills JobPercentageComplete. {3} is appended
        /// to the session path; for example, passing "2" produces "/Calibration/Session/2".
        /// </summary>
        public const string LEDM_JOB_FILECONTENT_PROCESSING_CALIBARATION = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Print</j:JobCategory>\r\n" +
        "    <j:JobState>Processing</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobPercentageComplete>{2}</j:JobPercentageComplete>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "    <CalibrationStateAccess xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\">\r\n" +
        "      <CalibrationState>{4}</CalibrationState>\r\n" +
        "      <map:ResourceLink xmlns:map=\"http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27\">\r\n" +
        "        <dd:ResourceURI>/Calibration/Session/{3}</dd:ResourceURI>\r\n" +
        "        <map:Base>Root</map:Base>\r\n" +
        "      </map:ResourceLink>\r\n" +
        "    </CalibrationStateAccess>\r\n" +
        "  </j:Job>";


        /// <summary>
        /// Extends the calibration processing layout to seven arguments. {0} to {4} keep the same
        /// meaning as in the processing template, {5} fills ProductStatusAlertID and {6} fills
        /// StringId. Supplying only five arguments makes String.Format throw FormatException when
        /// it reaches {5}.
        /// </summary>
        public const string LEDM_JOB_FILECONTENT_PROCESSING_CALIBARATION_ERROR = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Print</j:JobCategory>\r\n" +
        "    <j:JobState>ProcessingError</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobPercentageComplete>{2}</j:JobPercentageComplete>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "    <ProductStatusAlertID xmlns=\"http://www.hp.com/schemas/imaging/con/ledm/alertdetails/2007/10/31\">{5}</ProductStatusAlertID>\r\n" +
        "    <StringId xmlns=\"http://www.hp.com/schemas/imaging/con/ledm/localizationids/2007/10/31\">{6}</StringId>\r\n" +
        "    <CalibrationStateAccess xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\">\r\n" +
        "      <CalibrationState>{4}</CalibrationState>\r\n" +
        "      <map:ResourceLink xmlns:map=\"http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27\">\r\n" +
        "        <dd:ResourceURI>/Calibration/Session/{3}</dd:ResourceURI>\r\n" +
        "        <map:Base>Root</map:Base>\r\n" +
        "      </map:ResourceLink>\r\n" +
        "    </CalibrationStateAccess>\r\n" +
        "  </j:Job>";

        /// <summary>
        /// Takes only {0} and {1}. The calibration state is fixed at CalibrationValid, and unlike
        /// the processing variants there is no ResourceLink to a session.
        /// </summary>
        public const string LEDM_JOB_FILECONTENT_COMPLETED_CALIBARATION = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Print</j:JobCategory>\r\n" +
        "    <j:JobState>Completed</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "    <CalibrationStateAccess xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\">\r\n" +
        "      <CalibrationState>CalibrationValid</CalibrationState>\r\n" +
        "    </CalibrationStateAccess>\r\n" +
        "  </j:Job>";

        /// <summary>
        /// A fully literal document with no placeholders. Unlike the job templates, its first two
        /// lines end with a space before the CR LF.
        /// </summary>
        public const string LEDM_CALIBARATION_STATE_FILECONTENT_VALID = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. --> \r\n" +
        "<CalibrationState xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08 MarkingAgentCalibration_025.xsd\">CalibrationValid</CalibrationState>";

        /// <summary>
        /// The only calibration-state document with a placeholder: {0} becomes the element text,
        /// for example a state value other than the fixed Valid, Printing and Scanning ones beside
        /// it.
        /// </summary>
        public const string LEDM_CALIBARATION_STATE_FILECONTENT_ACTION = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. --> \r\n" +
        "<CalibrationState xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08 MarkingAgentCalibration_025.xsd\">{0}</CalibrationState>";

        /// <summary>
        /// Differs from the valid-state document only in its element text, "Printing".
        /// </summary>
        public const string LEDM_CALIBARATION_STATE_FILECONTENT_PRINTING = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. --> \r\n" +
        "<CalibrationState xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08 MarkingAgentCalibration_025.xsd\">Printing</CalibrationState>";

        /// <summary>
        /// Same shape as the other fixed calibration states, with element text "Scanning".
        /// </summary>
        public const string LEDM_CALIBARATION_STATE_FILECONTENT_SCANNING = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. --> \r\n" +
        "<CalibrationState xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/cnx/markingagentcalibration/2009/04/08 MarkingAgentCalibration_025.xsd\">Scanning</CalibrationState>";

        /// <summary>
        /// Sixteen placeholders, {0} through {15}. {0} to {12} fill the ScanSettings children in
        /// order, and {13} to {15} fill ImageWidth, ImageHeight and BytesPerLine. The tone map is
        /// not parameterised: Gamma is always empty and the other five tone values are always 0,
        /// and Cooked is always "enabled".
        /// </summary>
        public const string LEDM_SCAN_BUFFER_INFO = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <BufferInfo xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19\">\r\n" +
        "    <ScanSettings>\r\n" +
        "      <XResolution>{0}</XResolution>\r\n" +
        "      <YResolution>{1}</YResolution>\r\n" +
        "      <XStart>{2}</XStart>\r\n" +
        "      <YStart>{3}</YStart>\r\n" +
        "      <Width>{4}</Width>\r\n" +
        "      <Height>{5}</Height>\r\n" +
        "      <Format>{6}</Format>\r\n" +
        "      <CompressionQFactor>{7}</CompressionQFactor>\r\n" +
        "      <ColorSpace>{8}</ColorSpace>\r\n" +
        "      <BitDepth>{9}</BitDepth>\r\n" +
        "      <InputSource>{10}</InputSource>\r\n" +
        "      <GrayRendering>{11}</GrayRendering>\r\n" +
        "      <ToneMap>\r\n" +
        "        <Gamma></Gamma>\r\n" +
        "        <Brightness>0</Brightness>\r\n" +
        "        <Contrast>0</Contrast>\r\n" +
        "        <Highlite>0</Highlite>\r\n" +
        "        <Shadow>0</Shadow>\r\n" +
        "        <Threshold>0</Threshold>\r\n" +
        "      </ToneMap>\r\n" +
        "      <ContentType>{12}</ContentType>\r\n" +
        "    </ScanSettings>\r\n" +
        "    <ImageWidth>{13}</ImageWidth>\r\n" +
        "    <ImageHeight>{14}</ImageHeight>\r\n" +
        "    <BytesPerLine>{15}</BytesPerLine>\r\n" +
        "    <Cooked>enabled</Cooked>\r\n" +
        "  </BufferInfo>";

        /// <summary>
        /// Five placeholders. PageNumber is fixed at 1. {2} fills PageState, {3} is a verbatim
        /// fragment placed before BinaryURL, and {4} fills BinaryURL. ScanJob resets the default
        /// namespace, so its children are not in the job namespace that the j: prefix maps to.
        /// </summary>
        public const string LEDM_SCAN_JOB_FILECONTENT_PROCESSING = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
       "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
       "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Scan</j:JobCategory>\r\n" +
        "    <j:JobState>Processing</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "  <ScanJob xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19\">\r\n" +
        "  <PreScanPage>\r\n" +
        "  <PageNumber>1</PageNumber>\r\n" +
        "  <PageState>{2}</PageState>\r\n" +
        "   {3}\r\n" +
        "  <BinaryURL>{4}</BinaryURL>\r\n" +
        "  <ImageOrientation>Normal</ImageOrientation>\r\n" +
        "  </PreScanPage>\r\n" +
        " </ScanJob>\r\n" +
        " </j:Job>";

        /// <summary>
        /// Takes {0} URL, {1} state update, {2} PageState and {3} TotalLines. PageNumber is fixed
        /// at 1, the same as in the processing scan template.
        /// </summary>
        public const String LEDM_SCAN_JOB_FILECONTENT_COMPLETED = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "    <j:JobCategory>Scan</j:JobCategory>\r\n" +
        "    <j:JobState>Completed</j:JobState>\r\n" +
        "    <j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "    <j:JobSource>userIO</j:JobSource>\r\n" +
        "  <ScanJob xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19\">\r\n" +
        "  <PostScanPage>\r\n" +
        "  <PageNumber>1</PageNumber>\r\n" +
        "  <PageState>{2}</PageState>\r\n" +
        "  <TotalLines>{3}</TotalLines>\r\n" +
        "  </PostScanPage>\r\n" +
        " </ScanJob>\r\n " +
        "</j:Job>";

        /// <summary>
        /// Twenty-one placeholders, {0} through {20}. The first twelve use the same order as the
        /// buffer-info template, so the same argument values line up for both. Here {12} to {17}
        /// parameterise the tone map, and {18} to {20} fill SharpeningLevel, NoiseRemoval and
        /// ContentType. Any argument missing from that range makes String.Format throw.
        /// </summary>
        public const string LEDM_SCAN_SETTINGS = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <ScanSettings xmlns=\"http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19 Scan Schema -0.26.xsd\">\r\n" +
        "      <XResolution>{0}</XResolution>\r\n" +
        "      <YResolution>{1}</YResolution>\r\n" +
        "      <XStart>{2}</XStart>\r\n" +
        "      <YStart>{3}</YStart>\r\n" +
        "      <Width>{4}</Width>\r\n" +
        "      <Height>{5}</Height>\r\n" +
        "      <Format>{6}</Format>\r\n" +
        "      <CompressionQFactor>{7}</CompressionQFactor>\r\n" +
        "      <ColorSpace>{8}</ColorSpace>\r\n" +
        "      <BitDepth>{9}</BitDepth>\r\n" +
        "      <InputSource>{10}</InputSource>\r\n" +
        "      <GrayRendering>{11}</GrayRendering>\r\n" +
        "      <ToneMap>\r\n" +
        "        <Gamma>{12}</Gamma>\r\n" +
        "        <Brightness>{13}</Brightness>\r\n" +
        "        <Contrast>{14}</Contrast>\r\n" +
        "        <Highlite>{15}</Highlite>\r\n" +
        "        <Shadow>{16}</Shadow>\r\n" +
        "        <Threshold>{17}</Threshold>\r\n" +
        "      </ToneMap>\r\n" +
        "     <SharpeningLevel>{18}</SharpeningLevel>\r\n" +
        "  <NoiseRemoval>{19}</NoiseRemoval>\r\n" +
        "  <ContentType>{20}</ContentType>\r\n" +
        "</ScanSettings>";

        /// <summary>
        /// The job node that should be added to the JobList dynamo.
        /// </summary>
        public const string JOB_NODE_PRINT =
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "        <!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "    <j:JobList xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\">\r\n" +
        "       <j:Job>\r\n" +
        "          <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "          <j:JobCategory>Print</j:JobCategory>\r\n" +
        "          <j:JobState>{1}</j:JobState>\r\n" +
        "          <j:JobStateUpdate>{2}</j:JobStateUpdate>\r\n" +
        "          <j:JobSource>UserIO</j:JobSource>\r\n" +
        "       </j:Job>\r\n" +
        "    </j:JobList>";

        /// <summary>
        /// The job xml that has to be for individual job
        /// </summary>
        public const string JOB_XML =
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "        <!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "    <j:Job xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\">\r\n" +
        "        <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "        <j:JobCategory>Print</j:JobCategory>\r\n" +
        "        <j:JobState>{1}</j:JobState>\r\n" +
        "        <j:JobStateUpdate>{2}</j:JobStateUpdate>\r\n" +
        "    </j:Job>";

        //FAX JOB RELATED NODES
        public const string LEDM_FAX_JOB_FILECONTENT_PROCESSING = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
        "<!-- THIS DATA SUBJECT TO DISCLAIMER(S) INCLUDED WITH THE PRODUCT OF ORIGIN. -->\r\n" +
        "  <j:Job xmlns:j=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30\" xmlns:dd=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\" xmlns:fax=\"http://www.hp.com/schemas/imaging/con/fax/2008/06/13\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30 ../schemas/Jobs.xsd\">\r\n" +
        "    <j:JobUrl>{0}</j:JobUrl>\r\n" +
        "\t<j:JobCategory>FaxPCSend</j:JobCategory>\r\n" +
        "\t<j:JobState>Processing</j:JobState>\r\n" +
        "\t<j:JobStateUpdate>{1}</j:JobStateUpdate>\r\n" +
        "\t<j:JobSource>userIO</j:JobSource>\r\n" +
        "    <FaxPCSendStatus xmlns=\"http://www.hp.com/schemas/imaging/con/ledm/printtofaxdyn/2008/11/24\">\r\n" +
        "    <FaxStationName>Hp</FaxStationName>\r\n" +
        "\t<FaxLocalPhoneNum>555010</FaxLocalPhoneNum>\r\n" +
        "\t<FaxTxMachineStatus>Idle</FaxTxMachineStatus>\r\n" +
        "\t<FaxTxErrorStatus>OK</FaxTxErrorStatus>\r\n" +
        "    <ResourceURI xmlns=\"http://www.hp.com/schemas/imaging/con/dictionaries/1.0/\">/FaxPCSend/PageConfig/1</ResourceURI>\r\n" +
        "    </FaxPCSendStatus>\r\n" +
        " </j:Job>";

        /// <summary>
        /// XPath strings and the matching prefix and URI pairs for reading fax documents. The fax
        /// job processing template above uses exactly these URIs: FaxPCSendStatus declares
        /// NamespaceURIFaxPCSendStatus as its default namespace, ResourceURI declares
        /// NamespaceURIResourceURI, and j maps to NamespaceURIFaxJob. Queries succeed only if an
        /// XmlNamespaceManager registers fx, rs and j against these URIs before the expressions are
        /// evaluated.
        /// </summary>
        public static class FaxData
        {
            /// <summary>
            /// Must be registered under PrefixFaxPCSendStatus ("fx"); every fx: step below resolves
            /// against it.
            /// </summary>
            public const string NamespaceURIFaxPCSendStatus = "http://www.hp.com/schemas/imaging/con/ledm/printtofaxdyn/2008/11/24";
            /// <summary>
            /// Paired with PrefixResourceURI ("rs"). It is the same URI the job templates bind to
            /// dd, so a prefix is just a local alias and any prefix mapped to this URI matches.
            /// </summary>
            public const string NamespaceURIResourceURI = "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/";
            /// <summary>
            /// Paired with PrefixJobState ("j") for XPathJobState and XPathJobStateUpdate. It
            /// equals the j namespace in every job template in this class.
            /// </summary>
            public const string NamespaceURIFaxJob = "http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30";
            /// <summary>
            /// Unlike the status paths, this one looks under FaxPCSendConfig, but it uses the same
            /// fx prefix and therefore the same namespace URI.
            /// </summary>
            public const string XPathNumberOfPages = "//fx:FaxPCSendConfig/fx:NumPages";
            public const string XPathFaxMachineState = "//fx:FaxPCSendStatus/fx:FaxTxMachineStatus";
            /// <summary>
            /// Mixes two prefixes: the parent is in the fax status namespace and ResourceURI in the
            /// dictionary namespace, matching the xmlns attributes in the fax job template.
            /// </summary>
            public const string XPathResourceURI = "//fx:FaxPCSendStatus/rs:ResourceURI";
            public const string XPathPageNum = "//fx:PageConfig/fx:PageNum";
            public const string XPathCompression = "//fx:PageConfig/fx:Compression";
            /// <summary>
            /// The leading // searches the whole document, so if several PageStatus entries exist
            /// this matches every PageNumber rather than a single one.
            /// </summary>
            public const string XPathPageStatusPageNumber = "//fx:FaxPCSendStatus/fx:PageStatus/fx:PageNumber";
            /// <summary>
            /// Selects State elements like the "Allocated" one in nodePageStatus, alongside values
            /// such as PageStatusSent.
            /// </summary>
            public const string XPathPageState = "//fx:FaxPCSendStatus/fx:PageStatus/fx:State";
            /// <summary>
            /// Because of the leading //, this matches a JobStateUpdate at any depth, not only
            /// directly under the Job root.
            /// </summary>
            public const string XPathJobStateUpdate = "//j:JobStateUpdate";
            public const string XPathJobState = "//j:JobState";
            public const string PrefixFaxPCSendStatus = "fx";
            public const string PrefixResourceURI = "rs";
            public const string PrefixJobState = "j";
            public const string PageConfig = "PageConfig";
            public const string PageImage = "PageImage";
            /// <summary>
            /// Has no xmlns of its own. If this text is spliced into the markup inside
            /// FaxPCSendStatus and then parsed, its elements take that element's default namespace,
            /// which lets the fx: page-status XPaths find them. {0} is the page number; formatting
            /// with 3 gives a PageNumber of 3.
            /// </summary>
            public const string nodePageStatus = "<PageStatus><PageNumber>{0}</PageNumber><State>Allocated</State></PageStatus>";
            /// <summary>
            /// The case must match exactly when compared with text read through XPathPageState.
            /// </summary>
            public const string PageStatusSent = "Sent";
            /// <summary>
            /// A plain integer, so unlike the string values here it can take part in arithmetic
            /// directly.
            /// </summary>
            public const Int32 JobStateUpdateIncrement = 2;
            /// <summary>
            /// {0} is the only placeholder; formatting with 6 yields "71-6".
            /// </summary>
            public const String JobStateUpdate = "71-{0}";
        }

        /// <summary>
        ///  This Class contians the imaging Device Constants For Job State
        /// </summary>
        public static class JobState
        {
            /// <summary>
            /// Job-template literals use the same casing as this value. PrinterStatus.PROCESSING is
            /// lowercase, so the two never match under ordinal comparison.
            /// </summary>
            public const string PROCESSING = "Processing";

            /// <summary>
            /// Only two job states are defined here; other states such as Completed and
            /// ProcessingError exist only as literals inside the templates.
            /// </summary>
            public const string CANCELED = "Canceled";
        }

        /// <summary>
        ///  This Class contains the relative paths of the imaging device resource files
        /// </summary>
        public static class LEDMFilePath
        {
            /// <summary>
            /// Unlike the scan variant on the next line, the folder begins with a dot and the name
            /// has no .xml extension, so the two constants refer to different files.
            /// </summary>
            public const string STABLE_DISCOVERY_ENDPOINT = @"\.StableWSDiscoveryEndpoint\schemas-xmlsoap-org_ws_2005_04_discovery";
            /// <summary>
            /// Every path here starts with a backslash, which suggests they are meant to be
            /// appended to a root directory rather than passed to Path.Combine. Path.Combine would
            /// treat a leading backslash as rooted and drop the first part.
            /// </summary>
            public const string STABLE_DISCOVERY_ENDPOINT_SCAN = @"\StableWSDiscoveryEndpoint\schemas-xmlsoap-org_ws_2005_04_discovery.xml";
            /// <summary>
            /// Sits in the same folder as the other three files under DevMgmt.
            /// </summary>
            public const string PRODUCT_CONFIG_DYN = @"\DevMgmt\ProductConfigDyn.xml";
            public const string PRODUCT_STATUS_DYN = @"\DevMgmt\ProductStatusDyn.xml";
            public const string CONSUMABLE_CONFIG_DYN = @"\DevMgmt\ConsumableConfigDyn.xml";
            public const string INTERNAL_PRINT_DYN = @"\DevMgmt\InternalPrintDyn.xml";
            /// <summary>
            /// Sits in the same IoMgmt folder as Adapters.xml and the per-adapter protocol files
            /// below it.
            /// </summary>
            public const string IO_CONFIG = @"\IoMgmt\IoConfig.xml";
            public const string ADAPTERS = @"\IoMgmt\Adapters.xml";
            /// <summary>
            /// Each adapter has its own folder, so Eth0, Wifi0 and Wifi1 differ only in the folder
            /// segment.
            /// </summary>
            public const string ETH0 = @"\IoMgmt\Adapters\Eth0\Protocols.xml";
            public const string WIFI0 = @"\IoMgmt\Adapters\Wifi0\Protocols.xml";
            public const string WIFI1 = @"\IoMgmt\Adapters\Wifi1\Protocols.xml";
            /// <summary>
            /// Unlike the job templates, whose session link text is "/Calibration/Session/"
            /// followed by an ID, this file path names Session.xml directly.
            /// </summary>
            public const string CALIBRATION_SESSION = @"\Calibration\Session.xml";
            public const string CALIBRATION_STATE = @"\Calibration\State.xml";
            /// <summary>
            /// Shares the Scan folder with Jobs.xml on the next line.
            /// </summary>
            public const string SCAN_BUFFER_INFO = @"\Scan\BufferInfo.xml";
            public const string SCAN_JOB = @"\Scan\Jobs.xml";
            /// <summary>
            /// Shares the eSCL folder with ScannerStatus.xml.
            /// </summary>
            public const string ESCL_SCAN_JOB = @"\eSCL\ScanJobs.xml";
            public const string ESCL_SCANNER_STATUS = @"\eSCL\ScannerStatus.xml";
            /// <summary>
            /// The only path here that sits directly under the root with no folder segment.
            /// </summary>
            public const string CJ_SCANIMAGE_SETTINGS = @"\ScanImageSettings.xml";
            /// <summary>
            /// Note the capitalisation "Probematch" and "Resolvematch". On case-sensitive file
            /// systems the on-disk names must match exactly.
            /// </summary>
            public const string ProbeMatch = @"\WS-Discovery\Probematch.xml";
            public const string ProbeResolve = @"\WS-Discovery\Resolvematch.xml";

            //FAX PATH related constants
            public const string FAX_FAXPCSEND = @"\FaxPCSend\Job.xml";
            /// <summary>
            /// Ends with a separator so a page file name can be appended directly.
            /// </summary>
            public const string FAX_PAGECONFIG = @"\FaxPCSend\PageConfig\";
            /// <summary>
            /// Ends with a separator, like FAX_PAGECONFIG, for appending a page image file name.
            /// </summary>
            public const string FAX_PAGEIMAGE = @"\FaxPCSend\PageImage\";
        }

        /// <summary>
        /// String values with the same casing as the PageState element text. They are compared as
        /// plain strings, so any casing change breaks matches.
        /// </summary>
        public static class PageState
        {
            /// <summary>
            /// Like the other two values here, this is a single camel-case token with no spaces.
            /// </summary>
            public const string PREPARING_SCAN = "PreparingScan";
            public const string READY_TO_UPLOAD = "ReadyToUpload";
            public const string UPLOAD_COMPLETED = "UploadCompleted";
        }

        /// <summary>
        /// Used for consumable tags in consumable config dynamic
        /// </summary>
        public static class ConsumableLabelCode
        {
            /// <summary>
            /// Single-letter codes; the tri-color code is their concatenation.
            /// </summary>
            public const string BLACK = "K";
            public const string CYAN = "C";
            public const string MAGENTA = "M";
            public const string YELLOW = "Y";
            /// <summary>
            /// Formed by concatenating the CYAN, MAGENTA and YELLOW codes in that order: "C" + "M"
            /// + "Y".
            /// </summary>
            public const string TRICOLOR = "CMY";
        }

        /// <summary>
        /// Used for consumable tags in consumable config dynamic
        /// </summary>
        public static class MarkerColor
        {
            /// <summary>
            /// Six-digit hex RGB strings with a leading #.
            /// </summary>
            public const string BLACK = "#000000";
            public const string CYAN = "#00FFFF";
            public const string MAGENTA = "#FF00FF";
            public const string YELLOW = "#FFFF00";
            /// <summary>
            /// Formed by concatenating the cyan, magenta and yellow colours: "#00FFFF" + "#FF00FF"
            /// + "#FFFF00". Its length is 21 characters, three times that of a single colour.
            /// </summary>
            public const string TRICOLOR = "#00FFFF#FF00FF#FFFF00";
        }

        /// <summary>
        /// Used for consumable tags in consumable config dynamic
        /// </summary>
        public static class MarkerName
        {
            /// <summary>
            /// Lowercase names, which can be combined with LEDM_MARKER_NAME_SUFFIX; for example,
            /// "black" plus the suffix gives "black ink".
            /// </summary>
            public const string BLACK = "black";
            public const string CYAN = "cyan";
            public const string MAGENTA = "magenta";
            public const string YELLOW = "yellow";
            /// <summary>
            /// Contains a hyphen, so with the suffix it becomes "tri-color ink".
            /// </summary>
            public const string TRICOLOR = "tri-color";
        }

        /// <summary>
        /// Values that are possible for the LEDM printer status
        /// </summary>
        public static class PrinterStatus
        {
            /// <summary>
            /// Camel-case tokens; comparison is case-sensitive, so "Ready" would not match READY.
            /// </summary>
            public const string CANCEL_JOB = "cancelJob";
            public const string COPYING = "copying";
            public const string CARTRIDGE_MISSING = "cartridgeMissing";
            public const string CLOSE_DOOR_OR_COVER = "closeDoorOrCover";
            public const string TRAY_EMPTY_OR_OPEN = "trayEmptyOrOpen";
            public const string TRAY_EMPTY = "trayEmpty";
            public const string INSERT_OR_CLOSE_TRAY = "insertOrCloseTray";
            public const string IN_POWER_SAVE = "inPowerSave";
            /// <summary>
            /// Distinct from the waste marker entries below, which have separate values for almost
            /// full and full.
            /// </summary>
            public const string OUTPUT_BIN_FULL_ERROR = "outputBinFullError"; 
            public const string WASTE_MARKER_COLLECTOR_ALMOST_FULL = "wasteMarkerCollectorAlmostFull";
            public const string WASTE_MARKER_COLLECTOR_FULL = "wasteMarkerCollectorFull";
            /// <summary>
            /// Separate from CARRIAGE_JAM on the next line, so the two are different status values.
            /// </summary>
            public const string JAM_IN_PRINTER = "jamInPrinter";
            public const string CARRIAGE_JAM = "carriageJam";
            public const string READY = "ready";
            public const string SCAN_PROCESSING = "scanProcessing";
            public const string SHUTTING_DOWN = "shuttingDown";
            public const string SINGLE_CARTRIDGE_MODE = "singleCartridgeMode";
            /// <summary>
            /// Part of a graded set: cartridgeLow, then cartridgeVeryLow and cartridgeEmpty, each a
            /// separate string.
            /// </summary>
            public const string CARTRIDGE_LOW = "cartridgeLow";
            public const string MEDIA_TOO_SHORT_TO_PRINT = "mediaTooShortToPrint";
            public const string CARTRIDGE_VERY_LOW = "cartridgeVeryLow";
            public const string INK_TOO_LOW_TO_PRIME = "inkTooLowToPrime";
            public const string LOAD_TRAY = "loadTray";
            public const string REPLACE_CARTRIDGE_OUT = "replaceCartridgeOut";
            public const string CARTRIDGE_FAILURE = "cartridgeFailure";
            public const string CARTRIDGE_EMPTY = "cartridgeEmpty";
            public const string CARTRIDGE_EXPIRED = "cartridgeExpired";
            public const string PRIME_MOTOR_FAILURE = "primeMotorFailure";
            /// <summary>
            /// A status value in its own right, not a fallback this class applies for strings it
            /// does not list.
            /// </summary>
            public const string UNKNOWN = "unknown";
            public const string INITIALIZING = "initializing";
            /// <summary>
            /// Lowercase, unlike JobState.PROCESSING; the two constants are different strings.
            /// </summary>
            public const string PROCESSING = "processing";
        }

        /// <summary>
        /// Used to run reports
        /// </summary>
        public static class PrinterReports
        {
            /// <summary>
            /// The constant names do not match their values (this one is "configurationPage"), so
            /// search by value when tracing where a report is requested.
            /// </summary>
            public const string PRINTER_STATUS_REPORT = "configurationPage";
            public const string DEMO_PAGE = "demoPage";
            /// <summary>
            /// The name says network configuration, but the value is "networkDiagnosticPage".
            /// </summary>
            public const string NETWORK_CONFIGURATION_REPORT = "networkDiagnosticPage";
            public const string PRINT_QUALITY_REPORT = "pqDiagnosticsPage";
            public const string WIRELESS_TEST_REPORT = "wirelessNetworkPage";
            /// <summary>
            /// Its value, "diagnosticsPage", differs from the print quality one,
            /// "pqDiagnosticsPage".
            /// </summary>
            public const string PRINT_DIAGNOSTIC_REPORT = "diagnosticsPage";
        }

        /// <summary>
        /// Used to run maintenance functions
        /// </summary>
        public static class PrinterMaintenance
        {
            /// <summary>
            /// Level 1 has no level suffix, while levels 2 and 3 append "Level2" and "Level3".
            /// </summary>
            public const string CLEAN_PRINTHEADS_LEVEL_1 = "cleaningPage";
            public const string CLEAN_PRINTHEADS_LEVEL_2 = "cleaningPageLevel2";
            public const string CLEAN_PRINTHEADS_LEVEL_3 = "cleaningPageLevel3";
            public const string CLEAN_PRINTHEADS_VERIFICATION_PAGE = "cleaningVerificationPage";
            /// <summary>
            /// The only calibration-related value in this class that is not XML.
            /// </summary>
            public const string CALIBRATION_PAGE = "calibrationPage";
        }

        /// <summary>
        /// Resolutions are kept as strings so they can go straight into XResolution and YResolution
        /// text without converting numbers.
        /// </summary>
        public static class ScanDpi
        {
            /// <summary>
            /// Values rise from 75 to 1200 through eight steps.
            /// </summary>
            public const string Scan75dpi = "75";
            public const string Scan100dpi = "100";
            public const string Scan150dpi = "150";
            public const string Scan200dpi = "200";
            public const string Scan300dpi = "300";
            public const string Scan400dpi = "400";
            public const string Scan600dpi = "600";
            /// <summary>
            /// The largest value here; numeric ordering requires parsing, because "1200" sorts
            /// before "300" as a string.
            /// </summary>
            public const string Scan1200dpi = "1200";
        }
    }
}
