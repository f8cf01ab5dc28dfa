// Stand-in for the app's backend server: its data. The JSON files of the data folder, which a user edits
// (each is read again when it changes), and what the app posted, kept in memory and in data/posted/
// (state.json is what is served back and is read again at start; requests.jsonl logs every post).
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    /// <summary>A data file is missing or is no valid JSON; the request that needed it answers 500.</summary>
    public class DataFileException : Exception
    {
        public DataFileException(string message) : base(message)
        {
        }
    }

    /// <summary>What the app posted and what is served back from it (data/posted/state.json).</summary>
    public class PostedState
    {
        /// <summary>username → the password the app sent with its last web-code login.</summary>
        public Dictionary<string, string> Passwords { get; set; } = new();

        /// <summary>Chats and satisfaction ratings the app posted, in the data form of interactions.json.</summary>
        public List<JsonObject> Interactions { get; set; } = new();

        /// <summary>interaction id → when the app marked it read.</summary>
        public Dictionary<int, string> ReadOn { get; set; } = new();

        /// <summary>assignment id → the rating the app posted.</summary>
        public Dictionary<int, int> AssignmentRatings { get; set; } = new();

        /// <summary>preset id → a preset the app posted or put, in the data form of programs.json plus programId.</summary>
        public Dictionary<int, JsonObject> Presets { get; set; } = new();

        /// <summary>The prefitting quiz as the app last posted it.</summary>
        public JsonObject PrefittingQuiz { get; set; }

        /// <summary>The push-token registrations the app posted.</summary>
        public List<JsonObject> DeviceRegistrations { get; set; } = new();

        public int NextId { get; set; } = 1000;
    }

    public class Store
    {
        static readonly JsonDocumentOptions FileOptions = new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        static readonly JsonSerializerOptions StateOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        static readonly JsonSerializerOptions LineOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        readonly object _lock = new object();
        readonly Dictionary<string, (DateTime Written, JsonNode Node)> _files = new();
        readonly Dictionary<string, (string Username, DateTime Expires)> _tokens = new();
        readonly string _postedDirectory;
        readonly PostedState _state;

        public Store(string dataDirectory, int tokenLifetimeSeconds)
        {
            DataDirectory = dataDirectory;
            TokenLifetimeSeconds = tokenLifetimeSeconds;
            _postedDirectory = Path.Combine(dataDirectory, "posted");
            _state = LoadState();
        }

        public string DataDirectory { get; }

        public int TokenLifetimeSeconds { get; }

        string StatePath => Path.Combine(_postedDirectory, "state.json");

        PostedState LoadState()
        {
            if (!File.Exists(StatePath))
            {
                return new PostedState();
            }

            try
            {
                return JsonSerializer.Deserialize<PostedState>(File.ReadAllText(StatePath), StateOptions) ?? new PostedState();
            }
            catch (JsonException exception)
            {
                Console.WriteLine($"warning: {StatePath} is not readable ({exception.Message}); starting without posted data");
                return new PostedState();
            }
        }

        void SaveState()
        {
            Directory.CreateDirectory(_postedDirectory);
            File.WriteAllText(StatePath, JsonSerializer.Serialize(_state, StateOptions));
        }

        /// <summary>Appends one line to data/posted/requests.jsonl: when, what and the body as the app sent it.</summary>
        public void LogPost(string request, string body)
        {
            JsonNode bodyNode;
            try
            {
                bodyNode = string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body);
            }
            catch (JsonException)
            {
                bodyNode = body;
            }

            var line = new JsonObject
            {
                ["time"] = Now(),
                ["request"] = request,
                ["body"] = bodyNode
            };

            lock (_lock)
            {
                Directory.CreateDirectory(_postedDirectory);
                File.AppendAllText(Path.Combine(_postedDirectory, "requests.jsonl"), line.ToJsonString(LineOptions) + Environment.NewLine);
            }
        }

        public static string Now()
        {
            return DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
        }

        #region Data files

        /// <summary>A copy of a data file's content, without its "note" fields. Read again whenever the file changed.</summary>
        public JsonNode Read(string name)
        {
            var path = Path.Combine(DataDirectory, name);
            lock (_lock)
            {
                if (!File.Exists(path))
                {
                    throw new DataFileException($"{path} is missing");
                }

                var written = File.GetLastWriteTimeUtc(path);
                if (!_files.TryGetValue(name, out var cached) || cached.Written != written)
                {
                    try
                    {
                        var node = JsonNode.Parse(File.ReadAllText(path), null, FileOptions);
                        RemoveNotes(node);
                        cached = (written, node);
                        _files[name] = cached;
                    }
                    catch (JsonException exception)
                    {
                        throw new DataFileException($"{path}: {exception.Message}");
                    }
                }

                return cached.Node?.DeepClone();
            }
        }

        static void RemoveNotes(JsonNode node)
        {
            if (node is JsonObject jsonObject)
            {
                jsonObject.Remove("note");
                foreach (var property in jsonObject)
                {
                    RemoveNotes(property.Value);
                }
            }
            else if (node is JsonArray array)
            {
                foreach (var item in array)
                {
                    RemoveNotes(item);
                }
            }
        }

        public JsonObject Object(string name)
        {
            return Read(name) as JsonObject ?? throw new DataFileException($"{name} must hold a JSON object");
        }

        public List<JsonObject> List(string name, string property)
        {
            var array = Object(name)[property] as JsonArray ?? throw new DataFileException($"{name} needs an array \"{property}\"");
            // Copies, so that each can be put into an answer (a JSON node has one parent).
            return array.OfType<JsonObject>().Select(item => (JsonObject)item.DeepClone()).ToList();
        }

        public JsonObject Customer() => Object("customer.json");

        public string CustomerUsername() => Text(Customer(), "userName");

        public JsonObject Lesson(int id) => List("lessons.json", "lessons").FirstOrDefault(lesson => Id(lesson) == id);

        public JsonObject Question(int id) => List("questions.json", "questions").FirstOrDefault(question => Id(question) == id);

        /// <summary>A content of any lesson, also a page inside a pager.</summary>
        public JsonObject Content(int id)
        {
            foreach (var lesson in List("lessons.json", "lessons"))
            {
                foreach (var content in (lesson["contents"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    if (Id(content) == id)
                    {
                        return content;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Sign-in

        public bool IsWebCode(string webCode)
        {
            var codes = Object("webcodes.json")["webCodes"] as JsonArray ?? new JsonArray();
            return !string.IsNullOrWhiteSpace(webCode)
                   && codes.Any(code => string.Equals(code?.GetValue<string>()?.Trim(), webCode.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public void RegisterPassword(string username, string password)
        {
            lock (_lock)
            {
                _state.Passwords[username] = password;
                SaveState();
            }
        }

        /// <summary>A new token for the customer's username with the password of its last web-code login; null otherwise.</summary>
        public string IssueToken(string username, string password)
        {
            var known = CustomerUsername();
            lock (_lock)
            {
                if (string.IsNullOrEmpty(username) || username != known
                    || !_state.Passwords.TryGetValue(username, out var registered) || registered != password)
                {
                    return null;
                }

                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                _tokens[token] = (username, DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds));
                return token;
            }
        }

        public bool IsValidToken(string token)
        {
            lock (_lock)
            {
                return token != null && _tokens.TryGetValue(token, out var issued) && issued.Expires > DateTime.UtcNow;
            }
        }

        #endregion

        #region Interactions

        /// <summary>Those of interactions.json and those the app posted, with the read marks the app set.</summary>
        public List<JsonObject> Interactions()
        {
            var seeded = List("interactions.json", "interactions");
            lock (_lock)
            {
                var all = seeded.Concat(_state.Interactions.Select(posted => (JsonObject)posted.DeepClone())).ToList();
                foreach (var interaction in all)
                {
                    if (Id(interaction) is int id && _state.ReadOn.TryGetValue(id, out var readOn))
                    {
                        interaction["readOn"] = readOn;
                    }
                }

                return all;
            }
        }

        /// <summary>Gives the interaction an id and the current time, keeps it and returns it.</summary>
        public JsonObject AddInteraction(JsonObject interaction)
        {
            var seededIds = List("interactions.json", "interactions").Select(Id);
            lock (_lock)
            {
                interaction["id"] = NewId(seededIds);
                interaction["createDate"] = Now();
                _state.Interactions.Add(interaction);
                SaveState();
                return (JsonObject)interaction.DeepClone();
            }
        }

        public bool MarkRead(int id)
        {
            if (Interactions().All(interaction => Id(interaction) != id))
            {
                return false;
            }

            lock (_lock)
            {
                if (!_state.ReadOn.ContainsKey(id))
                {
                    _state.ReadOn[id] = Now();
                    SaveState();
                }

                return true;
            }
        }

        #endregion

        #region Journey

        /// <summary>The assignments of journey.json with the ratings the app posted.</summary>
        public List<JsonObject> Assignments()
        {
            var assignments = List("journey.json", "assignments");
            lock (_lock)
            {
                foreach (var assignment in assignments)
                {
                    if (Id(assignment) is int id && _state.AssignmentRatings.TryGetValue(id, out var rating))
                    {
                        assignment["rating"] = rating;
                    }
                }
            }

            return assignments;
        }

        public bool RateAssignment(int id, int rating)
        {
            if (Assignments().All(assignment => Id(assignment) != id))
            {
                return false;
            }

            lock (_lock)
            {
                _state.AssignmentRatings[id] = rating;
                SaveState();
                return true;
            }
        }

        #endregion

        #region Programs and presets

        public List<JsonObject> Programs()
        {
            return List("programs.json", "programs");
        }

        /// <summary>The presets of programs.json (each with its programId) overlaid by those the app posted or put.</summary>
        public List<JsonObject> Presets()
        {
            var presets = new List<JsonObject>();
            foreach (var program in Programs())
            {
                foreach (var preset in (program["presets"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var copy = (JsonObject)preset.DeepClone();
                    copy["programId"] = Id(program);
                    presets.Add(copy);
                }
            }

            lock (_lock)
            {
                foreach (var stored in _state.Presets.Values)
                {
                    presets.RemoveAll(preset => Id(preset) == Id(stored));
                    presets.Add((JsonObject)stored.DeepClone());
                }
            }

            return presets.OrderBy(preset => Id(preset)).ToList();
        }

        /// <summary>Keeps a preset the app sent; a null id makes a new one. Returns the preset as kept.</summary>
        public JsonObject SavePreset(int? id, JsonObject preset)
        {
            var seededIds = Presets().Select(Id);
            lock (_lock)
            {
                preset["id"] = id ?? NewId(seededIds);
                _state.Presets[Id(preset).Value] = preset;
                SaveState();
                return (JsonObject)preset.DeepClone();
            }
        }

        #endregion

        #region Prefitting quiz, device registration

        public JsonObject PostedPrefittingQuiz()
        {
            lock (_lock)
            {
                return (JsonObject)_state.PrefittingQuiz?.DeepClone();
            }
        }

        public void SavePrefittingQuiz(JsonObject quiz)
        {
            lock (_lock)
            {
                _state.PrefittingQuiz = quiz;
                SaveState();
            }
        }

        public void RegisterDevice(JsonObject registration)
        {
            lock (_lock)
            {
                registration["registeredOn"] = Now();
                _state.DeviceRegistrations.Add(registration);
                SaveState();
            }
        }

        #endregion

        /// <summary>Above every id in use; called under the lock.</summary>
        int NewId(IEnumerable<int?> idsInUse)
        {
            var highest = idsInUse.Concat(_state.Interactions.Select(Id)).Concat(_state.Presets.Keys.Select(key => (int?)key)).Max() ?? 0;
            var id = Math.Max(_state.NextId, highest + 1);
            _state.NextId = id + 1;
            return id;
        }

        public static int? Id(JsonNode node)
        {
            return Int(node, "id");
        }

        /// <summary>An int field; also one written as a string or as a number with no fraction.</summary>
        public static int? Int(JsonNode node, string property)
        {
            var value = node?[property] as JsonValue;
            if (value == null)
            {
                return null;
            }

            if (value.TryGetValue<int>(out var number))
            {
                return number;
            }

            if (value.TryGetValue<double>(out var real) && real == Math.Floor(real))
            {
                return (int)real;
            }

            return value.TryGetValue<string>(out var text) && int.TryParse(text, out number) ? number : null;
        }

        public static string Text(JsonNode node, string property)
        {
            var value = node?[property] as JsonValue;
            if (value == null)
            {
                return null;
            }

            return value.TryGetValue<string>(out var text) ? text : value.ToJsonString();
        }
    }
}
