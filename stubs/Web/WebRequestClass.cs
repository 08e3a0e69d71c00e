// Replacement for the maker's library MelriNo.Web: HTTP requests (a synchronous GET and an asynchronous file download).
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Io;

namespace MelriNo.Web
{
    /// <summary>
    /// Fetches documents and downloads files over HTTP; the outcome of the last operation stays readable.
    /// </summary>
    public class WebRequestClass
    {
        private WebClient client;
        private SynchronizationContext context;
        private string target;

        /// <summary>Raised on the caller's UI thread when an asynchronous download ends (done, failed or canceled).</summary>
        public event EventHandler DownloadFinished;

        /// <summary>Raised on the caller's UI thread while an asynchronous download progresses.</summary>
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>The body of the last DoRequest, readable from position 0 (null after a failure).</summary>
        public Stream ResponseStream { get; private set; }

        /// <summary>True if the last operation failed.</summary>
        public bool HasError { get; private set; }

        /// <summary>The reason of the last failure ("" when none).</summary>
        public string ErrorMessage { get; private set; } = "";

        /// <summary>True if the last download ended because of CancelRequest.</summary>
        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Fetches the whole document at the url synchronously into ResponseStream; false on failure (see ErrorMessage).
        /// </summary>
        public bool DoRequest(string url)
        {
            this.Reset();
            this.ResponseStream = null;
            try
            {
                using (WebClient request = new WebClient { Proxy = null })
                {
                    this.ResponseStream = new MemoryStream(request.DownloadData(url), false);
                }
            }
            catch (Exception exception) when (exception is WebException || exception is ArgumentException || exception is NotSupportedException)
            {
                this.Fail(exception);
            }
            return !this.HasError;
        }

        /// <summary>
        /// Starts downloading the url into the target file and returns at once; progress and the end are reported
        /// by DownloadProgressChanged and DownloadFinished. False if it cannot start: another download runs, the url
        /// is invalid, or the file exists and overwrite is false.
        /// </summary>
        public bool DownloadFile(string url, PathClass target, bool overwrite)
        {
            if ((this.client != null) || PathClass.IsNullOrEmpty(target))
            {
                return false;
            }
            this.Reset();
            this.target = target.LocalPath;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (!overwrite && File.Exists(this.target)))
            {
                return false;
            }
            this.context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            this.client = new WebClient { Proxy = null };
            this.client.DownloadProgressChanged += (sender, e) => this.context.Post(state => this.DownloadProgressChanged?.Invoke(this, e), null);
            this.client.DownloadFileCompleted += (sender, e) => this.context.Post(state => this.Finish(e), null);
            try
            {
                this.client.DownloadFileAsync(uri, this.target);
            }
            catch (Exception exception) when (exception is WebException || exception is ArgumentException || exception is NotSupportedException)
            {
                this.client.Dispose();
                this.client = null;
                return false;
            }
            return true;
        }

        /// <summary>Aborts a running download (DownloadFinished follows with IsCanceled); nothing happens when idle.</summary>
        public void CancelRequest()
        {
            if (this.client != null)
            {
                this.client.CancelAsync();
            }
        }

        private void Finish(AsyncCompletedEventArgs e)
        {
            this.client.Dispose();
            this.client = null;
            if (e.Cancelled)
            {
                this.IsCanceled = true;
            }
            else if (e.Error != null)
            {
                this.Fail(e.Error);
            }
            if (this.IsCanceled || this.HasError)
            {
                try
                {
                    File.Delete(this.target);
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    this.ErrorMessage += " " + exception.Message;
                }
            }
            this.DownloadFinished?.Invoke(this, EventArgs.Empty);
        }

        private void Reset()
        {
            this.HasError = false;
            this.IsCanceled = false;
            this.ErrorMessage = "";
        }

        private void Fail(Exception exception)
        {
            this.HasError = true;
            this.ErrorMessage = exception.InnerException != null ? exception.Message + " " + exception.InnerException.Message : exception.Message;
        }
    }
}
