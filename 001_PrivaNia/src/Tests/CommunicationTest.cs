/*
 * Runs each ServerCommunicationManager request from UI buttons. Parameters are typed into input
 * fields as comma-separated values, split by GetRequestParameters, converted, and passed to the
 * manager with callbacks. Each result ends in OnSuccess, OnDeletion, OnError or OnErrorString, and
 * all of them write the same text to the log and to one output field. The field therefore shows
 * the latest outcome. Requests without an input field take only callbacks.
 */
using PrivaNia.Common;
using PrivaNia.Communication;
using PrivaNia.Communication.Responses;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class CommunicationTest : MonoBehaviour
    {
        [Header("Common")]
        [SerializeField]
        private Text outputTextField;

        [Header("Request Parameters Fields")]
        [SerializeField]
        private InputField registerParametersField;
        [SerializeField]
        private InputField loginParametersField;
        [SerializeField]
        private InputField getActivityParametersField;
        [SerializeField]
        private InputField postStoryParametersField;
        [SerializeField]
        private InputField deleteStoryParametersField;

        private string[] GetRequestParameters(string input)
        {
            // Spaces are removed everywhere, not only around commas: "abc, 12" gives ["abc",
            // "12"], and "a b" gives ["ab"]. An empty field gives one empty string, so converting
            // params[0] to an int throws FormatException.
            return input.Replace(" ", string.Empty).Split(',');
        }

        private void OnSuccess<T>(T res) where T : class, new()
        {
            // Pretty-printed JSON; JsonUtility writes only the fields it can serialize.
            string json = JsonUtility.ToJson(res, true);

            Debug.Log(json);
            outputTextField.text = json;
        }

        private void OnDeletion()
        {
            string message = "DELETE operation performed successfuly.";

            Debug.Log(message);
            outputTextField.text = message;
        }

        private void OnError(Exception err)
        {
            Debug.LogError(err.Message);
            outputTextField.text = err.Message;
        }

        private void OnErrorString(string err)
        {
            Debug.LogError(err);
            outputTextField.text = err;
        }

        public void Register()
        {
            string[] @params = GetRequestParameters(registerParametersField.text);

            string code = @params[0];
            Singleton<ServerCommunicationManager>.Instance.Register(code, OnSuccess<UserRegisterResponse>, OnError);
        }

        public void Login()
        {
            string[] @params = GetRequestParameters(loginParametersField.text);

            string accessCode = @params[0];
            // Login is the only request here that also takes a string error callback, which goes
            // to OnErrorString.
            Singleton<ServerCommunicationManager>.Instance.Login(accessCode, OnSuccess<UserLoginResponse>, OnErrorString, OnError);
        }

        public void GetActivities()
        {
            Singleton<ServerCommunicationManager>.Instance.GetActivities(OnSuccess<GetActivitiesResponse>, OnError);
        }

        public void GetActivity()
        {
            string[] @params = GetRequestParameters(getActivityParametersField.text);

            int activityId = Convert.ToInt32(@params[0]);
            Singleton<ServerCommunicationManager>.Instance.GetActivity(activityId, OnSuccess<GetActivityResponse>, OnError);
        }

        public void GetStories()
        {
            Singleton<ServerCommunicationManager>.Instance.GetStories(OnSuccess<GetStoriesResponse>, OnError);
        }

        public void PostStory()
        {
            string[] @params = GetRequestParameters(postStoryParametersField.text);

            // Split always yields at least one element, so an empty field gives an empty word. The
            // id falls back to -1 when only one value is given.
            string word = @params.Length > 0 ? @params[0] : null;
            int id = @params.Length > 1 ? Convert.ToInt32(@params[1]) : -1;

            Singleton<ServerCommunicationManager>.Instance.PostStory(word, id, OnSuccess<PostStoryResponse>, OnError);
        }

        public void DeleteStory()
        {
            string[] @params = GetRequestParameters(deleteStoryParametersField.text);

            int storyId = Convert.ToInt32(@params[0]);
            // A delete returns no body, so success goes to OnDeletion with a fixed message.
            Singleton<ServerCommunicationManager>.Instance.DeleteStory(storyId, OnDeletion, OnError);
        }

        public void GetStoryCharacters()
        {
            Singleton<ServerCommunicationManager>.Instance.GetStoryCharacters(OnSuccess<GetStoryCharactersResponse>, OnError);
        }

        public void GetCharacterBodies()
        {
            Singleton<ServerCommunicationManager>.Instance.GetCharacterBodies(OnSuccess<GetCharacterBodiesResponse>, OnError);
        }

        public void GetCharacterFaces()
        {
            Singleton<ServerCommunicationManager>.Instance.GetCharacterFaces(OnSuccess<GetCharacterFacesResponse>, OnError);
        }

        public void GetCharacterHeads()
        {
            Singleton<ServerCommunicationManager>.Instance.GetCharacterHeads(OnSuccess<GetCharacterHeadsResponse>, OnError);
        }

        public void GetStages()
        {
            Singleton<ServerCommunicationManager>.Instance.GetStages(OnSuccess<GetStagesResponse>, OnError);
        }
    }
}
