/*
 * Describes study goals. StudyGoalEntity carries one goal's fields plus a goals list of Goals,
 * whose fields match it one for one but are virtual so a subclass can override them.
 */
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{
	[Serializable]
	public class StudyGoalEntity
	{
		public List<Goals> goals { get; set; }
		public int Id { get; set; }

		public int User_id { get; set; }

		public int Score { get; set; }

		public string Section { get; set; }

		public string Expires { get; set; }

		public string Created_at { get; set; }

		public string Updated_at { get; set; }

		/// <summary>
		/// The score fields are ints, so progress such as 24 of 30 needs floating-point division to
		/// give 0.8, because integer division yields 0.
		/// </summary>
		public int BestScore { get; set; }

		public int CurrentScore { get; set; }

		public int FullScore { get; set; }
	}

	public class Goals
	{

		public virtual int Id { get; set; }

		public virtual int User_id { get; set; }

		public virtual int Score { get; set; }

		public virtual string Section { get; set; }

		public virtual string Expires { get; set; }

		public virtual string Created_at { get; set; }

		public virtual string Updated_at { get; set; }

		public virtual int BestScore { get; set; }

		public virtual int CurrentScore { get; set; }

		public virtual int FullScore { get; set; }
	}
}
