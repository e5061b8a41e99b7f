/*
 * Steps the native game on a background thread in lockstep with Unity's main thread. Each call to
 * UpdateGameThreadIfNotSuspended runs mainThreadRequests, then hands one slice (gameThreadRequests
 * plus one game.cpp.Update) to the game thread and blocks until the slice ends, the game thread
 * suspends, or it dies. sliceRunning, suspended and quit are guarded by sync and signalled with
 * Monitor.PulseAll. A game-thread request of a resuming type blocks in SuspendGameThread until
 * ResumeGameThread is called and a later slice starts. The thread calling Init becomes the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Main thread / game thread hand-over. The game thread runs only while the main thread waits in
/// UpdateGameThreadIfNotSuspended; requests queued for the other thread run there.
/// </summary>
public static class UCivThreadUtil
{
    public class RequestQueue
    {
        struct Request
        {
            public EThreadRequestType type;
            public string description;
            public object[] args;
        }

        /// <summary>
        /// Guarded by sync; Run swaps in a fresh list, so requests submitted while handlers run
        /// wait for the next Run.
        /// </summary>
        List<Request> mRequests = new List<Request>();

        public void SubmitRequest(EThreadRequestType type, bool bWaitForResume, params object[] args)
        {
            SubmitRequest(type, type.ToString(), bWaitForResume, args);
        }

        /// <summary>From the game thread, types whose handler resumes it (or bWaitForResume) suspend it until then.</summary>
        public void SubmitRequest(EThreadRequestType type, string description, bool bWaitForResume, params object[] args)
        {
            lock (sync)
            {
                // Requests are dropped only while Quit is stopping a live thread; once Quit has
                // cleared gameThread, or when no thread exists, they are queued again.
                if (quit && gameThread != null)
                {
                    return;
                }
                mRequests.Add(new Request { type = type, description = description, args = args });
            }
            // The request is queued before suspending, and the suspend happens outside the lock;
            // only the game thread submitting to the main queue blocks, and the main thread runs
            // the request on its next update.
            if (this == mainThreadRequests && CanSubmitThreadRequestFromGameThread() && (bWaitForResume || Resumes(type)))
            {
                SuspendGameThread(description);
            }
        }

        /// <summary>
        /// Handlers run outside the lock, so the other thread can keep submitting while a batch
        /// runs; one handler's exception stops only that request.
        /// </summary>
        public void Run()
        {
            List<Request> list;
            lock (sync)
            {
                list = mRequests;
                mRequests = new List<Request>();
            }
            foreach (Request r in list)
            {
                try
                {
                    Dispatch(r.type, r.args);
                }
                catch (Exception e)
                {
                    Tk.LogError("Thread request " + r.description + " failed: " + e);
                    // A resuming request that throws may never reach its ResumeGameThread, so it
                    // is resumed here to keep the game thread from staying blocked.
                    if (this == mainThreadRequests && Resumes(r.type))
                    {
                        ResumeGameThread(r.description + " failed");
                    }
                }
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                mRequests.Clear();
            }
        }
    }

    /// <summary>
    /// Set it before Init: no game thread starts then, suspend and resume call PauseCpp instead,
    /// and InGameThread reports the main thread.
    /// </summary>
    public static bool bDisableMT = false;
    public static RequestQueue mainThreadRequests = new RequestQueue();
    public static RequestQueue gameThreadRequests = new RequestQueue();
    public static string suspendReason = string.Empty;

    static readonly object sync = new object();
    static Thread gameThread;
    /// <summary>
    /// Starts as the thread that first touches the class; Init records its caller instead.
    /// </summary>
    static int mainThreadId = Thread.CurrentThread.ManagedThreadId;
    /// <summary>
    /// sliceRunning is set by the main thread to start a slice and cleared by the game thread when
    /// the slice ends or it suspends; suspended is cleared only by ResumeGameThread, Init and Quit.
    /// </summary>
    static bool quit, sliceRunning, suspended;
    static float sliceDeltaTime;

    public static bool GameThreadSuspended
    {
        get { return suspended; }
    }

    /// <summary>
    /// Types that suspend the game thread when it submits them to the main queue; Run and Dispatch
    /// resume it if one fails or is dropped, otherwise its handler has to call ResumeGameThread.
    /// </summary>
    static bool Resumes(EThreadRequestType type)
    {
        return type == EThreadRequestType.CsMoveUnit || type == EThreadRequestType.CsPlaySpecialAnimation
            || type == EThreadRequestType.CsMoveCamera || type == EThreadRequestType.CsGameSleep;
    }

    public static void Init()
    {
        // Stops any running game thread first, so calling Init again leaves at most one.
        Quit();
        mainThreadId = Thread.CurrentThread.ManagedThreadId;
        suspended = false;
        suspendReason = string.Empty;
        // In single-thread mode quit stays true from Quit and gameThread stays null, so
        // UpdateGameThreadIfNotSuspended only runs main-thread requests.
        if (bDisableMT)
        {
            return;
        }
        quit = false;
        sliceRunning = false;
        gameThread = new Thread(GameThreadLoop) { Name = "UCivGameThread", IsBackground = true };
        gameThread.Start();
    }

    /// <summary>
    /// Sets quit and wakes every waiter, then joins for up to 10 seconds; called from the game
    /// thread itself it returns without joining or resetting state.
    /// </summary>
    public static void Quit()
    {
        Thread t;
        lock (sync)
        {
            t = gameThread;
            quit = true;
            Monitor.PulseAll(sync);
        }
        if (t == null || t == Thread.CurrentThread)
        {
            return;
        }
        if (!t.Join(10000))
        {
            Tk.LogError("Game thread did not stop");
        }
        // State is reset even when the join timed out, so a later Init starts a new thread.
        gameThread = null;
        suspended = false;
        mainThreadRequests.Clear();
        gameThreadRequests.Clear();
    }

    /// <summary>
    /// Each pass waits for sliceRunning, runs gameThreadRequests, ticks the native game once with
    /// the frame's deltaTime, then clears sliceRunning and pulses; an exception is logged and the
    /// slice still ends.
    /// </summary>
    static void GameThreadLoop()
    {
        while (true)
        {
            lock (sync)
            {
                while (!sliceRunning && !quit)
                {
                    Monitor.Wait(sync);
                }
                if (quit)
                {
                    break;
                }
            }
            try
            {
                gameThreadRequests.Run();
                UCivGame game = UCivGame.instance;
                // quit is checked again because Quit may have run while the requests above were
                // handled.
                if (!quit && !UCivGame.debugPauseGameUpdate && game)
                {
                    game.cpp.Update(sliceDeltaTime);
                }
            }
            catch (Exception e)
            {
                Tk.LogError("Game thread: " + e);
            }
            lock (sync)
            {
                sliceRunning = false;
                Monitor.PulseAll(sync);
            }
        }
        lock (sync)
        {
            sliceRunning = false;
            Monitor.PulseAll(sync);
        }
    }

    /// <summary>Main thread: runs queued main-thread requests, then one game-thread slice unless it is suspended.</summary>
    public static void UpdateGameThreadIfNotSuspended()
    {
        // Runs before the slice, so a handler that calls ResumeGameThread here lets the game
        // thread continue within the same frame.
        mainThreadRequests.Run();
        lock (sync)
        {
            // While suspended the frame goes on without a slice and the game thread stays blocked
            // in SuspendGameThread.
            if (gameThread == null || quit || suspended || bDisableMT)
            {
                return;
            }
            // Written under the lock before sliceRunning is set, so the slice reads this frame's
            // value.
            sliceDeltaTime = Time.deltaTime;
            sliceRunning = true;
            Monitor.PulseAll(sync);
            // Re-checks every 100 ms; the IsAlive test keeps a dead game thread from blocking the
            // main thread for good.
            while (sliceRunning && !suspended && gameThread.IsAlive)
            {
                Monitor.Wait(sync, 100);
            }
        }
    }

    /// <summary>On the game thread this blocks until ResumeGameThread and the next slice; in single-thread mode it pauses the native tick.</summary>
    public static void SuspendGameThread(string reason)
    {
        LogMT("SuspendGameThread: " + reason);
        if (bDisableMT && UCivGame.instance)
        {
            UCivGame.instance.PauseCpp(true);
        }
        lock (sync)
        {
            suspended = true;
            suspendReason = reason;
            // Called from any other thread only the flag is set: it returns at once and later
            // updates skip slices until ResumeGameThread.
            if (!CanSubmitThreadRequestFromGameThread())
            {
                return;
            }
            sliceRunning = false;
            Monitor.PulseAll(sync);
            // Needs both a resume and a new slice: ResumeGameThread alone leaves sliceRunning
            // false, so the game thread waits for the next main-thread update; Quit also releases
            // it.
            while ((suspended || !sliceRunning) && !quit)
            {
                Monitor.Wait(sync);
            }
        }
    }

    /// <summary>
    /// Callable from any thread; it only clears the flag, and a blocked game thread continues at
    /// the next UpdateGameThreadIfNotSuspended. With nothing suspended it logs nothing.
    /// </summary>
    public static void ResumeGameThread(string reason = "")
    {
        lock (sync)
        {
            if (suspended)
            {
                LogMT("ResumeGameThread: " + suspendReason + (string.IsNullOrEmpty(reason) ? "" : " / " + reason));
            }
            suspended = false;
            suspendReason = string.Empty;
        }
        if (bDisableMT && UCivGame.instance)
        {
            UCivGame.instance.PauseCpp(false);
        }
    }

    public static bool InMainThread()
    {
        return Thread.CurrentThread.ManagedThreadId == mainThreadId;
    }

    public static bool InGameThread()
    {
        return bDisableMT ? InMainThread() : gameThread != null && Thread.CurrentThread == gameThread;
    }

    /// <summary>
    /// True only on the live game thread in multithreaded mode; it decides whether submitting to
    /// the main queue may block.
    /// </summary>
    public static bool CanSubmitThreadRequestFromGameThread()
    {
        return !bDisableMT && gameThread != null && Thread.CurrentThread == gameThread;
    }

    public static bool CanSubmitThreadRequestFromMainThread()
    {
        return !bDisableMT && InMainThread();
    }

    public static void LogMT(string msg)
    {
        Tk.Log((CanSubmitThreadRequestFromGameThread() ? "[GameThread] " : "[MainThread] ") + msg);
    }

    /// <summary>
    /// Arguments are positional: unit requests carry the UCivUnit in a[0] and their values from
    /// a[1], the others from a[0]. Casts unbox exactly, so an int boxed where a float is expected
    /// throws, and Run logs it.
    /// </summary>
    static void Dispatch(EThreadRequestType type, object[] a)
    {
        UCivGame g = UCivGame.instance;
        UCivUnit u = a.Length > 0 ? a[0] as UCivUnit : null;
        // a[0] is a UCivUnit reference that tests false; the request is skipped, and a resuming
        // one resumes the game thread so it does not stay blocked.
        if (a.Length > 0 && a[0] is UCivUnit && !u)
        {
            Tk.LogWarning(type + " for a destroyed unit is dropped");
            if (Resumes(type))
            {
                ResumeGameThread(type + " dropped");
            }
            return;
        }
        switch (type)
        {
            case EThreadRequestType.CsCreateUnit: UCivGame.OnCreateUnit((IntPtr)a[0], (IntPtr)a[1], (int)a[2]); break;
            case EThreadRequestType.CsCreateCity: UCivGame.OnCreateCity((IntPtr)a[0], (int)a[1], (int)a[2], (int)a[3], (int)a[4], (int)a[5], (int)a[6]); break;
            case EThreadRequestType.CsCreateResource: UCivGame.OnCreateResource((IntPtr)a[0], (int)a[1], (int)a[2], (int)a[3]); break;
            case EThreadRequestType.CsUnitUpdateAttributes: u.UpdateAttributes((IntPtr)a[1]); break;
            case EThreadRequestType.CsSetPos: u.SetPos((int)a[1], (int)a[2]); break;
            case EThreadRequestType.CsMoveUnit: u.MoveTo((int)a[1], (int)a[2]); break;
            case EThreadRequestType.CsPlaySpecialAnimation: u.PlaySpecialAnimation((int)a[1], (int)a[2]); break;
            case EThreadRequestType.CsChangeEra: UCivGame.SetEra((int)a[0], (int)a[1]); break;
            case EThreadRequestType.CsOnBeginGame: g.OnBeginGame(); break;
            case EThreadRequestType.CsOnBeginTurn: g.OnBeginTurn(); break;
            case EThreadRequestType.CsOnEndTurn: g.OnEndTurn(); break;
            case EThreadRequestType.CsBreakEndTurn: g.OnShowEndTurnMask((bool)a[0]); break;
            case EThreadRequestType.CsMoveCamera: g.MoveCamera((int)a[0], (int)a[1], (int)a[2], (float)a[3]); break;
            case EThreadRequestType.CsGameSleep: g.GameSleep((float)a[0]); break;
            case EThreadRequestType.CsPlaySound: UCivGame.PlaySound((string)a[0]); break;
            case EThreadRequestType.CsStopSound: UCivGame.StopSound((string)a[0]); break;
            case EThreadRequestType.CsSetLoadingProgress: g.SetLoadingProgress((float)a[0]); break;
            case EThreadRequestType.CsSetRateGame: g.SetRateCame((bool)a[0]); break;
            case EThreadRequestType.CsCallJavaMethod:
                // a[0] is the method name and the rest, possibly none, become its arguments: a
                // name followed by 1 and 2 calls it with {1, 2}.
                object[] args = new object[a.Length - 1];
                Array.Copy(a, 1, args, 0, args.Length);
                UCivGame.CallJavaMethod((string)a[0], args);
                break;
            case EThreadRequestType.CsRunSpaceStation: g.RunSpaceStation((int)a[0], (int)a[1], (int)a[2], (int)a[3]); break;
            case EThreadRequestType.CsUpdateSpaceStationData:
                g.UpdateSpaceStationData((int[])a[0], (string)a[1], (string)a[2], (string)a[3], (string)a[4], (string)a[5], (string)a[6], (string)a[7], (float)a[8], (bool)a[9]);
                break;
            case EThreadRequestType.CsUICallback: ((Action)a[0])(); break;
            case EThreadRequestType.CppEndTurn: g.RequestEndTurn(); break;
            case EThreadRequestType.CppCityControl: g.RequestCityControl((int)a[0]); break;
            case EThreadRequestType.CppShowSpaceStation: g.ShowSpaceStation(); break;
            case EThreadRequestType.CppMoveUnit: u.RequestMove((int)a[1], (int)a[2]); break;
            case EThreadRequestType.CppRequestCityCombat: u.RequestCityCombat((int)a[1], (int)a[2]); break;
            case EThreadRequestType.CppSendUnitControlEvent: u.CppSendUnitControlEvent((UCivUIEvent.UnitControlEvent)a[1]); break;
        }
    }
}
