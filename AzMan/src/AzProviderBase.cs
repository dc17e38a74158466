/*
 * Configuration provider base with the same disposal pattern: Dispose() and the finalizer both
 * reach the virtual Dispose(bool), whose flag VerifyNotDisposed checks, throwing with the provider
 * Name and a resource message.
 */
using System;
using System.Configuration.Provider;

namespace AzMan
{
    using Pritatro.CommonCPS.ResourceRepository;

    public abstract class AzProviderBase : ProviderBase, IDisposable
    {
        #region Constructors

        protected AzProviderBase()
        {
        }

        ~AzProviderBase()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _isDisposed;

        protected bool IsDisposed
        {
            get { return _isDisposed; }
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Overrides should call this base so IsDisposed and VerifyNotDisposed see the
            // disposal.
            _isDisposed = true;
        }

        protected void VerifyNotDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(Name, Resources.AzMan_ObjectAlreadyDisposed);
            }
        }

        #endregion
    }
}
