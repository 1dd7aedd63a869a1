using System;
namespace Calculation.Database
{
	/// <summary>
	/// Beschreibung der Regelarbeitszeit an einem bestimmten Tag (auch Pausen)
	/// </summary>
	[Serializable]
	public class WorkPeriod : ICloneable, IRemotable
	{
		/// <summary>
		/// default-ctor
		/// </summary>
		public WorkPeriod()
		{
			// Initialisieren der variablen
			start = TimeSpan.Zero;
			end = TimeSpan.Zero;
		}

		public WorkPeriod(TimeSpan start, TimeSpan end)
		{
			Start = start;
			End = end;
		}

		public WorkPeriod(TimeSpan start, TimeSpan end, TimeSpan breakStart, TimeSpan breakEnd)
		{
			Start = start;
			End = end;
			BreakStart = breakStart;
			BreakEnd = breakEnd;
		}

		/// <summary>
		/// Erstellt eine DateTime abhängig von der Tageszeit im TimeSpan (an einem bestimmten Datum)
		/// mit Beachtung der Pause (Datum ist hier wichtig)
		/// </summary>
		/// <param name="start">Anzchors-Datum</param>
		/// <param name="offset">Zeit, die dazu addiert wird (datumsrelativ)</param>
		/// <returns></returns>
		public DateTime CreateTime(DateTime start, TimeSpan offset)
		{
			// A zero offset counts as backward, which only matters when the start lies inside the
			// break.
			bool plus = offset.Ticks > 0;

			DateTime ret = start;

			TimeSpan current = start.TimeOfDay;

            // handle situation of break
			if(current > BreakStart && current < BreakEnd)
			{
				if(plus)
					current = BreakEnd;
				else
					current = BreakStart;
			}

			TimeSpan toReturn = current + offset;

			if(plus)
			{
				// A forward step that reaches or runs past the break end from before it jumps the whole
				// break. Example: break 12:00-12:30, current 11:00, offset 2h gives 13:00 plus 30
				// minutes, so 13:30.
				if(toReturn >= BreakEnd && current < BreakEnd)
				{
					// Pause drauf
					toReturn += BreakLength;
				}
			}
			else
			{
				// Backward counting jumps the break the same way when it crosses the break end
				// from after it.
				if(current > BreakEnd && toReturn < BreakEnd)
				{
					// Pause abziehen
					toReturn -= BreakLength;
				}
			}

			if(plus)
			{
				// A result that still lands inside the break is shifted past it by the overshoot.
				// Example: break 12:00-12:30, result 12:10 forward becomes 12:40.
				if(toReturn > BreakStart && toReturn < BreakEnd)
					toReturn = BreakEnd + (toReturn - BreakStart);
			}
			else
			{
				if(toReturn > BreakStart && toReturn < BreakEnd)
					toReturn = BreakStart - (BreakEnd - toReturn);
			}


			// The result is built from the calendar date of the anchor, so a total past 24 hours
			// or below zero rolls into the next or previous day.
			ret = start.Date + toReturn;

			return ret;
		}

		#region private vars

		private TimeSpan start;
		private TimeSpan breakStart;
		private TimeSpan breakEnd;
		private TimeSpan end;


		#endregion

		#region public functions
		/// <summary>
		/// Erstellt eine formatierte zusammenfassung <start> - <ende>
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Start.ToString() + " - " + End.ToString();
		}

		/// <summary>
		/// Ovveride für equals
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			WorkPeriod other = obj as WorkPeriod;

			if(other != null)
			{
				if (other.Start.Equals(Start) &&
					other.End.Equals(End) &&
					other.BreakStart.Equals(BreakStart) &&
					other.BreakEnd.Equals(BreakEnd))
					return true;
				else
					return false;
			}
			else
			{
				return base.Equals (obj);
			}
		}

		/// <summary>
		/// Hash code that agrees with Equals.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return Start.GetHashCode() ^ (End.GetHashCode() * 31) ^
				(BreakStart.GetHashCode() * 17) ^ (BreakEnd.GetHashCode() * 7);
		}

		#endregion

		#region public props

		/// <summary>
		/// Start der Regelarbeitszeit am jeweiligen Tag
		/// </summary>
		public TimeSpan Start
		{
			get
			{ return start; }
			set
			{
				start = value;
			}
		}

		/// <summary>
		/// Start von Pause
		/// </summary>
		public TimeSpan BreakStart
		{
			get
			{ return breakStart; }
			set
			{
				breakStart = value;
			}
		}

		/// <summary>
		/// Ende von Pause
		/// </summary>
		public TimeSpan BreakEnd
		{
			get
			{ return breakEnd; }
			set
			{
				breakEnd = value;
			}
		}

		/// <summary>
		/// Länge der Pause
		/// </summary>
		public TimeSpan BreakLength
		{
			get
			{ return BreakEnd - BreakStart; }
		}

		/// <summary>
		/// Gesamtlänge der Periode ohne Pausen
		/// </summary>
		public TimeSpan Length
		{
			get
			{
				// If End is not after Start, the period is taken to run past midnight. Example:
				// 22:00 to 06:00 with no break gives 8 hours, and equal Start and End give 24
				// hours.
				if (End > Start)
					return End - Start - (BreakEnd - BreakStart);
				else
					return (End.Add(new TimeSpan(24, 0, 0))) - Start - (BreakEnd - BreakStart);
			}
		}

		/// <summary>
		/// Wurde diese WorkPeriod vorher initialisiert und hat daten?
		/// </summary>
		public bool Empty
		{
			// Only Start and End are checked; break values do not affect this.
			get{ return (End == TimeSpan.Zero) && (Start == TimeSpan.Zero);}
		}

		/// <summary>
		/// The shift as it is worked: one entered on one row (its second row, BreakEnd and End, left empty, as the
		/// calendar's editor stores it) ends at its break start, without a break; any other as it stands.
		/// </summary>
		public WorkPeriod AsWorked()
		{
			if (BreakEnd == TimeSpan.Zero && End == TimeSpan.Zero)
				return new WorkPeriod(Start, BreakStart);
			return this;
		}

		/// <summary>
		/// Ende der Arbeitszeit
		/// </summary>
		public TimeSpan End
		{
			get
			{ return end; }
			set
			{
				end = value;
			}
		}

		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Kopie der WorkPeriod erstellen
		/// </summary>
		/// <returns></returns>
		public WorkPeriod Clone()
		{
			WorkPeriod clone = new WorkPeriod();

			clone.start = Start;
			clone.end = End;
			clone.breakStart = BreakStart;
            clone.breakEnd = BreakEnd;

			return clone;
		}

		#endregion

		#region IRemotable Members

		/// <summary>
		/// Schreiben
		/// </summary>
		/// <param name="writer"></param>
		public void Write(SerializationWriter writer)
		{
			writer.Write( Start );
			writer.Write( End );
			writer.Write( BreakStart );
			writer.Write( BreakEnd );
		}

		/// <summary>
		/// Lesen
		/// </summary>
		/// <param name="reader"></param>
		public void Read(SerializationReader reader)
		{
			// Streams older than version 3 stored the times as DateTime values, so only the time
			// of day is kept. Version 1 streams hold no break, and the break fields then keep
			// their current values.
			if(readVersion < 3)
			{
				start = reader.ReadDateTime().TimeOfDay;
				end = reader.ReadDateTime().TimeOfDay;

				if(readVersion > 1)
				{
					breakStart = reader.ReadDateTime().TimeOfDay;
					breakEnd = reader.ReadDateTime().TimeOfDay;
				}
			}
			else
			{
				start = reader.ReadTimeSpan();
				end = reader.ReadTimeSpan();

				if(readVersion > 1)
				{
					breakStart = reader.ReadTimeSpan();
					breakEnd = reader.ReadTimeSpan();
				}
			}
		}

		int IRemotable.Version
		{
			// Write always uses the version 3 layout with TimeSpan values; any change to it needs
			// a higher number here and a matching branch in Read.
			get { return 3; }
		}

		int IRemotable.ReadVersion
		{
			get
			{
				return readVersion;
			}
			set
			{
				readVersion = (byte) value;
			}
		}

		private byte readVersion = 0;

		#endregion
	}
}
