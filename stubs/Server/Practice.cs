// Stand-in for the backend's study practice API: question sets, scores, uploads, grades, goals and the test dashboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed class StudyResource
    {
        public string File { get; set; }
        public string Identifier { get; set; }
        public string ContentType { get; set; }
    }

    public sealed class StudyQuestion
    {
        public string Id { get; set; }
        public string Uuid { get; set; }
        public string Difficulty { get; set; }
        public List<StudyResource> Resources { get; set; } = new List<StudyResource>();
    }

    /// <summary>A question set: its XML file under files/study and the media it names.</summary>
    public sealed class QuestionSet
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string File { get; set; }
        public string Version { get; set; }
        public string Uuid { get; set; }
        public List<StudyResource> Resources { get; set; } = new List<StudyResource>();
        public List<StudyQuestion> Questions { get; set; } = new List<StudyQuestion>();
    }

    public sealed class StudyGoal
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Test { get; set; }
        public int Score { get; set; }
        public string Section { get; set; }
        public DateTime Expires { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }

    public sealed class ItemScore
    {
        public string Uuid { get; set; }
        public int Score { get; set; }
        public int Possible { get; set; }
    }

    public sealed class StudyUpload
    {
        public int UserId { get; set; }
        public string Uuid { get; set; }
        public string QuestionSetId { get; set; }
        public string ContentType { get; set; }
        public string Md5 { get; set; }
        public byte[] Data { get; set; }
    }

    public sealed class Evaluator
    {
        public int Id { get; set; }
        public string Nickname { get; set; }
        public string HeadImg { get; set; }
        public string Description { get; set; }
        public string Experience { get; set; }
        public string Degree { get; set; }
        public string University { get; set; }
        public string WorkYear { get; set; }
    }

    /// <summary>One submitted set: reading/listening scores and answers, or writing/speaking uploads and their grade. Its id is also the grade id.</summary>
    public sealed class StudyRecord
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Test { get; set; }
        public string QuestionSetId { get; set; }
        public string Category { get; set; }
        public DateTime CreatedAt { get; set; }
        public List<ItemScore> Scores { get; set; } = new List<ItemScore>();
        public Dictionary<string, List<string>> Answers { get; set; } = new Dictionary<string, List<string>>();
        public List<string> Uploads { get; set; } = new List<string>();
        public string Grade { get; set; }
        public Dictionary<string, string> Rubric { get; set; }
        public string Notes { get; set; }
        public int? EvaluatorId { get; set; }
        public DateTime? GradedAt { get; set; }
        public DateTime? SeenAt { get; set; }
    }

    public sealed partial class Store
    {
        public List<QuestionSet> QuestionSets { get; set; } = new List<QuestionSet>();
        public List<StudyGoal> StudyGoals { get; set; } = new List<StudyGoal>();
        public List<StudyRecord> StudyRecords { get; set; } = new List<StudyRecord>();
        public Dictionary<string, StudyUpload> StudyUploads { get; set; } = new Dictionary<string, StudyUpload>();
        public List<Evaluator> Evaluators { get; set; } = new List<Evaluator>();
        public HashSet<int> PaidGrades { get; } = new HashSet<int>();

        /// <summary>The teacher's act: grades a writing/speaking submission; rubric values are fractions 0..1.</summary>
        public StudyRecord GradeSubmission(int recordId, string grade, Dictionary<string, string> rubric, string notes, int evaluatorId)
        {
            var record = StudyRecords.First(r => r.Id == recordId && r.Uploads.Count > 0);
            if (Evaluators.All(e => e.Id != evaluatorId))
                throw new ArgumentException("No such evaluator.", nameof(evaluatorId));
            record.Grade = grade;
            record.Rubric = rubric;
            record.Notes = notes;
            record.EvaluatorId = evaluatorId;
            record.GradedAt = DateTime.UtcNow;
            record.SeenAt = null;
            return record;
        }

        /// <summary>The billing stand-in's only way to mark a grade's feedback paid.</summary>
        public void MarkGradePaid(int gradeId) => PaidGrades.Add(gradeId);
    }

    public static class Practice
    {
        public sealed record GoalFields(string Score, string Section, string Expires);
        public sealed record GoalBody(GoalFields Goal);
        public sealed record ScoreEntry(string ItemId, string QsrId, int? Score, int? Possible, string QuestionSetId, string Url);
        public sealed record ScoresBody(List<ScoreEntry> Scores);
        public sealed record AnswerEntry(string Uuid, List<string> Answers);
        public sealed record AnswersBody(List<AnswerEntry> Answers);
        public sealed record UrlEntry(
            [property: JsonPropertyName("testId")] string TestId, string Uuid, [property: JsonPropertyName("questionSetId")] string QuestionSetId,
            [property: JsonPropertyName("contentType")] string ContentType, [property: JsonPropertyName("md5Checksum")] string Md5Checksum);
        public sealed record UrlsBody(List<UrlEntry> Resources);

        static readonly string[] Categories = { "reading", "listening", "writing", "speaking" };

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/files/study/{name}", (HttpContext context, string name) => Home.Serve(context, "study", name));

            app.MapPut("/uploads/{key}", async (HttpRequest request, string key) =>
            {
                if (!store.StudyUploads.TryGetValue(key, out var upload))
                    return Results.NotFound();
                using var data = new MemoryStream();
                await request.Body.CopyToAsync(data);
                upload.Data = data.ToArray();
                return Results.Ok();
            });

            app.MapGet("/uploads/{key}", (HttpContext context, string key) =>
            {
                if (!store.StudyUploads.TryGetValue(key, out var upload) || upload.Data == null)
                    return Results.NotFound();
                context.Response.Headers.Connection = "close";
                return Results.Bytes(upload.Data, upload.ContentType ?? "application/octet-stream");
            });

            var api = app.MapGroup("/api").RequireToken(store);
            var test = api.MapGroup("/{test:regex(^ielts$|^toefl$)}");

            StudyRecord Own(HttpContext context, string testType, int id) =>
                store.StudyRecords.FirstOrDefault(r => r.Id == id && r.UserId == context.Session().User.Id && r.Test == testType);

            test.MapGet("/dashboard", (HttpContext context, string test) =>
            {
                var user = context.Session().User;
                var records = store.StudyRecords.Where(r => r.UserId == user.Id && r.Test == test).ToList();
                return Results.Ok(new
                {
                    goals = store.StudyGoals.Where(g => g.UserId == user.Id && g.Test == test).Select(Goal),
                    new_graded_question_count = records.Count(r => r.GradedAt != null && r.SeenAt == null),
                    pending_graded_question_count = records.Count(r => r.GradedAt == null),
                    suggested_focus = Focus(records)
                });
            });

            test.MapGet("/users/{userId:int}/goals", (HttpContext context, string test, int userId) => context.Session().User.Id != userId
                ? Results.NotFound()
                : Results.Ok(new { goals = store.StudyGoals.Where(g => g.UserId == userId && g.Test == test).Select(Goal) }));

            IResult SaveGoal(HttpContext context, string testType, int userId, int? goalId, GoalBody body)
            {
                var goal = goalId == null
                    ? new StudyGoal { Id = store.StudyGoals.Select(g => g.Id).DefaultIfEmpty().Max() + 1, UserId = userId, Test = testType, CreatedAt = DateTime.UtcNow }
                    : store.StudyGoals.FirstOrDefault(g => g.Id == goalId && g.UserId == userId && g.Test == testType);
                if (context.Session().User.Id != userId || goal == null)
                    return Results.NotFound();
                var fields = body?.Goal;
                if (fields == null || !int.TryParse(fields.Score, out var score) || score < 1 || score > (testType == "toefl" ? 30 : 9))
                    return Results.UnprocessableEntity(new { message = "The score must be a whole number within the test's range." });
                if (!Categories.Contains(fields.Section))
                    return Results.UnprocessableEntity(new { message = "Choose reading, listening, writing or speaking." });
                if (!DateTime.TryParse(fields.Expires, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var expires))
                    return Results.UnprocessableEntity(new { message = "The date is not valid." });
                goal.Score = score;
                goal.Section = fields.Section;
                goal.Expires = expires;
                goal.UpdatedAt = DateTime.UtcNow;
                if (goalId == null)
                    store.StudyGoals.Add(goal);
                return Results.Ok(new { goal = Goal(goal) });
            }

            test.MapPost("/users/{userId:int}/goals", (HttpContext context, string test, int userId, GoalBody body) => SaveGoal(context, test, userId, null, body));

            test.MapPut("/users/{userId:int}/goals/{goalId:int}", (HttpContext context, string test, int userId, int goalId, GoalBody body) => SaveGoal(context, test, userId, goalId, body));

            test.MapDelete("/users/{userId:int}/goals/{goalId:int}", (HttpContext context, string test, int userId, int goalId) =>
                context.Session().User.Id == userId && store.StudyGoals.RemoveAll(g => g.Id == goalId && g.UserId == userId && g.Test == test) > 0
                    ? Results.NoContent()
                    : Results.NotFound());

            test.MapGet("/question_sets/next", (HttpContext context, string test, string categories) =>
            {
                var sets = store.QuestionSets.Where(s => s.Category == categories).ToList();
                if (sets.Count == 0)
                    return Results.NotFound(new { message = "No question sets in this category." });
                var done = store.StudyRecords.Count(r => r.UserId == context.Session().User.Id && r.Test == test && r.Category == categories);
                var set = sets[done % sets.Count];
                return Results.Ok(new
                {
                    set.Id, set.Category, filepath = Home.Url(context.Request, "/files/study/" + set.File), set.Version,
                    number_of_questions = set.Questions.Count, set.Uuid,
                    resources = set.Resources.Select(r => Resource(context.Request, r)),
                    questions = set.Questions.Select(q => new { q.Id, q.Uuid, q.Difficulty, question_stem = "", resources = q.Resources.Select(r => Resource(context.Request, r)) })
                });
            });

            test.MapPost("/question_sets/scores", (HttpContext context, string test, ScoresBody body) =>
            {
                var user = context.Session().User;
                var entries = body?.Scores;
                if (entries == null || entries.Count == 0)
                    return Results.UnprocessableEntity(new { message = "No scores sent." });
                var uploads = entries.All(e => e.Url != null);
                var set = store.QuestionSets.FirstOrDefault(s => s.Id == (uploads ? entries[0].QuestionSetId : entries[0].QsrId));
                if (set == null || uploads != (set.Category is "writing" or "speaking"))
                    return Results.UnprocessableEntity(new { message = "Unknown question set." });
                var record = new StudyRecord
                {
                    Id = store.StudyRecords.Select(r => r.Id).DefaultIfEmpty().Max() + 1, UserId = user.Id, Test = test,
                    QuestionSetId = set.Id, Category = set.Category, CreatedAt = DateTime.UtcNow
                };
                if (uploads)
                {
                    record.Uploads = entries.Select(e => e.Url.Split('/').Last()).ToList();
                    if (record.Uploads.Any(k => !store.StudyUploads.TryGetValue(k, out var u) || u.UserId != user.Id || u.Data == null))
                        return Results.UnprocessableEntity(new { message = "Upload the files before submitting them." });
                }
                else
                {
                    if (entries.Any(e => e.ItemId == null || e.Score == null || e.Possible == null))
                        return Results.UnprocessableEntity(new { message = "Each score needs item_id, score and possible." });
                    record.Scores = entries.Select(e => new ItemScore { Uuid = e.ItemId, Score = e.Score.Value, Possible = e.Possible.Value }).ToList();
                    record.GradedAt = record.CreatedAt;
                }
                store.StudyRecords.Add(record);
                return Results.Ok(new
                {
                    question_set_scores = new[]
                    {
                        new
                        {
                            id = record.Id.ToString(), question_set_id = set.Id, user_id = user.Id.ToString(),
                            overall = record.Scores.Sum(s => s.Score).ToString(), possible = record.Scores.Sum(s => s.Possible).ToString(),
                            completed_at = Iso(record.GradedAt),
                            scores = record.Scores.Select(s => new { s.Uuid, score = s.Score.ToString(), possible = s.Possible.ToString() })
                        }
                    }
                });
            });

            test.MapPost("/question_sets/answers/{scoreId:int}", (HttpContext context, string test, int scoreId, AnswersBody body) =>
            {
                var record = Own(context, test, scoreId);
                if (record == null || record.Category is not ("reading" or "listening"))
                    return Results.NotFound();
                if (body?.Answers == null || body.Answers.Any(a => a.Uuid == null || a.Answers == null))
                    return Results.UnprocessableEntity(new { message = "Each answer needs uuid and answers." });
                foreach (var answer in body.Answers)
                    record.Answers[answer.Uuid] = answer.Answers;
                return Results.NoContent();
            });

            test.MapGet("/question_sets/answers/{scoreId:int}", (HttpContext context, string test, int scoreId) =>
            {
                var record = Own(context, test, scoreId);
                if (record == null || record.Category is not ("reading" or "listening"))
                    return Results.NotFound();
                var set = store.QuestionSets.First(s => s.Id == record.QuestionSetId);
                record.SeenAt ??= DateTime.UtcNow;
                return Results.Ok(new
                {
                    answers = set.Questions.Select((q, i) => new
                    {
                        id = i + 1, q.Uuid, question_score_id = record.Id,
                        answers = record.Answers.TryGetValue(q.Uuid, out var given) ? given : new List<string>()
                    }),
                    question_set = Detail(context.Request, set)
                });
            });

            test.MapPost("/question_sets/urls", (HttpContext context, string test, UrlsBody body) =>
            {
                var user = context.Session().User;
                if (body?.Resources == null || body.Resources.Count == 0 || body.Resources.Any(r => string.IsNullOrEmpty(r.Uuid)
                        || !store.QuestionSets.Any(s => s.Id == r.QuestionSetId && s.Category is "writing" or "speaking")))
                    return Results.UnprocessableEntity(new { message = "Each file needs a uuid and a writing or speaking question set." });
                return Results.Ok(new
                {
                    resources = body.Resources.Select(r =>
                    {
                        var key = Store.NewId();
                        store.StudyUploads[key] = new StudyUpload { UserId = user.Id, Uuid = r.Uuid, QuestionSetId = r.QuestionSetId, ContentType = r.ContentType, Md5 = r.Md5Checksum };
                        return new
                        {
                            uuid = r.Uuid, test_id = r.TestId, question_set_id = r.QuestionSetId, content_type = r.ContentType,
                            content_md5 = r.Md5Checksum, url = Home.Url(context.Request, "/uploads/" + key)
                        };
                    }).ToList()
                });
            });

            test.MapGet("/question_sets/history/{userId:int}/1", (HttpContext context, string test, int userId, string type) => context.Session().User.Id != userId
                ? Results.NotFound()
                : Results.Ok(new
                {
                    grade = store.StudyRecords.Where(r => r.UserId == userId && r.Test == test && r.Category == type).OrderByDescending(r => r.CreatedAt).Select(r => new
                    {
                        id = r.Id.ToString(),
                        status = r.GradedAt == null ? "processing" : "graded",
                        score = r.GradedAt == null ? "-" : r.Uploads.Count > 0 ? r.Grade : $"{r.Scores.Sum(s => s.Score)}/{r.Scores.Sum(s => s.Possible)}",
                        question_grade_id = r.GradedAt == null ? new string[0] : new[] { r.Id.ToString() },
                        question_set_id = r.QuestionSetId,
                        created_at = Iso(r.CreatedAt),
                        completed_at = Iso(r.GradedAt),
                        category_name = r.Category
                    })
                }));

            test.MapGet("/question_sets/{qsid}", (HttpRequest request, string qsid) =>
                store.QuestionSets.FirstOrDefault(s => s.Id == qsid) is { } set ? Results.Ok(Detail(request, set)) : Results.NotFound());

            test.MapGet("/grades/{qsid}/{gradeId:int}/seen", (HttpContext context, string test, string qsid, int gradeId) =>
            {
                var record = Own(context, test, gradeId);
                if (record == null || record.QuestionSetId != qsid || record.Uploads.Count == 0 || record.GradedAt == null)
                    return Results.NotFound();
                record.SeenAt ??= DateTime.UtcNow;
                var paid = store.PaidGrades.Contains(record.Id);
                var upload = store.StudyUploads[record.Uploads[0]];
                var set = store.QuestionSets.First(s => s.Id == record.QuestionSetId);
                var evaluator = store.Evaluators.First(e => e.Id == record.EvaluatorId);
                return Results.Ok(new
                {
                    question_set_id = record.QuestionSetId, question_grade_id = record.Id.ToString(), upload.Uuid,
                    scores = JsonSerializer.Serialize(record.Rubric), grade = record.Grade, upload.ContentType,
                    url = Home.Url(context.Request, "/uploads/" + record.Uploads[0]), category = record.Category,
                    created_at = Iso(record.CreatedAt), seen_at = Iso(record.SeenAt), notes = paid ? record.Notes : null,
                    prompt = "", annotation = "", original_url = Home.Url(context.Request, "/files/study/" + set.File), eva_audio = "",
                    evaluator = new
                    {
                        evaluator.Nickname, head_img_url = Home.Url(context.Request, evaluator.HeadImg), evaluator.Description,
                        evaluator.Experience, evaluator.Degree, evaluator.University, evaluator.WorkYear
                    },
                    paid
                });
            });

            api.MapGet("/ielts/grades/{gradeId:int}/pay", (HttpContext context, int gradeId) =>
            {
                var record = store.StudyRecords.FirstOrDefault(r => r.Id == gradeId && r.UserId == context.Session().User.Id && r.Uploads.Count > 0 && r.GradedAt != null);
                if (record == null)
                    return Results.NotFound();
                return store.PaidGrades.Contains(gradeId)
                    ? Results.Ok(new { paid = true })
                    : Results.Json(new { message = "Payment is required to unlock the teacher's feedback." }, statusCode: 402);
            });
        }

        static object Goal(StudyGoal g) => new
        {
            g.Id, g.UserId, g.Score, g.Section, expires = Iso(g.Expires), created_at = Iso(g.CreatedAt), updated_at = Iso(g.UpdatedAt)
        };

        static object Resource(HttpRequest request, StudyResource r) => new { url = Home.Url(request, "/files/study/" + r.File), r.Identifier, r.ContentType };

        static object Detail(HttpRequest request, QuestionSet set) => new
        {
            set.Id, set.Category, filepath = Home.Url(request, "/files/study/" + set.File), set.Version,
            number_of_questions = set.Questions.Count.ToString(), set.Uuid, resources = set.Resources.Select(r => Resource(request, r))
        };

        /// <summary>The skill not yet practised, else the one with the lowest average result.</summary>
        static object Focus(List<StudyRecord> records)
        {
            var figures = Categories.Select(c => (name: c, results: records.Where(r => r.Category == c).Select(Result).OfType<double>().ToList())).ToList();
            var (name, results) = figures.FirstOrDefault(f => f.results.Count == 0);
            if (name != null)
                return new { name = Title(name), score = (float?)null, message = $"You have no graded {name} practice yet. Try a {name} set next." };
            (name, results) = figures.OrderBy(f => f.results.Average()).First();
            var percent = (float)Math.Round(results.Average() * 100);
            return new { name = Title(name), score = (float?)percent, message = $"Focus on {Title(name)}: your average result so far is {percent}%." };
        }

        static double? Result(StudyRecord r) =>
            r.Scores.Count > 0 ? (r.Scores.Sum(s => s.Possible) == 0 ? 0 : (double)r.Scores.Sum(s => s.Score) / r.Scores.Sum(s => s.Possible))
            : r.Rubric?.Count > 0 ? r.Rubric.Values.Average(v => double.Parse(v, CultureInfo.InvariantCulture)) : null;

        static string Title(string name) => char.ToUpper(name[0]) + name[1..];

        static string Iso(DateTime? time) => time?.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    }
}
