/*
 * Tracks outstanding service calls and whether the UI should show a waiting state. Callers pass
 * any object to Begin when a call starts and the same object to End when it finishes. The object
 * goes into a call list, and also into a wait list unless showWaitMessage is false. Each change to
 * the wait list queues work on the UI dispatcher, which sets IsBusy and raises BusyStatusChange
 * only when the flag actually flips. One shared instance is reached through Instance, and
 * ServiceWaitingBinding exposes it as an instance property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace SolreDor.Silverlight.Commons.Controllers
{
    public class ServiceWaitingController : INotifyPropertyChanged 
    {
        #region Data Binding Members
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private DateTime _busyStart;
        public DateTime BusyStart {
            get { return _busyStart; }
            protected set
            {
                _busyStart = value;
                OnPropertyChanged("BusyStart");
                // BusyHowLong is computed from BusyStart, so bindings to it are refreshed here
                // too.
                OnPropertyChanged("BusyHowLong");
            }
        }

        private DateTime _busyEnd;
        public DateTime BusyEnd
        {
            get { return _busyEnd; }
            protected set
            {
                _busyEnd = value;
                OnPropertyChanged("BusyEnd");
                OnPropertyChanged("BusyHowLong");
            }
        }

        public TimeSpan BusyHowLong
        {
            // Measured against the current clock rather than BusyEnd, so the value keeps growing
            // after a wait ends. A binding only sees a new value when BusyStart or BusyEnd is set.
            get { return DateTime.Now - BusyStart; }
        }
        #endregion

        #region Data Binding Events
        public event EventHandler BusyStatusChange;
        public void OnBusyStatusChange()
        {
            if (BusyStatusChange != null)
            {
                lock (_lock)
                {
                    // The sender is the boxed IsBusy value rather than this controller, so
                    // handlers read the new state from sender; the event args are always null.
                    BusyStatusChange(IsBusy, null);
                }
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Singleton Code
        private static ServiceWaitingController _instance;
        /// <summary>
        /// Created lazily on the first read of Instance.
        /// </summary>
        public static ServiceWaitingController Instance { get {
            if (_instance == null)
            {
                _instance = new ServiceWaitingController();
            }
            return _instance;
        } }

        private ServiceWaitingController()
        {
            _lock = new object();
            this.IsBusy = false;
            _serviceCallStack = new ObservableCollection<object>();
            _serviceWaitStack = new ObservableCollection<object>();
            // Only the wait list is observed, so calls begun with showWaitMessage false never
            // change IsBusy.
            _serviceWaitStack.CollectionChanged += new NotifyCollectionChangedEventHandler(ServiceWaitStack_CollectionChanged);
        }
        #endregion

        #region Private Properties
        private object _lock;
        private ObservableCollection<object> _serviceCallStack;
        private ObservableCollection<object> _serviceWaitStack;
        #endregion

        #region Public Methods
        public void Begin(object o, bool showWaitMessage = true)
        {
            if (o != null)
            {
                // The time is stamped whenever no waiting call is pending, whether or not this
                // call joins the wait list. For example, Begin(a) and then Begin(b) stamp only at
                // a.
                if (_serviceWaitStack.Count == 0) BusyStart = DateTime.Now;
                lock (_lock)
                {
                    // The call list holds each object once, but the wait list does not. Beginning
                    // the same object twice with the message adds it twice, and a single End then
                    // leaves one copy, so the controller stays busy.
                    if (!_serviceCallStack.Contains(o))
                        _serviceCallStack.Add(o);
                    if (showWaitMessage)
                        _serviceWaitStack.Add(o);
                }
            }
        }

        public void End(object o)
        {
            if (o != null)
            {
                lock (_lock)
                {
                    // Each End removes at most one occurrence from each list. A null object or an
                    // object that was never begun leaves both lists unchanged.
                    if (_serviceCallStack.Contains(o))
                        _serviceCallStack.Remove(o);
                    if (_serviceWaitStack.Contains(o))
                        _serviceWaitStack.Remove(o);
                }
            }
            // This check runs outside the lock and also for a null object, so End(null) with no
            // waits pending still restamps BusyEnd.
            if (_serviceWaitStack.Count == 0) BusyEnd = DateTime.Now;
        }
        #endregion

        #region Private Methods
        void ServiceWaitStack_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each add or remove queues its own dispatcher update, and the count is read when the
            // change happens.
            if (_serviceWaitStack.Count > 0)
            {
                // IsBusy is set on the UI dispatcher so bound controls receive the change on their
                // own thread; the flip is judged and announced there too, against the IsBusy that
                // the updates queued before it have set.
                Deployment.Current.Dispatcher.BeginInvoke(() => 
                {
                    var statusChange = !this.IsBusy;    // From not busy to busy
                    this.IsBusy = true;
                    if (statusChange) OnBusyStatusChange();
                });
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    var statusChange = this.IsBusy;     // From busy to not busy
                    this.IsBusy = false;
                    if (statusChange) OnBusyStatusChange();
                });
            }
        }
        #endregion
    }

    /// <summary>
    /// Every instance reads through to the one shared controller.
    /// </summary>
    public class ServiceWaitingBinding
    {
        public ServiceWaitingController Instance
        {
            get { return ServiceWaitingController.Instance; }
        }
    }
}
