// Stands in for DevExpress.XtraRichEdit.API.Native (the document model of the rich text editor): positions and ranges are
// character indexes of the WinForms rich text box; character and paragraph properties are applied to its selection.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum StrikeoutType { None, Single, Double }
    public enum UnderlineType { None, Single, Double }
    public enum ParagraphAlignment { Left, Right, Center, Justify }
    public enum ParagraphLineSpacing { Single, Sesquialteral, Double, Multiple, Exactly, AtLeast }

    public class DocumentPosition
    {
        private readonly int index;

        public DocumentPosition(int index)
        {
            this.index = index;
        }

        public int ToInt()
        {
            return index;
        }
    }

    public class DocumentRange
    {
        public DocumentRange(int start, int length)
        {
            Start = new DocumentPosition(start);
            End = new DocumentPosition(start + length);
            Length = length;
        }

        public DocumentPosition Start { get; private set; }
        public DocumentPosition End { get; private set; }
        public int Length { get; private set; }
    }

    public class CharacterPropertiesBase
    {
        public string FontName { get; set; }
        public float? FontSize { get; set; }
        public StrikeoutType? Strikeout { get; set; }
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public UnderlineType? Underline { get; set; }
        public Color? ForeColor { get; set; }

        internal Font Apply(Font font)
        {
            FontStyle style = font.Style;
            if (Bold.HasValue) style = Bold.Value ? style | FontStyle.Bold : style & ~FontStyle.Bold;
            if (Italic.HasValue) style = Italic.Value ? style | FontStyle.Italic : style & ~FontStyle.Italic;
            if (Underline.HasValue) style = Underline.Value != UnderlineType.None ? style | FontStyle.Underline : style & ~FontStyle.Underline;
            if (Strikeout.HasValue) style = Strikeout.Value != StrikeoutType.None ? style | FontStyle.Strikeout : style & ~FontStyle.Strikeout;
            return new Font(FontName ?? font.Name, FontSize ?? font.Size, style);
        }
    }

    public class CharacterProperties : CharacterPropertiesBase
    {
        internal DocumentRange Range;
    }

    public class ParagraphProperties
    {
        private readonly Document document;
        private ParagraphAlignment alignment;

        internal ParagraphProperties(Document document)
        {
            this.document = document;
        }

        public ParagraphAlignment Alignment
        {
            get { return alignment; }
            set
            {
                alignment = value;
                document.ApplyToAll(rtb => rtb.SelectionAlignment = value == ParagraphAlignment.Right ? HorizontalAlignment.Right
                    : value == ParagraphAlignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left);
            }
        }

        public ParagraphLineSpacing LineSpacingType { get; set; }

        public float LineSpacing { get; set; }
    }

    public class Document
    {
        private readonly RichTextBox box;
        private readonly ParagraphProperties paragraph;
        private readonly CharacterPropertiesBase character;

        internal Document(RichTextBox box)
        {
            this.box = box;
            paragraph = new ParagraphProperties(this);
            character = new CharacterPropertiesBase();
        }

        internal void ApplyToAll(Action<RichTextBox> action)
        {
            int start = box.SelectionStart, length = box.SelectionLength;
            box.SelectAll();
            action(box);
            box.Select(start, length);
        }

        public ParagraphProperties DefaultParagraphProperties { get { return paragraph; } }

        /// <summary>
        /// The default character properties; what is set here applies to the whole text when the text is next replaced or read.
        /// </summary>
        public CharacterPropertiesBase DefaultCharacterProperties
        {
            get
            {
                ApplyDefaults();
                return character;
            }
        }

        private void ApplyDefaults()
        {
            box.Font = character.Apply(box.Font);
            if (character.ForeColor.HasValue) box.ForeColor = character.ForeColor.Value;
        }

        public DocumentRange Range { get { return new DocumentRange(0, box.TextLength + 1); } }

        public DocumentRange Selection { get { return new DocumentRange(box.SelectionStart, box.SelectionLength); } }

        public DocumentPosition CaretPosition
        {
            get { return new DocumentPosition(box.SelectionStart); }
            set { box.Select(value.ToInt(), 0); }
        }

        public DocumentPosition CreatePosition(int start)
        {
            return new DocumentPosition(start);
        }

        private void Select(DocumentRange range)
        {
            int start = Math.Min(range.Start.ToInt(), box.TextLength);
            box.Select(start, Math.Min(range.Length, box.TextLength - start));
        }

        public void Delete(DocumentRange range)
        {
            Select(range);
            box.SelectedText = "";
        }

        public DocumentRange InsertText(DocumentPosition pos, string text)
        {
            ApplyDefaults();
            box.Select(Math.Min(pos.ToInt(), box.TextLength), 0);
            box.SelectedText = text ?? "";
            return new DocumentRange(pos.ToInt(), (text ?? "").Length);
        }

        public DocumentRange InsertRtfText(DocumentPosition pos, string rtf)
        {
            int before = box.TextLength;
            box.Select(Math.Min(pos.ToInt(), box.TextLength), 0);
            box.SelectedRtf = rtf ?? "";
            return new DocumentRange(pos.ToInt(), box.TextLength - before);
        }

        public string GetText(DocumentRange range)
        {
            int start = Math.Min(range.Start.ToInt(), box.TextLength);
            return box.Text.Substring(start, Math.Min(range.Length, box.TextLength - start));
        }

        public string GetRtfText(DocumentRange range)
        {
            return box.Rtf;
        }

        public CharacterProperties BeginUpdateCharacters(DocumentRange range)
        {
            return new CharacterProperties { Range = range };
        }

        public void EndUpdateCharacters(CharacterProperties props)
        {
            int start = box.SelectionStart, length = box.SelectionLength;
            Select(props.Range);
            box.SelectionFont = props.Apply(box.SelectionFont ?? box.Font);
            if (props.ForeColor.HasValue) box.SelectionColor = props.ForeColor.Value;
            box.Select(start, length);
        }
    }
}
