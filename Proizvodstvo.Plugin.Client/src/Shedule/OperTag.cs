/*
 * Holds the schedule figures for one operation: a start/end time window, quantity counters, the
 * operation, its workplace row and visibility and start flags. All of these are plain get/set
 * properties with no validation or cross-checks.
 */
using System;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Shedule
{
	class OperTag
	{
		private bool empty;
		private DateTime start;
		private DateTime end;
		private int kolvo;
		private int completed;
		private int brak;
		private POper oper;
		private Row rabMesto;
		/// <summary>
		/// Only this flag defaults to true; the other flags start false and the counters start at
		/// zero.
		/// </summary>
		private bool show = true;
		private bool started = false;
		private int kolvoInOper = 0;
		private int kolvoStarted = 0;

		/// <summary>
		/// Start begins at the latest possible date and End at the earliest, so a new tag has End
		/// before Start. Taking the earlier of Start and any real date, or the later of End and any
		/// real date, replaces these values on the first comparison.
		/// </summary>
		public OperTag()
		{
			Start = DateTime.MaxValue;
			End = DateTime.MinValue;
		}

		public bool Empty
		{
			get { return empty; }
			set { empty = value; }
		}

		public bool Show
		{
			get { return show; }
			set { show = value; }
		}

		public bool Started
		{
			get { return started; }
			set { started = value; }
		}

		public DateTime Start
		{
			get { return start; }
			set { start = value; }
		}

		public DateTime End
		{
			get { return end; }
			set { end = value; }
		}

		public int KolvoInOper
		{
			get { return kolvoInOper; }
			set { kolvoInOper = value; }
		}

		public int KolvoStarted
		{
			get { return kolvoStarted; }
			set { kolvoStarted = value; }
		}

		public int Kolvo
		{
			get { return kolvo; }
			set { kolvo = value; }
		}

		public int Completed
		{
			get { return completed; }
			set { completed = value; }
		}

		public int Brak
		{
			get { return brak; }
			set { brak = value; }
		}

		public POper Oper
		{
			get { return oper; }
			set { oper = value; }
		}

		public Row RabMesto
		{
			get { return rabMesto; }
			set { rabMesto = value; }
		}
	}
}
