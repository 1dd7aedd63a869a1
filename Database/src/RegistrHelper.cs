/*
 * Returns the last row of a named chapter that matches the given property values up to a date.
 */
using System;

namespace Calculation.Database
{
	public class RegistrHelper
	{
		public Row GetRegistrResult(string chapter, string[] propertyNames, object[] propertyValues, DateTime end)
		{
			ChapterElement ce = Part.GetChapter(chapter) as ChapterElement;
			return ce.GetLastRow(propertyNames, propertyValues, end) as Row;
		}
	}
}
