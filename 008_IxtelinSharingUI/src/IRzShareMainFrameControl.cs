/*
 * Defines the shared vocabulary for posting content: the sharing target, the connection lifecycle
 * states, callbacks for errors and progress, and two interfaces. A host owns a WPF window, exposes
 * a cookie string and current state, and reacts to browser navigation and page-load events while
 * authenticating. A progress monitor raises the progress and error notifications.
 */
using System;
using System.Windows;

namespace Ixtelin.Sharing.UI
{
    public enum RzSharingTypes
    {
        None,
        File,
        Facebook,
        Twitter,
        GooglePlus,
        SinaWeibo,
        TencentWeibo
    }

    public enum RzSharingStates
    {
        /// <summary>
        /// None comes first, so default(RzSharingStates) is None rather than a real connection
        /// state.
        /// </summary>
        None,
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }

    /// <summary>
    /// 当图文发送失败后执行此代理
    /// </summary>
    /// <param name="message"></param>
    public delegate void RzPostErrorDelegate(string message);

    /// <summary>
    /// 当发送状态改变后执行此代理
    /// </summary>
    /// <param name="progress"></param>
    public delegate void RzProgressChangedDelegate(RzPostProgress progress);

    /// <summary>
    /// Solvinix share host.
    /// </summary>
    public interface IRzShareHost
    {
        Window Host { get; set; }

        string CookieString { get; }

        RzSharingStates State { get; }

        void OnSessionExpired();

        void OpenAuthenticateSite(IRzShareBrowser browser);

        void OnPageLoadCompleted(IRzShareBrowser browser, string url);

        void OnPageNavigated(IRzShareBrowser browser, Uri url);
    }

    public interface IRzShareProgressMonitor
    {
        void TriggerOnProgress(RzPostProgress progress);

        void TriggerOnError(string error);
    }
}
