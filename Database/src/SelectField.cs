using System;

namespace Calculation.Database
{
	/// <summary>
	/// Pole wyboru
	/// </summary>
	[Serializable]
	public class SelectField
	{
        /// <summary>
        /// Nazwa wybieranej własności
        /// </summary>
		public string Name;

        /// <summary>
        /// Defaults to Value when the setter is never called, though the constructor always sets
        /// it.
        /// </summary>
        private FieldType fieldType = FieldType.Value;
        public FieldType FieldType
        {
            get => fieldType;
            set => fieldType = value;
        }

        /// <summary>
        /// Objects is the default; the constructor always overwrites it with the given type.
        /// </summary>
        private ConditionType conditionType = ConditionType.Objects;
        public ConditionType ConditionType
        {
            get => conditionType;
            set => conditionType = value;
        }

        /// <summary>
        /// Tworzy nowy obiekt SelectField
        /// </summary>
        /// <param name="name">Nazwa wybieranej własności</param>
        /// <param name="type">Wartość lub wskaźnik</param>
        /// <param name="conditionType">Pole wyboru łącza czy obiektu</param>
		public SelectField(string name, FieldType type, ConditionType conditionType)
		{
			Name = name;
			this.FieldType = type;
            this.ConditionType = conditionType;
		}
	}
}
