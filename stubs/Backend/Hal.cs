// Stand-in for the app's backend server: the HAL-shaped JSON (Spring Data REST style) the app parses,
// built from the data files. Every href is absolute on the stand-in's own base address, since the app
// GETs some of them back (lesson, pager contents, question options, next page) and takes ids from others.
using System.Text.Json.Nodes;

namespace Backend
{
    /// <summary>
    /// Builds the HAL-shaped JSON replies from Store data. Each builder takes a data-file object,
    /// adds "_links" with hrefs on the base address passed in, and nests related items under
    /// "_embedded" arrays. Journey sets fields directly on the objects the Store returns, while
    /// lessons, contents, questions, options and presets are deep-cloned first. Journey progress is
    /// the share of non-bonus assignments that have a rating, rounded to three places: 2 rated of 4
    /// gives 0.5, and none counted gives 0. QuestionPage uses at least one page, so 7 questions at
    /// size 3 make 3 pages and page 2 has no next link.
    /// </summary>
    public class Hal
    {
        readonly Store _store;
        readonly string _base;

        /// <param name="baseUrl">The stand-in as the app reached it, e.g. http://127.0.0.1:5080.</param>
        public Hal(Store store, string baseUrl)
        {
            _store = store;
            _base = baseUrl;
        }

        #region Hrefs

        public string JourneyHref(int? id) => $"{_base}/api/rest/journeys/{id}";
        public string CustomerHref(int? id) => $"{_base}/api/rest/customers/{id}";
        public string HcpHref(int? id) => $"{_base}/api/rest/hcps/{id}";
        public string EmployeeHref(int? id) => $"{_base}/api/rest/employees/{id}";
        public string AssignmentHref(int? id) => $"{_base}/api/rest/assignments/{id}";
        public string LessonHref(int? id) => $"{_base}/api/rest/lessons/{id}";
        public string ContentHref(int? id) => $"{_base}/api/rest/contents/{id}";
        public string PagerHref(int? id) => $"{_base}/api/rest/contents/{id}/contents";
        public string QuestionHref(int? id) => $"{_base}/api/rest/questions/{id}";
        public string OptionsHref(int? id) => $"{_base}/api/rest/questions/{id}/options";
        public string OptionHref(int? id) => $"{_base}/api/rest/options/{id}";
        public string DeviceSelectionHref(int? id) => $"{_base}/api/rest/hearingDeviceSelections/{id}";
        public string HearingDeviceHref(int? id) => $"{_base}/api/rest/hearingDevices/{id}";
        public string InteractionHref(int? id) => $"{_base}/api/custom/customer/interactions/{id}";
        public string ProgramHref(int? id) => $"{_base}/api/custom/customer/hearingDevicePrograms/{id}";
        public string PresetHref(int? id) => $"{_base}/api/custom/customer/hearingDeviceSettings/{id}";
        public string PrefittingHref(string kind, int? id) => $"{_base}/app/api/v1/prefitting/{kind}/{id}";
        public string Url(string pathAndQuery) => _base + pathAndQuery;

        /// <summary>{"self":{"href":self}, rel:{"href":href}...}</summary>
        public static JsonObject Links(string self, params (string Rel, string Href)[] more)
        {
            var links = new JsonObject { ["self"] = new JsonObject { ["href"] = self } };
            foreach (var (rel, href) in more)
            {
                if (href != null)
                {
                    links[rel] = new JsonObject { ["href"] = href };
                }
            }

            return links;
        }

        static JsonObject Embedded(string name, IEnumerable<JsonNode> items)
        {
            return new JsonObject { [name] = new JsonArray(items.ToArray()) };
        }

        /// <summary>
        /// Adds, next to every "_links" object, the literal keys "_links.&lt;rel&gt;.href": the app reads
        /// some models (MediaItem, DeviceSelection, OpeningHour) without its dotted-path converter.
        /// </summary>
        public static void AddLiteralLinks(JsonNode node)
        {
            if (node is JsonObject jsonObject)
            {
                foreach (var property in jsonObject.ToList())
                {
                    AddLiteralLinks(property.Value);
                }

                if (jsonObject["_links"] is JsonObject links)
                {
                    foreach (var link in links)
                    {
                        if (link.Value?["href"] is JsonNode href)
                        {
                            jsonObject[$"_links.{link.Key}.href"] = href.DeepClone();
                        }
                    }
                }
            }
            else if (node is JsonArray array)
            {
                foreach (var item in array)
                {
                    AddLiteralLinks(item);
                }
            }
        }

        #endregion

        #region Journey, customer, devices

        public JsonObject Journey()
        {
            var journey = _store.Object("journey.json");
            var assignments = _store.Assignments().OrderBy(assignment => Store.Int(assignment, "order") ?? 0).ToList();
            var interactions = _store.Interactions();

            journey.Remove("assignments");
            journey["_links"] = Links(JourneyHref(Store.Id(journey)));
            journey["customer"] = Customer();
            journey["assignments"] = new JsonObject
            {
                ["_embedded"] = Embedded("assignmentHals", assignments.Select(Assignment))
            };
            journey["hearingDeviceSelections"] = new JsonObject
            {
                ["_embedded"] = Embedded("hearingDeviceSelectionHals", new JsonNode[] { DeviceSelection() })
            };

            // Worked out here: the share of the non-bonus assignments rated, and what is unread.
            var counted = assignments.Where(assignment => assignment["bonus"]?.GetValue<bool>() != true).ToList();
            var rated = counted.Count(assignment => Store.Int(assignment, "rating") != null);
            journey["currentJourneyProgress"] = counted.Count == 0 ? 0.0 : Math.Round((double)rated / counted.Count, 3);
            journey["unreadChatInteractions"] = interactions.Count(i => Type(i) == "CHAT" && From(i) == "employee" && IsUnread(i));
            journey["unreadSettingInteractions"] = interactions.Count(i => Type(i) == "SETTING" && IsUnread(i));
            return journey;
        }

        JsonNode Assignment(JsonObject assignment)
        {
            var lessonId = Store.Int(assignment, "lesson");
            var lesson = lessonId == null ? null : _store.Lesson(lessonId.Value);
            assignment["lesson"] = lesson == null ? null : LessonSummary(lesson);
            assignment["_links"] = Links(AssignmentHref(Store.Id(assignment)));
            return assignment;
        }

        public JsonObject Customer()
        {
            var customer = _store.Customer();
            customer["_links"] = Links(CustomerHref(Store.Id(customer)));
            if (customer["hcp"] is JsonObject hcp)
            {
                hcp["_links"] = Links(HcpHref(Store.Id(hcp)));
            }

            if (customer["employee"] is JsonObject employee)
            {
                employee["_links"] = Links(EmployeeHref(Store.Id(employee)));
            }

            return customer;
        }

        public JsonObject DeviceSelection()
        {
            var selection = _store.Object("hearing-devices.json");
            selection["_links"] = Links(DeviceSelectionHref(Store.Id(selection)));
            foreach (var side in new[] { "leftDevice", "rightDevice" })
            {
                if (selection[side] is JsonObject device)
                {
                    device["_links"] = Links(HearingDeviceHref(Store.Id(device)));
                }
            }

            return selection;
        }

        #endregion

        #region Lessons

        /// <summary>A lesson without its contents (in the journey and in lesson lists).</summary>
        public JsonObject LessonSummary(JsonObject lesson)
        {
            var summary = (JsonObject)lesson.DeepClone();
            summary.Remove("contents");
            var startQuestion = Store.Int(lesson, "startQuestion");
            summary["startQuestion"] = startQuestion == null ? null : QuestionStub(startQuestion.Value);
            summary["_links"] = Links(LessonHref(Store.Id(lesson)));
            return summary;
        }

        /// <summary>A lesson with its contents; a pager content links to its pages.</summary>
        public JsonObject Lesson(JsonObject lesson)
        {
            var full = LessonSummary(lesson);
            var contents = (lesson["contents"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .OrderBy(content => Store.Int(content, "order") ?? 0)
                .Select(Content);
            full["_embedded"] = Embedded("contents", contents);
            return full;
        }

        JsonNode Content(JsonObject content)
        {
            var copy = (JsonObject)content.DeepClone();
            var isPager = Store.Text(content, "type") == "PAGER" || content.ContainsKey("textContents") || content.ContainsKey("mediaContents");
            copy.Remove("textContents");
            copy.Remove("mediaContents");
            var id = Store.Id(content);
            copy["_links"] = Links(ContentHref(id), ("contents", isPager ? PagerHref(id) : null));
            return copy;
        }

        /// <summary>The pages of a pager content: {_embedded:{textContents, mediaContents}}.</summary>
        public JsonObject Pager(JsonObject content)
        {
            JsonArray Pages(string name) => new JsonArray((content[name] as JsonArray ?? new JsonArray())
                .OfType<JsonObject>().Select(Content).ToArray());

            return new JsonObject
            {
                ["_embedded"] = new JsonObject
                {
                    ["textContents"] = Pages("textContents"),
                    ["mediaContents"] = Pages("mediaContents")
                },
                ["_links"] = Links(PagerHref(Store.Id(content)))
            };
        }

        public JsonObject LessonList(IEnumerable<JsonObject> lessons, string self)
        {
            return new JsonObject
            {
                ["_embedded"] = Embedded("educationLessons", lessons.Select(LessonSummary)),
                ["_links"] = Links(self)
            };
        }

        #endregion

        #region Questions

        /// <summary>A question with its options inline and a link to them.</summary>
        public JsonObject Question(JsonObject question)
        {
            var copy = (JsonObject)question.DeepClone();
            var id = Store.Id(question);
            copy["options"] = new JsonArray(Options(question).ToArray());
            copy["_links"] = Links(QuestionHref(id), ("options", OptionsHref(id)));
            return copy;
        }

        /// <summary>Just enough of a question to follow it (a lesson's start question, an option's next question).</summary>
        JsonObject QuestionStub(int id)
        {
            var question = _store.Question(id);
            return new JsonObject
            {
                ["id"] = id,
                ["title"] = Store.Text(question, "title"),
                ["category"] = Store.Text(question, "category"),
                ["_links"] = Links(QuestionHref(id), ("options", OptionsHref(id)))
            };
        }

        IEnumerable<JsonNode> Options(JsonObject question)
        {
            var options = (question["options"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .OrderBy(option => Store.Int(option, "order") ?? 0);
            foreach (var option in options)
            {
                var copy = (JsonObject)option.DeepClone();
                var next = Store.Int(option, "nextQuestion");
                copy["nextQuestion"] = next == null ? null : QuestionStub(next.Value);
                copy["_links"] = Links(OptionHref(Store.Id(option)), ("nextQuestion", next == null ? null : QuestionHref(next)));
                yield return copy;
            }
        }

        public JsonObject OptionList(JsonObject question)
        {
            return new JsonObject
            {
                ["_embedded"] = Embedded("options", Options(question)),
                ["_links"] = Links(OptionsHref(Store.Id(question)))
            };
        }

        /// <summary>One page of questions, linking to the next and previous pages (Spring Data REST paging).</summary>
        public JsonObject QuestionPage(List<JsonObject> questions, int page, int size)
        {
            var pages = Math.Max(1, (questions.Count + size - 1) / size);
            string PageHref(int number) => Url($"/api/rest/questions?page={number}&size={size}");

            return new JsonObject
            {
                ["_embedded"] = Embedded("questions", questions.Skip(page * size).Take(size).Select(Question)),
                ["_links"] = Links(PageHref(page),
                    ("next", page + 1 < pages ? PageHref(page + 1) : null),
                    ("prev", page > 0 ? PageHref(page - 1) : null)),
                ["page"] = new JsonObject
                {
                    ["size"] = size,
                    ["totalElements"] = questions.Count,
                    ["totalPages"] = pages,
                    ["number"] = page
                }
            };
        }

        #endregion

        #region Interactions

        static string Type(JsonObject interaction) => Store.Text(interaction, "type")?.ToUpperInvariant();

        static string From(JsonObject interaction) => Store.Text(interaction, "from")?.ToLowerInvariant();

        static bool IsUnread(JsonObject interaction) => string.IsNullOrEmpty(Store.Text(interaction, "readOn"));

        /// <summary>{_embedded:{satisfactionInteractionHals, chatMessageHals (newest first), settingInteractionHals}}</summary>
        public JsonObject Interactions()
        {
            var interactions = _store.Interactions()
                .OrderByDescending(interaction => DateTimeOffset.TryParse(Store.Text(interaction, "createDate"), out var date) ? date : DateTimeOffset.MinValue)
                .ToList();

            return new JsonObject
            {
                ["_embedded"] = new JsonObject
                {
                    ["satisfactionInteractionHals"] = new JsonArray(interactions.Where(i => Type(i) == "SATISFACTION").Select(Interaction).ToArray()),
                    ["chatMessageHals"] = new JsonArray(interactions.Where(i => Type(i) == "CHAT").Select(Interaction).ToArray()),
                    ["settingInteractionHals"] = new JsonArray(interactions.Where(i => Type(i) == "SETTING").Select(Interaction).ToArray())
                },
                ["_links"] = Links(Url("/api/custom/customer/interactions"))
            };
        }

        /// <summary>One interaction as the app reads it; the data form's "type" and "from" become interactionType, sender and recipient.</summary>
        public JsonNode Interaction(JsonObject interaction)
        {
            var id = Store.Id(interaction);
            var type = Type(interaction);
            var hal = new JsonObject
            {
                ["id"] = id,
                ["interactionType"] = type,
                ["createDate"] = Store.Text(interaction, "createDate"),
                ["readOn"] = Store.Text(interaction, "readOn")
            };

            switch (type)
            {
                case "CHAT":
                    var customer = _store.Customer();
                    var employee = customer["employee"] as JsonObject ?? new JsonObject();
                    var fromCustomer = From(interaction) == "customer";
                    hal["text"] = Store.Text(interaction, "text");
                    // The app takes a message as incoming when its recipient's username is the signed-in user's.
                    hal["sender"] = fromCustomer ? CustomerAsSender(customer) : EmployeeAsSender(employee);
                    hal["recipient"] = fromCustomer ? User(employee, EmployeeHref(Store.Id(employee))) : User(customer, CustomerHref(Store.Id(customer)));
                    break;
                case "SATISFACTION":
                    hal["rating"] = Store.Int(interaction, "rating");
                    hal["selectedOptions"] = interaction["selectedOptions"]?.DeepClone();
                    break;
                case "SETTING":
                    var presetId = Store.Int(interaction, "hearingDeviceSetting");
                    var preset = _store.Presets().FirstOrDefault(p => Store.Id(p) == presetId);
                    hal["hearingDeviceSetting"] = preset == null ? null : Preset(preset, true);
                    break;
            }

            hal["_links"] = Links(InteractionHref(id));
            return hal;
        }

        JsonObject EmployeeAsSender(JsonObject employee)
        {
            var sender = (JsonObject)employee.DeepClone();
            sender["_links"] = Links(EmployeeHref(Store.Id(employee)));
            return sender;
        }

        /// <summary>The customer in the employee's shape (the app reads every sender as an Employee).</summary>
        JsonObject CustomerAsSender(JsonObject customer)
        {
            return new JsonObject
            {
                ["id"] = Store.Id(customer),
                ["userName"] = Store.Text(customer, "userName"),
                ["firstName"] = Store.Text(customer, "firstName"),
                ["lastName"] = Store.Text(customer, "lastName"),
                ["email"] = Store.Text(customer, "email"),
                ["_links"] = Links(CustomerHref(Store.Id(customer)))
            };
        }

        /// <summary>A User as the app reads it (its missing Models.User): {"id", "username"}. Also the web-code login's answer.</summary>
        public static JsonObject User(JsonObject person, string self)
        {
            return new JsonObject
            {
                ["id"] = Store.Id(person),
                ["username"] = Store.Text(person, "userName"),
                ["_links"] = Links(self)
            };
        }

        #endregion

        #region Programs and presets

        JsonObject ProgramSummary(JsonObject program)
        {
            var summary = (JsonObject)program.DeepClone();
            summary.Remove("presets");
            summary["_links"] = Links(ProgramHref(Store.Id(program)));
            return summary;
        }

        /// <summary>A program with its presets: hearingDeviceSettingList:{_embedded:{hearingDeviceSettings}}.</summary>
        public JsonObject Program(JsonObject program, List<JsonObject> presets)
        {
            var hal = ProgramSummary(program);
            var own = presets.Where(preset => Store.Int(preset, "programId") == Store.Id(program)).Select(preset => Preset(preset, false));
            hal["hearingDeviceSettingList"] = new JsonObject
            {
                ["_embedded"] = Embedded("hearingDeviceSettings", own),
                ["_links"] = Links(ProgramHref(Store.Id(program)) + "/hearingDeviceSettingList")
            };
            return hal;
        }

        public JsonObject Preset(JsonObject preset, bool withProgram)
        {
            var hal = (JsonObject)preset.DeepClone();
            var programId = Store.Int(preset, "programId");
            hal.Remove("programId");
            if (withProgram)
            {
                var program = _store.Programs().FirstOrDefault(p => Store.Id(p) == programId);
                hal["hearingDeviceProgram"] = program == null ? null : ProgramSummary(program);
            }

            hal["_links"] = Links(PresetHref(Store.Id(preset)));
            return hal;
        }

        #endregion

        #region Prefitting quiz

        /// <summary>The quiz of prefitting-quiz.json with the options the app last posted as selected.</summary>
        public JsonObject PrefittingQuiz()
        {
            var quiz = _store.Object("prefitting-quiz.json");
            var selected = SelectedOptionIds(_store.PostedPrefittingQuiz());
            quiz["_links"] = Links(PrefittingHref("quizzes", Store.Id(quiz)));
            foreach (var question in (quiz["questions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                question["_links"] = Links(PrefittingHref("questions", Store.Id(question)));
                foreach (var option in (question["options"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    option["_links"] = Links(PrefittingHref("options", Store.Id(option)));
                    if (selected != null)
                    {
                        option["selected"] = Store.Id(option) is int id && selected.Contains(id);
                    }
                }
            }

            return quiz;
        }

        /// <summary>The ids of the options marked selected in a posted quiz; null when none was posted.</summary>
        public static HashSet<int> SelectedOptionIds(JsonObject postedQuiz)
        {
            if (postedQuiz == null)
            {
                return null;
            }

            var ids = new HashSet<int>();
            foreach (var question in (postedQuiz["questions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                foreach (var option in (question["options"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var isSelected = option["selected"] is JsonValue value && value.TryGetValue<bool>(out var flag) && flag;
                    if (isSelected && Store.Id(option) is int id)
                    {
                        ids.Add(id);
                    }
                }
            }

            return ids;
        }

        #endregion
    }
}
