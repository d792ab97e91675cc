// Stands in for the Facebook SDK (Facebook.Unity): initializes, but never signs anyone in (a log-in brings no access token).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Initializes on the next frame, then calls onInitComplete.</summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            FrameRunner.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>The player's answer comes on the next frame, with no access token: no one signs in here.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            FrameRunner.Post(() => callback?.Invoke(new LoginResult()));
        }

        private sealed class LoginResult : ILoginResult
        {
            public string Error => null;
            public AccessToken AccessToken => null;
        }
    }

    public interface IResult
    {
        string Error { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public string TokenString { get; private set; }
    }
}
