// The namespaces of FinSSClientLibrary (021) that MainApp names in using directives: no type of
// theirs is used, and the library holds none, so they are declared here, empty.
namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibrary.AuditRecords { }
namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibrary.Profiles { }
