/*
 * Checks the offline authenticator from AuthenticatorCreator against a new data folder per test:
 * registering one name twice, the users.dat file it writes, and login with a known and an unknown
 * credential.
 */
using System;
using System.IO;
using PrivaNia.Communication.Responses;
using PrivaNia.DataHandling;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivaNia.Tests
{
    /// <summary>The offline account, as LoginPresenter reaches it through AuthenticatorCreator.</summary>
    public class OfflineAccountTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own GUID folder and never sees
        /// another test's users.dat.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "privania-tests-" + Guid.NewGuid().ToString("N"));

        public OfflineAccountTests()
        {
            // persistentDataPath is static and shared by every test, which is why the assembly
            // turns off parallel test runs.
            Application.persistentDataPath = dataFolder;
        }

        public void Dispose() => Directory.Delete(dataFolder, true);

        [Fact]
        public void RegisterGivesTheNextFreeCredentialAndLoginAcceptsIt()
        {
            UserRegisterResponse first = null, second = null;
            // The results are read right after the calls, so the test relies on the offline
            // callbacks running before Register and Login return.
            AuthenticatorCreator.GetAuthenticator().Register("Ana", r => first = r, e => throw new Exception("register failed"));
            AuthenticatorCreator.GetAuthenticator().Register("Ana", r => second = r, e => throw new Exception("register failed"));

            Assert.Equal("Ana-0000", first.register.credential);
            Assert.Equal("Ana-0001", second.register.credential);
            Assert.Contains("Ana", File.ReadAllText(Path.Combine(dataFolder, "users.dat")));

            UserLoginResponse login = null;
            AuthenticatorCreator.GetAuthenticator().Login("Ana-0001", r => login = r, code => throw new Exception("refused"), e => throw e);
            Assert.True(login.success);
            Assert.Equal("Ana", login.login.name);
        }

        [Fact]
        public void LoginWithAnUnknownCodeAnswersTheLoginError()
        {
            AuthenticatorCreator.GetAuthenticator().Register("Ana", r => { }, e => { });
            bool refused = false;
            // Only Ana-0000 exists here, so Ana-0007 must reach the refusal callback.
            AuthenticatorCreator.GetAuthenticator().Login("Ana-0007", r => throw new Exception("accepted"), code => refused = true, e => throw e);
            Assert.True(refused);
        }
    }
}
