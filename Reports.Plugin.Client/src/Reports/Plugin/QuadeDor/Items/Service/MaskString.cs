using QuadeDor.Items;
using System;

namespace Reports.Plugin.QuadeDor.Items.Service
{
	/// <summary>
	/// Класс для хранения полей маски вывода
	/// </summary>
	public class MaskString : SaveableItem, ICloneable
	{
		/// <summary>
		/// Caption and Sample are rebuilt by Mask.GetString on load; only Mask is saved.
		/// </summary>
		string mask;
		string caption;
		string sample;

		public MaskString()
		{
		}
		public MaskString(string mask, string caption, string sample)
		{
			Mask = mask;
			Caption = caption;
			Sample = sample;
		}

		/// <summary>
		/// Кастомная маска
		/// </summary>
		public string Mask
		{
			get { return mask; }
			set { mask = value; }
		}
		/// <summary>
		/// Условное наименование маски
		/// </summary>
		public string Caption
		{
			get { return caption; }
			set { caption = value; }
		}
		/// <summary>
		/// Пример маски
		/// </summary>
		public string Sample
		{
			get { return sample; }
			set { sample = value; }
		}

		#region ICloneable Members

		/// <summary>
		/// All three fields are strings, so this copy shares no mutable state with the source.
		/// </summary>
		public object Clone()
		{
			return new MaskString(Mask, Caption, Sample);
		}

		#endregion
	}
}
