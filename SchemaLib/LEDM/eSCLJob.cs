/*
 * Builds a scan job URL from an index; for example, 5 gives "/eSCL/ScanJobs/5".
 */
namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class eSCLJob
    {
        #region properties
        public string Url { get; private set; }

        /// <summary>
        /// True for every constructed instance, because the constructor always sets a non-empty Url
        /// and nothing else assigns it.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Url))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region constructor
        public eSCLJob(int jobIndex)
        {
            SetDefaultValues();

            this.Url = "/eSCL/ScanJobs/" + jobIndex.ToString();
        }
        #endregion

        #region private methods
        private void SetDefaultValues()
        {
            this.Url = string.Empty;
        }
        #endregion
    }
}
