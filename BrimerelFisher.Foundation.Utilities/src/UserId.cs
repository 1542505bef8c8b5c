using System;
using System.Security.Principal;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// (In the Acquisition namespace: the acquisition service's files use it with no other
    /// import.) The user that submitted work: the service acts as this user (impersonates) while it touches
    /// the user's files, and undoes it afterwards.
    /// </summary>
    [Serializable]
    public sealed class UserId : ICloneable
    {
        private readonly WindowsIdentity _identity;

        [NonSerialized]
        private WindowsImpersonationContext _context;

        [NonSerialized]
        private bool _isImpersonating;

        public UserId(WindowsIdentity identity)
        {
            _identity = identity;
        }

        /// <summary>
        /// The user's logon name (domain\user), or empty when no user is known.
        /// </summary>
        public string LogOnName
        {
            get { return _identity == null ? string.Empty : _identity.Name; }
        }

        public bool IsImpersonating
        {
            get { return _isImpersonating; }
        }

        /// <summary>
        /// Acts as the user. The process's own user, or no user at all, needs no change of identity.
        /// </summary>
        public void Impersonate()
        {
            if (_isImpersonating)
            {
                return;
            }
            if (_identity != null && !string.Equals(_identity.Name, WindowsIdentity.GetCurrent().Name, StringComparison.OrdinalIgnoreCase))
            {
                _context = _identity.Impersonate();
            }
            _isImpersonating = true;
        }

        /// <summary>
        /// Returns to the process's own identity.
        /// </summary>
        public void Undo()
        {
            if (_context != null)
            {
                _context.Undo();
                _context = null;
            }
            _isImpersonating = false;
        }

        /// <summary>
        /// A copy for the same user, not impersonating.
        /// </summary>
        public object Clone()
        {
            return new UserId(_identity);
        }
    }
}
