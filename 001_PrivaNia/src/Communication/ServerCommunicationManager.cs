/*
 * Wraps each server endpoint in a method that builds a request, sends it with RestClient and
 * reports the outcome through caller-supplied callbacks, each invoked with ?. so any of them may
 * be null. Every URL is the base path from Endpoints plus an /api route. Register and Login store
 * the returned bearer token in RestClient's default Authorization header, so later requests carry
 * it only after one of them succeeds. Updates are sent as POST with a _method field carrying PUT,
 * either in a JSON body or a form. Login and SearchActivity read raw status codes instead of
 * letting HTTP errors reject a promise.
 */
using Proyecto26;
using PrivaNia.Common;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;
using System;
using System.Web;
using UnityEngine;

namespace PrivaNia.Communication
{
    /// <summary>
    /// Keeps no fields; the only state these calls share is RestClient.DefaultRequestHeaders,
    /// written by Register and Login.
    /// </summary>
    public class ServerCommunicationManager : Singleton<ServerCommunicationManager>
    {
        #region Story Characters
        /// <summary>
        /// Builds the multipart form shared by PostStoryCharacter and PutStoryCharacter. story_id,
        /// slot_index, character_contexture_id, thumb and icon are always added; text fields go in
        /// only when non-empty and part ids only when not -1, so an unset value omits its field
        /// instead of sending a blank or -1.
        /// </summary>
        private RequestHelper GetStoryCharactersRequestHelper(string url, StoryCharacterRequest storyCharacterRequest, int storyId, string method = "POST")
        {
             RequestHelper requestHTTP = new RequestHelper();
            WWWForm bodyForm = new WWWForm();

            // The request is always posted, so any other verb travels as a _method field; with the
            // default POST no such field is added.
            if (method != "POST")
            {
                bodyForm.AddField("_method", method);
            }

            //Set Parameters

            bodyForm.AddField("story_id", storyId);

            if (!string.IsNullOrEmpty(storyCharacterRequest.name))
            {
                bodyForm.AddField("name", storyCharacterRequest.name);
            }
            if (!string.IsNullOrEmpty(storyCharacterRequest.age))
            {
                bodyForm.AddField("age", storyCharacterRequest.age);
            }
            if (!string.IsNullOrEmpty(storyCharacterRequest.likes))
            {
                bodyForm.AddField("likes", storyCharacterRequest.likes);
            }
            if (!string.IsNullOrEmpty(storyCharacterRequest.dislikes))
            {
                bodyForm.AddField("dislikes", storyCharacterRequest.dislikes);
            }
            if (!string.IsNullOrEmpty(storyCharacterRequest.other))
            {
                bodyForm.AddField("other", storyCharacterRequest.other);
            }

            bodyForm.AddField("slot_index", storyCharacterRequest.slot_index);

            // Unlike the part ids below, this id has no -1 check and is sent whatever its value.
            bodyForm.AddField("character_contexture_id", storyCharacterRequest.character_contexture_id);
            // Example: character_head_id 4 adds character_head_id=4, while -1 adds nothing.
            if (storyCharacterRequest.character_head_id != -1)
            {
                bodyForm.AddField("character_head_id", storyCharacterRequest.character_head_id);
            }
            if (storyCharacterRequest.character_face_id != -1)
            {
                bodyForm.AddField("character_face_id", storyCharacterRequest.character_face_id);
            }
            if (storyCharacterRequest.character_body_id != -1)
            {
                bodyForm.AddField("character_body_id", storyCharacterRequest.character_body_id);
            }
            if (storyCharacterRequest.character_expression_id != -1)
            {
                bodyForm.AddField("character_expression_id", storyCharacterRequest.character_expression_id);
            }
            if (storyCharacterRequest.asset_id != -1)
            {
                bodyForm.AddField("asset_id", storyCharacterRequest.asset_id);
            }

            if (!string.IsNullOrEmpty(storyCharacterRequest.skin_color))
            {
                bodyForm.AddField("skin_color", storyCharacterRequest.skin_color);
            }
            if (!string.IsNullOrEmpty(storyCharacterRequest.hair_color))
            {
                bodyForm.AddField("hair_color", storyCharacterRequest.hair_color);
            }

            // Both images are attached under fixed field names with the caller's file names; no
            // content type is passed.
            bodyForm.AddBinaryData("thumb", storyCharacterRequest.thumb, storyCharacterRequest.thumb_file_name);
            bodyForm.AddBinaryData("icon", storyCharacterRequest.icon, storyCharacterRequest.icon_file_name);

            //Set Request helper
            requestHTTP.Uri = url;
            // The form becomes the body; no BodyString is set, so RestClient sends multipart data.
            requestHTTP.FormData = bodyForm;
            return requestHTTP;
        }
        #endregion


        /// <summary>
        /// The name goes into the JSON body as an escaped string, so a quote or backslash in it
        /// is sent as typed.
        /// </summary>
        public void Register(string name, Action<UserRegisterResponse> output, Action<Exception> errorOutput)
        {
            // JavaScriptStringEncode with true wraps the escaped name in quotes; for example the
            // name Ana "B" gives the body {"name":"Ana \"B\""}. Timeout is in seconds.
            RequestHelper requestHTTP = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + "/api/register",
                BodyString = "{\"name\":" + HttpUtility.JavaScriptStringEncode(name, true) + "}",
                Timeout = 10,
            };

            RestClient.Post<UserRegisterResponse>(requestHTTP).Then(res =>
            {
                // The token is stored before output runs, so any request the callback starts
                // already carries the Bearer header.
                RestClient.DefaultRequestHeaders["Authorization"] = "Bearer " + res.register.access_token;
                output?.Invoke(res);
   
            }).Catch(err =>
            {
                // Failures are logged and forwarded; the Authorization header is left as it was.
                Debug.LogError(err.Message);
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// Sends name_code as JSON and splits outcomes across three callbacks: output on 200,
        /// errorCodeOutput with the raw body on 402, and errorOutput on any other status or a
        /// transport error.
        /// </summary>
        public void Login(string nameCode, Action<UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
        {
            UserLogin user = new UserLogin
            {
                name_code = nameCode,
            };

            // IgnoreHttpException makes RestClient hand non-2xx responses to the callback as
            // normal results, so the switch below can see 402 instead of receiving an exception.
            RequestHelper requestHTTP = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + "/api/login",
                IgnoreHttpException = true,
                BodyString = JsonUtility.ToJson(user),
                Timeout = 10,
            };

            RestClient.Post(requestHTTP, (err, res) =>
            {
                // Error treatment
                if (err != null)
                {
                    // With HTTP statuses passed through, err covers failures that yield no status,
                    // such as a network error or timeout.
                    Debug.LogError(err.Message);
                    errorOutput?.Invoke(err);
                    return;
                }

                // 200 logs in and 402 refuses the credential; any other status is a failed
                // request.
                switch (res.StatusCode)
                {
                    case 200: // Success
                        // The callback overload returns raw text, so the body is parsed here; as
                        // in Register, the token is saved before output runs.
                        UserLoginResponse response = JsonUtility.FromJson<UserLoginResponse>(res.Text);       
                        RestClient.DefaultRequestHeaders["Authorization"] = "Bearer " + response.login.token;
                        output?.Invoke(response);
                        break;
                    case 402: // Error Treatment
                        Debug.Log("ERROR: "+res.Error);
                        // The body text goes out unparsed, so callers receive whatever message the
                        // server sent.
                        errorCodeOutput?.Invoke(res.Text);
                        break;
                    default:
                        // The HTTP error text is wrapped in a new Exception so every failure
                        // reaches errorOutput as one type.
                        errorOutput?.Invoke(new Exception(res.Error));
                        break;
                }
            });
        }

        /// <summary>
        /// Uses the promise form: any HTTP or network failure rejects and reaches errorOutput
        /// without being logged. The plain getters below follow the same pattern with their own
        /// route.
        /// </summary>
        public void GetActivities(Action<GetActivitiesResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetActivitiesResponse>(Endpoints.GetBasePath() + "/api/activities").Then(res =>
            {
                output?.Invoke(res);

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetActivity(int activityId, Action<GetActivityResponse> output, Action<Exception> errorOutput)
        {
            // The id is interpolated into the path; for example 7 requests /api/activities/7.
            RestClient.Get<GetActivityResponse>(Endpoints.GetBasePath() + $"/api/activities/{activityId}").Then(res =>
            {
                output?.Invoke(res);

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// The code is URL-encoded into the query string.
        /// </summary>
        public void SearchActivity(string activityCode, Action<Activity> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
        {
            // Example: the code AB 1&2 becomes ?filter_text=AB%201%262, so spaces and ampersands
            // cannot break the query.
            string requestParameter = "?filter_text=" + Uri.EscapeDataString(activityCode);

            // No timeout is set here, unlike Register and Login.
            RequestHelper requestHTTP = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + "/api/activities_search" + requestParameter,
                IgnoreHttpException = true,
            };

            // As in Login, HTTP errors come back as responses; statuses other than 200 and 406
            // are failed requests.
            RestClient.Get(requestHTTP, (err, res) =>
            {
                // Error treatment
                if (err != null)
                {
                    Debug.LogError(err.Message);
                    errorOutput?.Invoke(err);
                    return;
                }

                switch (res.StatusCode)
                {
                    case 200: // 200 Success
                        GetActivitiesResponse response = JsonUtility.FromJson<GetActivitiesResponse>(res.Text);
                        // Only the first result is checked, and it counts only on an exact,
                        // case-sensitive match with the searched code; searching ab1 when the
                        // first hit is AB1 goes to errorCodeOutput. A null or empty list goes
                        // there too.
                        if (response.activities != null && response.activities.Count > 0)
                        {
                            if (response.activities[0].code == activityCode)
                            {
                                output?.Invoke(response.activities[0]);
                            }
                            else
                            {
                                Debug.Log("ERROR: " + res.Error);
                                errorCodeOutput?.Invoke(res.Text);
                            }
                        }
                        else
                        {
                            Debug.Log("ERROR: " + res.Error);
                            errorCodeOutput?.Invoke(res.Text);
                        }

                        break;
                    // 406 is reported through errorCodeOutput with the raw body, the same way as a
                    // non-matching search.
                    case 406: // 406 Error Treatment
                        Debug.Log("ERROR: " + res.Error);
                        errorCodeOutput?.Invoke(res.Text);
                        break;
                    default:
                        errorOutput?.Invoke(new Exception(res.Error));
                        break;
                }
            });
        }

        /// <summary>
        /// Lists stories with the promise form; failures go straight to errorOutput.
        /// </summary>
        public void GetStories(Action<GetStoriesResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetStoriesResponse>(Endpoints.GetBasePath() + "/api/stories").Then(res =>
            {
                output?.Invoke(res);

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetStory(int storyID, Action<GetStoryResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetStoryResponse>(Endpoints.GetBasePath() + $"/api/stories/{storyID}").Then(res =>
            {
                output?.Invoke(res);

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <param name="activityId"> -1 for no activity</param>
        public void PostStory(string name, int activityId, Action<PostStoryResponse> output, Action<Exception> errorOutput)
        {
            // activityId chooses the body type: -1 sends a StoryRequest with only the name, any
            // other value an ActivityLinkedStoryRequest that adds activity_id. Both get _method
            // POST before serialisation.
            string jsonData;
            if (activityId != -1)
            {
                ActivityLinkedStoryRequest bodyRequest = new ActivityLinkedStoryRequest()
                {
                    name = name,
                    activity_id = activityId,
                };
                bodyRequest._method = "POST";
                jsonData = UnityEngine.JsonUtility.ToJson(bodyRequest);
            }
            else
            {
                StoryRequest bodyRequest = new StoryRequest()
                {
                    name = name,
                };
                bodyRequest._method = "POST";
                jsonData = UnityEngine.JsonUtility.ToJson(bodyRequest);
            }

            // The string overload posts jsonData as the body; the parsed PostStoryResponse goes to
            // output.
            RestClient.Post<PostStoryResponse>(Endpoints.GetBasePath() + "/api/stories", jsonData).Then(res =>
            {
                output?.Invoke(res);

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PutStory(int storyId, string newName, Action output, Action<Exception> errorOutput)
        {
            string jsonData;
            // The rename is posted to the story's own route with _method set to RequestMethods.PUT
            // inside the JSON.
            StoryRequest bodyRequest = new StoryRequest()
            {
                _method = Requests.RequestMethods.PUT,
                name = newName,
            };
            jsonData = UnityEngine.JsonUtility.ToJson(bodyRequest);

            // The non-generic Post leaves the response unparsed, and output receives no data.
            RestClient.Post(Endpoints.GetBasePath() + $"/api/stories/{storyId}", jsonData).Then(res =>
            {
                output?.Invoke();

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void DeleteStory(int storyId, Action output, Action<Exception> errorOutput)
        {
            // Deletion uses a real DELETE request, not a posted _method.
            RestClient.Delete(Endpoints.GetBasePath() + $"/api/stories/{storyId}").Then(res =>
            {
                output?.Invoke();

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PostStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<PostStoryCharacterResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + $"/api/story_characters";
            // The helper runs with its default method, so the form carries no _method field.
            RestClient.Post<PostStoryCharacterResponse>(GetStoryCharactersRequestHelper(url, storyCharacterRequest, storyId)).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                // The as cast yields null for errors that are not RequestException, so only
                // request failures log a response body.
                Debug.Log((err as RequestException)?.Response);
                errorOutput?.Invoke(err);
            });
        }

        public void PutStoryCharacter(int characterId, StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + $"/api/story_characters/{characterId}";
            // Passing RequestMethods.PUT makes the helper add a _method field; the helper's
            // omission rules also apply, so an empty text field or a -1 id is left out of the
            // update.
            RestClient.Post(GetStoryCharactersRequestHelper(url, storyCharacterRequest, storyId, RequestMethods.PUT)).Then(res =>
            {
                output?.Invoke();
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void DeleteStoryCharacter(int characterId, Action output, Action<Exception> errorOutput)
        {
            // Removes a character by id with a DELETE request.
            RestClient.Delete(Endpoints.GetBasePath() + $"/api/story_characters/{characterId}").Then(res =>
            {
                output?.Invoke();

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetStoryCharacters(Action<GetStoryCharactersResponse> output, Action<Exception> errorOutput)
        {
            // Fetches all story characters in one list; no story id is sent.
            RestClient.Get<GetStoryCharactersResponse>(Endpoints.GetBasePath() + $"/api/story_characters").Then(res =>
            {
                output?.Invoke(res);

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }


        /// <summary>
        /// Bodies, faces and heads are each fetched from their own route; their responses expose
        /// the parts as IDatabaseObject items through ResponseItems.
        /// </summary>
        public void GetCharacterBodies(Action<GetCharacterBodiesResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetCharacterBodiesResponse>(Endpoints.GetBasePath() + $"/api/character_bodies").Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }
        public void GetCharacterFaces(Action<GetCharacterFacesResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetCharacterFacesResponse>(Endpoints.GetBasePath() + $"/api/character_faces").Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }
        public void GetCharacterHeads(Action<GetCharacterHeadsResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetCharacterHeadsResponse>(Endpoints.GetBasePath() + $"/api/character_heads").Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// Stages come back as GetStagesResponse and are passed to output as parsed.
        /// </summary>
        public void GetStages(Action<GetStagesResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetStagesResponse>(Endpoints.GetBasePath() + $"/api/stages").Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// Unlike GetAsset, this fetches the whole asset list in one request.
        /// </summary>
        public void GetAssets(Action<GetAssetsResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetAssetsResponse>(Endpoints.GetBasePath() + $"/api/assets").Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetAsset(int assetId, Action<GetAssetResponse> output, Action<Exception> errorOutput)
        {
            RestClient.Get<GetAssetResponse>(Endpoints.GetBasePath() + $"/api/assets/{assetId}").Then(res =>
            {
                output?.Invoke(res);

            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });

        }

        public void GetPhase(int phaseId, Action<GetPhaseResponse> output, Action<Exception> errorOutput)
        {
            // string.Format puts the id in the {0} slot after the base path is joined; phaseId 12
            // yields .../api/phases/12.
            RestClient.Get<GetPhaseResponse>(string.Format(Endpoints.GetBasePath() + "/api/phases/{0}", phaseId)).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PostPhase(PhaseRequest phaseRequest, Action<PhaseResponse> output, Action<Exception> errorOutput)
        {
            // This writes _method on the caller's own PhaseRequest, so reusing the same object
            // later in PutPhase overwrites it with PUT.
            phaseRequest._method = Requests.RequestMethods.POST;
            string jsonData = UnityEngine.JsonUtility.ToJson(phaseRequest);

            RestClient.Post<PhaseResponse>(Endpoints.GetBasePath() + "/api/phases", jsonData).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }
        public void PutPhase(int phaseId, PhaseRequest phaseRequest, Action<PhaseResponse> output, Action<Exception> errorOutput)
        {
            // Posts to the phase's route with _method PUT in the JSON; the reply is parsed into a
            // PhaseResponse as in PostPhase.
            phaseRequest._method = Requests.RequestMethods.PUT;
            string jsonData = UnityEngine.JsonUtility.ToJson(phaseRequest);

            RestClient.Post<PhaseResponse>(Endpoints.GetBasePath() + $"/api/phases/{phaseId}", jsonData).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PostPhaseImage(int phaseId, byte[] image, string fileName, Action<PostPhaseImageResponse> output, Action<Exception> errorOutput)
        {
            WWWForm requestData = new WWWForm();
            requestData.AddField("phase_id", phaseId);
            // The image is labelled image/png whatever its bytes are, under the caller's file
            // name.
            requestData.AddBinaryData("file", image, fileName, "image/png");
            RequestHelper requestHTTP = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + "/api/phase_images",
                FormData = requestData
            };

            RestClient.Post<PostPhaseImageResponse>(requestHTTP).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PutPhaseImage(int phaseImageId, int phaseId, byte[] image, string fileName, Action<PutPhaseImageResponse> output, Action<Exception> errorOutput)
        {
            WWWForm requestData = new WWWForm();
            // The verb travels as a form field because the request itself is a POST; phaseImageId
            // picks the route and phase_id goes in the body.
            requestData.AddField("_method", "PUT");
            requestData.AddField("phase_id", phaseId);
            requestData.AddBinaryData("file", image, fileName, "image/png");
            RequestHelper requestHTTP = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + $"/api/phase_images/{phaseImageId}",
                FormData = requestData
            };

            RestClient.Post<PutPhaseImageResponse>(requestHTTP).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetStudentAchievements(Action<GetStudentAchievementsResponse> output, Action<Exception> errorOutput)
        {
            // Reads from the same route that PostStudentAchievement writes to.
            RestClient.Get<GetStudentAchievementsResponse>(Endpoints.GetBasePath() + $"/api/student_archievements").Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PostStudentAchievement(int achievementId, Action<PostStudentAchievementResponse> output, Action<Exception> errorOutput)
        {
            // Only the achievement id goes into the JSON body.
            StudentAchievementRequest postStudentAchievement = new StudentAchievementRequest
            {
                archievement_id = achievementId
            };
            string jsonData = JsonUtility.ToJson(postStudentAchievement);

            RestClient.Post<PostStudentAchievementResponse>(Endpoints.GetBasePath() + $"/api/student_archievements", jsonData).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PostStoryObjective(int storyId, int objectiveId, Action<PostStoryObjectiveResponse> output, Action<Exception> errorOutput)
        {
            // The body links one objective to one story by id; neither id is checked here.
            StoryObjectiveRequest storyObjective = new StoryObjectiveRequest();
            storyObjective.story_id = storyId;
            storyObjective.objective_id = objectiveId;

            string jsonData = JsonUtility.ToJson(storyObjective);
            RestClient.Post<PostStoryObjectiveResponse>(Endpoints.GetBasePath() + "/api/story_objectives", jsonData).Then(res =>
            {
                output?.Invoke(res);
            }).Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }
    }
}
