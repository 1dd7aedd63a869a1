/*
 * Describes one grid row: its database object, chapter, checked state, back colour and per-column
 * CellTags, plus a combined state image and text built from named SubRowTags. The two-argument
 * constructor draws the sub-tags' images side by side into one strip and caches each strip in a
 * static dictionary keyed by the joined sub-tag names. It also joins their texts line by line.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Calculation.Database;
using Service;

namespace Calculation.Controls
{
	public class RowTag
	{
        public static int StateImageSize = 16;

        public RowTag()
		{
		}

		public RowTag(Dictionary<String, SubRowTag> tags, DBObject obj)
		{
            // Counted before the summary entry is added to the passed dictionary below.
            stateImagesCount = tags.Count;
            // For keys "Locked" and "Dirty" the key is "Locked;Dirty"; it identifies both the
            // cached strip and the summary entry.
            String imageKey = String.Join(";", tags.Keys);
			tag = null;
            Object = obj;
			// If the passed dictionary already holds an entry under the joined key, that entry
			// becomes this row's summary and nothing is built.
			if (!tags.TryGetValue(imageKey, out tag))
			{
                Image im = null;
                if (tags.Count>0)
                {
                    if (!images.TryGetValue(imageKey, out im))
                    {
				        // With two sub-tags and a size of 16 this is a 32×16 bitmap, and the k-th
				        // image is drawn at x = k·16.
				        im  = new Bitmap(tags.Count * StateImageSize,StateImageSize);
				        Graphics g = Graphics.FromImage(im);
				        int k = 0;
                        foreach(KeyValuePair<String, SubRowTag> kvp in tags)
                        {
                            Rectangle r = new Rectangle(k*StateImageSize, 0, StateImageSize, StateImageSize);
                            // A failed draw leaves that icon slot blank instead of aborting the
                            // strip.
                            try
                            {
                                if (kvp.Value.StateImage!=null)
                                {
                                    // Serializes use of a shared state image, because a GDI+ image
                                    // can't be drawn from several threads at once.
                                    lock (kvp.Value.StateImage)
                                    {
                                        g.DrawImage(kvp.Value.StateImage, r);
                                    }
                                }
                            }
                            catch
                            {
                            }

                            k++;
                        }
				        g.Dispose();
                        images[imageKey] = im;
                    }
                }
                else
                {
                    im = IxsafenIcons.EmptyImage;
                }
                StringBuilder sb = new StringBuilder();
                foreach(SubRowTag sty in tags.Values)
                {
                    sb.AppendLine(sty.StateText);
                }

                // Each StateText ends with a line break, so the texts A and B give two lines with
                // a trailing break; the entry is stored back into the passed dictionary under the
                // joined key.
                tag = new SubRowTag(im, sb.ToString()); // Zusammenfassungstext
                tags[imageKey] = tag;
			}
		}
		
        private static Dictionary<String, SubRowTag> tags = new Dictionary<string, SubRowTag>();
        private static ConcurrentDictionary<String, Image> images = new ConcurrentDictionary<string, Image>();
		private SubRowTag tag = null;
        private int stateImagesCount = 0;
        private bool checkedState = false;
        public bool CheckedState
        {
            get { return checkedState; }
            set { checkedState = value; }
        }
        public int StateImageWidth
        {
            get { return stateImagesCount * StateImageSize; }
        }
		/// <summary>
		/// Only valid after the two-argument constructor, because a RowTag made with the
		/// parameterless one has no summary entry.
		/// </summary>
		public Image StateImage
		{
			get {return tag.StateImage;}
		}
		
		public string StateText
		{
			get {return tag.StateText;}
        }

        private Dictionary<string, CellTag> cellTags = new Dictionary<string,CellTag>();
        public Dictionary<string, CellTag> CellTags
        {
            get {return cellTags;}
            set {cellTags = value;}
        }

        public CellTag GetCellTag(String key)
        {
            CellTag ct = null;
            if (CellTags.TryGetValue(key, out ct))
                return ct;
            else
                return null;
        }
        
        private DBObject obj;
        public DBObject Object
        {
            get { return obj; }
            set { obj = value; }
        }

        private BaseChapter chapter;
        public BaseChapter Chapter
        {
            get { return chapter; }
            set { chapter = value; }
        }

        private Color? backColor;
        public Color? BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }
    }
}
