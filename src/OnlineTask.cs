/*
 * Base class for prioritized server requests. Start sets Waiting and calls DoStart, which by
 * default calls Process; Process sets Processing and calls DoProcess, which posts when GetPostData
 * returns a table and otherwise GETs Url. OnRequestFinished stores the result, body and headers,
 * then dispatches to the success or error handler; both finish by default. Finish raises Finished
 * at most once, and Restart returns the task to Waiting and raises Restarted. Subclasses override
 * DoStart to hold before Process, and DoHandleRequestSuccess to parse the body.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class OnlineTask
{
    // Public Members

    public abstract OnlineTaskPriority Priority { get; }
    public abstract string Url { get; }
    /// <summary>
    /// Raised only when Restart moves the task out of a status other than Waiting.
    /// </summary>
    public Action<OnlineTask> Restarted;
    public Action<OnlineTask> Finished;
    /// <summary>
    /// Stays Unknown until a response arrives or Abort records a result.
    /// </summary>
    private OnlineClient.Result m_lastResult = OnlineClient.Result.Unknown;

    // Constructors / Destructors / Info

    protected OnlineTask()
    {
    }

    public OnlineTaskStatus Status
    {
        get { return m_status; }
    }

    public OnlineClient.Result LastResult
    {
        get { return m_lastResult; }
    }

    public object ResultObj
    {
        get { return m_resultObj; }
    }

    public Dictionary<string, string> ResponseHeaders
    {
        get { return m_responseHeaders; }
    }

    // Public Methods

    public void Start()
    {
        m_status = OnlineTaskStatus.Waiting;

        DoStart();
    }

    /// <summary>
    /// Has no effect on a finished task, which keeps its earlier result; otherwise it records the
    /// result and finishes, raising Finished.
    /// </summary>
    public void Abort(OnlineClient.Result result = OnlineClient.Result.Aborted)
    {
        if (m_status != OnlineTaskStatus.Finished)
        {
            m_lastResult = result;

            Finish();
        }
    }

    public void Restart()
    {
        // Does nothing while the task is already Waiting, and never calls DoStart itself.
        if (m_status != OnlineTaskStatus.Waiting)
        {
            m_status = OnlineTaskStatus.Waiting;

            if (Restarted != null)
                Restarted(this);
        }
    }

    // Protected Methods

    protected virtual Hashtable GetPostData()
    {
        // A null return makes DoProcess use GET instead of POST.
        return null;
    }

    protected void Process()
    {
        m_status = OnlineTaskStatus.Processing;

        DoProcess();
    }

    protected void Finish()
    {
        // The guard keeps Finished to a single raise, even when both Abort and a handler call
        // Finish.
        if (m_status != OnlineTaskStatus.Finished)
        {
            m_status = OnlineTaskStatus.Finished;

            if (Finished != null)
                Finished(this);
        }
    }

    protected virtual void DoStart()
    {
        Process();
    }

    protected virtual void DoProcess()
    {
        Hashtable postData = GetPostData();

        if (postData != null)
        {
            OnlineClient.Instance.Post(Url, postData, OnRequestFinished);
        }
        else
        {
            OnlineClient.Instance.Get(Url, OnRequestFinished);
        }
    }

    protected virtual void DoHandleRequestSuccess()
    {
        Finish();
    }

    protected virtual void DoHandleRequestError()
    {
        // The error is reported to the manager first; the task then finishes with LastResult still
        // holding the failing result.
        OnlineManager.Instance.HandleRequestError(this);

        Finish();
    }

    // Private Members

    private OnlineTaskStatus m_status;
    private object m_resultObj;
    private Dictionary<string, string> m_responseHeaders;

    // Private Methods

    protected void OnRequestFinished(OnlineClient.Result result, object obj, Dictionary<string, string> responseHeaders)
    {
        m_lastResult = result;
        m_resultObj = obj;
        m_responseHeaders = responseHeaders;

        // Any exception from a handler is caught, so the task still finishes. If the result was OK
        // and the task hadn't finished, the result is lowered to Unknown so callers never see OK
        // without parsed data.
        try
        {
            if (m_lastResult == OnlineClient.Result.OK)
            {
                DoHandleRequestSuccess();
            }
            else
            {
                DoHandleRequestError();
            }
        }
        catch (InvalidCastException)
        {
            // For example, a success handler casting ResultObj to a type the body is not.
            if (m_lastResult == OnlineClient.Result.OK && m_status != OnlineTaskStatus.Finished)
                m_lastResult = OnlineClient.Result.Unknown;
            Finish();
        }
        catch (Exception)
        {
            if (m_lastResult == OnlineClient.Result.OK && m_status != OnlineTaskStatus.Finished)
                m_lastResult = OnlineClient.Result.Unknown;
            Finish();
        }
    }

    public override string ToString()
    {
        // For example "OnlineTask_LoadNews, Finished, OK".
        return GetType().Name + ", " + m_status.ToString() + ", " + m_lastResult.ToString();
    }
}
