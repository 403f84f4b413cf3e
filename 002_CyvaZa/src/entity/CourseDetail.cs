/*
 * Maps one course record from JSON: its teachers, grade and subject, durations and credits,
 * several long text sections and image links. CustomPlan is a separate two-field type. Most keys
 * are snake_case, but GradeLevel, SubjectFilter and CurriculumType use PascalCase keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyvaZa.entity
{
    public class CourseDetail
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Reuses GroupClassEntity.Tutor, so each teacher is read through that class's snake_case
        /// names such as first_name and last_name.
        /// </summary>
        [JsonProperty("teachers")]
        public List<GroupClassEntity.Tutor> Teachers { get; set; }

        [JsonProperty("GradeLevel")]
        public string GradeLevel { get; set; }

        [JsonProperty("SubjectFilter")]
        public string SubjectFilter { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Duration is a whole number, while CourseDuration and Credits are doubles that keep
        /// fractions such as 0.5.
        /// </summary>
        [JsonProperty("duration")]
        public long Duration { get; set; }

        /// <summary>
        /// AssessmentType and Subject are numeric here, while Grade is a free string.
        /// </summary>
        [JsonProperty("assessment_type")]
        public long AssessmentType { get; set; }

        [JsonProperty("subject")]
        public long Subject { get; set; }

        [JsonProperty("grade")]
        public string Grade { get; set; }

        [JsonProperty("course_duration")]
        public double CourseDuration { get; set; }

        [JsonProperty("credits")]
        public double Credits { get; set; }

        [JsonProperty("transcript_provided_by")]
        public string TranscriptProvidedBy { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("school_description")]
        public string SchoolDescription { get; set; }

        [JsonProperty("course_description")]
        public string CourseDescription { get; set; }

        [JsonProperty("course_outline_semester_1")]
        public string CourseOutlineSemester1 { get; set; }

        [JsonProperty("course_outline_semester_2")]
        public string CourseOutlineSemester2 { get; set; }

        [JsonProperty("graded_components")]
        public string GradedComponents { get; set; }

        [JsonProperty("course_schedule")]
        public string CourseSchedule { get; set; }

        [JsonProperty("CurriculumType")]
        public string CurriculumType { get; set; }

        [JsonProperty("interest")]
        public string Interest { get; set; }

        /// <summary>
        /// Image, Banner and Logo are parsed from strings into Uri objects, so callers get a Uri
        /// rather than text.
        /// </summary>
        [JsonProperty("image")]
        public Uri Image { get; set; }

        [JsonProperty("banner")]
        public Uri Banner { get; set; }

        [JsonProperty("logo")]
        public Uri Logo { get; set; }

        [JsonProperty("is_searchable")]
        public bool IsSearchable { get; set; }


        /// <summary>
        /// These three properties have no JsonProperty attribute and are matched by their own names,
        /// so payloads without those keys leave them unset.
        /// </summary>
        public Uri LogoImg { get; set; }

        public Uri BannerImg { get; set; }

        public Uri PageImage { get; set; }

        /// <summary>
        /// A missing single_plan_id key leaves the int at 0.
        /// </summary>
        [JsonProperty("single_plan_id")]
        public int SinglePlanId { get; set; }
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Newtonsoft matches Id and Code to keys by name, ignoring
    /// case.
    /// </summary>
    public class CustomPlan
    {
        public int Id { get; set; }
        public string Code { get; set; }
    }
}
