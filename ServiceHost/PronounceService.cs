using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel;
using Pronounce;

/// <summary>
/// This is a partial class implementation of the Pronounce Service.
/// </summary>
[ServiceBehavior(UseSynchronizationContext=true)]
sealed partial class PronounceService : IPronounceSvc, IDisposable
{
    public PronounceService() : base()
    {
        System.Diagnostics.Trace.WriteLine("Constructor service");
        clientServiceDelegates.Add(this);
    }

    ~PronounceService()
    {
        System.Diagnostics.Trace.WriteLine("Destructor service");
        clientServiceDelegates.Remove(this);
    }

    /// <summary>
    /// WCF disposes the instance when its session ends; the list holds the instance, so the
    /// finalizer alone never runs.
    /// </summary>
    public void Dispose()
    {
        clientServiceDelegates.Remove(this);
    }

    /// <summary>
    /// Client subscribes to the thing.  The callback channel is handed
    /// to a background worker so the call returns right away.
    /// </summary>
    public void SubscribeToEvents()
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();
        IPronounceCallback callback = OperationContext.Current.GetCallbackChannel<IPronounceCallback>();
        System.Diagnostics.Trace.WriteLine(" client subscribes "+callback.ToString());
        var backgroundWorker1 = new BackgroundWorker();
        backgroundWorker1.DoWork += new DoWorkEventHandler(SubscribeWorker_DoWork);
        // The callback is added by the worker, not here, so a notification sent right after this
        // returns may miss the new client.
        backgroundWorker1.RunWorkerAsync(callback);
        // This covers only starting the worker, not the subscription itself.
        System.Console.WriteLine("Time(1) was " + sw.ElapsedMilliseconds.ToString());
        sw.Stop();
    }

    /// <summary>
    /// Client unsubscribes.  The client is removed from the list of
    /// interested clients; when none are left the local license
    /// command is processed.
    /// </summary>
    public void UnsubscribeToEvents()
    {
        IPronounceCallback callback = OperationContext.Current.GetCallbackChannel<IPronounceCallback>();
        System.Diagnostics.Trace.WriteLine("*** client to UNsubscribes " + callback);
        if (clientCallbacks.Contains(callback))
        {
            clientCallbacks.Remove(callback);
            // The presentation flag is cleared only when a known client really left.
            foreach(PronounceService o in clientServiceDelegates)
            {
                if(o.clearPresentationFlag!=null)
                    o.clearPresentationFlag();
            }
        }

        // This runs whether or not the caller was subscribed, so a repeated unsubscribe with an
        // empty list reruns the local licence command.
        if (clientCallbacks.Count == 0)
        {
            ManageExternalProgramsAlwaysReturning0(CommandTextMapper.GetText(Command.locallicense));
        }
    }

    /// <summary>
    /// Service side code.  
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public string ProcessRequest(string request)
    {
        Trace.WriteLine("Process->" + request);
        try
        {
            ManageExternalProgramsAlwaysReturning0(request);
        }
        catch (System.Exception e)
        {
            // Failures reach the client as message text; an empty string means success.
            return e.Message;
        }
        return string.Empty;
    }

    /// <summary>
    /// Sends an event to every subscribed client.
    /// </summary>
    public void NotifySubscribers(string resource)
    {
        System.Diagnostics.Trace.WriteLine("@@INCOMING DATA " + resource + " to " + clientCallbacks.Count.ToString() + " clients");
        // Nothing to send; the hooks below are not run when no client is subscribed.
        if (clientCallbacks.Count == 0 )
        {
            return;
        }
        
        // iterate over a copy, since failing clients are removed from the list.
        foreach (var cb in clientCallbacks.ToList())
        {
            try
            {
                // The hooks run once per client, before each OnEvent, so with three clients each
                // beforeEventNotify fires three times per resource.
                foreach (PronounceService o in clientServiceDelegates)
                {
                    if (o.beforeEventNotify != null)
                        o.beforeEventNotify();
                }
                cb.OnEvent(resource);
            }
            catch (System.Exception ex)
            {
                // probably a connection event, so remove the client from session list if required, continue reporting
                // events to other clients.
                Trace.WriteLine(ex.Message);
                // Only these three exact types remove the client, because GetType is compared
                // rather than using "is"; subclasses of CommunicationException and all other
                // failures keep the client in the list.
                if (ex.GetType() == typeof(CommunicationException)
                    || ex.GetType() == typeof(CommunicationObjectAbortedException)
                    || ex.GetType() == typeof(CommunicationObjectFaultedException))
                {
                    clientCallbacks.Remove(cb);
                }
            }
        }
    }
}
