// Stand-in for the backend's class API: courses and subjects, tutors' free slots, bookings, group classes, cancellations, message threads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed class TutorHours
    {
        /// <summary>Days of the week (0 = Sunday) and the hours, "HH:mm" in UTC ("24:00" ends the day).</summary>
        public List<int> Days { get; set; } = new List<int>();
        public string From { get; set; }
        public string To { get; set; }
    }

    public sealed class Tutor
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Nickname { get; set; }
        public string Degree { get; set; }
        public string University { get; set; }
        public string WorkYear { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }
        public string Experience { get; set; }
        public string Photo { get; set; }
        public List<int> Subjects { get; set; } = new List<int>();
        public List<TutorHours> Hours { get; set; } = new List<TutorHours>();
    }

    public sealed class ClassSubject
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class ClassAssessment
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public List<ClassSubject> Subjects { get; set; } = new List<ClassSubject>();
    }

    public sealed class GroupClass
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public int TutorId { get; set; }
        public int AssessmentId { get; set; }
        public int SubjectId { get; set; }
        public DateTime StartAt { get; set; }
        public int Duration { get; set; }
        public int Capacity { get; set; }
        public int Reserved { get; set; }
    }

    public sealed class Booking
    {
        public int Id { get; set; }
        public string Token { get; set; }
        public int UserId { get; set; }
        public int TutorId { get; set; }
        public int AssessmentId { get; set; }
        public int SubjectId { get; set; }
        public int? GroupClassId { get; set; }
        public DateTime ClassTime { get; set; }
        public int Duration { get; set; }
        public string Status { get; set; }
        public string Notes { get; set; }
        public string ClassRoomId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }

    public sealed class ThreadMessage
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Message { get; set; }
        /// <summary>"0" the student, "1" the tutor.</summary>
        public string SenderType { get; set; }
        public int? UploadId { get; set; }
    }

    public sealed class MessageThread
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int TutorId { get; set; }
        public string Title { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool StudentRead { get; set; }
        public bool TutorRead { get; set; }
        public List<ThreadMessage> Messages { get; set; } = new List<ThreadMessage>();
    }

    public sealed partial class Store
    {
        /// <summary>The status of a booked class, the one the app's class list shows.</summary>
        public const string Booked = "completed";
        public const string Cancelled = "cancelled";

        public List<Tutor> Tutors { get; set; } = new List<Tutor>();
        public List<ClassAssessment> ClassAssessments { get; set; } = new List<ClassAssessment>();
        public List<GroupClass> GroupClasses { get; set; } = new List<GroupClass>();
        public List<Booking> Bookings { get; set; } = new List<Booking>();
        public List<MessageThread> Threads { get; set; } = new List<MessageThread>();

        /// <summary>The tutor's working hours between from and to, minus the classes already booked with them.</summary>
        public List<(DateTime Start, DateTime End)> FreeTimes(Tutor tutor, DateTime from, DateTime to)
        {
            var free = new List<(DateTime Start, DateTime End)>();
            var days = Enumerable.Range(-1, (to.Date - from.Date).Days + 2).Select(i => from.Date.AddDays(i));
            foreach (var (start, end) in days.SelectMany(day => tutor.Hours.Where(h => h.Days.Contains((int)day.DayOfWeek))
                .Select(h => (Start: Max(day + Clock(h.From), from), End: Min(day + Clock(h.To), to)))).Where(h => h.Start < h.End).OrderBy(h => h.Start))
                if (free.Count > 0 && free[^1].End >= start)
                    free[^1] = (free[^1].Start, Max(free[^1].End, end));
                else
                    free.Add((start, end));
            foreach (var busy in BusyTimes(tutor))
                free = free.SelectMany(f => busy.End <= f.Start || busy.Start >= f.End ? new[] { f } : new[] { (f.Start, busy.Start), (busy.End, f.End) })
                    .Where(f => f.Item2 - f.Item1 >= TimeSpan.FromMinutes(30)).ToList();
            return free.OrderBy(f => f.Start).ToList();
        }

        public IEnumerable<(DateTime Start, DateTime End)> BusyTimes(Tutor tutor) =>
            Bookings.Where(b => b.TutorId == tutor.Id && b.Status == Booked && b.GroupClassId == null).Select(b => (b.ClassTime, b.ClassTime.AddMinutes(b.Duration)))
                .Concat(GroupClasses.Where(g => g.TutorId == tutor.Id).Select(g => (g.StartAt, g.StartAt.AddMinutes(g.Duration))));

        public Booking Book(int userId, int tutorId, int assessmentId, int subjectId, int? groupClassId, DateTime start, int duration, string notes)
        {
            var now = DateTime.UtcNow;
            var booking = new Booking
            {
                Id = Bookings.Select(b => b.Id).DefaultIfEmpty().Max() + 1, Token = NewId()[..16], UserId = userId, TutorId = tutorId,
                AssessmentId = assessmentId, SubjectId = subjectId, GroupClassId = groupClassId, ClassTime = start, Duration = duration, Status = Booked,
                Notes = notes, ClassRoomId = RandomNumberGenerator.GetInt32(100000000, 1000000000).ToString(), CreatedAt = now, UpdatedAt = now
            };
            Bookings.Add(booking);
            return booking;
        }

        static TimeSpan Clock(string hhmm) => TimeSpan.FromMinutes(int.Parse(hhmm[..2]) * 60 + int.Parse(hhmm[3..5]));
        static DateTime Max(DateTime a, DateTime b) => a > b ? a : b;
        static DateTime Min(DateTime a, DateTime b) => a < b ? a : b;
    }

    public static class Classes
    {
        public static void Map(WebApplication app, Store store)
        {
            var api = app.MapGroup("/api").RequireToken(store);

            api.MapGet("/class/assessments", () => Wire.Json(new
            {
                data = store.ClassAssessments.Select(a => new { id = a.Id.ToString(), name = a.Name, color = a.Color, subjects = a.Subjects.Select(s => new { id = s.Id.ToString(), name = s.Name }) })
            }));

            api.MapGet("/class/schedule/{assessmentId:int}/{subjectId:int}/{month:int}/{day:int}/{year:int}", (HttpContext context, int assessmentId, int subjectId, int month, int day, int year, string tz) =>
            {
                var assessment = store.ClassAssessments.FirstOrDefault(a => a.Id == assessmentId);
                if (assessment == null || assessment.Subjects.All(s => s.Id != subjectId))
                    return Wire.Error(404, "No such course or subject.");
                if (!DateTime.TryParseExact($"{year:D4}-{month:D2}-{day:D2}", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var date))
                    return Wire.Error(400, "No such day.");
                var offset = TimeSpan.TryParse((tz ?? "0").Trim(), CultureInfo.InvariantCulture, out var parsed) ? parsed : TimeSpan.Zero;
                var from = date - offset;
                var to = from.AddDays(1);
                var now = DateTime.UtcNow;
                var soonest = new DateTime(now.Ticks - now.Ticks % TimeSpan.FromMinutes(30).Ticks, DateTimeKind.Utc).AddMinutes(30);
                var user = context.Session().User;
                var request = context.Request;
                var tutors = store.Tutors.Where(t => t.Subjects.Contains(subjectId))
                    .Select(t => (Tutor: t, Free: store.FreeTimes(t, from > soonest ? from : soonest, to)))
                    .Where(t => t.Free.Count > 0);
                return Wire.Json(new
                {
                    data = tutors.Select(t => new
                    {
                        id = t.Tutor.Id, first_name = t.Tutor.FirstName, last_name = t.Tutor.LastName, nickname = t.Tutor.Nickname, degree = t.Tutor.Degree,
                        head_img_url = Wire.File(request, t.Tutor.Photo), work_year = t.Tutor.WorkYear, email = t.Tutor.Email, university = t.Tutor.University,
                        description = t.Tutor.Description, experience = t.Tutor.Experience,
                        times = t.Free.Select(f => new { start_time = Wire.Time(f.Start), end_time = Wire.Time(f.End) }),
                        excluded_times = store.BusyTimes(t.Tutor).Where(b => b.End > from && b.Start < to).OrderBy(b => b.Start)
                            .Select(b => new { start_time = Wire.Time(b.Start), end_time = Wire.Time(b.End) })
                    }),
                    available_class = store.GroupClasses.Where(g => g.AssessmentId == assessmentId && g.SubjectId == subjectId && g.StartAt >= from && g.StartAt < to && g.StartAt > now)
                        .OrderBy(g => g.StartAt).Select(g => new
                        {
                            id = g.Id, title = g.Title, image = Wire.File(request, g.Image), category = assessment.Name, duration = g.Duration, status = "open",
                            reserved_number = g.Reserved.ToString(), description = g.Description, start_at = Wire.Time(g.StartAt), token = g.Id.ToString(),
                            order_status = g.Reserved >= g.Capacity || store.Bookings.Any(b => b.UserId == user.Id && b.GroupClassId == g.Id && b.Status == Store.Booked) ? 1 : 0,
                            tutor = TutorJson(request, store.Tutors.First(t => t.Id == g.TutorId))
                        })
                });
            });

            api.MapPost("/class/schedule/save", async (HttpContext context) =>
            {
                var user = context.Session().User;
                var body = await Courses.Read(context.Request);
                if (body.ValueKind != JsonValueKind.Object)
                    return Wire.Error(400, "Send the booking as JSON.");
                var tutor = store.Tutors.FirstOrDefault(t => t.Id == Wire.Int(body, "tutor_id"));
                var assessment = store.ClassAssessments.FirstOrDefault(a => a.Id == Wire.Int(body, "assessment_type_id"));
                var subjectId = Wire.Int(body, "subject_id");
                var duration = Wire.Int(body, "duration") ?? 0;
                if (tutor == null || assessment == null || assessment.Subjects.All(s => s.Id != subjectId) || !tutor.Subjects.Contains(subjectId ?? 0))
                    return Wire.Error(422, "Choose a course, a subject and a tutor who teaches it.");
                if (duration < 30 || duration > 180 || duration % 30 != 0)
                    return Wire.Error(422, "Choose a duration of 30 minutes to 3 hours.");
                if (!DateTime.TryParse(Wire.Text(body, "classtime"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var start))
                    return Wire.Error(422, "Choose a start time.");
                var end = start.AddMinutes(duration);
                if (start < DateTime.UtcNow || !store.FreeTimes(tutor, start.AddDays(-1), end.AddDays(1)).Any(f => f.Start <= start && end <= f.End))
                    return Wire.Error(409, "The tutor is not free at this time.");
                var notes = Wire.Text(body, "additional_notes");
                var booking = store.Book(user.Id, tutor.Id, assessment.Id, subjectId.Value, null, start, duration, notes);
                return Wire.Json(ScheduleJson(store, context.Request, booking));
            });

            api.MapPost("/class/classes/order", async (HttpContext context) =>
            {
                var user = context.Session().User;
                var body = await Courses.Read(context.Request);
                var status = body.ValueKind == JsonValueKind.Object ? Wire.Int(body, "status") : null;
                if (status == 1)
                {
                    var group = store.GroupClasses.FirstOrDefault(g => g.Id == Wire.Int(body, "class_id"));
                    if (group == null || group.StartAt <= DateTime.UtcNow)
                        return Wire.Error(404, "No such class.");
                    if (store.Bookings.Any(b => b.UserId == user.Id && b.GroupClassId == group.Id && b.Status == Store.Booked))
                        return Wire.Error(409, "You have already booked this class.");
                    if (group.Reserved >= group.Capacity)
                        return Wire.Error(409, "This class is full.");
                    group.Reserved++;
                    var booking = store.Book(user.Id, group.TutorId, group.AssessmentId, group.SubjectId, group.Id, group.StartAt, group.Duration, null);
                    return Wire.Json(ScheduleJson(store, context.Request, booking));
                }
                if (status == 2)
                {
                    var token = Wire.Text(body, "token");
                    var booking = store.Bookings.FirstOrDefault(b => b.UserId == user.Id && b.Token == token && b.Status == Store.Booked);
                    if (booking == null)
                        return Wire.Error(404, "No such class.");
                    if (booking.ClassTime - DateTime.UtcNow < TimeSpan.FromHours(24))
                        return Wire.Error(422, "A class can only be cancelled more than 24 hours before it starts.");
                    booking.Status = Store.Cancelled;
                    booking.UpdatedAt = DateTime.UtcNow;
                    var group = store.GroupClasses.FirstOrDefault(g => g.Id == booking.GroupClassId);
                    if (group != null)
                        group.Reserved--;
                    return Wire.Json(ScheduleJson(store, context.Request, booking));
                }
                return Wire.Error(400, "Send status 1 with class_id to book, or status 2 with token to cancel.");
            });

            api.MapGet("/class/schedule/all", (HttpContext context) =>
            {
                var user = context.Session().User;
                return Wire.Json(new { data = store.Bookings.Where(b => b.UserId == user.Id).OrderBy(b => b.ClassTime).Select(b => ScheduleJson(store, context.Request, b)) });
            });

            api.MapGet("/class/classes/{token}", (HttpContext context, string token) =>
            {
                var booking = store.Bookings.FirstOrDefault(b => b.UserId == context.Session().User.Id && b.Token == token);
                if (booking == null)
                    return Wire.Error(404, "No such class.");
                var assessment = store.ClassAssessments.First(a => a.Id == booking.AssessmentId);
                var subject = assessment.Subjects.First(s => s.Id == booking.SubjectId);
                var group = store.GroupClasses.FirstOrDefault(g => g.Id == booking.GroupClassId);
                return Wire.Json(new
                {
                    id = booking.Id, image = Wire.File(context.Request, group?.Image), title = group?.Title ?? $"{assessment.Name} {subject.Name}",
                    subject = new { id = subject.Id.ToString(), name = subject.Name }, duration = booking.Duration.ToString(), description = group?.Description ?? booking.Notes,
                    tutor = TutorJson(context.Request, store.Tutors.First(t => t.Id == booking.TutorId)), reserved_number = group?.Reserved.ToString(),
                    assessment_type = new { id = assessment.Id, name = assessment.Name, color = assessment.Color }, status = booking.Status,
                    start_at = Wire.Time(booking.ClassTime), order_status = booking.Status, token = booking.Token, class_room_id = booking.ClassRoomId
                });
            });

            api.MapGet("/class/messages", (HttpContext context) =>
            {
                var user = context.Session().User;
                return Wire.Json(store.Threads.Where(t => t.UserId == user.Id && t.Messages.Count > 0).OrderByDescending(t => t.Messages.Last().CreatedAt).Select(t =>
                {
                    var tutor = store.Tutors.First(x => x.Id == t.TutorId);
                    return new
                    {
                        id = t.Id, created_at = Wire.Time(t.CreatedAt), title = t.Title, student_read = t.StudentRead, tutor_read = t.TutorRead,
                        student = Person(context.Request, user), tutor = Person(context.Request, tutor),
                        last_message = MessageJson(store, context.Request, user, tutor, t.Messages.Last())
                    };
                }));
            });

            api.MapGet("/class/messages/{id:int}", (HttpContext context, int id) =>
            {
                var user = context.Session().User;
                var thread = store.Threads.FirstOrDefault(t => t.Id == id && t.UserId == user.Id);
                if (thread == null)
                    return Wire.Error(404, "No such conversation.");
                thread.StudentRead = true;
                var tutor = store.Tutors.First(x => x.Id == thread.TutorId);
                return Wire.Json(thread.Messages.Select(m => MessageJson(store, context.Request, user, tutor, m)));
            });

            api.MapPost("/class/messages/{id:int}", async (HttpContext context, int id) =>
            {
                var user = context.Session().User;
                var thread = store.Threads.FirstOrDefault(t => t.Id == id && t.UserId == user.Id);
                if (thread == null)
                    return Wire.Error(404, "No such conversation.");
                string text;
                IFormFile file = null;
                if (context.Request.HasFormContentType)
                {
                    var form = await context.Request.ReadFormAsync();
                    text = form["message"];
                    file = form.Files["file_attach"];
                }
                else
                {
                    var body = await Courses.Read(context.Request);
                    text = Wire.Text(body, "message");
                }
                if (string.IsNullOrWhiteSpace(text) && (file == null || file.Length == 0))
                    return Wire.Error(422, "Write a message or attach a file.");
                var message = new ThreadMessage
                {
                    Id = store.Threads.SelectMany(t => t.Messages).Select(x => x.Id).DefaultIfEmpty().Max() + 1, CreatedAt = DateTime.UtcNow,
                    Message = text ?? "", SenderType = "0", UploadId = file == null || file.Length == 0 ? null : store.Keep(user.Id, 0, file).Id
                };
                thread.Messages.Add(message);
                thread.TutorRead = false;
                return Wire.Json(MessageJson(store, context.Request, user, store.Tutors.First(x => x.Id == thread.TutorId), message));
            });
        }

        static object TutorJson(HttpRequest request, Tutor t) => new
        {
            id = t.Id, first_name = t.FirstName, last_name = t.LastName, nickname = t.Nickname, degree = t.Degree, head_img_url = Wire.File(request, t.Photo),
            work_year = t.WorkYear, email = t.Email, university = t.University, description = t.Description, experience = t.Experience
        };

        static object ScheduleJson(Store store, HttpRequest request, Booking b)
        {
            var assessment = store.ClassAssessments.First(a => a.Id == b.AssessmentId);
            var subject = assessment.Subjects.First(s => s.Id == b.SubjectId);
            var student = store.Users.First(u => u.Id == b.UserId);
            return new
            {
                id = b.Id, classtime = Wire.Time(b.ClassTime), status = b.Status, token = b.Token, category = assessment.Id,
                created_at = Wire.Time(b.CreatedAt), updated_at = Wire.Time(b.UpdatedAt),
                assessment_type = new { id = assessment.Id, name = assessment.Name, color = assessment.Color },
                subject = new { id = subject.Id.ToString(), name = subject.Name },
                tutor = TutorJson(request, store.Tutors.First(t => t.Id == b.TutorId)),
                student = new { id = student.Id.ToString(), first_name = student.FirstName, last_name = student.LastName }
            };
        }

        static object Person(HttpRequest request, User u) => new { id = u.Id, name = $"{u.FirstName} {u.LastName}", avatar = Wire.File(request, "student.png") };

        static object Person(HttpRequest request, Tutor t) => new { id = t.Id, name = $"{t.FirstName} {t.LastName}", avatar = Wire.File(request, t.Photo) };

        static object MessageJson(Store store, HttpRequest request, User user, Tutor tutor, ThreadMessage m)
        {
            var upload = store.Uploads.FirstOrDefault(u => u.Id == m.UploadId);
            return new
            {
                id = m.Id, created_at = Wire.Time(m.CreatedAt), message = m.Message, sender_type = m.SenderType, notified = false, seen_at = (string)null,
                update_at = Wire.Time(m.CreatedAt), sender = m.SenderType == "0" ? Person(request, user) : Person(request, tutor),
                attached_file = upload == null ? null : Wire.Upload(request, upload), filename = upload?.Name
            };
        }
    }
}
