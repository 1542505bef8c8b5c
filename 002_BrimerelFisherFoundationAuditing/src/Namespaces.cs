// Namespaces that some files import and whose types nothing uses.
namespace Win32 { }
namespace BrimerelFisher.Win32 { }
namespace BrimerelFisher.Foundation.Auditing.Data { }
namespace BrimerelFisher.Foundation.Auditing.DataBaseUtil.Models { }
namespace BrimerelFisher.Foundation.Auditing.CommonUtil.DataManagement { }
namespace BrimerelFisher.Foundation.Auditing.CommonUtil.ControlComponent { }
namespace BrimerelFisher.Foundation.Auditing.CommonUtil.Forms { }
namespace BrimerelFisher.Foundation.Auditing.XcalUserManager.NativeMethods { }
