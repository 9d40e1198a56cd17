/*
 * Base for LEDM XML files. It holds one file path, loads the file into an XmlDocument, saves that
 * document back, and builds a namespace manager from the root element's namespace declarations.
 * Load and Save in every instance share one static lock, so their file access does not overlap
 * within the process. Derived classes call Load before touching the document, use
 * GetNamespaceManager only after a successful Load, and call Save after editing.
 */
using System.Xml;
using System.Reflection;
using LogUtilLib;
using VirtualDeviceLib;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    public class LEDMFile
    {
        #region properties

        private bool IsValid { get; set; }
        protected string FileName { get; set; }
        protected XmlElement DoccumentRootElement { get; set; }
        protected XmlDocument doccument { get; set; }

        #endregion

        #region constructor

        public LEDMFile(string filename)
        {
            this.IsValid = false;
            this.FileName = filename;
            this.DoccumentRootElement = null;
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Each call creates a new document, so edits that were not saved are discarded. A parse
        /// error is swallowed, shows up as a null DocumentElement, and is logged, giving false.
        /// </summary>
        protected bool Load()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());

            if (System.IO.File.Exists(this.FileName))
            {
                this.doccument = new XmlDocument();
                lock (FileAccessLock)
                {
                    try
                    {
                        this.doccument.Load(this.FileName);
                    }
                    catch
                    {
                    }
                }

                if (this.doccument != null && this.doccument.DocumentElement != null)
                {
                    this.DoccumentRootElement = this.doccument.DocumentElement;
                    this.IsValid = true;
                    return true;
                }
                else
                {
                    log.Error(string.Format("Cannot load LEDM file '{0}'. Invalid XML format.", FileName));
                }
            }
            else
            {
                log.Error(string.Format("Cannot find LEDM file : '{0}'", FileName));
            }
            return false;
        }

        /// <summary>
        /// True only when the document was written; a write error is logged and gives false.
        /// </summary>
        protected bool Save()
        {
            ILog log = new LogManager(MethodBase.GetCurrentMethod());
            // An empty file name or a document that was never loaded is logged and gives false
            // without touching the file.
            if (!string.IsNullOrEmpty(this.FileName) && this.doccument != null)
            {
                lock (FileAccessLock)
                {
                    try
                    {
                        this.doccument.Save(this.FileName);
                    }
                    catch (System.Exception ex)
                    {
                        log.Error(string.Format("Cannot save LEDM file '{0}'. Error : {1}", FileName, ex.Message));
                        return false;
                    }
                }

                return true;
            }
            else
            {
                log.Error(string.Format("Cannot save LEDM file '{0}'. Empty filename / Invalid XML format.", FileName));
            }
            return false;
        }

        /// <summary>
        /// Registers every root attribute except those named xmlns or xml, using the local name as
        /// the prefix and the value as the URI. For a root with xmlns="a" and xmlns:dd="b", the
        /// first is skipped and dd maps to "b". Returns null until a Load has succeeded.
        /// </summary>
        protected XmlNamespaceManager GetNamespaceManager()
        {
            if (this.IsValid && this.doccument.NameTable != null)
            {
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(this.doccument.NameTable);
                XmlElement root = this.DoccumentRootElement;
                if (root.HasAttributes)
                {
                    foreach (XmlNode node in root.Attributes)
                    {
                        if (!string.IsNullOrEmpty(node.LocalName) && node.LocalName != "xmlns" && node.LocalName != "xml")
                        {
                            nsmgr.AddNamespace(node.LocalName, node.Value);
                        }
                    }
                }
                return nsmgr;
            }
            return null;
        }

        #endregion

        #region members

        /// <summary>
        /// Static, so one lock covers all LEDMFile instances and their subclasses.
        /// </summary>
        private static readonly object FileAccessLock = new object();

        #endregion
    }
}
