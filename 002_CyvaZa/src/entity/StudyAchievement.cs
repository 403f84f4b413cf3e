/*
 * Holds a student's exam result and per-section scores for speaking, listening, writing and
 * reading, each a score with its completion time. All nested types derive from BaseEntity and are
 * marked Serializable.
 */
using System;

namespace CyvaZa.entity
{
	[Serializable]
	public class StudyAchievement : BaseEntity
	{
		public Exam Test { get; set; }
		public Category Categories { get; set; }

		[Serializable]
		public class Exam : BaseEntity
		{
			public int score { get; set; }
			public String completed_at { get; set; }
		}
		[Serializable]
		public class Category : BaseEntity
		{
			public TestScore speaking { get; set; }
			public TestScore listening { get; set; }
			public TestScore writing { get; set; }
			public TestScore reading { get; set; }
		}
		[Serializable]
		public class TestScore : BaseEntity
		{
			public int score { get; set; }
			public String completed_at { get; set; }
		}
	}
}
