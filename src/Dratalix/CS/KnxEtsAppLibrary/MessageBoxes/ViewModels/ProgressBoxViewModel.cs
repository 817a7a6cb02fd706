using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Dratalix.CS.Base.Pattern;
using Dratalix.CS.KnxEtsAppLibrary;
using Dratalix.CS.KnxEtsAppLibrary.Framework;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes;


namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.ViewModels
{
    /// <summary>
    /// ViewModel of the "ProgressBox" model and the "ProgressBox" view.
    /// </summary>
    public class ProgressBoxViewModel : DisposableBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Event handler for open the "ProgressBox" view.
        /// </summary>
        public event EventHandler<MessageBoxEventArgs> ShowProgressBoxEventHandler;

        /// <summary>
        /// EventHandle for close the "ProgreesBox" view.
        /// </summary>
        public event EventHandler<EventArgs> CloseProgressBoxEventHandler;

        /// <summary>
        /// Event argument of a property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Internal members

        /// <summary>
        /// Image that should show in the progress box.
        /// </summary>
        private ImageSource m_imgImage;

        /// <summary>
        /// Message text that should show in the progress box.
        /// </summary>
        private string m_sMessage;

        /// <summary>
        ///	Title that should show on the progress box.
        /// </summary>
        private string m_sTitle;

        /// <summary>
        /// Extended text of the "Title" property.
        /// </summary>
        private string m_sTitleExt;

        /// <summary>
        /// Text of the "Cancel" button.
        /// </summary>
        private string m_sTextBtnCancel;

        /// <summary>
        /// Determines whether the "Cancel" button is visible.
        /// </summary>
        private bool m_fBtnCancelVisibility;

        /// <summary>
        /// Determines whether the "Cancel" button is default.
        /// </summary>
        private bool m_fIsBtnCancelDefault;

        /// <summary>
        /// Determines whether an operation can cancel.
        /// </summary>
        private volatile bool m_fCanBeCanceled;

        /// <summary>
        /// Current progress context.
        /// </summary>
        private ProgressContext m_currentProgressContext;

        /// <summary>
        /// Determines whether this progress box is busy.
        /// </summary>
        private volatile bool m_fIsBusy;

        /// <summary>
        /// Backgroundworker.
        /// </summary>
        private BackgroundWorker m_worker;

        /// <summary>
        /// Determinates if the progress bar should be indeterminate.
        /// </summary>
        private bool m_fIsIndeterminate;

        /// <summary>
        ///	Determines which buttons should show on the progress box.
        /// </summary>
        private ProgressBoxButton m_eProgressBoxButton;

        /// <summary>
        ///	Position of the message-box.
        /// </summary>
        private MessageBoxPosition m_ePosition;

        /// <summary>
        ///	Owner of the message box.
        /// </summary>
        private Window m_wndOwner;

        #endregion Internal members


        #region Constants

        /// <summary>
        /// Title of the "Cancel" button.
        /// </summary>
        private readonly string sDEFAULT_TEXT_BTN_CANCEL = "_Cancel";

        #endregion Constants


        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProgressBoxViewModel()
        {
            // Init
            m_sTitle = string.Empty;
            m_sTitleExt = string.Empty;
            m_sTextBtnCancel = sDEFAULT_TEXT_BTN_CANCEL;
            m_fBtnCancelVisibility = false;
            m_fIsBtnCancelDefault = true;
            m_fCanBeCanceled = false;
            m_currentProgressContext = null;
            m_fIsBusy = false;
            m_worker = null;
            m_fIsIndeterminate = true;
            // The field is set directly, so the property setter's side effects do not run here:
            // the Cancel button stays hidden and CanBeCanceled stays false until ProgressBoxButton
            // is assigned through the property.
            m_eProgressBoxButton = ProgressBoxButton.Cancel;
            m_ePosition = MessageBoxPosition.CenterScreen;
            m_wndOwner = null;

            // Command for the "Cancel" button
            CommandBtnCancel = new RelayCommand(
                  exec => OnBtnCancel_Clicked(),
                  can => (this.CanBeCanceled)
            );

            // Result of the message-box
            Result = null;
        }

        #endregion Constructor



        #region Properties

        /// <summary>
        /// Position of the message box.
        /// </summary>
        public MessageBoxPosition Position
        {
            get
            {
                return m_ePosition;
            }
            set
            {
                // Like most setters here, this one raises PropertyChanged only when the value
                // actually changes. TextBtnCancel and IsIndeterminate raise it on every
                // assignment.
                if (m_ePosition != value)
                {
                    m_ePosition = value;
                    OnPropertyChanged("Position");
                }
            }
        }


        /// <summary>
        /// Owner of the message-box.
        /// </summary>
        public Window Owner
        {
            get
            {
                return m_wndOwner;
            }
            set
            {
                if (m_wndOwner != value)
                {
                    m_wndOwner = value;
                    OnPropertyChanged("Owner");
                }
            }
        }


        /// <summary>
        /// Image of the progress box.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return m_imgImage;
            }
            set
            {
                if (m_imgImage != value)
                {
                    m_imgImage = value;
                    OnPropertyChanged("Image");
                }
            }
        }


        /// <summary>
        /// Message to be shown.
        /// </summary>
        public string Message
        {
            get
            {
                return m_sMessage;
            }
            set
            {
                if (m_sMessage != value)
                {
                    m_sMessage = value;
                    OnPropertyChanged("Message");
                }
            }
        }


        /// <summary>
        /// Title to be shown.
        /// </summary>
        public string Title
        {
            get
            {
                return m_sTitle;
            }
            set
            {
                if (m_sTitle != value)
                {
                    m_sTitle = value;
                    OnPropertyChanged("Title");
                }
            }
        }


        /// <summary>
        /// Extended text of the property "Title".
        /// </summary>
        public string TitleExt
        {
            get
            {
                return m_sTitleExt;
            }
            set
            {
                if (m_sTitleExt != value)
                {
                    m_sTitleExt = value;
                    OnPropertyChanged("TitleExt");
                }
            }
        }


        /// <summary>
        /// Title of the "Cancel" button.
        /// </summary>
        public string TextBtnCancel
        {
            get
            {
                return m_sTextBtnCancel;
            }
            set
            {
                m_sTextBtnCancel = value;
                OnPropertyChanged("TextBtnCancel");
            }
        }


        /// <summary>
        /// Should the progress bar be indeterminate.
        /// </summary>
        public bool IsIndeterminate
        {
            get
            {
                return m_fIsIndeterminate;
            }
            set
            {
                m_fIsIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }


        /// <summary>
        /// Which buttons to be shown.
        /// </summary>
        public ProgressBoxButton ProgressBoxButton
        {
            get
            {
                return m_eProgressBoxButton;
            }
            set
            {
                // This setter is the only place that changes the visibility, default and cancel
                // flags together. Cancel turns all three on, and None or any other value turns all
                // three off.
                m_eProgressBoxButton = value;

                switch (value)
                {
                    case ProgressBoxButton.Cancel:
                        this.BtnCancelVisibility = true;
                        this.IsBtnCancelDefault = true;
                        this.CanBeCanceled = true;
                        break;
                    case ProgressBoxButton.None:
                    default:
                        this.BtnCancelVisibility = false;
                        this.IsBtnCancelDefault = false;
                        this.CanBeCanceled = false;
                        break;
                }
            }
        }


        /// <summary>
        /// Determines whether the "Cancel" button is visible.
        /// </summary>
        public bool BtnCancelVisibility
        {
            get
            {
                return m_fBtnCancelVisibility;
            }
            set
            {
                m_fBtnCancelVisibility = value;
                OnPropertyChanged("BtnCancelVisibility");
            }
        }


        /// <summary>
        /// Determines whether the "Cancel" button is default.
        /// </summary>
        public bool IsBtnCancelDefault
        {
            get
            {
                return m_fIsBtnCancelDefault;
            }
            set
            {
                m_fIsBtnCancelDefault = value;
                OnPropertyChanged("IsBtnCancelDefault");
            }
        }


        /// <summary>
        /// Command for the "Cancel" button.
        /// </summary>
        public ICommand CommandBtnCancel
        {
            get;
            private set;
        }


        /// <summary>
        /// Determines whether an operation can cancel.
        /// </summary>
        public bool CanBeCanceled
        {
            get
            {
                return m_fCanBeCanceled;
            }
            // Only the ProgressBoxButton setter goes through here. Cancel() writes the field
            // directly, so that change raises no PropertyChanged.
            private set
            {
                m_fCanBeCanceled = value;
                OnPropertyChanged("CanBeCanceled");
            }
        }


        /// <summary>
        /// Gets a result instance.
        /// </summary>
        public ProgressBoxResult Result
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the user defined context object. Usable for reporting progress information.
        /// </summary>
        public ProgressContext ProgressContext
        {
            // This is non-null only while DoWork is running. It is assigned on the worker thread
            // and cleared in DoWork's finally block, so it is null before the worker starts and
            // after it ends.
            get
            {
                return m_currentProgressContext;
            }
        }


        /// <summary>
        /// Gets value which indicates whether the current instance is busy.
        /// </summary>
        public bool IsBusy
        {
            // This is true from the start of Execute until the RunWorkerCompleted handler runs.
            get
            {
                return m_fIsBusy;
            }
        }

        #endregion Properties


        #region Protected methods

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="_fDisposing">Flag to indentifiy if the method is called during calling dispose.</param>
        protected override void Dispose(bool _fDisposing)
        {
            // A repeated Dispose does nothing. The worker is released only on an explicit Dispose,
            // not from a finalizer.
            if (this.Disposed)
            {
                return;
            }

            if (_fDisposing)
            {
                if (m_worker != null)
                {
                    m_worker.Dispose();
                    m_worker = null;
                }
            }

            base.Dispose(_fDisposing);
        }


        /// <summary>
        /// Call an event when a property value is changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that an unsubscribe between the null test and
            // the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion Protected methods


        #region Private methods

        /// <summary>
        /// Operation when the button "Cancel" is clicked.
        /// </summary>
        private void OnBtnCancel_Clicked()
        {
            // Cancel operation
            this.Cancel();
        }


        /// <summary>
        /// Called when the message-box (window) is closing.
        /// </summary>
        private void OnCustomWindowClosing()
        {
            // Cancel operation
            this.Cancel();
        }


        /// <summary>
        /// Cancels the current operation.
        /// </summary>
        private void Cancel()
        {
            // This does nothing when no operation is running. The flag is cleared first, so the
            // command's CanExecute turns false and a second click cannot send another cancel
            // request.
            if (m_currentProgressContext != null)
            {
                m_fCanBeCanceled = false;
                m_currentProgressContext.CancelAsync();
            }
        }


        /// <summary>
        /// Closes the progress-box.
        /// </summary>
        private void Close()
        {
            // Closing the window is left to whoever subscribes to this event.
            if (null != CloseProgressBoxEventHandler)
            {
                CloseProgressBoxEventHandler(this, new EventArgs());
            }
        }


        /// <summary>
        /// Sets the default button.
        /// </summary>
        /// <param name="defaultButton">Default-button.</param>
        public void SetDefaultButton(ProgressBoxButton defaultButton)
        {
            // Only the default flag changes; the visibility of the Cancel button and whether
            // cancelling is allowed stay as they are.
            switch (defaultButton)
            {
                case ProgressBoxButton.Cancel:
                    this.IsBtnCancelDefault = true;
                    break;
                case ProgressBoxButton.None:
                default:
                    this.IsBtnCancelDefault = false;
                    break;
            }
        }


        /// <summary>
        /// Create the event-arguments of the event call to open
        /// a progress-box.
        /// </summary>
        /// <returns>Event-arguments.</returns>
        private MessageBoxEventArgs CreateEventArgs()
        {
            // The values are copied at the moment Show is called, so later changes to Title,
            // Position, Owner or CanBeCanceled do not reach these arguments. Closing the window is
            // routed to Cancel().
            return new MessageBoxEventArgs()
            {
                Title = this.m_sTitle,
                Position = this.m_ePosition,
                Owner = this.m_wndOwner,
                OperationOnClosing = new Action(this.OnCustomWindowClosing),
                CanBeCanceled = this.m_fCanBeCanceled
            };
        }

        #endregion Private methods


        #region Public methods

        /// <summary>
        /// Shows the message-box with the content.
        /// </summary>
        /// <returns>
        /// Result of the message-box.
        /// </returns>
        public ProgressBoxResult Show()
        {
            // Result is assigned only in the RunWorkerCompleted handler. This returns null unless
            // that handler has already run, for example while a modal window opened by the
            // subscriber kept the message loop going.
            if (null != ShowProgressBoxEventHandler)
            {
                ShowProgressBoxEventHandler(this, CreateEventArgs());
            }

            return this.Result;
        }


        /// <summary>
        /// Shows the progress-box with the content.
        /// </summary>
        /// <param name="_sMessage">Message to be shown.</param>
        /// <param name="_sTitle">Title to be shown.</param>
        /// <param name="_sTitleExt">Extended text of the property "Title".</param>
        /// <param name="_eImage">Image to be shown.</param>
        /// <param name="_operation">Action/work which to perform. Type of <see cref="System.Action"/>.</param>
        /// <returns>
        /// Result of the message-box.
        /// </returns>
        public ProgressBoxResult Show(string _sMessage, string _sTitle, string _sTitleExt, MessageBoxImage _eImage, object _operation)
        {
            // The enum is mapped to an image, and the work is delegated to the ImageSource
            // overload.
            ImageSource imgSrc = MessageBoxImages.GetImage(_eImage);
            return Show(_sMessage, _sTitle, _sTitleExt, imgSrc, _operation);
        }


        /// <summary>
        /// Shows the progress-box with the content.
        /// </summary>
        /// <param name="_sMessage">Message to be shown.</param>
        /// <param name="_sTitle">Title to be shown.</param>
        /// <param name="_sTitleExt">Extended text of the property "Title".</param>
        /// <param name="_image">Image to be shown.</param>
        /// <param name="_operation">Action/work which to perform. Type of <see cref="System.Action"/>.</param>
        /// <returns>
        /// Result of the message-box.
        /// </returns>
        public ProgressBoxResult Show(string _sMessage, string _sTitle, string _sTitleExt, ImageSource _image, object _operation)
        {
            // Save parameter to internal
            this.Message = _sMessage;
            // These are assigned before Execute so that the view shows them as soon as it is
            // opened.
            this.Title = _sTitle;
            this.TitleExt = _sTitleExt;
            this.Image = _image;

            return Execute(_operation);
        }


        /// <summary>
        /// Method for executing an action/function.
        /// </summary>
        /// <param name="_operation">Action/work which to perform. Type of <see cref="System.Action"/>.</param>
        /// <returns>ProgressBoxResult</returns>
        private ProgressBoxResult Execute(object _operation)
        {
            // Only null is rejected here. An operation of the wrong type is detected later, inside
            // DoWork.
            if (_operation == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_operation"));
            }

            // Result is reset so that a result from a previous run is not returned for this one.
            this.Result = null;

            m_fIsBusy = true;

            m_worker = new BackgroundWorker();
            // WorkerReportsProgress is needed for progress reports to raise ProgressChanged.
            // WorkerSupportsCancellation is needed for cancel requests to set CancellationPending.
            m_worker.WorkerReportsProgress = true;
            m_worker.WorkerSupportsCancellation = true;
            m_worker.DoWork += (sender, e) =>
            {
                try
                {
                    BackgroundWorker worker = sender as BackgroundWorker;

                    // The context is created on the worker thread with the worker and its
                    // arguments. The running operation reaches it through the ProgressContext
                    // property to report messages and check for cancellation.
                    m_currentProgressContext = new ProgressContext(worker, e);

                    // An Action produces no result. A Func<object> result is stored in e.Result.
                    // Because of covariance, a Func<string> also matches, but a Func<int> does
                    // not.
                    if (_operation is Action)
                    {
                        ((Action)_operation).Invoke();
                    }
                    else if (_operation is Func<object>)
                    {
                        e.Result = ((Func<object>)_operation).Invoke();

                        // Cancellation is checked only after the function has returned. Setting
                        // e.Cancel makes the completed arguments report Cancelled.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        // Any other delegate type, such as Func<int>, ends here. The exception
                        // reaches RunWorkerCompleted through e.Error.
                        throw new InvalidOperationException("Operation type is not suported");
                    }
                }
                catch (Exception)
                {
                    // Rethrowing keeps the stack trace. BackgroundWorker catches the exception and
                    // passes it on as e.Error.
                    throw;
                }
                finally
                {
                    // The context is cleared in finally so that it is null after every run,
                    // whether the operation succeeded, failed or was cancelled.
                    m_currentProgressContext = null;
                }
            };
            m_worker.RunWorkerCompleted += (sender, e) =>
            {
                // The result is built before IsBusy is cleared and before Close is called, so
                // subscribers reacting to the close already see it.
                this.Result = new ProgressBoxResult(e);

                m_fIsBusy = false;

                // Close ProgressBox window
                Close();
            };
            m_worker.ProgressChanged += (sender, e) =>
            {
                // Only a string in UserState becomes the message; null or any other type clears
                // the message to empty. The percentage value is not used.
                this.Message = e.UserState as string ?? string.Empty;
            };
            // The worker starts before Show, so the work is already running while the dialog
            // opens.
            m_worker.RunWorkerAsync();

            return Show();
        }

        #endregion Public methods


    }
}
