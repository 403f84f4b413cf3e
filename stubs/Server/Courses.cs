// Stand-in for the backend's course API: my courses, catalogue search, details, lessons, homework uploads, quizzes, grades.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed class CourseFile
    {
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public DateTime? DueDate { get; set; }
    }

    public sealed class Homework
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int OutOf { get; set; }
        public DateTime Time { get; set; }
        public DateTime? DueDate { get; set; }
        public List<CourseFile> Files { get; set; } = new List<CourseFile>();
    }

    public sealed class CourseLesson
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime Date { get; set; }
        public List<CourseFile> Files { get; set; } = new List<CourseFile>();
        public List<Homework> Homework { get; set; } = new List<Homework>();
    }

    public sealed class QuizQuestion
    {
        public int Id { get; set; }
        public string AType { get; set; }
        public string QType { get; set; }
        public int Points { get; set; }
        public string Text { get; set; }
        public string File { get; set; }
        public string Caption { get; set; }
        public List<string> Choices { get; set; }
    }

    public sealed class Quiz
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime Date { get; set; }
        public DateTime EndDate { get; set; }
        public List<QuizQuestion> Questions { get; set; } = new List<QuizQuestion>();
    }

    public sealed class Course
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public string Level { get; set; }
        public string Category { get; set; }
        public string Curriculum { get; set; }
        public List<string> Grades { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string GradeLevel { get; set; }
        public string SubjectFilter { get; set; }
        public string CurriculumType { get; set; }
        public string Grade { get; set; }
        public long Duration { get; set; }
        public double Credits { get; set; }
        public string TranscriptProvidedBy { get; set; }
        public string SchoolDescription { get; set; }
        public string CourseDescription { get; set; }
        public List<string> Outline { get; set; } = new List<string>();
        public string GradedComponents { get; set; }
        public string CourseSchedule { get; set; }
        public string Banner { get; set; }
        public string Logo { get; set; }
        public List<int> TeacherIds { get; set; } = new List<int>();
        public int SinglePlanId { get; set; }
        public List<CourseLesson> Lessons { get; set; } = new List<CourseLesson>();
        public List<Quiz> Quizzes { get; set; } = new List<Quiz>();
    }

    public sealed class CourseParams
    {
        public Dictionary<string, string> Curriculum { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Grades { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Subjects { get; set; } = new Dictionary<string, string>();
    }

    public sealed record Grade(int UserId, int ItemId, int Points, string Feedback);
    public sealed record Upload(int Id, int UserId, int HomeworkId, string Name, string ContentType, byte[] Bytes, DateTime Date);

    public sealed partial class Store
    {
        public List<Course> Courses { get; set; } = new List<Course>();
        public CourseParams CourseParams { get; set; } = new CourseParams();
        public Dictionary<int, List<int>> Enrolments { get; set; } = new Dictionary<int, List<int>>();
        public List<Grade> HomeworkGrades { get; set; } = new List<Grade>();
        public List<Grade> QuizGrades { get; set; } = new List<Grade>();
        public List<Upload> Uploads { get; } = new List<Upload>();

        public bool Enrolled(int userId, int courseId) => Enrolments.TryGetValue(userId, out var ids) && ids.Contains(courseId);

        public void Enrol(int userId, int courseId)
        {
            if (!Enrolments.TryGetValue(userId, out var ids))
                Enrolments[userId] = ids = new List<int>();
            if (!ids.Contains(courseId))
                ids.Add(courseId);
        }

        public Upload Keep(int userId, int homeworkId, IFormFile file)
        {
            using var data = new MemoryStream();
            file.CopyTo(data);
            var upload = new Upload(Uploads.Count + 1, userId, homeworkId, Path.GetFileName(file.FileName), file.ContentType ?? "application/octet-stream", data.ToArray(), DateTime.UtcNow);
            Uploads.Add(upload);
            return upload;
        }
    }

    /// <summary>Writes JSON with the names exactly as given, as the app's entities expect them.</summary>
    public static class Wire
    {
        public static readonly JsonSerializerOptions AsIs = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = null };

        public static IResult Json(object value, int status = 200) => Results.Json(value, AsIs, statusCode: status);

        public static IResult Error(int status, string message) => Json(new { message }, status);

        public static int? Int(JsonElement body, string name) =>
            body.ValueKind != JsonValueKind.Object || !body.TryGetProperty(name, out var value) ? null
            : value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out var number) ? number
            : value.ValueKind == JsonValueKind.String && int.TryParse(value.GetString(), out number) ? number : null;

        public static string Text(JsonElement body, string name) =>
            body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

        public static string Time(DateTime time) => time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

        public static string Time(DateTime? time) => time == null ? null : Time(time.Value);

        public static string Url(HttpRequest request, string path) => $"{request.Scheme}://{request.Host}/{path}";

        public static string File(HttpRequest request, string name) => name == null ? null : Url(request, "files/courses/" + name);

        public static string Upload(HttpRequest request, Upload upload) => Url(request, $"uploads/{upload.Id}/{Uri.EscapeDataString(upload.Name)}");
    }

    public static class Courses
    {
        static readonly string[] Levels = { "Primary School", "Middle School", "High School", "Undergraduate", "Graduate/PD" };

        public static void Map(WebApplication app, Store store)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "files", "courses");
            app.MapGet("/files/courses/{name}", (string name) =>
            {
                var path = Path.Combine(folder, Path.GetFileName(name));
                return File.Exists(path) ? Results.File(path, ContentType(name)) : Results.NotFound();
            });

            app.MapGet("/uploads/{id:int}/{name}", (int id, string name) =>
            {
                var upload = store.Uploads.FirstOrDefault(u => u.Id == id && u.Name == name);
                return upload == null ? Results.NotFound() : Results.File(upload.Bytes, upload.ContentType);
            });

            // The real pdf.js viewer.html loads the PDF named by its file parameter and draws it
            // with its own scripted viewer. This stub answers with a bare page that puts the
            // HTML-encoded file value in an embed tag, so how the PDF shows is left to the web
            // view.
            app.MapGet("/static/portal_base/libraries/pdfjs/web/viewer.html", (string file) => Viewer("PDF viewer", file));
            // The Office web viewer's embed.aspx fetches the document named by src and renders it
            // on its own servers. This stub only wraps src in the same bare embed page, so an
            // Office file is handed to the web view unrendered.
            app.MapGet("/op/embed.aspx", (string src) => Viewer("Office viewer", src));

            var api = app.MapGroup("/api").RequireToken(store);

            api.MapGet("/class/courses", (HttpContext context) =>
            {
                var user = context.Session().User;
                return Wire.Json(new { courses = store.Courses.Where(c => store.Enrolled(user.Id, c.Id)).Select(c => new { id = c.Id, title = c.Title, description = c.Description, date = Wire.Time(c.Date) }) });
            });

            api.MapGet("/class/courses/list/params", () =>
                Wire.Json(new { Curriculum = store.CourseParams.Curriculum, Grades = store.CourseParams.Grades, Subjects = store.CourseParams.Subjects }));

            api.MapGet("/class/courses/list", (HttpRequest request, string types_of_curriculum, string grade, string subject) =>
            {
                var found = store.Courses.Where(c =>
                    (string.IsNullOrEmpty(types_of_curriculum) || c.Curriculum == types_of_curriculum)
                    && (string.IsNullOrEmpty(grade) || c.Grades.Contains(grade))
                    && (string.IsNullOrEmpty(subject) || c.Subject == subject)).ToList();
                return Wire.Json(Levels.ToDictionary(level => level, level => found.Where(c => c.Level == level)
                    .GroupBy(c => c.Category).ToDictionary(g => g.Key, g => g.Select(c => Detail(store, request, c)).ToList())));
            });

            api.MapGet("/class/courses/detail/{id:int}", (HttpRequest request, int id) =>
            {
                var course = store.Courses.FirstOrDefault(c => c.Id == id);
                return course == null ? Wire.Error(404, "No such course.") : Wire.Json(Detail(store, request, course));
            });

            api.MapPost("/class/courses/detail/{id:int}", async (HttpContext context, int id) =>
            {
                var course = store.Courses.FirstOrDefault(c => c.Id == id);
                if (course == null)
                    return Wire.Error(404, "No such course.");
                var body = await Read(context.Request);
                if (Wire.Int(body, "PlanId") is not int plan || plan != course.SinglePlanId)
                    return Wire.Error(422, "This plan is not offered for this course.");
                var code = store.CoursePlanCode(context.Session().User.Id, plan, course.Id);
                return Wire.Json(new { id = plan, code });
            });

            api.MapGet("/class/courses/grades/{id:int}", (HttpContext context, int id) =>
            {
                var user = context.Session().User;
                var course = store.Courses.FirstOrDefault(c => c.Id == id);
                if (course == null || !store.Enrolled(user.Id, id))
                    return Wire.Error(404, "You are not enrolled in this course.");
                var homework = course.Lessons.SelectMany(l => l.Homework).Select(h => (h.OutOf, Grade: store.HomeworkGrades.FirstOrDefault(g => g.UserId == user.Id && g.ItemId == h.Id)));
                var quizzes = course.Quizzes.Select(q => (OutOf: q.Questions.Sum(x => x.Points), Grade: store.QuizGrades.FirstOrDefault(g => g.UserId == user.Id && g.ItemId == q.Id)));
                var graded = homework.Concat(quizzes).Where(x => x.Grade != null).ToList();
                long? outOf = graded.Count == 0 ? null : graded.Sum(x => x.OutOf);
                long? points = graded.Count == 0 ? null : graded.Sum(x => x.Grade.Points);
                return Wire.Json(new
                {
                    lessons = course.Lessons.Select(l => new { title = l.Title, homework_data = l.Homework.Select(h => HomeworkJson(store, context.Request, user.Id, h)) }),
                    quizes = course.Quizzes.Select(q => new { title = q.Title, homework_data = QuizGradeJson(store, user.Id, q) }),
                    overall = new { out_of = outOf, points, total = outOf > 0 ? $"{100 * points / outOf}%" : "-" }
                });
            });

            api.MapGet("/class/courses/{courseId:int}", (HttpContext context, int courseId) =>
            {
                var course = store.Courses.FirstOrDefault(c => c.Id == courseId);
                if (course == null || !store.Enrolled(context.Session().User.Id, courseId))
                    return Wire.Error(404, "You are not enrolled in this course.");
                return Wire.Json(new
                {
                    lessons = course.Lessons.Select(l => new { id = l.Id, title = l.Title, date = Wire.Time(l.Date), end_date = (string)null }),
                    quizes = course.Quizzes.Select(q => new { id = q.Id, title = q.Title, date = Wire.Time(q.Date), end_date = Wire.Time(q.EndDate) })
                });
            });

            api.MapGet("/class/courses/{courseId:int}/{lessonId:int}", (HttpContext context, int courseId, int lessonId) =>
            {
                var user = context.Session().User;
                var lesson = FindLesson(store, user, courseId, lessonId);
                return lesson == null ? Wire.Error(404, "No such lesson.") : Wire.Json(new { lesson = LessonJson(store, context.Request, user.Id, courseId, lesson) });
            });

            api.MapPost("/class/courses/{courseId:int}/{lessonId:int}", async (HttpContext context, int courseId, int lessonId) =>
            {
                var user = context.Session().User;
                var lesson = FindLesson(store, user, courseId, lessonId);
                if (lesson == null)
                    return Wire.Error(404, "No such lesson.");
                if (!context.Request.HasFormContentType)
                    return Wire.Error(400, "Send the homework as multipart/form-data.");
                var form = await context.Request.ReadFormAsync();
                var file = form.Files["homework"];
                var homework = int.TryParse(form["homework_id"], out var homeworkId) ? lesson.Homework.FirstOrDefault(h => h.Id == homeworkId) : null;
                if (homework == null)
                    return Wire.Error(422, "No such homework in this lesson.");
                if (file == null || file.Length == 0)
                    return Wire.Error(422, "Choose a file to upload.");
                store.Keep(user.Id, homework.Id, file);
                return Wire.Json(HomeworkJson(store, context.Request, user.Id, homework));
            });

            api.MapGet("/class/quiz/{id:int}", (HttpContext context, int id) =>
            {
                var user = context.Session().User;
                var course = store.Courses.FirstOrDefault(c => c.Quizzes.Any(q => q.Id == id));
                if (course == null || !store.Enrolled(user.Id, course.Id))
                    return Wire.Error(404, "No such quiz.");
                var quiz = course.Quizzes.First(q => q.Id == id);
                return Wire.Json(new
                {
                    id = quiz.Id, title = quiz.Title, question_count = quiz.Questions.Count, total_worth = quiz.Questions.Sum(q => q.Points),
                    quiz_start_date = Wire.Time(quiz.Date), quiz_end_date = Wire.Time(quiz.EndDate), created_at = Wire.Time(quiz.Date), updated_at = Wire.Time(quiz.Date),
                    course_session_id = course.Id,
                    quiz_data = quiz.Questions.Select(q => new
                    {
                        Id = q.Id, aType = q.AType, qType = q.QType, points = q.Points,
                        question = new { text = q.Text, file = Wire.File(context.Request, q.File), caption = q.Caption },
                        answerChoices = q.Choices
                    })
                });
            });
        }

        static IResult Viewer(string title, string file) => Results.Content(
            $"<html><head><title>{title}</title></head><body><embed src=\"{System.Net.WebUtility.HtmlEncode(file)}\" width=\"100%\" height=\"100%\"></body></html>", "text/html");

        static CourseLesson FindLesson(Store store, User user, int courseId, int lessonId) =>
            store.Enrolled(user.Id, courseId) ? store.Courses.FirstOrDefault(c => c.Id == courseId)?.Lessons.FirstOrDefault(l => l.Id == lessonId) : null;

        static object Detail(Store store, HttpRequest request, Course c) => new
        {
            id = c.Id, title = c.Title, description = c.Description, GradeLevel = c.GradeLevel, SubjectFilter = c.SubjectFilter, CurriculumType = c.CurriculumType,
            grade = c.Grade, duration = c.Duration, credits = c.Credits, transcript_provided_by = c.TranscriptProvidedBy, school_description = c.SchoolDescription,
            course_description = c.CourseDescription, course_outline_semester_1 = c.Outline.ElementAtOrDefault(0), course_outline_semester_2 = c.Outline.ElementAtOrDefault(1),
            graded_components = c.GradedComponents, course_schedule = c.CourseSchedule, is_searchable = true,
            banner = Wire.File(request, c.Banner), logo = Wire.File(request, c.Logo), image = Wire.File(request, c.Banner),
            single_plan_id = c.SinglePlanId,
            teachers = c.TeacherIds.Select(id => store.Tutors.First(t => t.Id == id)).Select(t => new
            {
                id = t.Id, first_name = t.FirstName, last_name = t.LastName, nickname = t.Nickname, degree = t.Degree, university = t.University,
                work_year = t.WorkYear, email = t.Email, head_img_url = Wire.File(request, t.Photo)
            })
        };

        static object LessonJson(Store store, HttpRequest request, int userId, int courseId, CourseLesson lesson) => new
        {
            id = lesson.Id, course_session_id = courseId, title = lesson.Title, has_homework = lesson.Homework.Count > 0,
            files = lesson.Files.Count == 0 ? null : lesson.Files.Select(f => FileJson(request, f)),
            homework_data = lesson.Homework.Count == 0 ? null : lesson.Homework.Select(h => HomeworkJson(store, request, userId, h))
        };

        static object FileJson(HttpRequest request, CourseFile f) => new { url = Wire.File(request, f.Name), filename = f.Name, date = Wire.Time(f.Date), due_date = Wire.Time(f.DueDate) };

        static object HomeworkJson(Store store, HttpRequest request, int userId, Homework h)
        {
            var grade = store.HomeworkGrades.FirstOrDefault(g => g.UserId == userId && g.ItemId == h.Id);
            var uploads = store.Uploads.Where(u => u.UserId == userId && u.HomeworkId == h.Id).ToList();
            return new
            {
                id = h.Id, title = h.Title, out_of = h.OutOf, due_date = Wire.Time(h.DueDate), points = grade?.Points,
                total = grade == null ? "-" : $"{grade.Points}/{h.OutOf}", turn_in_date = Wire.Time(uploads.LastOrDefault()?.Date), feedback = grade?.Feedback, time = Wire.Time(h.Time),
                files = h.Files.Select(f => FileJson(request, f))
                    .Concat(uploads.Select(u => (object)new { url = Wire.Upload(request, u), filename = u.Name, date = Wire.Time(u.Date), due_date = (string)null }))
            };
        }

        static object QuizGradeJson(Store store, int userId, Quiz q)
        {
            var grade = store.QuizGrades.FirstOrDefault(g => g.UserId == userId && g.ItemId == q.Id);
            var outOf = q.Questions.Sum(x => x.Points);
            return new
            {
                id = q.Id, title = q.Title, out_of = outOf, due_date = Wire.Time(q.EndDate), points = grade?.Points,
                total = grade == null ? "-" : $"{grade.Points}/{outOf}", feedback = grade?.Feedback, time = Wire.Time(q.Date), files = Array.Empty<object>()
            };
        }

        public static async Task<JsonElement> Read(HttpRequest request)
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<JsonElement>(request.Body);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        static string ContentType(string name) => Path.GetExtension(name).ToLowerInvariant() switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".mp4" => "video/mp4",
            ".pdf" => "application/pdf",
            ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ".txt" => "text/plain",
            _ => "application/octet-stream"
        };
    }
}
