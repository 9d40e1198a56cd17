namespace VirtualDeviceLib
{
    /// <summary>
    /// Unknown is the value that makes a DeviceService invalid; keep it in step with the IsValid
    /// check.
    /// </summary>
    public enum ServiceType { Print = 0, MassStorage = 1, HpRestScan = 2, HpTpsScan = 3, HpLedm = 4, Fax = 5, HpFax = 5, Unknown = 6 }


    /// <summary>
    /// Represents a service provided by virtual device
    /// </summary>
    public class DeviceService
    {

        /// <summary>
        /// Service interface type as per CJ Spec
        /// </summary>
        public string InterfaceClass { get; private set; }
        /// <summary>
        /// Service interface sub type as per CJ Spec
        /// </summary>
        public string InterfaceSubClass { get;  private set; }
        /// <summary>
        /// Device service type
        /// </summary>
        public ServiceType ServiceType { get; private set; }
        /// <summary>
        /// Device service name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Stays false for services built from a name alone, so those always report IsValid as
        /// false.
        /// </summary>
        private bool isvalid;
        /// <summary>
        /// Indicates whether device service is valid or not
        /// </summary>
        public bool IsValid
        {
            // A service is valid only when its class codes matched a known service and a type was
            // set.
            get { return ServiceType != ServiceType.Unknown && isvalid; }

        }

        /// <summary>
        /// Constructor with device service name
        /// </summary>
        /// <param name="name">Name of the service</param>
        public DeviceService(string name)
        {
            // Leaves ServiceType as Print (enum value 0) and isvalid as false; used for the
            // default service list when no descriptor XML exists.
            Name = name;
        }

        /// <summary>
        /// Constructor with Service type parameters
        /// </summary>
        /// <param name="interfaceClass">Service interface type</param>
        /// <param name="interfaceSubClass">Service interface sub type</param>
        public DeviceService(int interfaceProtocol, string interfaceClass, string interfaceSubClass)
        {
            // Defaults describe an unrecognised service; they remain unless the class codes match
            // below.
            isvalid = false;
            InterfaceClass = interfaceClass;
            InterfaceSubClass = interfaceSubClass;
            ServiceType = ServiceType.Unknown;
            Name = string.Empty;

            // A null class or subclass passes this check and then throws on Trim; protocol 4 is
            // always rejected.
            if (string.Empty != InterfaceClass && string.Empty != InterfaceSubClass && 4 != interfaceProtocol)
            {
                isvalid = true;
                // Codes are compared trimmed and lower-cased, so " FF " and "ff" match the same
                // case.
                switch(InterfaceClass.Trim().ToLower())
                {
                    case "7":
                        ServiceType = ServiceType.Print;
                        Name = "Print9100";
                        break;
                    case "8":
                        ServiceType = ServiceType.MassStorage;
                        Name = "CIFS";
                        break;
                    // Class "ff" needs the subclass to choose the service; for example class "ff"
                    // with subclass "cc" gives RESTScan.
                    case "ff":
                        switch (InterfaceSubClass.Trim().ToLower())
                        {
                            case "2":
                                ServiceType = ServiceType.HpTpsScan;
                                Name = "TPSScan";
                                break;
                            case "cc":
                                ServiceType = ServiceType.HpRestScan;
                                Name = "RESTScan";
                                break;
                            case "4":
                                ServiceType = ServiceType.HpLedm;
                                Name = "LEDM";
                                break;
                            case "3":
                                ServiceType = ServiceType.HpFax;
                                Name = "Fax";
                                break;
                            default:
                                isvalid = false;
                                break;
                        }
                        break;
                    default:
                        isvalid = false;
                        break;
                }
            }
        }

    }
}
