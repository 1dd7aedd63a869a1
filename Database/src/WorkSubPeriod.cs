using System;
namespace Calculation.Database
{
	/// <summary>
	/// Zeitabschnitt mit Start, Ende und einem Typ
	/// </summary>
	[Serializable]
	public class WorkSubPeriod : ICloneable
	{
		/// <summary>
		/// default-ctor
		/// </summary>
		public WorkSubPeriod()
		{
			// Initialisieren der variablen
			start = DateTime.MinValue;
			// Both fields at DateTime.MinValue is the state that Empty reports as uninitialised;
			// Type keeps its default value.
			end = DateTime.MinValue;
		}

		/// <summary>
		/// The values are stored unchecked, so End before Start is accepted here and only shows up
		/// as Empty.
		/// </summary>
		public WorkSubPeriod(DateTime start, DateTime end, WorkPeriodType type)
		{
			Start = start;
			End = end;
			Type = type;
		}
		#region private vars

		private WorkPeriodType type;

		private DateTime start;
		private DateTime end;


		#endregion

		/// <summary>
		/// Typ der Periode
		/// </summary>
		public WorkPeriodType Type
		{
			get
			{ return type; }
			set
			{ type = value; }
		}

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
			// Type does not count here, so two periods with equal dates but different types are
			// equal.
			WorkSubPeriod other = obj as WorkSubPeriod;

			if(other != null)
			{
				if (other.Start.Equals(Start) &&
					other.End.Equals(End))
					return true;
				else
					return false;
			}
			else
			{
				// Any object that is not a WorkSubPeriod, null included, falls back to reference
				// equality.
				return base.Equals (obj);
			}
		}

		/// <summary>
		/// Hash code from Start and End, agreeing with Equals.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return Start.GetHashCode() ^ (End.GetHashCode() * 397);
		}

		#region public props

		/// <summary>
		/// Start der WorkSubPeriod
		/// </summary>
		public DateTime Start
		{
			get
			{ return start; }
			set
			{
				start = value;
			}
		}

		/// <summary>
		/// Wurde diese WorkSubPeriod vorher initialisiert und hat gültige daten?
		/// </summary>
		public bool Empty
		{
			// Also true when End lies before Start, so a reversed range counts as having no valid
			// data.
			get{ return ((End == DateTime.MinValue) && (Start == DateTime.MinValue)) || (End < Start);}
		}

		/// <summary>
		/// Ende
		/// </summary>
		public DateTime End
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
		/// Kopie der WorkSubPeriod erstellen
		/// </summary>
		/// <returns></returns>
		public WorkSubPeriod Clone()
		{
			// The fields are set directly; the copy has the same dates and type as this one.
			WorkSubPeriod clone = new WorkSubPeriod();

            clone.start = Start;
            clone.end = End;
			clone.type = Type;


			return clone;
		}

		#endregion
	}
}
