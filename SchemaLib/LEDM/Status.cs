using System;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    /// <summary>
    /// Class to hold status update information from agent's status from device
    /// </summary>
    public class Status
    {
        /// <summary>
        /// Status category - same as alert id
        /// </summary>
        public string Category { get; private set; }
        
        /// <summary>
        /// Alert-id
        /// </summary>
        public string AlertID { get { return Category; } }
        
        /// <summary>
        /// String id
        /// </summary>
        public string StringID { get; private set; }
        
        /// <summary>
        /// Severity
        /// </summary>
        public Severity Severity { get; private set; }
        
        /// <summary>
        /// Priority
        /// </summary>
        public int Priority { get; private set; }
        
        /// <summary>
        /// Sequence number
        /// </summary>
        public int SequenceNumber { get; private set; }

        /// <summary>
        /// Constructor to initialize category, string id
        /// </summary>
        /// <param name="category">string value</param>
        /// <param name="stringID">string value</param>
        public Status(string category, string stringID)
        {
            // A null category or stringID throws here.
            Category = category.Trim();
            StringID = stringID.Trim();
            Severity = Severity.NONE;
            // -1 marks a priority and sequence number that were not supplied.
            Priority = -1;
            SequenceNumber = -1;
        }

        /// <summary>
        /// Constructor to initialize category, string id, severity, priority, and sequence number
        /// </summary>
        /// <param name="category">string value</param>
        /// <param name="stringID">string value</param>
        /// <param name="severity">string value</param>
        /// <param name="priority">string value</param>
        /// <param name="sequenceNumber">string value</param>
        public Status(string category, string stringID, string severity, string priority, string sequenceNumber)
        {
            Category = category.Trim();
            StringID = stringID.Trim();
            Severity = Severity.NONE;
            Priority = -1;
            SequenceNumber = -1;

            // A value that is not a number throws FormatException here, unlike InkInformation,
            // which swallows it.
            if (!sequenceNumber.Trim().Equals(string.Empty))
            {
                SequenceNumber = Convert.ToInt32(sequenceNumber);
            }
            if (!priority.Trim().Equals(string.Empty))
            {
                Priority = Convert.ToInt32(priority);
            }

            // The match ignores case; any unknown text leaves the severity as NONE.
            switch (severity.Trim().ToLower())
            {
                case "error":
                    Severity = Severity.ERROR;
                    break;
                case "warning":
                    Severity = Severity.WARNING;
                    break;
                case "info":
                    Severity = Severity.INFORMATION;
                    break;
                default:
                    Severity = Severity.NONE;
                    break;
            }
        }
    }
}
