/*
 * A properties panel that shows and edits one or more selected WorkCalendarItem objects at once:
 * day flags, a Progul choice, a night interval and three shifts of four times each. UpdateControls
 * reads the items into the editors. GetDifferentItems decides for each field whether every item
 * shares the first item's value; a shared value is shown, in bold when the first item's matching
 * Own flag is set, and a mixed one is shown blank or indeterminate. Each change handler writes the
 * new value into every selected item and then calls UpdateControls again. The Updating flag stops
 * the programmatic edits made during that refresh from re-entering the handlers. The clear button
 * deletes the selected items from their owning calendars and asks the editor control to refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Calculation.Database;
using Calculation.Controls.WorkCalendars;
using Calculation.BaseControls;

namespace Calculation.Controls
{
    public partial class WorkCalendarPropertiesControl : XtraUserControl
    {
        /// <summary>
        /// The items being edited together. Every handler applies a change to each element. Null or
        /// an empty array means nothing is selected: no values are loaded and the day checkboxes
        /// are disabled.
        /// </summary>
        private WorkCalendarItem[] calendarItems = null;
        /// <summary>
        /// Calendars searched by the clear button for owners of the selected items. Its count also
        /// decides whether that button is shown.
        /// </summary>
        private List<WorkCalendar> calendars = null;
        /// <summary>
        /// Editor asked to rebuild its calendar and active days after the clear button deletes
        /// items.
        /// </summary>
        private WorkCalendarEditorControl editorControl = null;

        /// <summary>
        /// Items are still null here, so UpdateControls only hides the clear button and disables
        /// the day checkboxes.
        /// </summary>
        public WorkCalendarPropertiesControl()
        {
            InitializeComponent();
            UpdateControls();
        }

        private string timeFormat = "HH:mm";

        /// <summary>
        /// The setter does not refresh the controls. Set this before WorkCalendarItems, whose
        /// setter runs UpdateControls and so decides the clear button's visibility.
        /// </summary>
        public List<WorkCalendar> WorkCalendars
        {
            get { return calendars; }
            set { calendars = value; }
        }

        /// <summary>
        /// May be null, in which case the clear button deletes items without any refresh of the
        /// editor.
        /// </summary>
        public WorkCalendarEditorControl EditorControl
        {
            get { return editorControl; }
            set { editorControl = value; }
        }

        /// <summary>
        /// Hidden from designer serialization, so the selection is never written into
        /// InitializeComponent. Assigning it reloads every editor through UpdateControls.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WorkCalendarItem[] WorkCalendarItems
        {
            get { return calendarItems; }
            set
            {
                calendarItems = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Returns, for each displayed field, true when all items hold the same value as item 0 and
        /// false when any item differs. So true means "show a common value". Example: three items
        /// with Holiday true, true, false give "Holiday" = false. Callers must pass a non-null,
        /// non-empty array; with a single item the loop never runs and every key stays true.
        /// </summary>
        private Dictionary<string, bool> GetDifferentItems()
        {
            Dictionary<string, bool> diff = new Dictionary<string, bool>();

            diff["Holiday"] = true;
            diff["Celebration"] = true;
            diff["Nigth.Start"] = true;
            diff["Nigth.End"] = true;
            diff["Smena1Start.Start"] = true;
            diff["Smena1Start.End"] = true;
            diff["Smena1End.Start"] = true;
            diff["Smena1End.End"] = true;
            diff["Smena2Start.Start"] = true;
            diff["Smena2Start.End"] = true;
            diff["Smena2End.Start"] = true;
            diff["Smena2End.End"] = true;
            diff["Smena3Start.Start"] = true;
            diff["Smena3Start.End"] = true;
            diff["Smena3End.Start"] = true;
            diff["Smena3End.End"] = true;
            diff["Progul"] = true;
            diff["UseSmena1"] = true;
            diff["UseSmena2"] = true;
            diff["UseSmena3"] = true;

            // Each item is compared with item 0 only. A key set to false is never set back to
            // true, so one differing item is enough to mark the field as mixed.
            for (int i = 1; i < WorkCalendarItems.Length; i++)
            {
                if (WorkCalendarItems[i].Holiday != WorkCalendarItems[0].Holiday)
                {
                    diff["Holiday"] = false;
                }
                if (WorkCalendarItems[i].Progul != WorkCalendarItems[0].Progul)
                {
                    diff["Progul"] = false;
                }
                // The UseSmena keys cover whether each shift is switched on, separately from the
                // shift's times.
                if (WorkCalendarItems[i].UsePeriod(WorkPeriodType.First) != WorkCalendarItems[0].UsePeriod(WorkPeriodType.First))
                {
                    diff["UseSmena1"] = false;
                }
                if (WorkCalendarItems[i].UsePeriod(WorkPeriodType.Second) != WorkCalendarItems[0].UsePeriod(WorkPeriodType.Second))
                {
                    diff["UseSmena2"] = false;
                }
                if (WorkCalendarItems[i].UsePeriod(WorkPeriodType.Third) != WorkCalendarItems[0].UsePeriod(WorkPeriodType.Third))
                {
                    diff["UseSmena3"] = false;
                }
                if (WorkCalendarItems[i].Celebration != WorkCalendarItems[0].Celebration)
                {
                    diff["Celebration"] = false;
                }

                // Night start and end are tracked separately, so one can be shown while the other
                // is blanked.
                if (WorkCalendarItems[i].Nigth.Start != WorkCalendarItems[0].Nigth.Start)
                {
                    diff["Nigth.Start"] = false;
                }
                if (WorkCalendarItems[i].Nigth.End != WorkCalendarItems[0].Nigth.End)
                {
                    diff["Nigth.End"] = false;
                }

                // In the shift keys, "SmenaNStart.Start" is the shift Start, "SmenaNStart.End" is
                // BreakStart, "SmenaNEnd.Start" is BreakEnd and "SmenaNEnd.End" is End. They match
                // editors tN1Start, tN1End, tN2Start and tN2End. The comparison uses GetPeriod
                // with true.
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.First,true).Start != WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, true).Start)
                {
                    diff["Smena1Start.Start"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.First, true).BreakStart != WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, true).BreakStart)
                {
                    diff["Smena1Start.End"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.First, true).BreakEnd != WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, true).BreakEnd)
                {
                    diff["Smena1End.Start"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.First, true).End != WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, true).End)
                {
                    diff["Smena1End.End"] = false;
                }

                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Second, true).Start != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, true).Start)
                {
                    diff["Smena2Start.Start"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Second, true).BreakStart != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, true).BreakStart)
                {
                    diff["Smena2Start.End"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Second, true).BreakEnd != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, true).BreakEnd)
                {
                    diff["Smena2End.Start"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Second, true).End != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, true).End)
                {
                    diff["Smena2End.End"] = false;
                }

                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Third, true).Start != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, true).Start)
                {
                    diff["Smena3Start.Start"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Third, true).BreakStart != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, true).BreakStart)
                {
                    diff["Smena3Start.End"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Third, true).BreakEnd != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, true).BreakEnd)
                {
                    diff["Smena3End.Start"] = false;
                }
                if (WorkCalendarItems[i].GetPeriod(WorkPeriodType.Third, true).End != WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, true).End)
                {
                    diff["Smena3End.End"] = false;
                }
            }

            return diff;
        }

        /// <summary>
        /// The combo holds "-" at index 0 and then the enum captions, so a value maps to index
        /// value + 1. For example, -1 selects "-", 2 selects the third caption after "-", and -2
        /// gives index -1, which clears the selection.
        /// </summary>
        private void SetProgul(int value)
        {
            cbProgul.SelectedIndex = value + 1;
        }

        /// <summary>
        /// Fonts created by UpdateControls, one per editor appearance, kept so each can be disposed
        /// when a newer font replaces it.
        /// </summary>
        private readonly Dictionary<DevExpress.Utils.AppearanceObject, Font> createdFonts = new Dictionary<DevExpress.Utils.AppearanceObject, Font>();

        /// <summary>
        /// Assigns a font to an editor appearance and records it per appearance. Any earlier
        /// recorded font for that appearance is disposed, so repeated refreshes hold at most one
        /// created font per appearance.
        /// </summary>
        private void ReplaceFont(DevExpress.Utils.AppearanceObject appearance, Font font)
        {
            Font old;
            appearance.Font = font;
            // A null font leaves the editor on the last one, so that one is disposed only when
            // a new font replaces it.
            if (font == null)
                return;
            // The same instance is not disposed when it is assigned again, since it is still in
            // use.
            if (createdFonts.TryGetValue(appearance, out old) && old != null && old != font)
                old.Dispose();
            createdFonts[appearance] = font;
        }

        /// <summary>
        /// True only while UpdateControls is running. Every change handler returns at once while it
        /// is set. Without it, the programmatic Checked, EditValue and SelectedIndex assignments
        /// below would write back into the items and recurse into UpdateControls.
        /// </summary>
        private bool Updating = false;

        /// <summary>
        /// Refreshes every editor from WorkCalendarItems. For each field, a shared value (see
        /// GetDifferentItems) is loaded from item 0 with a bold or regular font chosen by item 0's
        /// Own flag. A mixed value blanks the editor or sets its checkbox to indeterminate.
        /// Handlers call this after every write, which is safe because Updating blocks the events
        /// it raises.
        /// </summary>
        public void UpdateControls()
        {
            try
            {
                // The flag is set before any control is touched, so even the clear button's
                // visibility change runs under it.
                Updating = true;

                // The clear button iterates WorkCalendars without a null check, so it is shown
                // only when that list is non-null and non-empty.
                simpleButton1.Visible = this.WorkCalendars != null && this.WorkCalendars.Count > 0;

                // With no items, all value loading is skipped and the editors keep whatever they
                // last showed. Only the enabled state below changes.
                if ((WorkCalendarItems != null) && (WorkCalendarItems.Length != 0))
                {
                    Dictionary<string, bool> diffs = GetDifferentItems();

                    // Shared value: bold when item 0's HolidayOwn is set. A fresh Font is created
                    // on each refresh, and ReplaceFont disposes the previous one.
                    if (diffs["Holiday"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].HolidayOwn ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(cbHoliday.Properties.Appearance, new Font(cbHoliday.Font, fontStyle));
                        cbHoliday.Checked = WorkCalendarItems[0].Holiday;
                    }
                    else
                    {
                        ReplaceFont(cbHoliday.Properties.Appearance, null);
                        // Mixed values show as indeterminate rather than unchecked, so a mixed
                        // selection is not read as all false.
                        cbHoliday.CheckState = CheckState.Indeterminate;
                    }

                    if (diffs["Celebration"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].CelebrationOwn ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(cbCelebration.Properties.Appearance, new Font(cbCelebration.Font, fontStyle));
                        cbCelebration.Checked = WorkCalendarItems[0].Celebration;
                    }
                    else
                    {
                        ReplaceFont(cbCelebration.Properties.Appearance, null);
                        cbCelebration.CheckState = CheckState.Indeterminate;
                    }

                    // A shared on/off state sets the caption to "!", and a mixed state clears it.
                    // The caption is empty in the designer.
                    if (diffs["UseSmena1"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].UsePeriodOwn(WorkPeriodType.First) ? FontStyle.Bold : FontStyle.Regular;
                        // The base font for the shift checkboxes is taken from cbCelebration,
                        // restyled bold or regular.
                        ReplaceFont(cbSmena1.Properties.Appearance, new Font(cbCelebration.Font, fontStyle));
                        cbSmena1.Checked = WorkCalendarItems[0].UsePeriod(WorkPeriodType.First);
                        cbSmena1.Text = "!";
                    }
                    else
                    {
                        ReplaceFont(cbSmena1.Properties.Appearance, null);
                        cbSmena1.CheckState = CheckState.Indeterminate;
                        cbSmena1.Text = "";
                    }

                    if (diffs["UseSmena2"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].UsePeriodOwn(WorkPeriodType.Second) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(cbSmena2.Properties.Appearance, new Font(cbCelebration.Font, fontStyle));
                        cbSmena2.Checked = WorkCalendarItems[0].UsePeriod(WorkPeriodType.Second);
                        cbSmena2.Text = "!";
                    }
                    else
                    {
                        ReplaceFont(cbSmena2.Properties.Appearance, null);
                        cbSmena2.CheckState = CheckState.Indeterminate;
                        cbSmena2.Text = "";
                    }

                    if (diffs["UseSmena3"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].UsePeriodOwn(WorkPeriodType.Third) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(cbSmena3.Properties.Appearance, new Font(cbCelebration.Font, fontStyle));
                        cbSmena3.Checked = WorkCalendarItems[0].UsePeriod(WorkPeriodType.Third);
                        cbSmena3.Text = "!";
                    }
                    else
                    {
                        ReplaceFont(cbSmena3.Properties.Appearance, null);
                        cbSmena3.CheckState = CheckState.Indeterminate;
                        cbSmena3.Text = "";
                    }

                    // The Progul combo appears only when item 0 is not a default item. Only the
                    // first item is checked here.
                    if ((WorkCalendarItems.Length > 0) && (!WorkCalendarItems[0].IsDefaultItem))
                    {
                        cbProgul.Visible = true;
                        // The list is rebuilt on each refresh under the Updating flag, so clearing
                        // it does not push a value into the items.
                        cbProgul.Properties.Items.Clear();
                        cbProgul.Properties.Items.Add("-");

                        // If no chapter is found, or it is not an EnumChapter, the as-cast gives
                        // null and the list holds only "-". Captions are added in the enumeration
                        // order of Enum.Items, which defines the index that SetProgul maps to.
                        EnumChapter Enum = Part.ActivePart.FindChapter("Enum_WorkCalendarItem") as EnumChapter;

                        if (Enum != null)
                        {
                            foreach (KeyValuePair<Int32, Calculation.Database.EnumRow> pair in Enum.Items)
                            {
                                cbProgul.Properties.Items.Add(pair.Value.Caption);
                            }
                        }

                        // Shared Progul selects its caption; see SetProgul for the index mapping.
                        if (diffs["Progul"])
                        {
                            FontStyle fontStyle = WorkCalendarItems[0].ProgulOwn ? FontStyle.Bold : FontStyle.Regular;
                            ReplaceFont(cbProgul.Properties.Appearance, new Font(cbProgul.Font, fontStyle));
                            this.SetProgul(WorkCalendarItems[0].Progul);
                        }
                        else
                        {
                            ReplaceFont(cbProgul.Properties.Appearance, null);
                            // -2 maps to index -1, leaving the combo with no selection to show
                            // mixed values.
                            this.SetProgul(-2);
                        }
                    }
                    else
                    {
                        cbProgul.Visible = false;
                    }

                    // Both night editors take their bold style from the single NigthOwn flag.
                    if (diffs["Nigth.Start"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].NigthOwn ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(tNigthStart.Properties.Appearance, new Font(tNigthStart.Font, fontStyle));
                        // The TimeSpan is added to DateTime's default value 0001-01-01 00:00, so
                        // 22:30 becomes 0001-01-01 22:30. The "t" edit mask shows only the time
                        // part.
                        tNigthStart.EditValue = new DateTime().Add(WorkCalendarItems[0].Nigth.Start);
                    }
                    else
                    {
                        ReplaceFont(tNigthStart.Properties.Appearance, null);
                        tNigthStart.EditValue = null;
                    }

                    if (diffs["Nigth.End"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].NigthOwn ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(tNigthEnd.Properties.Appearance, new Font(tNigthEnd.Font, fontStyle));
                        tNigthEnd.EditValue = new DateTime().Add(WorkCalendarItems[0].Nigth.End);
                    }
                    else
                    {
                        ReplaceFont(tNigthEnd.Properties.Appearance, null);
                        tNigthEnd.EditValue = null;
                    }

                    // Shift fields are displayed from GetPeriod with false, while
                    // GetDifferentItems compares GetPeriod with true. Bold follows WorkPeriodOwn
                    // for the whole shift, so all four editors of a shift share one style.
                    if (diffs["Smena1Start.Start"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.First) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t11SmenaStart.Properties.Appearance, new Font(t11SmenaStart.Font, fontStyle));
                        t11SmenaStart.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, false).Start);
                    }
                    else
                    {
                        ReplaceFont(t11SmenaStart.Properties.Appearance, null);
                        t11SmenaStart.EditValue = null;
                    }

                    if (diffs["Smena1Start.End"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.First) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t11SmenaEnd.Properties.Appearance, new Font(t11SmenaEnd.Font, fontStyle));
                        t11SmenaEnd.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, false).BreakStart);
                    }
                    else
                    {
                        ReplaceFont(t11SmenaEnd.Properties.Appearance, null);
                        t11SmenaEnd.EditValue = null;
                    }

                    if (diffs["Smena1End.Start"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.First) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t12SmenaStart.Properties.Appearance, new Font(t12SmenaStart.Font, fontStyle));
                        t12SmenaStart.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, false).BreakEnd);
                    }
                    else
                    {
                        ReplaceFont(t12SmenaStart.Properties.Appearance, null);
                        t12SmenaStart.EditValue = null;
                    }

                    if (diffs["Smena1End.End"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.First) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t12SmenaEnd.Properties.Appearance, new Font(t12SmenaEnd.Font, fontStyle));
                        t12SmenaEnd.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.First, false).End);
                    }
                    else
                    {
                        ReplaceFont(t12SmenaEnd.Properties.Appearance, null);
                        t12SmenaEnd.EditValue = null;
                    }

                    if (diffs["Smena2Start.Start"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Second) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t21SmenaStart.Properties.Appearance, new Font(t21SmenaStart.Font, fontStyle));
                        t21SmenaStart.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, false).Start);
                    }
                    else
                    {
                        ReplaceFont(t21SmenaStart.Properties.Appearance, null);
                        t21SmenaStart.EditValue = null;
                    }

                    if (diffs["Smena2Start.End"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Second) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t21SmenaEnd.Properties.Appearance, new Font(t21SmenaEnd.Font, fontStyle));
                        t21SmenaEnd.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, false).BreakStart);
                    }
                    else
                    {
                        ReplaceFont(t21SmenaEnd.Properties.Appearance, null);
                        t21SmenaEnd.EditValue = null;
                    }

                    if (diffs["Smena2End.Start"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Second) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t22SmenaStart.Properties.Appearance, new Font(t22SmenaStart.Font, fontStyle));
                        t22SmenaStart.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, false).BreakEnd);
                    }
                    else
                    {
                        ReplaceFont(t22SmenaStart.Properties.Appearance, null);
                        t22SmenaStart.EditValue = null;
                    }

                    if (diffs["Smena2End.End"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Second) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t22SmenaEnd.Properties.Appearance, new Font(t22SmenaEnd.Font, fontStyle));
                        t22SmenaEnd.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Second, false).End);
                    }
                    else
                    {
                        ReplaceFont(t22SmenaEnd.Properties.Appearance, null);
                        t22SmenaEnd.EditValue = null;
                    }

                    if (diffs["Smena3Start.Start"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Third) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t31SmenaStart.Properties.Appearance, new Font(t31SmenaStart.Font, fontStyle));
                        t31SmenaStart.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, false).Start);
                    }
                    else
                    {
                        ReplaceFont(t31SmenaStart.Properties.Appearance, null);
                        t31SmenaStart.EditValue = null;
                    }

                    if (diffs["Smena3Start.End"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Third) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t31SmenaEnd.Properties.Appearance, new Font(t31SmenaEnd.Font, fontStyle));
                        t31SmenaEnd.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, false).BreakStart);
                    }
                    else
                    {
                        ReplaceFont(t31SmenaEnd.Properties.Appearance, null);
                        t31SmenaEnd.EditValue = null;
                    }

                    if (diffs["Smena3End.Start"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Third) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t32SmenaStart.Properties.Appearance, new Font(t32SmenaStart.Font, fontStyle));
                        t32SmenaStart.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, false).BreakEnd);
                    }
                    else
                    {
                        ReplaceFont(t32SmenaStart.Properties.Appearance, null);
                        t32SmenaStart.EditValue = null;
                    }

                    if (diffs["Smena3End.End"])
                    {
                        FontStyle fontStyle = WorkCalendarItems[0].WorkPeriodOwn(WorkPeriodType.Third) ? FontStyle.Bold : FontStyle.Regular;
                        ReplaceFont(t32SmenaEnd.Properties.Appearance, new Font(t32SmenaEnd.Font, fontStyle));
                        t32SmenaEnd.EditValue = new DateTime().Add(WorkCalendarItems[0].GetPeriod(WorkPeriodType.Third, false).End);
                    }
                    else
                    {
                        ReplaceFont(t32SmenaEnd.Properties.Appearance, null);
                        t32SmenaEnd.EditValue = null;
                    }

                }

                // Only the two day checkboxes and night start are locked when nothing is selected.
                // Their handlers index WorkCalendarItems without a null check, so for those
                // checkboxes this disabling is the guard.
                bool enabled = (WorkCalendarItems != null) && (WorkCalendarItems.Length != 0);
                cbHoliday.Enabled = enabled;
                cbCelebration.Enabled = enabled;
                this.tNigthStart.Properties.ReadOnly = !enabled;
            }
            finally {
                // Cleared in finally so that an exception during loading cannot leave every
                // handler permanently blocked.
                Updating = false;
            }
        }

        /// <summary>
        /// Writes the checkbox state into every selected item, then refreshes so the font and state
        /// reflect the now-uniform value. It relies on the checkbox being disabled while there are
        /// no items.
        /// </summary>
        private void cbHoliday_CheckedChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            bool newValue = cbHoliday.Checked;

            // Every item receives the same value, so after this loop GetDifferentItems reports
            // Holiday as shared.
            for (int i = 0; i < WorkCalendarItems.Length; i++)
            {
                WorkCalendarItems[i].Holiday = newValue;
            }

            UpdateControls();
        }

        private void cbCelebration_CheckedChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            bool newValue = cbCelebration.Checked;

            for (int i = 0; i < WorkCalendarItems.Length; i++)
            {
                WorkCalendarItems[i].Celebration = newValue;
            }

            UpdateControls();
        }

        private void SmenaHoursValidated(object sender, EventArgs e)
        { }

        /// <summary>
        /// Converts the combo index back to a Progul value and applies it to every item. Unlike the
        /// shift handlers, it has no null check on WorkCalendarItems.
        /// </summary>
        private void cbProgul_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            // Index 0 ("-") gives -1. A cleared selection (index -1) gives -2, which the check
            // below raises to -1. Index 3 gives 2.
            Int32 NewValue = cbProgul.SelectedIndex - 1;

            if (NewValue < 0)
                NewValue = -1;

            for (int i = 0; i < WorkCalendarItems.Length; i++)
            {
                WorkCalendarItems[i].Progul = NewValue;
            }

            UpdateControls();
        }

        /// <summary>
        /// Switches the third shift on or off in every item via SetUsePeriod. It returns early when
        /// no items are loaded, since these checkboxes are never disabled.
        /// </summary>
        private void cbSmena3_CheckedChanged(object sender, EventArgs e)
        {
            if (Updating || WorkCalendarItems == null)
                return;

            bool newValue = cbSmena3.Checked;

            for (int i = 0; i < WorkCalendarItems.Length; i++)
            {
                WorkCalendarItems[i].SetUsePeriod(newValue, WorkPeriodType.Third);
            }

            UpdateControls();
        }

        /// <summary>
        /// Same as the third-shift handler, for the second shift.
        /// </summary>
        private void cbSmena2_CheckedChanged(object sender, EventArgs e)
        {
            if (Updating || WorkCalendarItems == null)
                return;

            bool newValue = cbSmena2.Checked;

            for (int i = 0; i < WorkCalendarItems.Length; i++)
            {
                WorkCalendarItems[i].SetUsePeriod(newValue, WorkPeriodType.Second);
            }

            UpdateControls();
        }

        /// <summary>
        /// Same as the third-shift handler, for the first shift.
        /// </summary>
        private void cbSmena1_CheckedChanged(object sender, EventArgs e)
        {
            if (Updating || WorkCalendarItems == null)
                return;

            bool newValue = cbSmena1.Checked;

            for (int i = 0; i < WorkCalendarItems.Length; i++)
            {
                WorkCalendarItems[i].SetUsePeriod(newValue, WorkPeriodType.First);
            }

            UpdateControls();
        }

        private void tNigthStart_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        { }

        /// <summary>
        /// The designer wires every TimeEdit here, the two night editors included. The sender
        /// decides which shift and which of the four times changes. The new time is then written
        /// into each selected item, keeping that item's other times, and the panel is refreshed.
        /// </summary>
        private void t21SmenaStart_EditValueChanged(object sender, EventArgs e)
        {
            if (Updating || WorkCalendarItems == null)
                return;

            // Every sender wired in the designer is a TimeEdit, so this cast yields the editor
            // itself.
            TimeEdit editor = sender as TimeEdit;
            // Night editors match none of the checks below, so they keep First. That period is
            // only read to fill locals that the night branch overwrites or ignores.
            WorkPeriodType periodType = WorkPeriodType.First;

            if ((editor == t11SmenaStart) || (editor == t11SmenaEnd))
            {
                periodType = WorkPeriodType.First;
            }
            if ((editor == t12SmenaStart) || (editor == t12SmenaEnd))
            {
                periodType = WorkPeriodType.First;
            }
            if ((editor == t21SmenaStart) || (editor == t21SmenaEnd))
            {
                periodType = WorkPeriodType.Second;
            }
            if ((editor == t22SmenaStart) || (editor == t22SmenaEnd))
            {
                periodType = WorkPeriodType.Second;
            }
            if ((editor == t31SmenaStart) || (editor == t31SmenaEnd))
            {
                periodType = WorkPeriodType.Third;
            }
            if ((editor == t32SmenaStart) || (editor == t32SmenaEnd))
            {
                periodType = WorkPeriodType.Third;
            }

            // Stays null when the editor is cleared or holds a non-DateTime value.
            DateTime? time = null;

            if (editor.EditValue is DateTime)
            {
                time = (DateTime)editor.EditValue;
            }

            for (int i = 0; i < WorkCalendarItems.Length; i++)
            {
                // Values start from each item's own period, so editing one time leaves the other
                // three times of each item as they were, even when they differ between items.
                WorkPeriod period = WorkCalendarItems[i].GetPeriod(periodType, true);
                TimeSpan newStart = period.Start;
                TimeSpan newEnd = period.End;
                TimeSpan newBreakStart = period.BreakStart;
                TimeSpan newBreakEnd = period.BreakEnd;

                // For night editors the start and end come from the item's Nigth interval instead.
                if ((editor == tNigthStart) || (editor == tNigthEnd))
                {
                    newStart = WorkCalendarItems[i].Nigth.Start;
                    newEnd = WorkCalendarItems[i].Nigth.End;
                }

                // A cleared editor writes nothing. The refresh that follows then reloads a shared
                // value into the editor, or leaves it blank if the values are mixed.
                if (time.HasValue)
                {
                    // Editors tN1Start, tN1End, tN2Start and tN2End set Start, BreakStart,
                    // BreakEnd and End respectively. For example, entering 13:00 in t21SmenaEnd
                    // sets the second shift's BreakStart to 13:00 in every item. TimeOfDay drops
                    // the 0001-01-01 date part.
                    if ((editor == t11SmenaStart) || (editor == t21SmenaStart) || (editor == t31SmenaStart) || (editor == tNigthStart))
                        newStart = time.Value.TimeOfDay;

                    if ((editor == t11SmenaEnd) || (editor == t21SmenaEnd) || (editor == t31SmenaEnd))
                        newBreakStart = time.Value.TimeOfDay;

                    if ((editor == t12SmenaStart) || (editor == t22SmenaStart) || (editor == t32SmenaStart))
                        newBreakEnd = time.Value.TimeOfDay;

                    if ((editor == t12SmenaEnd) || (editor == t22SmenaEnd) || (editor == t32SmenaEnd) || (editor == tNigthEnd))
                        newEnd = time.Value.TimeOfDay;

                    // The night interval is stored as a new WorkPeriod with only Start and End
                    // assigned. Shift edits replace the whole period through SetPeriod.
                    if ((editor == tNigthStart) || (editor == tNigthEnd))
                        WorkCalendarItems[i].Nigth = new WorkPeriod() { Start = newStart, End = newEnd };
                    else
                        WorkCalendarItems[i].SetPeriod(new WorkPeriod()
                        {
                            Start = newStart,
                            End = newEnd,
                            BreakStart = newBreakStart,
                            BreakEnd = newBreakEnd,
                        }, periodType);
                }
            }

            // Runs even when nothing was written, which restores the editors from the items.
            UpdateControls();
        }

        /// <summary>
        /// Deletes the selected items from the calendars that own them, resets a calendar's default
        /// item when the selection holds it, and then asks the editor to refresh. WorkCalendarItems
        /// itself is left as it is.
        /// </summary>
        private void simpleButton1_Click(object sender, EventArgs e)
        {
            // WorkCalendars is iterated without a null check. UpdateControls hides this button
            // when that list is null or empty.
            if (WorkCalendarItems != null && WorkCalendarItems.Length > 0)
            {
                foreach (var calend in this.WorkCalendars)
                {
                    // Only calendars whose default item is among the selected items get their
                    // default reset.
                    if (WorkCalendarItems[0].IsDefaultItem && Array.IndexOf(WorkCalendarItems, calend.DefaultItem) >= 0)
                    {
                        calend.DefaultItem = new WorkCalendarItem();
                    }

                    // Each item is deleted only from the calendar recorded as its Owner. Items
                    // owned by no listed calendar are untouched.
                    foreach (var item in WorkCalendarItems)
                    {
                        if (item.Owner == calend)
                            calend.DeleteItem(item);
                    }
                }
            }

            // The editor rebuilds its calendar first and then its active days.
            if (this.EditorControl != null)
            {
                this.EditorControl.UpdateWorkCalendar();
                this.EditorControl.UpdateActiveDays();
            }
        }
    }
}
