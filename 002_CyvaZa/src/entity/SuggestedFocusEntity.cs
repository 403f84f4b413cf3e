/*
 * Names a section to focus on, with an optional score and a message.
 */
using System;

namespace CyvaZa.entity
{
	[Serializable]
	public class SuggestedFocusEntity : BaseEntity
	{
		public String Name { get; set; }

		public float? Score { get; set; }

		public String Message { get; set; }
	}
}
