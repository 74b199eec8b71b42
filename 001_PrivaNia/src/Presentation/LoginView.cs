/*
 * Unity view for the login screen. It switches between the login, registration and
 * credential-created panels and a terms overlay. It creates its presenter during initialization
 * and connects its UI controls to private handlers. Those handlers either change panels locally or
 * raise events that the presenter subscribes to. The presenter answers through the public Show
 * methods. Registration and connection errors leave through OnErrorThrown with an ErrorData and a
 * null argument array. On finalize the view plays a confirmation sound and copies the presenter's
 * User into the UserData asset.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using PrivaNia.Common;
using PrivaNia.Audio;
using PrivaNia.UI;

namespace PrivaNia.Presentation
{
    public class LoginView : View<LoginPresenter, LoginScreen, LoginEndMessage>, IThrowErrorView
    {
        /// <summary>
        /// Track name passed to the scene music manager when the view starts.
        /// </summary>
        [SerializeField] private string musicName = "amb_intro";

        [Header("Logos")]
        [SerializeField] private Button                 appLogo;
        [SerializeField] private Button                 fentetorLogo;

        [Header("Panels")]
        [SerializeField] private GameObject             loginPanel;
        [SerializeField] private GameObject             registrationPanel;
        [SerializeField] private GameObject             credentialCreatedPanel;
        [SerializeField] private TermsAndConditionsView termsAndConditiosnView;
        [SerializeField] private GameObject             credentialErrorPanel;

        [Header("Audio")]
        [SerializeField] private AudioClip              loginOkAudio;
        [SerializeField] private AudioClip              loginErrorAudio;

        [Header("Login Panel")]
        [SerializeField] private TMP_InputField         loginInputField;
        [SerializeField] private Button                 registerButton;
        [SerializeField] private Button                 loginButton;
        [SerializeField] private TMP_Text               loginButtonText;

        [Header("Register Panel")]
        [SerializeField] private TMP_InputField         registerInputField;
        [SerializeField] private Toggle                 acceptTermsToggle;
        [SerializeField] private Button                 openTermsToggle;
        [SerializeField] private Button                 createBackButton;
        [SerializeField] private Button                 createUserButton;
        [SerializeField] private TMP_Text               createUserButtonText;

        [Header("Credential Created")]
        [SerializeField] private TMP_InputField         createdCredential;
        [SerializeField] private Button                 startButton;
        [SerializeField] private Button                 printCredentialButton;

        /// <summary>
        /// Receives presenter.UserOutput when the view finalizes. It is left untouched if the
        /// presenter produced no user.
        /// </summary>
        [Header("Output Data")]
        [SerializeField] private UserData               userData;

        [Header("Errors")]
        [SerializeField] private ErrorData              registerError;
        [SerializeField] private ErrorData              connectionError;              

        /// <summary>
        /// Raised by ShowRegistrationError and ShowConnectionError, always with a null argument
        /// array.
        /// </summary>
        public event Action<ErrorData, string[]>        OnErrorThrown;

        /// <summary>
        /// Carries the raw field text and the toggle state. The presenter re-checks both, so
        /// disabled buttons are not the only guard.
        /// </summary>
        public event Action<string, bool>                   OnRegistrationAttempted;
        public event Action<string>                         OnLoginAttempted;
        public event Action                                 OnPrintTermsSelected;
        public event Action                                 OnPrintCredentialSelected;
        public event Action                                 OnRegistrationFinished;
        public event Action                                 OnOpenProjectWebsiteSelected;
        public event Action                                 OnOpenFentetorWebsiteSelected;

        protected override void OnInitialize()
        {
            // The presenter's constructor already asks for the Welcome screen. By the time OnStart
            // runs, the presenter exists.
            presenter = new LoginPresenter(this);
        }

        protected override void OnFinalize()
        {
            // The presenter finalizes only after a login or a completed registration, so this
            // sound marks success. It plays before the user data is copied.
            SingletonMonoBehaviour<AudioSourceSFX>.Instance.PlaySFXUI(loginOkAudio);

            if (presenter.UserOutput != null)
                userData.data = presenter.UserOutput;
        }

        protected override void OnStart()
        {
            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);

            AddUIListeners();
            // Starts on the login panel with reset fields, which leaves the login button disabled
            // until something is typed.
            ShowLoginPanel();
        }

        protected override void OnDestruction()
        {
            RemoveUIListeners();
        }

        private void AddUIListeners()
        {
            appLogo.onClick.AddListener(OpenProjectWebsite);
            fentetorLogo.onClick.AddListener(OpenFentetorWebsite);

            loginInputField.onValueChanged.AddListener(OnLoginFill);
            loginInputField.onSubmit.AddListener(OnLoginSubmit);
            registerButton.onClick.AddListener(ShowRegistrationPanel);

            loginButton.onClick.AddListener(OnAttemptToLogin);

            registerInputField.onValueChanged.AddListener(OnRegisterFill);
            registerInputField.onSubmit.AddListener(OnRegisterSubmit);
            InputFieldLimitUtility.FormatLoginField(loginInputField);
            InputFieldLimitUtility.FormatRegisterField(registerInputField);
            createUserButton.onClick.AddListener(OnAttemptToRegister);
            createBackButton.onClick.AddListener(ShowLoginPanel);
            // The terms view exposes C# events rather than UnityEvents, so it is subscribed with
            // += and unsubscribed with -= below.
            termsAndConditiosnView.OnCloseButtonPressed += CloseTermsPanel;
            termsAndConditiosnView.OnPrintButtonPressed += OnSelectPrintTerms;
            acceptTermsToggle.onValueChanged.AddListener(OnToggleTermsAndConditions);
            openTermsToggle.onClick.AddListener(OpenTermsPanel);

            printCredentialButton.onClick.AddListener(OnSelectPrintCredential);
            startButton.onClick.AddListener(OnFinishRegistration);
        }

        private void RemoveUIListeners()
        {
            // Each listener is removed using the same method group that added it. Delegates with
            // the same target and method compare equal, so the pairs match those in
            // AddUIListeners.
            appLogo.onClick.RemoveListener(OpenProjectWebsite);
            fentetorLogo.onClick.RemoveListener(OpenFentetorWebsite);


            loginInputField.onValueChanged.RemoveListener(OnLoginFill);
            loginInputField.onSubmit.RemoveListener(OnLoginSubmit);
            registerButton.onClick.RemoveListener(ShowRegistrationPanel);

            loginButton.onClick.RemoveListener(OnAttemptToLogin);

            registerInputField.onValueChanged.RemoveListener(OnRegisterFill);
            registerInputField.onSubmit.RemoveListener(OnRegisterSubmit);
            createUserButton.onClick.RemoveListener(OnAttemptToRegister);
            createBackButton.onClick.RemoveListener(ShowLoginPanel);
            termsAndConditiosnView.OnCloseButtonPressed -= CloseTermsPanel;
            termsAndConditiosnView.OnPrintButtonPressed -= OnSelectPrintTerms;
            acceptTermsToggle.onValueChanged.RemoveListener(OnToggleTermsAndConditions);
            openTermsToggle.onClick.RemoveListener(OpenTermsPanel);

            printCredentialButton.onClick.RemoveListener(OnSelectPrintCredential);
            startButton.onClick.RemoveListener(OnFinishRegistration);
        }

        private void ResetWelcomeFields()
        {
            // After this reset, login stays disabled until OnLoginFill sees non-blank text. Any
            // earlier invalid-credential message is hidden.
            loginInputField.text = string.Empty;
            credentialErrorPanel.SetActive(false);
            loginButtonText.SetText("Ingresar");
            loginButton.interactable = false;
            registerButton.interactable = true;
        }

        private void ResetRegistrationFields()
        {
            registerInputField.text = string.Empty;
            // Clearing the toggle and the name means creation cannot be re-enabled until both a
            // name and acceptance are given again. The terms overlay is also closed.
            acceptTermsToggle.isOn = false;
            createUserButton.interactable = false;
            createUserButtonText.text = "Crear cuenta";
            createBackButton.interactable = true;
            CloseTermsPanel();
        }

        private void ShowLoginPanel()
        {
            ResetWelcomeFields();

            loginPanel.SetActive(true);
            registrationPanel.SetActive(false);
            credentialCreatedPanel.SetActive(false);
        }

        private void ShowRegistrationPanel()
        {
            ResetRegistrationFields();

            loginPanel.SetActive(false);
            registrationPanel.SetActive(true);
            credentialCreatedPanel.SetActive(false);
        }

        private void OnRegisterFill(string input)
        {
            // Creation needs a non-blank name and accepted terms. For example, typing "abc" with
            // the toggle off keeps the button disabled. Turning the toggle on afterwards enables
            // it through OnToggleTermsAndConditions.
            bool isValid = (!string.IsNullOrEmpty(input)) && !string.IsNullOrWhiteSpace(input) && acceptTermsToggle.isOn;
            createUserButton.interactable = isValid;
        }

        private void OnRegisterSubmit(string text)
        {
            // Acts only if the input manager's "Submit" button went down in this frame. A submit
            // event raised any other way does nothing here.
            if (Input.GetButtonDown("Submit"))
                OnAttemptToRegister();
        }  

        private void OnLoginFill(string input)
        {
            bool isValid = (!string.IsNullOrEmpty(input)) && !string.IsNullOrWhiteSpace(input);

            loginButton.interactable = isValid;
            // Hides the invalid-credential message as soon as the user edits the code.
            credentialErrorPanel.SetActive(false);
        }

        private void OnLoginSubmit(string text)
        {
            if (Input.GetButtonDown("Submit"))
                OnAttemptToLogin();
        }

        private void OnToggleTermsAndConditions(bool accept)
        {
            // Accepting the terms closes the overlay. Unticking leaves the overlay as it is.
            if (accept)
                CloseTermsPanel();

            // Re-applies the rule from OnRegisterFill using the field's current text, because a
            // toggle change does not raise the field's own event.
            bool isValidName = !(string.IsNullOrEmpty(registerInputField.text) || string.IsNullOrWhiteSpace(registerInputField.text));

            createUserButton.interactable =  isValidName && accept;
        }

        private void OpenTermsPanel()
        {
            termsAndConditiosnView.gameObject.SetActive(true);
        }

        private void CloseTermsPanel()
        {
            termsAndConditiosnView.gameObject.SetActive(false);
        }

        // EVENTS TO PRESENTER
        private void OnAttemptToRegister()
        {
            OnRegistrationAttempted?.Invoke(registerInputField.text, acceptTermsToggle.isOn);
        }

        private void OnAttemptToLogin()
        {
            OnLoginAttempted?.Invoke(loginInputField.text);
        }

        private void OnFinishRegistration()
        {
            OnRegistrationFinished?.Invoke();
        }

        private void OnSelectPrintTerms()
        {
            OnPrintTermsSelected?.Invoke();
        }

        private void OnSelectPrintCredential()
        {
            OnPrintCredentialSelected?.Invoke();
        }

        // PRESENTER ACTIONS
        public void ShowRegistrationLoading()
        {
            // Both registration buttons stay disabled until ShowCreatedCredential restores them.
            // The registration error path does not restore them.
            createUserButtonText.text = "Cargando...";
            createUserButton.interactable = false;
            createBackButton.interactable = false;
        }

        public void ShowLoginLoading()
        {
            // ShowLoginError later restores the label and the register button. The login button
            // itself becomes interactable again only when OnLoginFill runs on the next edit.
            loginButtonText.text    = "Cargando...";
            loginButton.interactable = false;
            registerButton.interactable = false;
        }

        public void ShowCreatedCredential(string credential)
        {
            // The presenter passes the stored name code, which is shown to the user in this field.
            createdCredential.text = credential;

            // Reverses the loading state set by ShowRegistrationLoading before the panels switch.
            createUserButtonText.text = "Crear cuenta";
            createUserButton.interactable = true;
            createBackButton.interactable = true;

            loginPanel.SetActive(false);
            registrationPanel.SetActive(false);
            credentialCreatedPanel.SetActive(true);

        }

        public void ShowRegistrationError()
        {
            OnErrorThrown?.Invoke(registerError, null);
        }

        public void ShowConnectionError()
        {
            OnErrorThrown?.Invoke(connectionError, null);
        }

        public void ShowLoginError()
        {
            SingletonMonoBehaviour<AudioSourceSFX>.Instance.PlaySFXUI(loginErrorAudio);

            // Sets the "Error" trigger on the input field's animator, so that animator needs a
            // trigger with this name.
            loginInputField.animator.SetTrigger("Error");
            credentialErrorPanel.SetActive(true);

            loginButtonText.SetText("Ingresar");
            registerButton.interactable = true;
        }

        /// <summary>
        /// Logo clicks are only relayed as events; the presenter decides which address to open.
        /// </summary>
        private void OpenProjectWebsite()
        {
            OnOpenProjectWebsiteSelected?.Invoke();
        }

        private void OpenFentetorWebsite()
        {
            OnOpenFentetorWebsiteSelected?.Invoke();
        }

    }


}
