// Stand-in for the app's REST server (the online back end that Communication/Endpoints.cs names): answers the
// routes ServerCommunicationManager calls from an in-memory store (Store.cs), everything computed from the
// request. Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT ; prints
// "Listening on http://127.0.0.1:PORT" once ready. Activities come from activities.json beside the program.
//
// Routes. "auth": needs "Authorization: Bearer <token>" from register or login, else 401. A POST whose body
// (JSON or form) has "_method" is handled as that method. Failures answer {success:false,message} with
// 400 (malformed body), 401, 402 (login), 404 (not found or not the user's), 405, 406 (search) or 422.
//   POST   /api/register               {name}                 201 {success,message,register:{access_token,name,id,name_code,code,credential}}
//   POST   /api/login                  {name_code}            200 {success,message,login:{token,name}}; unknown credential 402
//   GET    /api/activities                                    200 {success,message,activities:[Activity]}
//   GET    /api/activities/{id}                               200 {success,message,activity}
//   GET    /api/activities_search?filter_text=CODE            200 {success,message,activities:[codes containing CODE, exact first]}; none 406
//   GET    /api/stories                auth                   200 {success,message,stories:[Story]} (the user's)
//   GET    /api/stories/{id}           auth                   200 {success,message,story}
//   POST   /api/stories                auth {name[,activity_id]}          201 {success,message,story}
//   POST   /api/stories/{id}           auth {_method:PUT,name}            200 {success,message,story}
//   DELETE /api/stories/{id}           auth                   200 {success,message} (with its phases, images, characters, objectives)
//   GET    /api/phases/{id}            auth                   200 {success,message,phase}
//   POST   /api/phases                 auth PhaseRequest                  201 {success,message,phase}
//   POST   /api/phases/{id}            auth PhaseRequest, _method PUT     200 {success,message,phase}
//   POST   /api/phase_images           auth form: phase_id, file          201 {success,message,phase_image:{id,file_url}}
//   POST   /api/phase_images/{id}      auth form: _method=PUT, phase_id, file   200 {success,message,asset:{id,file_url}}
//   GET    /api/story_characters       auth                   200 {success,message,story_characters:[StoryCharacter]}
//   POST   /api/story_characters       auth form: story_id,name,age,likes,dislikes,other,slot_index,
//                                      character_contexture_id,character_{head,face,body,expression}_id,asset_id,
//                                      skin_color,hair_color, files thumb and icon   201 {success,message,story_character}
//   POST   /api/story_characters/{id}  auth same form with _method=PUT (fields not sent keep their value)  200 same
//   DELETE /api/story_characters/{id}  auth                   200 {success,message}
//   POST   /api/story_objectives       auth {story_id,objective_id}       201 {success,message,story_objective,archievement}
//   GET    /api/student_archievements  auth                   200 {success,message,achievements:[{id,title,description}]}
//   POST   /api/student_archievements  auth {archievement_id}             201 {success,message,archievement}
//   GET    /api/assets, /api/stages, /api/character_bodies, /api/character_faces, /api/character_heads
//                                                             200 {success,message,<assets|stages|character_...>:[]} (no content database)
//   GET    /api/assets/{id}                                   404
//   GET    /files/{name}                                      200 the uploaded bytes (phase images, character thumbs and icons)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;

namespace PrivaNia.Server
{
    public static class Program
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };

        private static Store store;

        public static async Task Main(string[] args)
        {
            string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "activities.json"));
            store = new Store(JsonSerializer.Deserialize<GetActivitiesResponse>(seed, Json).activities);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();

            app.MapPost("/api/register", (HttpContext c) => Handle(c, false, (u, b, f) => store.Register(b)));
            app.MapPost("/api/login", (HttpContext c) => Handle(c, false, (u, b, f) => store.Login(b)));

            app.MapGet("/api/activities", (HttpContext c) => Handle(c, false, (u, b, f) => store.GetActivities()));
            app.MapGet("/api/activities/{id:int}", (HttpContext c, int id) => Handle(c, false, (u, b, f) => store.GetActivity(id)));
            app.MapGet("/api/activities_search", (HttpContext c) =>
                Handle(c, false, (u, b, f) => store.SearchActivities(c.Request.Query["filter_text"].FirstOrDefault())));

            app.MapGet("/api/stories", (HttpContext c) => Handle(c, true, (u, b, f) => store.GetStories(u, f)));
            app.MapGet("/api/stories/{id:int}", (HttpContext c, int id) => Handle(c, true, (u, b, f) => store.GetStory(u, id, f)));
            app.MapPost("/api/stories", (HttpContext c) =>
                Handle(c, true, (u, b, f) => Method(c, b) == "POST" ? store.PostStory(u, b, f) : NotAllowed()));
            app.MapMethods("/api/stories/{id:int}", new[] { "POST", "PUT", "DELETE" }, (HttpContext c, int id) =>
                Handle(c, true, (u, b, f) => Method(c, b) switch
                {
                    "PUT" => store.PutStory(u, id, b, f),
                    "DELETE" => store.DeleteStory(u, id),
                    _ => NotAllowed(),
                }));

            app.MapGet("/api/phases/{id:int}", (HttpContext c, int id) => Handle(c, true, (u, b, f) => store.GetPhase(u, id, f)));
            app.MapPost("/api/phases", (HttpContext c) =>
                Handle(c, true, (u, b, f) => Method(c, b) == "POST" ? store.SavePhase(u, 0, Phase(b), f) : NotAllowed()));
            app.MapMethods("/api/phases/{id:int}", new[] { "POST", "PUT" }, (HttpContext c, int id) =>
                Handle(c, true, (u, b, f) => Method(c, b) == "PUT" ? store.SavePhase(u, id, Phase(b), f) : NotAllowed()));

            app.MapPost("/api/phase_images", (HttpContext c) =>
                Handle(c, true, (u, b, f) => Method(c, b) == "POST" ? store.PostPhaseImage(u, b, f) : NotAllowed()));
            app.MapMethods("/api/phase_images/{id:int}", new[] { "POST", "PUT" }, (HttpContext c, int id) =>
                Handle(c, true, (u, b, f) => Method(c, b) == "PUT" ? store.PutPhaseImage(u, id, b, f) : NotAllowed()));

            app.MapGet("/api/story_characters", (HttpContext c) => Handle(c, true, (u, b, f) => store.GetStoryCharacters(u, f)));
            app.MapPost("/api/story_characters", (HttpContext c) =>
                Handle(c, true, (u, b, f) => Method(c, b) == "POST" ? store.SaveStoryCharacter(u, 0, b, f) : NotAllowed()));
            app.MapMethods("/api/story_characters/{id:int}", new[] { "POST", "PUT", "DELETE" }, (HttpContext c, int id) =>
                Handle(c, true, (u, b, f) => Method(c, b) switch
                {
                    "PUT" => store.SaveStoryCharacter(u, id, b, f),
                    "DELETE" => store.DeleteStoryCharacter(u, id),
                    _ => NotAllowed(),
                }));

            app.MapPost("/api/story_objectives", (HttpContext c) => Handle(c, true, (u, b, f) => store.PostStoryObjective(u, b)));
            app.MapGet("/api/student_archievements", (HttpContext c) => Handle(c, true, (u, b, f) => store.GetStudentAchievements(u)));
            app.MapPost("/api/student_archievements", (HttpContext c) => Handle(c, true, (u, b, f) => store.PostStudentAchievement(u, b)));

            foreach (string list in new[] { "assets", "stages", "character_bodies", "character_faces", "character_heads" })
            {
                app.MapGet("/api/" + list, (HttpContext c) => Handle(c, false, (u, b, f) =>
                    new Reply(200, new Dictionary<string, object> { ["success"] = true, ["message"] = null, [list] = new object[0] })));
            }
            app.MapGet("/api/assets/{id:int}", (HttpContext c) =>
                Handle(c, false, (u, b, f) => new Reply(404, new { success = false, message = "Asset not found." })));

            app.MapGet("/files/{name}", (string name) =>
            {
                (byte[] Data, string ContentType)? file;
                lock (store)
                {
                    file = store.File(name);
                }
                return file is { } found ? Results.Bytes(found.Data, found.ContentType) : Results.Json(new { success = false, message = "File not found." }, Json, statusCode: 404);
            });
            app.MapFallback(() => Results.Json(new { success = false, message = "Not found." }, Json, statusCode: 404));

            await app.StartAsync();
            Console.WriteLine("Listening on " + app.Urls.First());
            Console.Out.Flush();
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// The client's [Serializable] classes are written as JsonUtility writes them: public fields only, not
        /// their properties (IDatabaseObject's Id and Name), the base class's fields (success, message) first.
        /// Anonymous answers keep theirs.
        /// </summary>
        private static void FieldsOnly(JsonTypeInfo type)
        {
            if (type.Kind == JsonTypeInfoKind.Object && type.Type.IsDefined(typeof(SerializableAttribute), false))
            {
                foreach (JsonPropertyInfo property in type.Properties.ToList())
                {
                    if (property.AttributeProvider is PropertyInfo)
                    {
                        type.Properties.Remove(property);
                    }
                    else if (((FieldInfo)property.AttributeProvider).DeclaringType != type.Type)
                    {
                        property.Order = -1;
                    }
                }
            }
        }

        private static Reply NotAllowed() => new Reply(405, new { success = false, message = "Method not allowed." });

        /// <summary>The method the request stands for: a POST's "_method" field, else its own.</summary>
        private static string Method(HttpContext context, Body body) =>
            context.Request.Method == "POST" && !string.IsNullOrEmpty(body.Get("_method")) ? body.Get("_method").ToUpperInvariant() : context.Request.Method;

        private static PhaseRequest Phase(Body body) =>
            body.Json == null ? null : JsonSerializer.Deserialize<PhaseRequest>(body.Json, Json);

        /// <summary>
        /// Reads the body, finds the token's user (401 when a route needs one and there is none) and runs the
        /// route under the store's lock, then writes its reply. The route gets the user, the body and the address
        /// files are served under.
        /// </summary>
        private static async Task Handle(HttpContext context, bool auth, Func<User, Body, string, Reply> route)
        {
            Body body;
            try
            {
                body = await ReadBody(context.Request);
            }
            catch (Exception e) when (e is JsonException || e is InvalidDataException || e is IOException)
            {
                await Results.Json(new { success = false, message = "Malformed body: " + e.Message }, Json, statusCode: 400).ExecuteAsync(context);
                return;
            }
            string header = context.Request.Headers.Authorization.FirstOrDefault();
            string token = header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
            string fileBase = context.Request.Scheme + "://" + context.Request.Host + "/files/";
            Reply reply;
            try
            {
                lock (store)
                {
                    User user = store.UserForToken(token);
                    reply = auth && user == null ? Store.Unauthenticated() : route(user, body, fileBase);
                }
            }
            catch (JsonException e)
            {
                reply = new Reply(400, new { success = false, message = "Malformed body: " + e.Message });
            }
            await Results.Json(reply.Body, Json, statusCode: reply.Status).ExecuteAsync(context);
        }

        /// <summary>Form fields and files (urlencoded or multipart), or a JSON object's top-level values as text.</summary>
        private static async Task<Body> ReadBody(HttpRequest request)
        {
            var body = new Body();
            if (request.HasFormContentType)
            {
                IFormCollection form = await request.ReadFormAsync();
                foreach (var field in form)
                {
                    body.Fields[field.Key] = field.Value.ToString();
                }
                foreach (IFormFile file in form.Files)
                {
                    using var data = new MemoryStream();
                    await file.CopyToAsync(data);
                    body.Files[file.Name] = (data.ToArray(), file.FileName, file.ContentType);
                }
                return body;
            }
            string text = await new StreamReader(request.Body).ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text))
            {
                return body;
            }
            body.Json = text;
            using JsonDocument document = JsonDocument.Parse(text);
            if (document.RootElement.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                {
                    switch (property.Value.ValueKind)
                    {
                        case JsonValueKind.String:
                            body.Fields[property.Name] = property.Value.GetString();
                            break;
                        case JsonValueKind.Number:
                            body.Fields[property.Name] = property.Value.GetRawText();
                            break;
                        case JsonValueKind.True:
                        case JsonValueKind.False:
                            body.Fields[property.Name] = property.Value.GetBoolean() ? "1" : "0";
                            break;
                    }
                }
            }
            return body;
        }
    }
}
