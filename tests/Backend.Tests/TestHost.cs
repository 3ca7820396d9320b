using System;
using System.IO;
using System.Windows;
using csecure.com.security;
using evranex.com.magic.config;
using evranex.com.magic.model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// Joins the library the way the desktop app does: the stand-in Application running, a SecurityManager
    /// handed to both managers, and a fresh user data folder with its database for each test.
    /// </summary>
    public static class TestHost
    {
        public static readonly SecurityManager Securer = new SecurityManager("test-master-key");

        static TestHost()
        {
            new Application();
            DatabaseManager.Instance.SetContentSecurer(Securer);
            ServiceManager.Instance.SetContentSecurer(Securer);
        }

        public static string NewUserData()
        {
            DatabaseManager.Instance.CloseAllConnections();
            Config.ReadOnlyMode = false;
            Config.UserDataPath = Path.Combine(Path.GetTempPath(), "backend-tests", Guid.NewGuid().ToString("N"));
            DatabaseManager.Instance.CreateDatabase(Config.DatabasePath);
            DatabaseManager.Instance.UpgradeDatabase(Config.DatabasePath);
            DatabaseManager.Instance.OpenConnection();
            return Config.UserDataPath;
        }
    }
}
