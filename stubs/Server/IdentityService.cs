// Stand-in for the outside identity service (api/attribute-query and authentication/v1/iidqa/):
// checks what it is sent against the identities it knows and answers in the service's JSON, not
// encrypted.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TemplateApp.Server
{
    /// <summary>
    /// The identity service's routes. The org id and key of a request pick the prefix of the
    /// result keys (production, sandbox or second programme); unknown credentials are refused.
    /// A check finds the person by first and last name, then judges each item: birth date
    /// (full, month and year, year), age, death record, address on record (occupancy) and the
    /// last four SSN digits. The quiz asks questions built from the person's record and scores
    /// the answers; too many quiz starts for one person fail on velocity.
    /// </summary>
    internal static class IdentityService
    {
        public static void Map(WebApplication app, ServerData data)
        {
            app.MapPost("/api/attribute-query", async (HttpRequest request) =>
            {
                JObject body = await ServerHost.ReadBody<JObject>(request) ?? new JObject();
                lock (data)
                {
                    return Json(AttributeQuery(data, body));
                }
            });

            app.MapPost("/authentication/v1/iidqa", async (HttpRequest request) =>
            {
                JObject body = await ServerHost.ReadBody<JObject>(request) ?? new JObject();
                lock (data)
                {
                    return Json(StartQuiz(data, body));
                }
            });

            app.MapPut("/authentication/v1/iidqa/{requestId}", async (string requestId, HttpRequest request) =>
            {
                JObject body = await ServerHost.ReadBody<JObject>(request) ?? new JObject();
                lock (data)
                {
                    return Json(ScoreQuiz(data, requestId, body));
                }
            });
        }

        static IResult Json(object answer)
        {
            return Results.Text(JsonConvert.SerializeObject(answer), "application/json");
        }

        static string Field(JObject body, string name)
        {
            return ((string)body[name] ?? "").Trim();
        }

        static string Prefix(ServerData data, JObject body)
        {
            return data.IdentityService.Credentials
                .FirstOrDefault(c => c.OrgId == Field(body, "org_id") && c.ApiKey == Field(body, "api_key"))?.ResultPrefix;
        }

        static object Refused(string requestId, string policy)
        {
            return new
            {
                request_id = requestId,
                request_result = "fail",
                review_status = "reject",
                policy,
                error_detail = "invalid org_id or api_key"
            };
        }

        #region attribute-query

        static object AttributeQuery(ServerData data, JObject body)
        {
            string requestId = Guid.NewGuid().ToString();
            string policy = Field(body, "policy");
            string prefix = Prefix(data, body);
            string innerKey = policy switch
            {
                "instant_verify" => "Instant Verify",
                "instant_verify_SSN4" => "Instant ID",
                "IV_CYROTOR" => "External API Call",
                _ => null
            };
            if (prefix == null || innerKey == null)
            {
                return Refused(requestId, policy);
            }

            bool withSsn = policy != "instant_verify";
            DateTime? birthDate = ParseBirthDate(Field(body, "account_date_of_birth"));
            IdentityRecord person = FindPerson(data, Field(body, "account_first_name"), Field(body, "account_last_name"), birthDate);
            DateTime? knownBirth = person == null ? null : ParseBirthDate(person.BirthDate);
            bool searchable = Field(body, "account_first_name").Length > 0 && Field(body, "account_last_name").Length > 0 && birthDate.HasValue;

            bool dobFull = knownBirth.HasValue && birthDate == knownBirth;
            bool dobMonthYear = knownBirth.HasValue && birthDate.HasValue && birthDate.Value.Year == knownBirth.Value.Year && birthDate.Value.Month == knownBirth.Value.Month;
            bool dobYear = knownBirth.HasValue && birthDate.HasValue && birthDate.Value.Year == knownBirth.Value.Year;
            bool ageOk = dobFull && AgeOn(knownBirth.Value, DateTime.Today) >= data.IdentityService.MinimumAge;
            bool alive = person != null && !person.Deceased;
            bool occupancy = person != null && person.Addresses.Any(a =>
                Normalize(a.Street) == Normalize(Field(body, "account_address_street1"))
                && Normalize(a.City) == Normalize(Field(body, "account_address_city"))
                && Normalize(a.State) == Normalize(Field(body, "account_address_state"))
                && SecureApi.Digits(a.Zip) == SecureApi.Digits(Field(body, "account_address_zip")));
            bool ssnMatch = person != null && withSsn && Field(body, "national_id_number") == person.Ssn4;

            var items = new List<object>
            {
                Item("Age_Verification", ageOk),
                Item("IdentityOccupancyVerified", occupancy),
                Item("DOBFullVerified", dobFull),
                Item("DOBMonthYearVerified", dobMonthYear),
                Item("DOBYearVerified", dobYear),
                Item("LexIDDeathMatch", alive)
            };
            if (withSsn)
            {
                items.Add(Item("Ssn4FullNameMatch", ssnMatch));
            }
            bool primaryFive = ageOk && dobFull && dobMonthYear && dobYear && alive;
            bool passed = primaryFive && (withSsn ? ssnMatch : occupancy);

            var rawResponse = new
            {
                Status = new
                {
                    ConversationId = Guid.NewGuid().ToString("N"),
                    RequestId = requestId,
                    TransactionStatus = passed ? "passed" : "failed",
                    LexID = person?.LexId ?? ""
                },
                Products = new object[]
                {
                    new { ProductType = "Discovery", ExecutedStepName = "Discovery", ProductStatus = PassFail(searchable), Items = new object[0] },
                    new { ProductType = withSsn ? "InstantID" : "InstantVerify", ExecutedStepName = policy, ProductStatus = PassFail(passed), Items = items }
                }
            };
            Console.WriteLine($"[identity] {policy} for {Field(body, "account_first_name")} {Field(body, "account_last_name")}: {(person == null ? "no known person" : "LexID " + person.LexId)}, {PassFail(passed)}");
            return new Dictionary<string, object>
            {
                ["request_id"] = requestId,
                ["request_result"] = "success",
                ["review_status"] = passed ? "pass" : "reject",
                ["policy"] = policy,
                ["reason_code"] = new string[0],
                ["account_first_name"] = Field(body, "account_first_name"),
                ["account_last_name"] = Field(body, "account_last_name"),
                ["integration_hub_results"] = new Dictionary<string, object>
                {
                    [prefix + ":" + policy] = new Dictionary<string, object>
                    {
                        [innerKey] = new
                        {
                            tps_result = "success",
                            tps_type = policy,
                            tps_vendor = "identity",
                            tps_was_timeout = "no",
                            tps_vendor_raw_response = rawResponse
                        }
                    }
                }
            };
        }

        static object Item(string name, bool pass)
        {
            return new { ItemName = name, ItemStatus = PassFail(pass) };
        }

        static string PassFail(bool pass)
        {
            return pass ? "pass" : "fail";
        }

        #endregion

        #region quiz

        static object StartQuiz(ServerData data, JObject body)
        {
            string requestId = Guid.NewGuid().ToString();
            string prefix = Prefix(data, body);
            if (prefix == null)
            {
                return Refused(requestId, "authquiz");
            }
            DateTime? birthDate = ParseBirthDate(Field(body, "account_date_of_birth"));
            IdentityRecord person = FindPerson(data, Field(body, "account_first_name"), Field(body, "account_last_name"), birthDate);
            if (person != null && ParseBirthDate(person.BirthDate) != birthDate)
            {
                person = null;
            }
            string subjectKey = person?.LexId ?? (Normalize(Field(body, "account_first_name")) + "|" + Normalize(Field(body, "account_last_name")) + "|" + birthDate?.ToString("yyyyMMdd"));

            DateTime windowStart = DateTime.Now.AddHours(-data.IdentityService.QuizAttemptWindowHours);
            int attempts = data.QuizSessions.Count(s => s.SubjectKey == subjectKey && s.StartedDate >= windowStart);
            var products = new List<object>();
            if (attempts >= data.IdentityService.QuizAttemptLimit)
            {
                products.Add(new { ProductType = "Velocity", ExecutedStepName = "Velocity", ProductStatus = "fail", Items = new object[0] });
                Console.WriteLine($"[identity] quiz refused on velocity for {subjectKey} ({attempts} attempts)");
            }
            else
            {
                products.Add(new { ProductType = "Velocity", ExecutedStepName = "Velocity", ProductStatus = "pass", Items = new object[0] });
                var session = new QuizSession { RequestId = requestId, SubjectKey = subjectKey, Identity = person, StartedDate = DateTime.Now, Round = 1 };
                data.QuizSessions.Add(session);
                if (person == null)
                {
                    session.Finished = true;
                    products.Add(new { ProductType = "IIDQA", ExecutedStepName = "IIDQA", ProductStatus = "fail", QuestionSet = new { QuestionSetId = "", Questions = new object[0] } });
                    Console.WriteLine($"[identity] quiz for unknown person {subjectKey}");
                }
                else
                {
                    products.Add(new { ProductType = "IIDQA", ExecutedStepName = "IIDQA", ProductStatus = "pending", QuestionSet = NewQuestionSet(data, session, FirstRoundQuestions(data, person)) });
                    Console.WriteLine($"[identity] quiz {requestId} started for LexID {person.LexId} (attempt {attempts + 1})");
                }
            }
            return new Dictionary<string, object>
            {
                ["request_id"] = requestId,
                ["request_result"] = "success",
                ["review_status"] = "pending",
                ["policy"] = "authquiz",
                ["reason_code"] = new string[0],
                ["integration_hub_results"] = new Dictionary<string, object>
                {
                    [prefix + ":authquiz"] = new
                    {
                        Authentication = new
                        {
                            tps_result = "success",
                            tps_type = "authquiz",
                            tps_vendor = "identity",
                            tps_was_timeout = "no",
                            tps_vendor_raw_response = new
                            {
                                Status = new { ConversationId = Guid.NewGuid().ToString("N"), RequestId = requestId, TransactionStatus = "pending" },
                                Products = products
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// First set: all right succeeds, one wrong opens a follow-up set of two questions, more
        /// fails. Follow-up: all right succeeds, otherwise it fails.
        /// </summary>
        static object ScoreQuiz(ServerData data, string requestId, JObject body)
        {
            QuizSession session = data.QuizSessions.FirstOrDefault(s => s.RequestId == requestId);
            var answer = new Dictionary<string, object>
            {
                ["request_id"] = Guid.NewGuid().ToString(),
                ["input_request_id"] = requestId,
                ["policy"] = "authquiz",
                ["auth_method"] = "iidqa",
                ["event_type"] = "authentication"
            };
            if (Prefix(data, body) == null)
            {
                answer["request_result"] = "fail";
                answer["auth_status"] = "authentication_error";
                return answer;
            }
            answer["request_result"] = "success";
            JObject answers = body["iidqa.answers"] as JObject;
            if (session == null || session.Finished || answers == null || (long?)answers["QuestionSetId"] != session.QuestionSetId)
            {
                answer["auth_status"] = "authentication_failure";
                return answer;
            }

            var chosen = new Dictionary<long, string>();
            foreach (JToken question in answers["Questions"] ?? new JArray())
            {
                long questionId = (long?)question["QuestionId"] ?? 0;
                string choice = (string)question["Choices"]?.FirstOrDefault()?["Choice"];
                chosen[questionId] = choice;
            }
            int wrong = session.RightChoices.Count(right => !chosen.TryGetValue(right.Key, out string c) || c != right.Value);

            if (wrong == 0)
            {
                session.Finished = true;
                answer["auth_status"] = "authentication_success";
            }
            else if (wrong == 1 && session.Round == 1)
            {
                session.Round = 2;
                answer["auth_status"] = "authentication_in_progress";
                var set = NewQuestionSet(data, session, FollowUpQuestions(session.Identity));
                answer["iidqa.question_set"] = new { QuestionSetId = session.QuestionSetId, set.Questions };
            }
            else
            {
                session.Finished = true;
                answer["auth_status"] = "authentication_failure";
            }
            answer["review_status"] = (string)answer["auth_status"] == "authentication_success" ? "pass" : "pending";
            Console.WriteLine($"[identity] quiz {requestId} round {session.Round}: {wrong} wrong, {answer["auth_status"]}");
            return answer;
        }

        /// <summary>
        /// A question before numbering: its text, the right answer and four wrong ones.
        /// </summary>
        class QuestionDraft
        {
            public string Key;
            public string Statement;
            public string Right;
            public List<string> Wrong;
        }

        class QuestionSetAnswer
        {
            public string QuestionSetId { get; set; }
            public List<object> Questions { get; set; }
        }

        /// <summary>
        /// Numbers the questions and choices, shuffles the choices and keeps the right ChoiceId
        /// of each question in the session.
        /// </summary>
        static QuestionSetAnswer NewQuestionSet(ServerData data, QuizSession session, List<QuestionDraft> drafts)
        {
            session.QuestionSetId = data.NextId();
            session.RightChoices.Clear();
            var questions = new List<object>();
            foreach (QuestionDraft draft in drafts)
            {
                long questionId = data.NextId();
                var texts = draft.Wrong.Take(3).Append(draft.Right).OrderBy(_ => Random.Shared.Next()).Append("NONE OF THE ABOVE").ToList();
                var choices = new List<object>();
                foreach (string text in texts)
                {
                    string choiceId = data.NextId().ToString(CultureInfo.InvariantCulture);
                    if (text == draft.Right)
                    {
                        session.RightChoices[questionId] = choiceId;
                    }
                    choices.Add(new { ChoiceId = choiceId, Text = new { Statement = text } });
                }
                questions.Add(new
                {
                    QuestionId = questionId.ToString(CultureInfo.InvariantCulture),
                    Key = draft.Key,
                    Type = "singlechoice",
                    Text = new { Statement = draft.Statement },
                    HelpText = new { Statement = "Choose the one answer that applies to you." },
                    Choices = choices
                });
            }
            return new QuestionSetAnswer { QuestionSetId = session.QuestionSetId.ToString(CultureInfo.InvariantCulture), Questions = questions };
        }

        static List<QuestionDraft> FirstRoundQuestions(ServerData data, IdentityRecord person)
        {
            List<string> ownStreets = person.Addresses.Select(a => StreetName(a.Street)).ToList();
            List<string> ownCities = person.Addresses.Select(a => Normalize(a.City)).ToList();
            DateTime birth = ParseBirthDate(person.BirthDate) ?? DateTime.Today;
            return new List<QuestionDraft>
            {
                new QuestionDraft
                {
                    Key = "street",
                    Statement = "Which of the following streets have you lived on?",
                    Right = ownStreets.First(),
                    Wrong = Pick(data.IdentityService.QuizStreets.Select(Normalize).Where(s => !ownStreets.Contains(s)), 3)
                },
                new QuestionDraft
                {
                    Key = "city",
                    Statement = "In which of the following cities have you lived?",
                    Right = ownCities.First(),
                    Wrong = Pick(data.IdentityService.QuizCities.Select(Normalize).Where(c => !ownCities.Contains(c)), 3)
                },
                new QuestionDraft
                {
                    Key = "birthyear",
                    Statement = "In which year were you born?",
                    Right = birth.Year.ToString(CultureInfo.InvariantCulture),
                    Wrong = Pick(Enumerable.Range(birth.Year - 6, 13).Where(y => y != birth.Year).Select(y => y.ToString(CultureInfo.InvariantCulture)), 3)
                }
            };
        }

        static List<QuestionDraft> FollowUpQuestions(IdentityRecord person)
        {
            string phone = SecureApi.Digits(person.Phone);
            string lastFour = phone.Length >= 4 ? phone.Substring(phone.Length - 4) : phone.PadLeft(4, '0');
            DateTime birth = ParseBirthDate(person.BirthDate) ?? DateTime.Today;
            string month = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(birth.Month).ToUpperInvariant();
            return new List<QuestionDraft>
            {
                new QuestionDraft
                {
                    Key = "phone",
                    Statement = "Which of the following are the last four digits of a phone number you have used?",
                    Right = lastFour,
                    Wrong = Pick(Enumerable.Range(0, 40).Select(_ => Random.Shared.Next(1000, 10000).ToString(CultureInfo.InvariantCulture)).Where(n => n != lastFour).Distinct(), 3)
                },
                new QuestionDraft
                {
                    Key = "birthmonth",
                    Statement = "In which month were you born?",
                    Right = month,
                    Wrong = Pick(Enumerable.Range(1, 12).Where(m => m != birth.Month).Select(m => CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(m).ToUpperInvariant()), 3)
                }
            };
        }

        static List<string> Pick(IEnumerable<string> pool, int count)
        {
            return pool.Distinct().OrderBy(_ => Random.Shared.Next()).Take(count).ToList();
        }

        #endregion

        /// <summary>
        /// The known person with that first and last name; with several, the one born on that
        /// date comes first.
        /// </summary>
        static IdentityRecord FindPerson(ServerData data, string firstName, string lastName, DateTime? birthDate)
        {
            return data.Identities
                .Where(i => Normalize(i.FirstName) == Normalize(firstName) && Normalize(i.LastName) == Normalize(lastName))
                .OrderBy(i => ParseBirthDate(i.BirthDate) == birthDate ? 0 : 1)
                .FirstOrDefault();
        }

        static DateTime? ParseBirthDate(string text)
        {
            if (DateTime.TryParseExact((text ?? "").Trim(), new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                return date;
            }
            return null;
        }

        static int AgeOn(DateTime birth, DateTime day)
        {
            int age = day.Year - birth.Year;
            if (day < birth.AddYears(age))
            {
                age--;
            }
            return age;
        }

        /// <summary>
        /// Upper case, no dots or commas, single spaces.
        /// </summary>
        static string Normalize(string text)
        {
            string cleaned = (text ?? "").ToUpperInvariant().Replace(".", "").Replace(",", "");
            return string.Join(" ", cleaned.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// The street without its house number: "100 MAPLE AVE" gives "MAPLE AVE".
        /// </summary>
        static string StreetName(string street)
        {
            string normalized = Normalize(street);
            string[] parts = normalized.Split(' ');
            return parts.Length > 1 && parts[0].Any(char.IsDigit) ? string.Join(" ", parts.Skip(1)) : normalized;
        }
    }
}
