using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using csecure.com.security;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
using evranex.stubs.server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// Joins the library the way the desktop app does: the stand-in Application running, a SecurityManager
    /// handed to both managers, Config.DomainURL at the stand-in server, and a fresh user data folder with
    /// its database for each test.
    /// </summary>
    public static class TestHost
    {
        public const int TIMEOUT = 30000;
        public static readonly SecurityManager Securer = new SecurityManager("test-master-key");
        public static readonly ContentServer Server = new ContentServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
        public static readonly ServiceManager Service = ServiceManager.Instance;

        static TestHost()
        {
            new Application();
            DatabaseManager.Instance.SetContentSecurer(Securer);
            Service.SetContentSecurer(Securer);
            Config.DomainURL = Server.Start(0);
        }

        public static string NewUserData()
        {
            DatabaseManager.Instance.CloseAllConnections();
            Config.ReadOnlyMode = false;
            Network.IsAvailable = true;
            Config.UserDataPath = Path.Combine(Path.GetTempPath(), "backend-tests", Guid.NewGuid().ToString("N"));
            DatabaseManager.Instance.CreateDatabase(Config.DatabasePath);
            DatabaseManager.Instance.UpgradeDatabase(Config.DatabasePath);
            DatabaseManager.Instance.OpenConnection();
            return Config.UserDataPath;
        }

        /// <summary>
        /// Subscribes to an event, makes the call, and gives back the first arguments the event raises.
        /// </summary>
        public static T WaitFor<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove, Action call)
        {
            TaskCompletionSource<T> objResult = new TaskCompletionSource<T>();
            EventHandler<T> handler = (sender, e) => objResult.TrySetResult(e);
            add(handler);
            try
            {
                call();
                Assert.True(objResult.Task.Wait(TIMEOUT), "no event");
                return objResult.Task.Result;
            }
            finally
            {
                remove(handler);
            }
        }

        /// <summary>
        /// Makes a call that answers through an Action callback and gives back what it was handed.
        /// </summary>
        public static T WaitCallback<T>(Action<Action<T>> call)
        {
            TaskCompletionSource<T> objResult = new TaskCompletionSource<T>();
            call(objAnswer => objResult.TrySetResult(objAnswer));
            Assert.True(objResult.Task.Wait(TIMEOUT), "no callback");
            return objResult.Task.Result;
        }
    }
}
