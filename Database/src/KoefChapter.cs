/*
 * Chapter of Coefficient rows that borrows its image from the parent chapter when it has none of
 * its own. It can find the enclosing MainKoefChapter by walking up its parents, and it falls back
 * to a ChapterSaver format when the normal binary load throws.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Service;

namespace Calculation.Database
{
	public class KoefChapter : ChapterElement
	{
		[Browsable(false)]
		[XmlIgnore]
		public MainKoefChapter MainKoefChapter
		{
			get
			{
				// Starts from this chapter, so a MainKoefChapter returns itself; otherwise an
				// ancestor of that type must exist.
				BaseChapter p = this;
				while (!(p is MainKoefChapter))
				{
					p = p.ParentChapter;
				}
				return p as MainKoefChapter;
			}
		}

		public override byte[] ImageSource
		{
			get
			{
				// With no image of its own, the chapter returns the parent's ImageSource, which
				// may fall back further in the same way.
				if (base.ImageSource == null && ParentChapter != null) return ParentChapter.ImageSource;
				return base.ImageSource;
			}
			set
			{
				base.ImageSource = value;
			}
		}

		public override string Type
		{
			get
			{
				return base.Type;
			}
			set
			{
				base.Type = value;
			}
		}

		public KoefChapter()
		{
		}

		public KoefChapter(BaseChapter parent)
			: base(parent)
		{
		}

		public KoefChapter(BaseChapter parent, string type, string caption)
			: base(parent, type, caption)
		{
		}

		public override Type GetDataType()
		{
			return typeof(Coefficient);
		}

		public override byte[] GetObject()
		{
			return base.GetObject();
		}

		/// <summary>
		/// If base deserialization throws, the same bytes are loaded as a ChapterSaver and its
		/// values are copied into this chapter; a null result leaves the chapter as it was.
		/// </summary>
		public override void SetObject(byte[] obj)
		{
			try
			{
				base.SetObject(obj);
			}
			catch
			{
				IxsafenStream s = new IxsafenStream(obj);
				var message = SerializeHelper.Load(s, typeof(ChapterSaver), false);
				ChapterSaver cs = (ChapterSaver)message;
				if(cs != null) cs.SetValuesToChapter(this);
			}
		}
	}
}
