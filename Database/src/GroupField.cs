using System;

namespace Calculation.Database
{
	/// <summary>
	/// Zawiera informacje o własności używanej w grupowaniu
	/// </summary>
	[Serializable]
	public class GroupField
	{
		/// <summary>
		/// Nazwa własności
		/// </summary>
		public string Name;

        /// <summary>
        /// Defaults to Objects, but the constructor overwrites it with the caller's value.
        /// </summary>
        private ConditionType conditionType = ConditionType.Objects;
        public ConditionType ConditionType
        {
            get => conditionType;
            set => conditionType = value;
        }

		/// <summary>
		/// Tworzy nowy obiekt GroupField
		/// </summary>
		/// <param name="name">Nazwa własności</param>
		public GroupField(string name, ConditionType conditionType)
		{
			// Name is a public field, so it can be changed after construction without any check.
			Name = name;
            this.ConditionType = conditionType;
		}
	}
}
