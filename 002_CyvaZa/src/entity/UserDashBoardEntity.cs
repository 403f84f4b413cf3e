/*
 * Gathers a student's dashboard summary: goals, exam achievements, counts of newly graded and
 * pending questions and tests, the number of tests taken and a suggested focus. The counts are
 * ints, so any count left unset reads as 0.
 */
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{
	[Serializable]
	public class UserDashBoardEntity : BaseEntity
	{
		/**
         * 学生目标
         */
		public List<StudyGoalEntity> Goals { get; set; }

		/**
         * 学生考试情况
         */
		public StudyAchievement Achievements { get; set; }

		/**
         * 新批改的题目个数
         */
		public int NewGradedQuestionCount { get; set; }

		/**
         * 等待批改的题目个数
         */
		public int PendingGradedQuestionCount { get; set; }

		/**
         * 新批改的测试个数
         */
		public int NewGradedTestCount { get; set; }

		/**
         * 等待批改的测试的个数
         */
		public int PendingGradedTestCount { get; set; }

		/**
         * 做过的考试的数量
         */
		public int TestHistoryCount { get; set; }

		/**
         * 针对弱项提升的推荐项
         */
		public SuggestedFocusEntity SuggestedFocus { get; set; }

	}
}
