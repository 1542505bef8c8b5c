// The files name the shared helpers and the service enums without importing their namespaces.
global using BrimerelFisher.Foundation.Auditing.CommonUtil;
global using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Classes;
global using CFRDBProvider = BrimerelFisher.Foundation.Auditing.CFRDBResources.DBProvider;
global using Enums = BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;

// Namespaces that some files import and whose types nothing uses.
namespace BrimerelFisher.Win32 { }
namespace BrimerelFisher.Foundation.IHelpInfo { }
namespace BrimerelFisher.Foundation.Auditing.ValidDataLayer { }
namespace BrimerelFisher.Foundation.Auditing.MultiThreading { }
namespace BrimerelFisher.Foundation.Auditing.Configuration { }
