/*
 * Drives the login and registration screen by checking what the view reports, calling the
 * authenticator and turning its callbacks back into view updates. Registration sends a non-blank
 * name with accepted terms, then stores the returned name code and credential and shows the
 * credential panel. From there the user may save the credential to a file. Continuing builds
 * UserOutput and finalizes as Registered. Login sends a non-blank code, and success stores that
 * code, builds UserOutput and finalizes as LoggedIn. Rejected logins, connection failures and
 * registration failures each go to their own view error method.
 */
using System;
using UnityEngine;

using PrivaNia.DataHandling;
using PrivaNia.Communication.Responses;

namespace PrivaNia.Presentation
{
    public class LoginPresenter : Presenter<LoginView>
    {
        /// <summary>
        /// Stays null until WriteUserOutput runs, after a successful login or after the user
        /// continues past the credential panel. LoginView copies it into its data asset when
        /// finalizing.
        /// </summary>
        public User UserOutput     { get; private set; }

        private IAuthenticator    authenticator;
        private IUrlOpener        urlOpener;

        /// <summary>
        /// Name code from the last successful registration or login. UserOutput is built only from
        /// this value.
        /// </summary>
        private string            nameCode;
        /// <summary>
        /// Credential text from the registration response. It stays empty until registration
        /// succeeds, and while empty OnPrintCreatedCredential does nothing.
        /// </summary>
        private string            credentialUrl;

        private const string projectWebsite = "https://www.project.example/";
        private const string fentetorWebsite = "https://www.studio.example/";

        public LoginPresenter(LoginView view) : base(view)
        {
            authenticator   = AuthenticatorCreator.GetAuthenticator();
            urlOpener       = UrlOpenerCreator.Create();

            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnRegistrationAttempted    += OnAttemptRegister;
            view.OnLoginAttempted           += OnAttemptLogin;
            view.OnPrintCredentialSelected  += OnPrintCreatedCredential;
            view.OnPrintTermsSelected       += OnPrintTerms;
            view.OnRegistrationFinished     += OnContinueAfterRegister;
            view.OnOpenProjectWebsiteSelected += OpenProjectWebsite;
            view.OnOpenFentetorWebsiteSelected += OpenFentetorWebsite;
        }

        protected override void RemoveViewListeners()
        {
            view.OnRegistrationAttempted    -= OnAttemptRegister;
            view.OnLoginAttempted           -= OnAttemptLogin;
            view.OnPrintTermsSelected       -= OnPrintTerms;
            view.OnPrintCredentialSelected  -= OnPrintCreatedCredential;
            view.OnRegistrationFinished     -= OnContinueAfterRegister;
            view.OnOpenProjectWebsiteSelected -= OpenProjectWebsite;
            view.OnOpenFentetorWebsiteSelected -= OpenFentetorWebsite;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(LoginScreen.Welcome);
        }


        /// <summary>
        /// Builds a new User each call from the current nameCode, so it must run only after
        /// nameCode has been assigned.
        /// </summary>
        private void WriteUserOutput()
        {
            UserOutput = new User()
            {
                nameCode = nameCode,
            };
        }

        private void OnAttemptRegister(string name, bool acceptTerms)
        {
            // IsNullOrWhiteSpace already covers null and empty, so it is the deciding check. For
            // example, a name of "   " returns here without calling the authenticator and without
            // any message to the user.
            if(string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
                return;

            if(!acceptTerms)
                return;

            // The view enters its loading state before the request. On success
            // ShowCreatedCredential undoes it, and on failure OnRegistrationError reports a
            // registration error.
            view.ShowRegistrationLoading();
            authenticator.Register(name, UpdateviewAfterRegister, OnRegistrationError);
        }

        private void OnAttemptLogin(string nameCode)
        {
            if (!(string.IsNullOrEmpty(nameCode) || string.IsNullOrWhiteSpace(nameCode)))
            {
                view.ShowLoginLoading();
                // The lambda captures the submitted code so the success handler stores exactly
                // what was typed. The two failure paths differ: a string error means the code was
                // rejected and goes to ShowLoginError, while an exception is treated as a
                // connection problem.
                authenticator.Login(nameCode, (UserLoginResponse userLoginResponse) => UpdateviewAfterLogin(userLoginResponse, nameCode), OnLoginError, OnConnectionError);
            }
        }

        private void OnPrintTerms()
        {
            // The file is not read here; its path under the streaming assets folder is passed to
            // the URL opener.
            string pathToFile = Application.streamingAssetsPath + "/Terminos.pdf";

            urlOpener.OpenUrl(pathToFile);
        }

        private void OnPrintCreatedCredential()
        {
            if (string.IsNullOrEmpty(credentialUrl) || string.IsNullOrWhiteSpace(credentialUrl))
                return;

            // A null or empty path from the save panel is treated as no choice, and nothing is
            // written.
            var credentialFilePath = SFB.StandaloneFileBrowser.SaveFilePanel("Guardar crendencial", "", "Credencial", "txt");

            if (!string.IsNullOrEmpty(credentialFilePath))
            {
                try
                {
                    // Writes the credential text as the whole file, replacing any existing
                    // content. Any exception is reported through the registration error.
                    System.IO.File.WriteAllText(credentialFilePath, credentialUrl);
                }
                catch
                {
                    view.ShowRegistrationError();
                }
            }

        }

        /// <summary>
        /// This is the only place UserOutput is produced after registration, so it runs only when
        /// the user presses start on the credential panel.
        /// </summary>
        private void OnContinueAfterRegister()
        {
            WriteUserOutput();
            view.Finalize(LoginEndMessage.Registered);
        }

        private void UpdateviewAfterRegister(UserRegisterResponse response)
        {
            // The name code is shown on the credential panel and later becomes UserOutput. The
            // credential is kept only so it can be saved to a file.
            nameCode = response.register.name_code;
            credentialUrl = response.register.credential;

            view.ShowCreatedCredential(nameCode);
        }

        private void UpdateviewAfterLogin(UserLoginResponse response, string loginNameCode)
        {
            // The login response is not read; the stored code is the one the user typed.
            nameCode = loginNameCode;

            WriteUserOutput();
            view.Finalize(LoginEndMessage.LoggedIn);
        }

        private void OnRegistrationError(Exception error)
        {
            view.ShowRegistrationError();
        }

        private void OnLoginError(string error)
        {
            view.ShowLoginError();
        }

        private void OnConnectionError(Exception error)
        {
            view.ShowConnectionError();
        }

        private void OpenProjectWebsite()
        {
            urlOpener.OpenUrl(projectWebsite);
        }

        private void OpenFentetorWebsite()
        {
            urlOpener.OpenUrl(fentetorWebsite);
        }

    }
}
