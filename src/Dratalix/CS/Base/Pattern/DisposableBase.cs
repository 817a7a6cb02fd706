using System;

namespace Dratalix.CS.Base.Pattern
{
    /// <summary>
    /// Base class for the dispose pattern. Derived classes override <see cref="Dispose(bool)"/>,
    /// return early when <see cref="Disposed"/> is set and call <c>base.Dispose</c> last.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        #region Properties

        /// <summary>
        /// <c>true</c> once <see cref="Dispose(bool)"/> of this base class has run.
        /// </summary>
        public bool Disposed { get; private set; }

        #endregion

        #region Constructor - Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableBase"/> class.
        /// </summary>
        protected DisposableBase()
        {
            Disposed = false;
        }

        /// <summary>
        /// Releases only the unmanaged resources when the object was not disposed.
        /// </summary>
        ~DisposableBase()
        {
            Dispose(false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases all resources; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources of this instance and marks it as disposed.
        /// </summary>
        /// <param name="_fDisposing"><c>true</c> to release managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool _fDisposing)
        {
            Disposed = true;
        }

        #endregion
    }
}
