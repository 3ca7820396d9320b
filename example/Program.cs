// The desktop app's part in one short program: it joins the library as the desktop app does, signs in
// and fetches the learner's products. Usage: mono Example.exe <server-url> <user-data-folder> <user> <password>
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using csecure.com.security;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;

namespace evranex.example
{
    /// <summary>
    /// Runs sign-in and one product sync, then exits with 0 on success, 1 on refusal or timeout,
    /// and 2 on wrong arguments.
    /// </summary>
    public static class Program
    {
        #region Constants

        /// <summary>
        /// Milliseconds each wait allows; printed as 30 s on a sync timeout.
        /// </summary>
        const int TIMEOUT = 30000;
        const string READER_VERSION = "1.0";

        #endregion

        #region Entry point

        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("Usage: Example.exe <server-url> <user-data-folder> <user> <password>");
                return 2;
            }
            // Constructing a WPF Application makes it Application.Current for the process; the
            // local reference is not kept.
            new Application();
            // Config's URLs append paths directly, so "base" becomes "base/" while "base/" stays
            // as it is.
            Config.DomainURL = args[0].EndsWith("/") ? args[0] : args[0] + "/";
            // Made absolute, so every path Config builds from it is absolute.
            Config.UserDataPath = Path.GetFullPath(args[1]);

            DatabaseManager objDatabase = DatabaseManager.Instance;
            // Checked before CreateDatabase makes the file; the flag also chooses the printed
            // message.
            bool bFirstRun = !File.Exists(Config.DatabasePath);
            if (bFirstRun)
            {
                objDatabase.CreateDatabase(Config.DatabasePath);
            }
            else
            {
                objDatabase.UpgradeDatabase(Config.DatabasePath);
            }
            // Opened only after the create or upgrade step has finished.
            objDatabase.OpenConnection();
            Console.WriteLine((bFirstRun ? "Database created: " : "Database upgraded: ") + Config.DatabasePath);

            // The master key is read through the open connection, so this comes after
            // OpenConnection. One SecurityManager, keyed by the SHA-256 of that master key, is
            // shared by both managers.
            SecurityManager objSecurer = new SecurityManager(GetMasterKey(objDatabase));
            ServiceManager objService = ServiceManager.Instance;
            objDatabase.SetContentSecurer(objSecurer);
            objService.SetContentSecurer(objSecurer);

            string strToken = null;
            string strRefusal = null;
            // Set by the handler on any answer, success or refusal, so the wait below can end
            // before the timeout.
            ManualResetEvent objSignedIn = new ManualResetEvent(false);
            // Subscribed before GetToken so that an answer arriving straight away is not missed.
            objService.OnGetTokenResponseReceived += (sender, e) =>
            {
                try
                {
                    // Response is dynamic, so a missing or mistyped field throws at run time; the
                    // empty catch absorbs it and Set still runs.
                    if ((int)e.Response.code == 200)
                    {
                        strToken = (string)e.Response.token;
                    }
                    else
                    {
                        strRefusal = (string)e.Response.message;
                    }
                }
                catch (Exception) { }
                objSignedIn.Set();
            };
            objService.GetToken(args[2], args[3]);
            // Fails on timeout or on an answer with no token. A non-200 reply sets strRefusal; no
            // answer, or one that could not be read, leaves both null.
            if (!objSignedIn.WaitOne(TIMEOUT) || strToken == null)
            {
                Console.WriteLine(strRefusal != null ? "Sign-in refused: " + strRefusal : "No sign-in answer from " + Config.GetTokenURL);
                return 1;
            }
            Console.WriteLine("Token: " + strToken);

            ManualResetEvent objSynchronized = new ManualResetEvent(false);
            // Errors are only printed. Only OnSynchronizeComplete ends the wait, so a sync that
            // reports errors but never completes times out.
            objService.OnSynchronizeError += (sender, e) => Console.WriteLine("Synchronize error: " + e.Message);
            objService.OnSynchronizeComplete += (sender, e) =>
            {
                Console.WriteLine("Synchronize complete");
                objSynchronized.Set();
            };
            // Sends the user name from the arguments together with the token from sign-in.
            objService.GetLearnerProducts(args[2], strToken, READER_VERSION);
            if (!objSynchronized.WaitOne(TIMEOUT))
            {
                // Integer division: 30000 gives 30.
                Console.WriteLine("No synchronize complete within " + TIMEOUT / 1000 + " s");
                return 1;
            }
            return 0;
        }

        #endregion

        #region Private methods

        /// <summary>The master key kept in the database; on first run a new one, saved there.</summary>
        private static string GetMasterKey(DatabaseManager objDatabase)
        {
            // Indexing Tables by name gives null when that table is absent, which the check below
            // handles.
            DataTable objKeys = objDatabase.GetMasterKey().Tables[DatabaseManager.CRYPTO_TABLE];
            if (objKeys != null && objKeys.Rows.Count > 0)
            {
                return objKeys.Rows[0]["key"].ToString();
            }
            // 32 random alphanumeric characters, saved so that later runs reuse the same key and
            // can read what was encrypted before.
            string strKey = CommonUtil.GenerateReandomIV(32);
            objDatabase.SaveMasterKey(strKey);
            return strKey;
        }

        #endregion
    }
}
