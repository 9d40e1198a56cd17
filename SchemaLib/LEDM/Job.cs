/*
 * Loads one job XML file into read-only properties and can write a new completion percentage back
 * to that file. The constructor reads the file once and keeps the parsed document. It copies the
 * JobUrl, JobCategory, JobState, JobStateUpdate, JobSource and JobPercentageComplete elements into
 * properties. SetPercentageCompleted edits the kept document and rewrites the file. File reads and
 * writes in all Job instances go through one static lock, and IncrementAndGetStateUpdate only
 * computes a string.
 */
using System;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class Job
    {
        #region properties
        public string Url { get; private set; }
        public string Category { get; private set; }
        public string State { get; private set; }
        public string StateUpdate { get; private set; }
        public string Source { get; private set; }
        public int PercentageComplete { get; private set; }

        private string JobFilePath { get; set; }
        private System.Xml.XmlDocument xDocJobFile { get; set; }

        /// <summary>
        /// Source and PercentageComplete are not checked. A missing or unparsable file leaves all
        /// four strings empty, so the result is false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Url) && !string.IsNullOrEmpty(this.Category) && !string.IsNullOrEmpty(this.State) && !string.IsNullOrEmpty(this.StateUpdate))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// A missing or unreadable file does not throw. Defaults are set first, so any failure
        /// leaves empty strings and PercentageComplete at -1, and the outer catch swallows
        /// conversion errors.
        /// </summary>
        public Job(string jobfile)
        {
            SetDefaultValues();

            this.JobFilePath = jobfile;

            try
            {
                if (System.IO.File.Exists(this.JobFilePath))
                {
                    // The lock is static and shared by every Job instance. It is separate from the
                    // lock in LEDMFile.
                    lock (FileAccessLock)
                    {
                        System.Xml.XmlDocument xDocRead = new System.Xml.XmlDocument();

                        try
                        {
                            xDocRead.Load(this.JobFilePath);
                        }
                        catch
                        {
                            xDocRead = null;
                        }

                        if (xDocRead != null && xDocRead.DocumentElement != null)
                        {
                            // The document is kept before any field is read, so
                            // SetPercentageCompleted can still write even if the percentage
                            // conversion below throws.
                            this.xDocJobFile = xDocRead;

                            System.Xml.XmlElement xmlNode = null;

                            //get JobUrl
                            xmlNode = xDocRead.DocumentElement["j:JobUrl"];
                            if (xmlNode != null)
                            {
                                this.Url = xmlNode.InnerText.Trim();
                            }

                            //get JobCategory
                            xmlNode = xDocRead.DocumentElement["j:JobCategory"];
                            if (xmlNode != null)
                            {
                                this.Category = xmlNode.InnerText.Trim();
                            }

                            //get JobState
                            xmlNode = xDocRead.DocumentElement["j:JobState"];
                            if (xmlNode != null)
                            {
                                this.State = xmlNode.InnerText.Trim();
                            }

                            //get JobStateUpdate
                            xmlNode = xDocRead.DocumentElement["j:JobStateUpdate"];
                            if (xmlNode != null)
                            {
                                this.StateUpdate = xmlNode.InnerText.Trim();
                            }

                            //get JobSource
                            xmlNode = xDocRead.DocumentElement["j:JobSource"];
                            if (xmlNode != null)
                            {
                                this.Source = xmlNode.InnerText.Trim();
                            }

                            //get PercentageComplete
                            xmlNode = xDocRead.DocumentElement["j:JobPercentageComplete"];
                            if (xmlNode != null && !string.IsNullOrEmpty(xmlNode.InnerText))
                            {
                                // Non-integer text throws a FormatException, which the outer catch
                                // absorbs, and PercentageComplete stays -1.
                                this.PercentageComplete = Convert.ToInt32(xmlNode.InnerText.Trim());
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Needs a non-negative value and a document kept by the constructor, and only writes when
        /// JobPercentageComplete already exists. The PercentageComplete property keeps the value
        /// read at construction, and an exception from Save reaches the caller.
        /// </summary>
        public bool SetPercentageCompleted(int percentageCompleted)
        {
            if (percentageCompleted >= 0 && !string.IsNullOrEmpty(this.JobFilePath) && this.xDocJobFile != null && this.xDocJobFile.DocumentElement != null)
            {
                lock (FileAccessLock)
                {
                    System.Xml.XmlElement xmlNode = this.xDocJobFile.DocumentElement["j:JobPercentageComplete"];
                    if (xmlNode != null)
                    {
                        xmlNode.InnerText = Convert.ToString(percentageCompleted);
                        this.xDocJobFile.Save(this.JobFilePath);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds to the number after the first dash and keeps the prefix; for example, "4-7" with 2
        /// gives "4-9". StateUpdate itself is not changed, and a non-numeric suffix makes
        /// Convert.ToInt32 throw to the caller.
        /// </summary>
        public string IncrementAndGetStateUpdate(int incrementingValue)
        {
            if (!string.IsNullOrEmpty(this.StateUpdate))
            {
                int indx = this.StateUpdate.IndexOf('-');
                if (indx > 0)
                {
                    string value = this.StateUpdate.Substring(indx + 1);
                    if (!string.IsNullOrEmpty(value))
                    {
                        int intval = Convert.ToInt32(value) + incrementingValue;
                        return this.StateUpdate.Substring(0, indx) + "-" + Convert.ToString(intval);
                    }
                }
            }
            // Returned when StateUpdate is empty, has no dash, starts with a dash, or ends with
            // one.
            return "4-1";
        }
        #endregion

        #region private methods
        private void SetDefaultValues()
        {
            this.Url = string.Empty;
            this.Category = string.Empty;
            this.State = string.Empty;
            this.StateUpdate = string.Empty;
            this.Source = string.Empty;
            this.xDocJobFile = null;
            // -1 marks that no percentage was read from the file.
            this.PercentageComplete = -1;
        }
        #endregion

        #region members
        private static readonly object FileAccessLock = new object();
        #endregion
    }
}
