// Stand-in for the Windows Phone 7.1 push notification service (Microsoft.Phone.Notification).
// Open gives a channel URI made from the channel's name; the host delivers notifications (`push`).
// Written from this code base's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;

namespace Microsoft.Phone.Notification
{
    public enum ChannelErrorType { Unknown, ChannelOpenFailed, MessageBadContent, NotificationRateTooHigh, PayloadFormatError, PowerLevelChanged }

    public class NotificationChannelUriEventArgs : EventArgs
    {
        internal NotificationChannelUriEventArgs(Uri uri) { ChannelUri = uri; }
        public Uri ChannelUri { get; private set; }
    }

    public class NotificationChannelErrorEventArgs : EventArgs
    {
        public ChannelErrorType ErrorType { get; internal set; }
        public string Message { get; internal set; }
        public int ErrorCode { get; internal set; }
    }

    public class HttpNotification
    {
        public Stream Body { get; internal set; }
        public IDictionary<string, string> Headers { get; internal set; }
    }

    public class HttpNotificationEventArgs : EventArgs
    {
        internal HttpNotificationEventArgs(HttpNotification n) { Notification = n; }
        public HttpNotification Notification { get; private set; }
    }

    public class NotificationEventArgs : EventArgs
    {
        internal NotificationEventArgs(IDictionary<string, string> collection) { Collection = collection; }
        public IDictionary<string, string> Collection { get; private set; }
    }

    public class HttpNotificationChannel : IDisposable
    {
        static readonly Dictionary<string, HttpNotificationChannel> open = new Dictionary<string, HttpNotificationChannel>();

        public HttpNotificationChannel(string channelName) : this(channelName, null) { }
        public HttpNotificationChannel(string channelName, string serviceName) { ChannelName = channelName; ServiceName = serviceName; }

        public string ChannelName { get; private set; }
        public string ServiceName { get; private set; }
        public Uri ChannelUri { get; private set; }
        public bool IsShellToastBound { get; private set; }
        public bool IsShellTileBound { get; private set; }

        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        public event EventHandler<HttpNotificationEventArgs> HttpNotificationReceived;
        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;
        public event EventHandler<NotificationEventArgs> ShellToastNotificationReceived;

        /// <summary>The open channel of that name, or null.</summary>
        public static HttpNotificationChannel Find(string channelName)
        {
            HttpNotificationChannel c;
            lock (open) return open.TryGetValue(channelName, out c) ? c : null;
        }

        public void Open()
        {
            lock (open)
            {
                if (open.ContainsKey(ChannelName)) throw new InvalidOperationException("The channel " + ChannelName + " is already open");
                open[ChannelName] = this;
            }
            ChannelUri = new Uri("http://localhost/push/" + Uri.EscapeDataString(ChannelName));
            StandIn.Report("push channel " + ChannelName + " opened: " + ChannelUri);
            var uri = ChannelUri;
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => { if (ChannelUriUpdated != null) ChannelUriUpdated(this, new NotificationChannelUriEventArgs(uri)); });
        }

        public void BindToShellToast() { IsShellToastBound = true; }
        public void UnbindToShellToast() { IsShellToastBound = false; }
        public void BindToShellTile() { IsShellTileBound = true; }
        /// <summary>
        /// The list of base URIs is ignored. The platform keeps it as the domains from which remote
        /// tile images may be downloaded.
        /// </summary>
        public void BindToShellTile(Collection<Uri> baseUri) { IsShellTileBound = true; }
        public void UnbindToShellTile() { IsShellTileBound = false; }

        public void Close()
        {
            lock (open) open.Remove(ChannelName);
        }

        public void Dispose() { }

        /// <summary>Delivers a raw notification, and a toast where the channel is bound to toasts (the host's `push`).</summary>
        public static bool Deliver(string channelName, string text)
        {
            var c = Find(channelName);
            if (c == null) return false;
            var h = c.HttpNotificationReceived;
            if (h != null) h(c, new HttpNotificationEventArgs(new HttpNotification { Body = new MemoryStream(Encoding.UTF8.GetBytes(text)), Headers = new Dictionary<string, string>() }));
            var t = c.ShellToastNotificationReceived;
            if (c.IsShellToastBound && t != null) t(c, new NotificationEventArgs(new Dictionary<string, string> { { "wp:Text1", text } }));
            return true;
        }
    }
}
