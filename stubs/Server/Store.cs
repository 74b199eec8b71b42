// Stand-in for the app's REST server: its database, kept in memory. Answers are the client's own model and
// response classes (field names are the keys); records only for what those classes don't hold.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;

namespace PrivaNia.Server
{
    public class User
    {
        public int Id;
        public string Name;
        public int Code;
        public string NameCode;
    }

    public class StoryRecord
    {
        public int Id;
        public int UserId;
        public string Name;
        public int ActivityId;
    }

    public class PhaseRecord
    {
        public int Id;
        public PhaseRequest Data;
    }

    public class PhaseImageRecord
    {
        public int Id;
        public int PhaseId;
        public string FileName;
    }

    public class StoryCharacterRecord
    {
        public int Id;
        public int StoryId;
        public string Name, Age, Likes, Dislikes, Other, SkinColor, HairColor;
        public int SlotIndex;
        public int ContextureId;
        public int? HeadId, FaceId, BodyId, ExpressionId, AssetId;
        public string ThumbFile, IconFile;
    }

    /// <summary>What a route answers: the status code and the body to write as JSON.</summary>
    public record Reply(int Status, object Body);

    /// <summary>A request's fields (form or top-level JSON values as text), its files and its raw JSON text.</summary>
    public class Body
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public Dictionary<string, (byte[] Data, string FileName, string ContentType)> Files =
            new Dictionary<string, (byte[], string, string)>();
        public string Json;

        public string Get(string key) => Fields.TryGetValue(key, out string value) ? value : null;

        public int? Int(string key) =>
            int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : null;
    }

    /// <summary>
    /// The in-memory database. Every method is called under one lock, takes the calling user (null when the
    /// request carried no valid token) and answers a Reply. fileBase is the absolute address files are served
    /// under ("http://host:port/files/"), taken from the request.
    /// </summary>
    public class Store
    {
        private readonly List<Activity> activities;
        private readonly List<User> users = new List<User>();
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        private readonly List<StoryRecord> stories = new List<StoryRecord>();
        private readonly List<PhaseRecord> phases = new List<PhaseRecord>();
        private readonly List<PhaseImageRecord> phaseImages = new List<PhaseImageRecord>();
        private readonly List<StoryCharacterRecord> characters = new List<StoryCharacterRecord>();
        private readonly List<StoryObjective> objectives = new List<StoryObjective>();
        private readonly Dictionary<int, List<int>> achievements = new Dictionary<int, List<int>>();
        private readonly Dictionary<string, (byte[] Data, string ContentType)> files =
            new Dictionary<string, (byte[], string)>();
        private readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();

        public Store(List<Activity> activities)
        {
            this.activities = activities;
        }

        /// <summary>Ids count up from 1 per kind of record, as a database table's would.</summary>
        private int NextId(string kind) => lastIds[kind] = lastIds.GetValueOrDefault(kind) + 1;

        private static Reply Ok(object body, int status = 200) => new Reply(status, body);

        private static Reply Fail(int status, string message) => new Reply(status, new { success = false, message });

        public static Reply Unauthenticated() => Fail(401, "Unauthenticated.");

        public User UserForToken(string token) => token != null && tokens.TryGetValue(token, out User user) ? user : null;

        public (byte[] Data, string ContentType)? File(string name) =>
            files.TryGetValue(name, out var file) ? file : null;

        private string NewToken(User user)
        {
            string token = user.Id + "|" + Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
            tokens[token] = user;
            return token;
        }

        /// <summary>Stores an uploaded file under a new unique name and gives that name.</summary>
        private string SaveFile((byte[] Data, string FileName, string ContentType) file)
        {
            string original = string.IsNullOrEmpty(file.FileName) ? "file" : file.FileName;
            string safe = new string(original.Select(c => char.IsAsciiLetterOrDigit(c) || c == '.' || c == '-' || c == '_' ? c : '_').ToArray());
            string name = NextId("files") + "-" + safe;
            files[name] = (file.Data, string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
            return name;
        }

        private static string Url(string fileBase, string fileName) =>
            fileName == null ? null : fileBase + Uri.EscapeDataString(fileName);

        #region Auth

        public Reply Register(Body body)
        {
            string name = body.Get("name");
            if (string.IsNullOrEmpty(name))
            {
                return Fail(422, "The name field is required.");
            }
            List<User> sameName = users.Where(u => u.Name == name).ToList();
            int code = sameName.Count == 0 ? 0 : sameName.Max(u => u.Code) + 1;
            if (code > 9999)
            {
                return Fail(422, "No code is left for this name.");
            }
            var user = new User { Id = NextId("users"), Name = name, Code = code, NameCode = name + "-" + code.ToString("D4") };
            users.Add(user);
            return Ok(new UserRegisterResponse
            {
                success = true,
                message = "User registered.",
                register = new Register
                {
                    access_token = NewToken(user),
                    name = user.Name,
                    id = user.Id,
                    name_code = user.NameCode,
                    code = user.Code,
                    credential = user.NameCode,
                },
            }, 201);
        }

        public Reply Login(Body body)
        {
            string nameCode = body.Get("name_code");
            User user = users.FirstOrDefault(u => u.NameCode == nameCode);
            if (user == null)
            {
                return Fail(402, "The credential is not valid.");
            }
            return Ok(new UserLoginResponse { success = true, message = "Logged in.", login = new Login { token = NewToken(user), name = user.Name } });
        }

        #endregion

        #region Activities

        public Reply GetActivities() => Ok(new GetActivitiesResponse { success = true, activities = activities });

        public Reply GetActivity(int id)
        {
            Activity activity = activities.FirstOrDefault(a => a.id == id);
            return activity == null ? Fail(404, "Activity not found.") : Ok(new GetActivityResponse { success = true, activity = activity });
        }

        /// <summary>Activities whose code contains the text (any case), an exact match first; 406 when none does.</summary>
        public Reply SearchActivities(string filterText)
        {
            filterText ??= "";
            List<Activity> found = activities
                .Where(a => a.code != null && a.code.Contains(filterText, StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => a.code == filterText ? 0 : 1)
                .ThenBy(a => a.id)
                .ToList();
            if (found.Count == 0)
            {
                return Fail(406, "No activity has the code '" + filterText + "'.");
            }
            return Ok(new GetActivitiesResponse { success = true, activities = found });
        }

        #endregion

        #region Stories

        private StoryRecord OwnStory(User user, int id) => stories.FirstOrDefault(s => s.Id == id && s.UserId == user.Id);

        private PhaseRecord OwnPhase(User user, int id)
        {
            PhaseRecord phase = phases.FirstOrDefault(p => p.Id == id);
            return phase != null && OwnStory(user, phase.Data.story_id) != null ? phase : null;
        }

        private Story StoryJson(StoryRecord story, string fileBase)
        {
            User user = users.First(u => u.Id == story.UserId);
            List<PhaseRecord> storyPhases = phases.Where(p => p.Data.story_id == story.Id)
                .OrderBy(p => p.Data.order).ThenBy(p => p.Id).ToList();
            PhaseImageRecord thumbnail = storyPhases.Where(p => p.Data.order == 0)
                .SelectMany(p => phaseImages.Where(i => i.PhaseId == p.Id)).FirstOrDefault();
            return new Story
            {
                id = story.Id,
                thumbnail_url = thumbnail == null ? null : Url(fileBase, thumbnail.FileName),
                name = story.Name,
                student = new Student { id = user.Id, name = user.Name, name_code = user.NameCode },
                activity = activities.FirstOrDefault(a => a.id == story.ActivityId) ?? new Activity(),
                story_phase = storyPhases.Select(p => PhaseJson(p, fileBase)).ToList(),
                story_characters = characters.Where(c => c.StoryId == story.Id).Select(c => CharacterJson(c, fileBase)).ToList(),
                story_objectives = objectives.Where(o => o.story_id == story.Id).ToList(),
            };
        }

        public Reply GetStories(User user, string fileBase) =>
            Ok(new GetStoriesResponse { success = true, stories = stories.Where(s => s.UserId == user.Id).Select(s => StoryJson(s, fileBase)).ToList() });

        public Reply GetStory(User user, int id, string fileBase)
        {
            StoryRecord story = OwnStory(user, id);
            return story == null ? Fail(404, "Story not found.") : Ok(new GetStoryResponse { success = true, story = StoryJson(story, fileBase) });
        }

        public Reply PostStory(User user, Body body, string fileBase)
        {
            string name = body.Get("name");
            if (string.IsNullOrEmpty(name))
            {
                return Fail(422, "The name field is required.");
            }
            int activityId = body.Int("activity_id") ?? 0;
            if (activityId > 0 && activities.All(a => a.id != activityId))
            {
                return Fail(422, "The selected activity id is invalid.");
            }
            var story = new StoryRecord { Id = NextId("stories"), UserId = user.Id, Name = name, ActivityId = Math.Max(activityId, 0) };
            stories.Add(story);
            return Ok(new PostStoryResponse { success = true, message = "Story created.", story = StoryJson(story, fileBase) }, 201);
        }

        public Reply PutStory(User user, int id, Body body, string fileBase)
        {
            StoryRecord story = OwnStory(user, id);
            if (story == null)
            {
                return Fail(404, "Story not found.");
            }
            if (!string.IsNullOrEmpty(body.Get("name")))
            {
                story.Name = body.Get("name");
            }
            return Ok(new PostStoryResponse { success = true, message = "Story updated.", story = StoryJson(story, fileBase) });
        }

        /// <summary>Removes the story with its phases, their images, its characters and its objectives.</summary>
        public Reply DeleteStory(User user, int id)
        {
            StoryRecord story = OwnStory(user, id);
            if (story == null)
            {
                return Fail(404, "Story not found.");
            }
            foreach (PhaseRecord phase in phases.Where(p => p.Data.story_id == id).ToList())
            {
                foreach (PhaseImageRecord image in phaseImages.Where(i => i.PhaseId == phase.Id).ToList())
                {
                    files.Remove(image.FileName);
                    phaseImages.Remove(image);
                }
                phases.Remove(phase);
            }
            foreach (StoryCharacterRecord character in characters.Where(c => c.StoryId == id).ToList())
            {
                RemoveCharacter(character);
            }
            objectives.RemoveAll(o => o.story_id == id);
            stories.Remove(story);
            return Ok(new { success = true, message = "Story deleted." });
        }

        #endregion

        #region Phases

        private Phase PhaseJson(PhaseRecord phase, string fileBase)
        {
            PhaseRequest d = phase.Data;
            return new Phase
            {
                id = phase.Id,
                story_id = d.story_id,
                music_asset_id = d.music_asset_id,
                phase_status_id = d.phase_status_id,
                order = d.order,
                text = d.text,
                annotations = d.annotations,
                key_words = d.key_words,
                stage_position_x = d.stage_position_x,
                is_finished = d.is_finished,
                is_day = d.is_day,
                stage = new Stage { id = d.stage_id, stage_type = new StageType() },
                images = phaseImages.Where(i => i.PhaseId == phase.Id).Select(i => new PhaseImage { id = i.Id, file_url = Url(fileBase, i.FileName) }).ToArray(),
                assets = d.assets ?? new PhaseAsset[0],
                characters = d.characters ?? new PhaseCharacter[0],
            };
        }

        public Reply GetPhase(User user, int id, string fileBase)
        {
            PhaseRecord phase = OwnPhase(user, id);
            return phase == null ? Fail(404, "Phase not found.") : Ok(new GetPhaseResponse { success = true, phase = PhaseJson(phase, fileBase) });
        }

        /// <summary>Creates (id 0) or replaces a phase from the request; a phase character without an id gets one.</summary>
        public Reply SavePhase(User user, int id, PhaseRequest request, string fileBase)
        {
            if (request == null)
            {
                return Fail(422, "The phase is missing.");
            }
            PhaseRecord phase = id == 0 ? new PhaseRecord { Id = NextId("phases") } : OwnPhase(user, id);
            if (phase == null)
            {
                return Fail(404, "Phase not found.");
            }
            if (OwnStory(user, request.story_id) == null)
            {
                return Fail(422, "The selected story id is invalid.");
            }
            foreach (PhaseCharacter character in request.characters ?? new PhaseCharacter[0])
            {
                if (character.id == 0)
                {
                    character.id = NextId("phase_characters");
                }
            }
            request._method = null;
            phase.Data = request;
            if (id == 0)
            {
                phases.Add(phase);
            }
            return Ok(new PhaseResponse { success = true, message = id == 0 ? "Phase created." : "Phase updated.", phase = PhaseJson(phase, fileBase) }, id == 0 ? 201 : 200);
        }

        #endregion

        #region Phase images

        public Reply PostPhaseImage(User user, Body body, string fileBase)
        {
            PhaseRecord phase = OwnPhase(user, body.Int("phase_id") ?? 0);
            if (phase == null)
            {
                return Fail(422, "The selected phase id is invalid.");
            }
            if (!body.Files.TryGetValue("file", out var file))
            {
                return Fail(422, "The file field is required.");
            }
            var image = new PhaseImageRecord { Id = NextId("phase_images"), PhaseId = phase.Id, FileName = SaveFile(file) };
            phaseImages.Add(image);
            return Ok(new PostPhaseImageResponse { success = true, message = "Phase image created.", phase_image = new PhaseImage { id = image.Id, file_url = Url(fileBase, image.FileName) } }, 201);
        }

        /// <summary>Moves the image to the phase sent and replaces its file with the one sent, if any.</summary>
        public Reply PutPhaseImage(User user, int id, Body body, string fileBase)
        {
            PhaseImageRecord image = phaseImages.FirstOrDefault(i => i.Id == id && OwnPhase(user, i.PhaseId) != null);
            if (image == null)
            {
                return Fail(404, "Phase image not found.");
            }
            if (body.Int("phase_id") is int phaseId)
            {
                if (OwnPhase(user, phaseId) == null)
                {
                    return Fail(422, "The selected phase id is invalid.");
                }
                image.PhaseId = phaseId;
            }
            if (body.Files.TryGetValue("file", out var file))
            {
                files.Remove(image.FileName);
                image.FileName = SaveFile(file);
            }
            return Ok(new PutPhaseImageResponse { success = true, message = "Phase image updated.", asset = new PhaseImage { id = image.Id, file_url = Url(fileBase, image.FileName) } });
        }

        #endregion

        #region Story characters

        private static CharacterBodyPart Part(int? id) => new CharacterBodyPart { id = id ?? 0 };

        private StoryCharacter CharacterJson(StoryCharacterRecord c, string fileBase) => new StoryCharacter
        {
            id = c.Id,
            name = c.Name,
            age = c.Age,
            likes = c.Likes,
            dislikes = c.Dislikes,
            other = c.Other,
            thumb_url = Url(fileBase, c.ThumbFile),
            icon_url = Url(fileBase, c.IconFile),
            skin_color = c.SkinColor,
            hair_color = c.HairColor,
            slot_index = c.SlotIndex.ToString(CultureInfo.InvariantCulture),
            asset = new Asset { id = c.AssetId ?? 0, asset_type = new AssetType() },
            character_contexture_id = c.ContextureId,
            character_face = Part(c.FaceId),
            character_head = Part(c.HeadId),
            character_body = Part(c.BodyId),
            character_expression = Part(c.ExpressionId),
        };

        public Reply GetStoryCharacters(User user, string fileBase) => Ok(new GetStoryCharactersResponse
        {
            success = true,
            story_characters = characters.Where(c => OwnStory(user, c.StoryId) != null).Select(c => CharacterJson(c, fileBase)).ToList(),
        });

        /// <summary>Creates (id 0) or updates a character; on update a field that was not sent keeps its value.</summary>
        public Reply SaveStoryCharacter(User user, int id, Body body, string fileBase)
        {
            StoryCharacterRecord c = id == 0 ? new StoryCharacterRecord { Id = NextId("story_characters") }
                : characters.FirstOrDefault(x => x.Id == id && OwnStory(user, x.StoryId) != null);
            if (c == null)
            {
                return Fail(404, "Story character not found.");
            }
            if (body.Int("story_id") is int storyId)
            {
                if (OwnStory(user, storyId) == null)
                {
                    return Fail(422, "The selected story id is invalid.");
                }
                c.StoryId = storyId;
            }
            else if (id == 0)
            {
                return Fail(422, "The story id field is required.");
            }
            c.Name = body.Get("name") ?? c.Name;
            c.Age = body.Get("age") ?? c.Age;
            c.Likes = body.Get("likes") ?? c.Likes;
            c.Dislikes = body.Get("dislikes") ?? c.Dislikes;
            c.Other = body.Get("other") ?? c.Other;
            c.SkinColor = body.Get("skin_color") ?? c.SkinColor;
            c.HairColor = body.Get("hair_color") ?? c.HairColor;
            c.SlotIndex = body.Int("slot_index") ?? c.SlotIndex;
            c.ContextureId = body.Int("character_contexture_id") ?? c.ContextureId;
            c.HeadId = body.Int("character_head_id") ?? c.HeadId;
            c.FaceId = body.Int("character_face_id") ?? c.FaceId;
            c.BodyId = body.Int("character_body_id") ?? c.BodyId;
            c.ExpressionId = body.Int("character_expression_id") ?? c.ExpressionId;
            c.AssetId = body.Int("asset_id") ?? c.AssetId;
            if (body.Files.TryGetValue("thumb", out var thumb))
            {
                if (c.ThumbFile != null) files.Remove(c.ThumbFile);
                c.ThumbFile = SaveFile(thumb);
            }
            if (body.Files.TryGetValue("icon", out var icon))
            {
                if (c.IconFile != null) files.Remove(c.IconFile);
                c.IconFile = SaveFile(icon);
            }
            if (id == 0)
            {
                characters.Add(c);
            }
            return Ok(new PostStoryCharacterResponse { success = true, message = id == 0 ? "Story character created." : "Story character updated.", story_character = CharacterJson(c, fileBase) }, id == 0 ? 201 : 200);
        }

        private void RemoveCharacter(StoryCharacterRecord character)
        {
            if (character.ThumbFile != null) files.Remove(character.ThumbFile);
            if (character.IconFile != null) files.Remove(character.IconFile);
            characters.Remove(character);
        }

        public Reply DeleteStoryCharacter(User user, int id)
        {
            StoryCharacterRecord character = characters.FirstOrDefault(c => c.Id == id && OwnStory(user, c.StoryId) != null);
            if (character == null)
            {
                return Fail(404, "Story character not found.");
            }
            RemoveCharacter(character);
            return Ok(new { success = true, message = "Story character deleted." });
        }

        #endregion

        #region Objectives and achievements

        /// <summary>
        /// Links an objective to a story. The client reads this answer as PostStoryObjectiveResponse, whose only
        /// field besides success and message is "archievement" (a StudentAchievement), so the objective is
        /// given there too, as {id: objective_id}.
        /// </summary>
        public Reply PostStoryObjective(User user, Body body)
        {
            StoryRecord story = OwnStory(user, body.Int("story_id") ?? 0);
            if (story == null)
            {
                return Fail(422, "The selected story id is invalid.");
            }
            if (body.Int("objective_id") is not int objectiveId)
            {
                return Fail(422, "The objective id field is required.");
            }
            var objective = new StoryObjective
            {
                id = NextId("story_objectives"),
                story_id = story.Id,
                objective_id = objectiveId,
                created_at = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'.000000Z'", CultureInfo.InvariantCulture),
            };
            objectives.Add(objective);
            return Ok(new
            {
                success = true,
                message = "Story objective created.",
                story_objective = objective,
                archievement = Achievement(objective.objective_id),
            }, 201);
        }

        private static StudentAchievement Achievement(int id) => new StudentAchievement { id = id };

        public Reply GetStudentAchievements(User user) => Ok(new GetStudentAchievementsResponse
        {
            success = true,
            achievements = (achievements.TryGetValue(user.Id, out List<int> ids) ? ids : new List<int>()).Select(Achievement).ToList(),
        });

        /// <summary>Gives the student the achievement (once); there is no achievement database, so no title.</summary>
        public Reply PostStudentAchievement(User user, Body body)
        {
            if (body.Int("archievement_id") is not int achievementId)
            {
                return Fail(422, "The archievement id field is required.");
            }
            if (!achievements.TryGetValue(user.Id, out List<int> ids))
            {
                achievements[user.Id] = ids = new List<int>();
            }
            bool added = !ids.Contains(achievementId);
            if (added)
            {
                ids.Add(achievementId);
            }
            return Ok(new PostStudentAchievementResponse { success = true, message = added ? "Achievement unlocked." : "Achievement already unlocked.", archievement = Achievement(achievementId) }, added ? 201 : 200);
        }

        #endregion
    }
}
