/*
 * Log entry carrying text, an EventResult, a group and an arbitrary tag, whose constructors chain
 * so each one adds a single field to what the shorter one sets.
 */
namespace Calculation.Interfaces
{
	public class ImportEvent
	{
		private object tag = null;
		private string text;
		private EventResult result;
		public object Tag { get => tag; set => tag = value; }
		public string Text { get => text; set => text = value; }
		/// <summary>
		/// Starts as an empty string, so an event built with only text and result has Group equal
		/// to "" and not null.
		/// </summary>
		private string group = "";
		public string Group { get => group; set => group = value; }
		public EventResult Result { get => result; set => result = value; }

		public ImportEvent(string text, EventResult res)
		{
			Text = text;
			Result = res;
		}

		public ImportEvent(string text, EventResult res, string group)
			: this(text, res)
		{
			Group = group;
		}

		/// <summary>
		/// Calls the three-argument constructor, which calls the two-argument one, so Text and
		/// Result are set first, then Group, then Tag.
		/// </summary>
		public ImportEvent(string text, EventResult res, string group, object tag)
			: this(text, res, group)
		{
			Tag = tag;
		}
	}
}
