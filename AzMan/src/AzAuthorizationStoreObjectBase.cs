/*
 * Base for named, described store objects that validates string input against a length limit and
 * tracks disposal. Dispose() and the finalizer both call the virtual Dispose(bool), which sets the
 * disposed flag that VerifyNotDisposed checks before use.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace AzMan
{
    public abstract class AzAuthorizationStoreObjectBase : NotifyPropertyChangedBase, IDisposable
    {
        public abstract string Name
        {
            get;
            set;
        }

        public abstract string Description
        {
            get;
            set;
        }

        #region Constructors

        protected AzAuthorizationStoreObjectBase()
        {
        }

        ~AzAuthorizationStoreObjectBase()
        {
            Dispose(false);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// A null or empty value throws ArgumentException; otherwise a value longer than maxLength
        /// throws ArgumentOutOfRangeException, so with maxLength 64 a 64-character value passes and
        /// 65 throws.
        /// </summary>
        protected void Validate(string paramValue, string paramName, string propertyName, int maxLength)
        {
            if (string.IsNullOrEmpty(paramValue))
            {
                throw new ArgumentException(string.Format("{0} cannot be null or empty", propertyName), paramName);
            }

            if (paramValue.Length > maxLength)
            {
                throw new ArgumentOutOfRangeException(propertyName, string.Format(
                                                          "Length of {0} cannot exceed {1} characters", propertyName,
                                                          maxLength));
            }
        }

        #endregion

        #region Dispose

        bool isDisposed;

        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer is skipped, since it would only repeat
            // Dispose(false).
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            isDisposed = true;
        }

        protected bool IsDisposed
        {
            get { return isDisposed; }
        }

        protected void VerifyNotDisposed()
        {
            if (isDisposed)
            {
                // Name is abstract, so the derived getter runs here even after disposal.
                throw new ObjectDisposedException(Name, "Object already disposed");
            }
        }

        #endregion
    }
}
