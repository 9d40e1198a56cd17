/*
 * Builds a job URL by appending the index directly to a fixed path; for example, index 3 gives
 * "/Jobs/JobList3".
 */
namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class eFCLJob
    {
        #region properties

        public string Url { get; private set; }

        #endregion

        #region constructor

        public eFCLJob(int jobIndex)
        {
            SetDefaultValues();

            this.Url = "/Jobs/JobList" + jobIndex.ToString();
        }

        #endregion

        #region private methods

        /// <summary>
        /// The constructor overwrites this value right away.
        /// </summary>
        private void SetDefaultValues()
        {
            this.Url = string.Empty;
        }

        #endregion
    }
}
