using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.ServiceModel;
using Pronounce;

sealed partial class PronounceService
{
    /// <summary>
    /// The service objects, one a client session.
    /// </summary>
    internal static readonly List<PronounceService> clientServiceDelegates = new List<PronounceService>();

    /// <summary>
    /// The callback channels of the subscribed clients.
    /// </summary>
    internal static readonly List<IPronounceCallback> clientCallbacks = new List<IPronounceCallback>();

    /// <summary>
    /// Hooks for a host that has a use for them: run when a subscribed client leaves, and before
    /// each event sent. This host sets none.
    /// </summary>
    internal Action clearPresentationFlag;

    internal Action beforeEventNotify;

    private void SubscribeWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        clientCallbacks.Add(new SessionCallback((IPronounceCallback)e.Argument));
    }

    /// <summary>
    /// Starts the activation program that the settings name, with the request as its arguments, and
    /// hands each line that it writes to the subscribers. A program that cannot start throws.
    /// </summary>
    private int ManageExternalProgramsAlwaysReturning0(string request)
    {
        Process program = new Process
        {
            StartInfo = new ProcessStartInfo(ConfigurationManager.AppSettings["ActivationProgramPath"], request)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            }
        };
        program.OutputDataReceived += (sender, e) =>
        {
            if (e.Data != null)
            {
                this.NotifySubscribers(e.Data);
            }
        };
        program.Start();
        program.BeginOutputReadLine();
        return 0;
    }

    /// <summary>
    /// A subscribed client's callback channel as this service compares and calls it under Mono,
    /// where GetCallbackChannel gives a new object at each call and an aborted channel throws
    /// ObjectDisposedException: the callback equals any channel of the same session, and an aborted
    /// channel is reported as CommunicationObjectAbortedException, as on .NET.
    /// </summary>
    private sealed class SessionCallback : IPronounceCallback
    {
        private readonly IPronounceCallback callback;

        internal SessionCallback(IPronounceCallback callback)
        {
            this.callback = callback;
        }

        public void OnEvent(string resource)
        {
            try
            {
                this.callback.OnEvent(resource);
            }
            catch (ObjectDisposedException ex)
            {
                throw new CommunicationObjectAbortedException(ex.Message, ex);
            }
        }

        public override bool Equals(object obj)
        {
            IContextChannel channel = (obj is SessionCallback ? ((SessionCallback)obj).callback : obj) as IContextChannel;
            return channel != null && channel.SessionId == ((IContextChannel)this.callback).SessionId;
        }

        public override int GetHashCode()
        {
            return ((IContextChannel)this.callback).SessionId.GetHashCode();
        }
    }
}
