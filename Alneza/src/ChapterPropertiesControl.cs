/*
 * Edits one chapter's settings in a WinForms control with five tab pages. Assigning
 * SelectedChapter runs UpdateControls, which binds each editor to the chapter, its Options, its
 * OptimizationOptions or Options.DocOptions. It shows the element-only pages and groups only when
 * the chapter is a ChapterElement, then sets enabled state and bold or regular fonts through
 * SetReadOnly and SetOverrides. The shared updateControls field keeps the check-box and Changed
 * handlers idle during that pass. After it, those handlers write flag and override bits straight
 * into the chapter, and some of them raise Changed for the owner. The property-template editor and
 * the link detail editor are built only the first time their page or list is used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Configurator.Controls;
using Calculation.Controls.Converters;

namespace Calculation
{
	public class ChapterPropertiesControl : UserControl
	{
		private System.Windows.Forms.BindingSource chapterElementBindingSource;
		/// <summary>
		/// Backing field for SelectedChapter. It is written only through the property setter, so
		/// every assignment is followed by a full rebuild.
		/// </summary>
		private Calculation.Database.BaseChapter selectedChapter;
		/// <summary>
		/// Backing delegate for the Changed event. OnChanged invokes it, and it stays null while
		/// nothing is subscribed.
		/// </summary>
		private EventHandler changed;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The designer does not create this editor. It stays null until linkListControl1 first
		/// raises SelectionChanged, and is reused after that.
		/// </summary>
		private Calculation.Configurator.Controls.LinkTemplateControl linkTemplateControl;
		private Calculation.Controls.IxsafenNavigator ixsafenNavigator1;
		private Calculation.Controls.IxsafenTabPage ixsafenTabPage1;
		private Calculation.Controls.IxsafenTabPage ixsafenTabPage2;
		private Calculation.Controls.IxsafenTabPage ixsafenTabPage3;
		private Calculation.Controls.IxsafenTabPage ixsafenTabPage4;
		private Calculation.Controls.IxsafenPanel ixsafenPanel1;
		private Calculation.Controls.IxsafenPanel ixsafenPanel2;
		private Calculation.Controls.IxsafenPanel ixsafenPanel3;
		private Calculation.Controls.IxsafenPanel ixsafenPanel4;
		private Calculation.BaseControls.PropertyTextBox propertyTextBoxType;
        private DevExpress.Utils.ToolTipController toolTipController1;
		private PropertyTextBox propertyTextBoxCaption;
		private PropertyTextBox propertyTextBoxChapterType;
		private PropertyTextBox propertyTextBoxChapterEditMode;
		private IxsafenTabPage ixsafenTabPage5;
		private IxsafenGroupControl ixsafenGroupControl1;
		private IxsafenCheckBox ixsafenCheckBox7;
		private IxsafenCheckBox ixsafenCheckBox6;
		private IxsafenCheckBox ixsafenCheckBox5;
		private IxsafenCheckBox ixsafenCheckBox4;
		private IxsafenCheckBox ixsafenCheckBox3;
		private IxsafenCheckBox ixsafenCheckBox2;
		private IxsafenCheckBox ixsafenCheckBox1;
		private PropertyCheckBox propertyCheckBoxUseEditor;
		private PropertyCheckBox propertyCheckBoxSelectDate;
		private PropertyCheckBox propertyCheckBoxChildRowsMode;
        private PropertyTextBox propertyTextBoxImage;
        private IxsafenGroupControl ixsafenGroupControl3;
        private FormulaControlScript formulaControlScriptEditorFormName;
        private IxsafenGroupControl ixsafenGroupControl4;
        private PropertyTextBox propertyTextBoxHistoryMode;
        private IxsafenGroupControl ixsafenGroupControl5;
        private IxsafenGroupControl ixsafenGroupControl2;
        private PropertyCheckBox propertyCheckBoxCache;
        private PropertyCheckBox propertyCheckBoxCheckInChildRows;
        private PropertyCheckBox propertyCheckBoxCheckInLinks;
        private PropertyCheckBox propertyCheckBoxCheckInProperties;
        private PropertyCheckBox propertyCheckBoxSaveFlags;
        private PropertyCheckBox propertyCheckBoxCustomTable;
        private PropertyCheckBox propertyCheckBoxCheckExistance;
        private PropertyCheckBox propertyCheckBoxCreateClone;
        private PropertyTextBox propertyTextBoxFilterLinks;
        private PropertyTextBox propertyTextBoxFilter;
        private PropertyTextBox propertyTextBoxDirection;
        private PropertyTextBox propertyTextBoxSortName;
        private FormulaControl formulaControlCommitScript;
        private FormulaControl formulaControlAfterSave;
        private FormulaControl formulaControlBeforeSave;
        private FormulaControl formulaControlAfterDelete;
        private FormulaControl formulaControlBeforeDelete;
        private FormulaControl formulaControlAfterCreate;
        private FormulaControl formulaControlBeforeCreate;
        private FormulaControl formulaControlAfterCheckIn;
        private FormulaControl formulaControlBeforeCheckIn;
        private FormulaControl formulaControlAfterCalculate;
        private FormulaControl formulaControlBeforeCalculate;
        private FormulaControlScript formulaControlScriptScriptName;
        private FormList formList1;
        private IxsafenGroupControl ixsafenGroupControl7;
        private ChaptersListControl chaptersListControl1;
        private LinkListControl linkListControl1;
        private System.Windows.Forms.Panel panel1;
        private IxsafenGroupControl ixsafenGroupControl6;
        private PermissionsListControl permissionsListControl1;
        private IxsafenGroupControl ixsafenGroupControl8;
        private PropertyCheckBox pcbDocApplyCommited;
        private PropertyCheckBox pcbDocCanEditCommited;
        private ReportList reportList;
        private ChaptersListControl chaptersListControl2;
        private IxsafenCheckBox ixsafenCheckBox8;
        private PropertyCheckBox propertyCheckBoxCanSetPermissions;
        private PropertyCheckBox propertyCheckBoxCanSetParentObject;
        private PropertyCheckBox propertyCheckBoxCanLock;
        private PropertyCheckBox propertyCheckBoxCreateByDocuments;
        private PropertyTextBox propertyTextBoxStatsSchema;
        private PropertyTextBox propertyTextBoxContext;
        private FormulaControl formulaControlCreationObjectScript;
        private PropertyTextBox propertyTextBoxCreeationObjectProperty;

        /// <summary>
        /// Builds the control tree only. No chapter is bound until SelectedChapter is assigned, so
        /// every editor starts with the designer's defaults.
        /// </summary>
        public ChapterPropertiesControl()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The setter does not compare old and new values. Assigning the current chapter again
        /// re-reads all of its values and recomputes enabled state and fonts.
        /// </summary>
        public BaseChapter SelectedChapter { get => selectedChapter; set { selectedChapter = value; UpdateControls(); } }

		/// <summary>
		/// Only UpdateControls sets and clears this flag. The image and type handlers do not
		/// consult it; every other handler returns at once while it is true.
		/// </summary>
		bool updateControls = false;

		/// <summary>
		/// Rebuilds every control from SelectedChapter. The order matters: values are bound first,
		/// SetReadOnly then sets Enabled, and SetOverrides runs last because it forces Enabled back
		/// to true. Controls that hold an override flag therefore stay editable even when
		/// SetReadOnly disabled them. updateControls is true for the whole pass.
		/// </summary>
		void UpdateControls()
		{
            // While this is true, the CheckedChanged and Changed handlers return at once. Setting
            // Checked below then only shows the stored flags and does not write them back into the
            // chapter.
            updateControls = true;
            // These six editors are bound to the chapter itself, so they work for a plain
            // BaseChapter as well as for a ChapterElement.
            propertyTextBoxType.SetObject(SelectedChapter);
			propertyTextBoxCaption.SetObject(SelectedChapter);
			propertyTextBoxChapterEditMode.SetObject(SelectedChapter);
			propertyTextBoxChapterType.SetObject(SelectedChapter);
			propertyTextBoxImage.SetObject(SelectedChapter);
			propertyCheckBoxCreateClone.SetObject(SelectedChapter);

			// A plain BaseChapter gives null here. In that case the Document, child-row and
			// single-clone flags, history mode, status schema and context fields are hidden.
			ChapterElement chapterElement = SelectedChapter as ChapterElement;
			ixsafenCheckBox1.Visible = (chapterElement != null);
			ixsafenCheckBox2.Visible = (chapterElement != null);
			ixsafenCheckBox3.Visible = (chapterElement != null);

			propertyTextBoxHistoryMode.Visible = (chapterElement != null);
			propertyTextBoxStatsSchema.Visible = (chapterElement != null);
			propertyTextBoxContext.Visible = (chapterElement != null);

			// The true argument has no effect. SetReadOnly decides on its own from the chapter and
			// the database kind.
			SetReadOnly(propertyTextBoxType, true);
			SetReadOnly(propertyTextBoxCaption, true);
			SetReadOnly(propertyTextBoxChapterEditMode, true);
			SetReadOnly(propertyTextBoxChapterType, true);
			SetReadOnly(propertyTextBoxImage, true);
			SetReadOnly(propertyCheckBoxCreateClone, true);
			SetReadOnly(ixsafenCheckBox1, true);
            SetReadOnly(ixsafenCheckBox2, true);
            SetReadOnly(ixsafenCheckBox3, true);
			SetReadOnly(propertyTextBoxHistoryMode, true);
			SetReadOnly(propertyTextBoxStatsSchema, true);
			SetReadOnly(propertyTextBoxContext, true);

			// Caption and edit mode are the only BaseChapter fields that can be marked as
			// overridden. A set flag shows the field in bold and keeps it enabled.
			if (SelectedChapter != null)
			{
				SetOverrides(SelectedChapter.Overrides.HasFlag(BaseChapterOverrides.ChapterEditMode), propertyTextBoxChapterEditMode);
				// Worked case: with Caption set in Overrides and ChapterEditMode clear, the
				// caption box turns bold and the edit-mode box regular. Outside the system
				// database both end up enabled, whatever SetReadOnly chose just above.
				SetOverrides(SelectedChapter.Overrides.HasFlag(BaseChapterOverrides.Caption), propertyTextBoxCaption);
			}

			// доп параметры
			if (chapterElement != null)
			{
				// The element-only tab pages and groups are shown here and hidden in the else
				// branch, so they always match the chapter type that is currently selected.
				ixsafenTabPage3.PageVisible = true;
                // Page 5 is the property-template page. Showing it does not build its content;
                // that waits for the first visit in ixsafenNavigator1_SelectedPageChanged.
                ixsafenTabPage5.PageVisible = true;
                ixsafenGroupControl2.Visible = true;
                ixsafenGroupControl3.Visible = true;
                ixsafenGroupControl4.Visible = true;
                ixsafenGroupControl5.Visible = true;
				ixsafenGroupControl8.Visible = true;

				// These three boxes are written only in this branch. After an element, a plain
				// BaseChapter leaves them holding the element's state, but they are hidden by the
				// Visible lines above.
				ixsafenCheckBox1.Checked = chapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.Document);
                ixsafenCheckBox2.Checked = chapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.SelectChildRows);
                ixsafenCheckBox3.Checked = chapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.CloneSingle);

				// Context sits in the permissions group on page 2. That group is never hidden, so
				// for a plain chapter only this field is hidden, through its own Visible setting.
				propertyTextBoxContext.SetObject(chapterElement);

                // Every optimization box is bound to the same OptimizationOptions object. Each one
                // is set up with its own PropName in InitializeComponent, such as Cache, SaveFlags
                // or CanLock.
                propertyCheckBoxCache.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCustomTable.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCheckInProperties.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCheckInChildRows.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCheckInLinks.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCheckExistance.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxSaveFlags.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCreateByDocuments.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCanLock.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCanSetParentObject.SetObject(chapterElement.OptimizationOptions);
                propertyCheckBoxCanSetPermissions.SetObject(chapterElement.OptimizationOptions);

                // The editor options and the creation-object fields bind to chapterElement.Options
                // rather than to the element itself.
                propertyCheckBoxUseEditor.SetObject(chapterElement.Options);
                propertyCheckBoxSelectDate.SetObject(chapterElement.Options);
                propertyCheckBoxChildRowsMode.SetObject(chapterElement.Options);
                formulaControlScriptEditorFormName.SetObject(chapterElement.Options);

                propertyTextBoxCreeationObjectProperty.SetObject(chapterElement.Options);

                // Same order as the event editors in SetForms: script name and event type first,
                // then SetObject. Here SetObject receives Options rather than the element.
                formulaControlCreationObjectScript.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
                formulaControlCreationObjectScript.EventType = EventType.CreationObject;
                formulaControlCreationObjectScript.SetObject(chapterElement.Options);

                propertyTextBoxHistoryMode.SetObject(chapterElement.Options);

                propertyTextBoxStatsSchema.SetObject(chapterElement);

                // The document options are nested one level deeper, in Options.DocOptions. Both
                // boxes sit in group 8, which is hidden for plain chapters.
                pcbDocApplyCommited.SetObject(chapterElement.Options.DocOptions);
                pcbDocCanEditCommited.SetObject(chapterElement.Options.DocOptions);

                // The property-template page gets its content only the first time it is opened, in
                // ixsafenNavigator1_SelectedPageChanged. Until then it has no child control and
                // this refresh is skipped. Once the page has been opened it is rebound on every
                // chapter change.
                PropTemplatesControl ctrl = null;
                if (ixsafenTabPage5.Controls.Count > 0)
                {
                    ctrl = ixsafenTabPage5.Controls[0] as PropTemplatesControl;
                    // The call uses the same arguments as the page-selection handler, so the
                    // editor looks the same whether it is refreshed here or on a page visit.
                    ctrl.SetObject(chapterElement.Properties, typeof(PropertyTemplate), chapterElement.Part.Config);
                }


                // The form list, report list, document chapter list and script-name editor on the
                // "Формы\События" page all bind to the element itself.
                formList1.SetObject(chapterElement);
                reportList.SetObject(chapterElement);
                chaptersListControl2.SetObject(chapterElement);
                formulaControlScriptScriptName.SetObject(chapterElement);

                // The links list and the loaded-chapters list feed the "Связи" tab. Selecting a
                // link there builds the detail editor in linkListControl1_SelectionChanged.
                linkListControl1.Links = chapterElement.ConsistedChapters;

                // This list's PropName is LoadedChapters, and it is bound to OptimizationOptions,
                // so it edits that collection and not the element.
                chaptersListControl1.SetObject(chapterElement.OptimizationOptions);

                // оптимизация
                SetReadOnly(propertyCheckBoxCache, true);
                SetReadOnly(propertyCheckBoxCustomTable, true);
                SetReadOnly(propertyCheckBoxCheckInProperties, true);
                SetReadOnly(propertyCheckBoxCheckInChildRows, true);
                SetReadOnly(propertyCheckBoxCheckInLinks, true);
                SetReadOnly(propertyCheckBoxCheckExistance, true);
                SetReadOnly(propertyCheckBoxSaveFlags, true);
                SetReadOnly(propertyCheckBoxCreateByDocuments, true);
                SetReadOnly(propertyCheckBoxCanLock, true);
                SetReadOnly(propertyCheckBoxCanSetParentObject, true);
                SetReadOnly(propertyCheckBoxCanSetPermissions, true);

                // свойства
                SetReadOnly(propertyCheckBoxUseEditor, true);
                SetReadOnly(propertyCheckBoxSelectDate, true);
                SetReadOnly(propertyCheckBoxChildRowsMode, true);
                SetReadOnly(formulaControlScriptEditorFormName, true);
                SetReadOnly(propertyTextBoxCreeationObjectProperty, true);
                SetReadOnly(formulaControlCreationObjectScript, true);
                SetReadOnly(propertyTextBoxHistoryMode, true);
                SetReadOnly(propertyTextBoxStatsSchema, true);
                SetReadOnly(pcbDocApplyCommited, true);
                SetReadOnly(pcbDocCanEditCommited, true);
                // формы
                SetReadOnly(formList1, true);
                SetReadOnly(reportList, true);
                SetReadOnly(chaptersListControl2, true);
                SetReadOnly(formulaControlScriptScriptName, true);

                // связи
                SetReadOnly(linkListControl1, true);

				// подгруз фрагментов
                SetReadOnly(chaptersListControl1, true);

                // опции
                SetOverrides(chapterElement.ChapterElementOverrides.HasFlag(ChapterElementOverrides.UseEditor), propertyCheckBoxUseEditor);
				// Worked case, outside the system database, for an element whose GetKey("User")
				// returns null: SetReadOnly disables all of these controls. The three SetOverrides
				// calls then enable UseEditor, HistoryMode and StatusSchema again, whether or not
				// their override bit is set. The bit decides only bold or regular.
				SetOverrides(chapterElement.ChapterElementOverrides.HasFlag(ChapterElementOverrides.HistoryMode), propertyTextBoxHistoryMode);
				SetOverrides(chapterElement.ChapterElementOverrides.HasFlag(ChapterElementOverrides.StatusSchema), propertyTextBoxStatsSchema);
			}
			else
			{
                // Only visibility changes here. The editors on the hidden pages keep whatever they
                // were last bound to until the next element is selected.
                ixsafenTabPage3.PageVisible = false;
                ixsafenTabPage5.PageVisible = false;
                ixsafenGroupControl2.Visible = false;
                ixsafenGroupControl3.Visible = false;
                ixsafenGroupControl4.Visible = false;
                ixsafenGroupControl5.Visible = false;
				ixsafenGroupControl8.Visible = false;
            }

			// связи
			if (SelectedChapter != null)
			{
				// Link behaviour flags, filter and sort apply to any BaseChapter, so they are
				// filled for both chapter kinds. With no chapter they keep whatever they showed
				// before.
				permissionsListControl1.Object = SelectedChapter;

                // These flags come from BaseChapterFlags, so no cast is needed. The handlers for
                // boxes 4 to 8 write back to the same property.
                ixsafenCheckBox4.Checked = SelectedChapter.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.GetObject);
                ixsafenCheckBox5.Checked = SelectedChapter.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.LinksSetParent);
                ixsafenCheckBox6.Checked = SelectedChapter.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.LinksReplace);
                ixsafenCheckBox7.Checked = SelectedChapter.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.LinksCreateNew);
				// This box is inverted: checked means InvertCaption is clear.
				ixsafenCheckBox8.Checked = !SelectedChapter.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.InvertCaption);

                // The four data fields use PropNames Filter, FilterLinks, SortName and Direction,
                // all read from the chapter itself.
                propertyTextBoxFilter.SetObject(SelectedChapter);
				propertyTextBoxFilterLinks.SetObject(SelectedChapter);
				propertyTextBoxSortName.SetObject(SelectedChapter);
				propertyTextBoxDirection.SetObject(SelectedChapter);

				SetReadOnly(ixsafenCheckBox4, true);
				SetReadOnly(ixsafenCheckBox5, true);
				SetReadOnly(ixsafenCheckBox6, true);
				SetReadOnly(ixsafenCheckBox7, true);
				SetReadOnly(ixsafenCheckBox8, true);

				SetReadOnly(propertyTextBoxFilter, true);
				SetReadOnly(propertyTextBoxFilterLinks, true);
				SetReadOnly(propertyTextBoxSortName, true);
				SetReadOnly(propertyTextBoxDirection, true);
            }

			// Event scripts are filled while updateControls is still true, so their bindings raise
			// no change handling.
			SetForms();

			// From here on, Changed and CheckedChanged events count as user edits and are written
			// into the chapter.
			updateControls = false;
		}

		/// <summary>
		/// The isreadonly parameter is overwritten, so the caller's value never takes effect.
		/// Outside the system database, the control is enabled only when a chapter is selected and
		/// GetKey("User") returns non-null. Otherwise it is disabled. In the system database the
		/// method does nothing, and Enabled keeps its current state.
		/// </summary>
		public void SetReadOnly(Control c, bool isreadonly)
		{
			if (!global::Service.ApplicationOptions.IsSystemDatabase)
			{
				var chapterElement = SelectedChapter as ChapterElement;
				// A null chapter short-circuits before GetKey is called. With no chapter selected,
				// every control this method touches is disabled.
				if (SelectedChapter == null || SelectedChapter.GetKey("User") == null)
				{
					isreadonly = true;
				}
				else
				{
					isreadonly = false;
				}

				if (isreadonly)
					c.Enabled = false;
				else
					c.Enabled = true;
			}
		}

		/// <summary>
		/// Subscribers are notified by OnChanged, which is called only from the caption, edit mode,
		/// image and type handlers.
		/// </summary>
		public event EventHandler Changed
		{
			add
			{
				changed += value;
			}
			remove
			{
				changed -= value;
			}
		}

		/// <summary>
		/// The sender is always this control, with EventArgs.Empty. With no subscribers the call
		/// does nothing.
		/// </summary>
		public virtual void OnChanged()
		{
			if (changed != null)
				changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Marks a control as locally overridden (bold) or inherited (regular). Outside the system
		/// database it always leaves the control enabled, whatever SetReadOnly decided. In the
		/// system database neither font nor state is touched.
		/// </summary>
		public void SetOverrides(bool val, Control c)
		{
			if (!global::Service.ApplicationOptions.IsSystemDatabase)
			{
				SetReadOnly(c, false);
				// Only the font differs between overridden and inherited. The font change goes
				// through SetFontStyle, so repeated toggling does not pile up Font objects for
				// this control.
				if (val)
					SetFontStyle(c, FontStyle.Bold);
				else
					SetFontStyle(c, FontStyle.Regular);
				c.Enabled = true;
			}
		}

		// The font made for each control, by control: fonts compare by value, so an inherited font
		// can equal one made here and must never be taken for it.
		private readonly System.Collections.Generic.Dictionary<Control, Font> createdFonts = new System.Collections.Generic.Dictionary<Control, Font>();

		/// <summary>
		/// Worked case for one box: inherited Regular, then Bold, then Regular. First call: a Bold
		/// font is created and recorded, and the inherited font is left alone. Second call: a
		/// Regular font is built from the Bold one, the Bold one is disposed and Regular is
		/// recorded. A call that asks for the current style returns before creating anything.
		/// </summary>
		private void SetFontStyle(Control c, FontStyle style)
		{
			Font old = c.Font;
			if (old.Style == style)
				return;
			// The new font is assigned before the old created font is disposed, so the control
			// never holds a disposed font.
			c.Font = new Font(old, style);
			Font created;
			if (createdFonts.TryGetValue(c, out created))
				created.Dispose();
			createdFonts[c] = c.Font;
		}

		/// <summary>
		/// Binds the event-script editors of the "Формы\События" tab. The page is shown only for a
		/// ChapterElement.
		/// </summary>
		private void SetForms()
		{
			// This method is also reached during UpdateControls, so it runs with updateControls
			// set and its bindings do not trigger handlers.
			var chapterElement = SelectedChapter as ChapterElement;
			if (chapterElement != null)
			{
				ixsafenTabPage4.PageVisible = true;

				// Every event editor gets the same script name for the element. Only EventType
				// tells them apart, so each pair of ScriptName and EventType must be set before
				// SetObject binds the control.
				formulaControlBeforeCalculate.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlBeforeCalculate.EventType = EventType.BeforeCalculate;
				formulaControlBeforeCalculate.SetObject(chapterElement);

				formulaControlAfterCalculate.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlAfterCalculate.EventType = EventType.AfterCalculate;
				formulaControlAfterCalculate.SetObject(chapterElement);

				formulaControlBeforeCheckIn.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlBeforeCheckIn.EventType = EventType.BeforeCheckIn;
				formulaControlBeforeCheckIn.SetObject(chapterElement);

				formulaControlAfterCheckIn.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlAfterCheckIn.EventType = EventType.AfterCheckIn;
				formulaControlAfterCheckIn.SetObject(chapterElement);

				formulaControlBeforeCreate.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlBeforeCreate.EventType = EventType.BeforeCreateObject;
				formulaControlBeforeCreate.SetObject(chapterElement);

				formulaControlAfterCreate.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlAfterCreate.EventType = EventType.AfterCreateObject;
				formulaControlAfterCreate.SetObject(chapterElement);

				formulaControlBeforeDelete.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlBeforeDelete.EventType = EventType.BeforeDeleteObject;
				formulaControlBeforeDelete.SetObject(chapterElement);

				formulaControlAfterDelete.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlAfterDelete.EventType = EventType.AfterDeleteObject;
				formulaControlAfterDelete.SetObject(chapterElement);

				formulaControlBeforeSave.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlBeforeSave.EventType = EventType.BeforeSaveObject;
				formulaControlBeforeSave.SetObject(chapterElement);

				formulaControlAfterSave.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlAfterSave.EventType = EventType.AfterSaveObject;
				formulaControlAfterSave.SetObject(chapterElement);

				formulaControlCommitScript.ScriptName = ScriptManager.Instance.GetScriptName(chapterElement);
				formulaControlCommitScript.EventType = EventType.CommitObject;
				formulaControlCommitScript.SetObject(chapterElement);

				// The event editors get no SetOverrides call. Their enabled state comes from
				// SetReadOnly alone, so outside the system database all eleven are disabled when
				// the chapter has no "User" key.
				SetReadOnly(formulaControlBeforeCalculate, true);
				SetReadOnly(formulaControlAfterCalculate, true);
                SetReadOnly(formulaControlBeforeCheckIn, true);
				SetReadOnly(formulaControlAfterCheckIn, true);
				SetReadOnly(formulaControlBeforeCreate, true);
				SetReadOnly(formulaControlAfterCreate, true);
				SetReadOnly(formulaControlBeforeDelete, true);
				SetReadOnly(formulaControlAfterDelete, true);
				SetReadOnly(formulaControlBeforeSave, true);
				SetReadOnly(formulaControlAfterSave, true);
				SetReadOnly(formulaControlCommitScript, true);
            }
			else
				ixsafenTabPage4.PageVisible = false;
		}

		private void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
		{

		}

		/// <summary>
		/// The flag handlers share one pattern. Checking ORs the flag in. Unchecking XORs it out
		/// only after FlagExist confirms it is set, because XOR on a clear bit would turn it on
		/// instead.
		/// </summary>
		private void ixsafenCheckBox4_CheckedChanged(object sender, EventArgs e)
		{
            if (updateControls)
                return;

			if (ixsafenCheckBox4.Checked)
			{
                // OR makes checking idempotent. If GetObject is already set, the flags value does
                // not change.
                SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags | BaseChapterFlagsEnum.GetObject;
			}
			else
			{
				// Worked case: flags are GetObject plus LinksReplace and the box is unchecked.
				// FlagExist finds GetObject, the XOR removes it, and LinksReplace is left. These
				// handlers neither raise Changed nor touch any override bits.
				if (FlagsEditor.FlagExist(SelectedChapter.BaseChapterFlags, BaseChapterFlagsEnum.GetObject))
					SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags ^ BaseChapterFlagsEnum.GetObject;
			}
		}

        

        /// <summary>
        /// Element-only flag. It is ignored when the selected chapter is a plain BaseChapter.
        /// </summary>
        private void ixsafenCheckBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (updateControls)
                return;

            // The box is hidden for plain chapters, but the cast still guards the write. A
            // non-element chapter leaves the flags untouched.
            var chapterElement = SelectedChapter as ChapterElement;
			if (chapterElement != null)
			{
				if (ixsafenCheckBox2.Checked)
				{
					chapterElement.ChapterElementFlags = chapterElement.ChapterElementFlags | ChapterElementFlagsEnum.SelectChildRows;
				}
				else
				{
					if (FlagsEditor.FlagExist(chapterElement.ChapterElementFlags, ChapterElementFlagsEnum.SelectChildRows))
						chapterElement.ChapterElementFlags = chapterElement.ChapterElementFlags ^ ChapterElementFlagsEnum.SelectChildRows;
				}
			}
		}

		/// <summary>
		/// Handles the "Один клон" box. It sets or clears CloneSingle in ChapterElementFlags with
		/// the same guard and XOR rule as the Document box.
		/// </summary>
		private void ixsafenCheckBox3_CheckedChanged(object sender, EventArgs e)
		{
            if (updateControls)
                return;

			var chapterElement = SelectedChapter as ChapterElement;
			if (chapterElement != null)
			{
				if (ixsafenCheckBox3.Checked)
				{
					chapterElement.ChapterElementFlags = chapterElement.ChapterElementFlags | ChapterElementFlagsEnum.CloneSingle;
				}
				else
				{
					if (FlagsEditor.FlagExist(chapterElement.ChapterElementFlags, ChapterElementFlagsEnum.CloneSingle))
						chapterElement.ChapterElementFlags = chapterElement.ChapterElementFlags ^ ChapterElementFlagsEnum.CloneSingle;
				}
			}
		}

        /// <summary>
        /// Checking "Запретить добавлять объекты вручную" sets LinksCreateNew in BaseChapterFlags,
        /// for either chapter kind.
        /// </summary>
        private void ixsafenCheckBox7_CheckedChanged(object sender, EventArgs e)
        {
            if (updateControls)
                return;

			if (ixsafenCheckBox7.Checked)
			{
				SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags | BaseChapterFlagsEnum.LinksCreateNew;
			}
			else
			{
				if (FlagsEditor.FlagExist(SelectedChapter.BaseChapterFlags, BaseChapterFlagsEnum.LinksCreateNew))
					SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags ^ BaseChapterFlagsEnum.LinksCreateNew;
			}
		}

		/// <summary>
		/// Box 6 maps to LinksReplace. Its body matches the other base-flag handlers.
		/// </summary>
		private void ixsafenCheckBox6_CheckedChanged(object sender, EventArgs e)
		{
            if (updateControls)
                return;

			if (ixsafenCheckBox6.Checked)
				SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags | BaseChapterFlagsEnum.LinksReplace;
			else
			{
				if (FlagsEditor.FlagExist(SelectedChapter.BaseChapterFlags, BaseChapterFlagsEnum.LinksReplace))
					SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags ^ BaseChapterFlagsEnum.LinksReplace;
			}
		}

		/// <summary>
		/// Box 5 maps to LinksSetParent. Unchecking clears the bit only when FlagExist reports it
		/// set.
		/// </summary>
		private void ixsafenCheckBox5_CheckedChanged(object sender, EventArgs e)
		{
            if (updateControls)
                return;

            if (ixsafenCheckBox5.Checked)
				SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags | BaseChapterFlagsEnum.LinksSetParent;
			else
			{
				if (FlagsEditor.FlagExist(SelectedChapter.BaseChapterFlags, BaseChapterFlagsEnum.LinksSetParent))
					SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags ^ BaseChapterFlagsEnum.LinksSetParent;
			}
		}

        /// <summary>
        /// Box 1 maps to the Document element flag. It is the first of the three element-only boxes
        /// that UpdateControls hides for plain chapters.
        /// </summary>
        private void ixsafenCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
           if (updateControls)
                return;

            var chapterElement = SelectedChapter as ChapterElement;
			if (chapterElement != null)
			{
				if (ixsafenCheckBox1.Checked)
				{
					chapterElement.ChapterElementFlags = chapterElement.ChapterElementFlags | ChapterElementFlagsEnum.Document;
				}
				else
				{
					if (FlagsEditor.FlagExist(chapterElement.ChapterElementFlags, ChapterElementFlagsEnum.Document))
						chapterElement.ChapterElementFlags = chapterElement.ChapterElementFlags ^ ChapterElementFlagsEnum.Document;
				}
			}
		}

		/// <summary>
		/// Creates the property-template editor the first time this page is selected, then rebinds
		/// it on every visit so it shows the current element's properties.
		/// </summary>
		private void ixsafenNavigator1_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
		{
			// Selecting any other page is ignored. Only page 5 builds content on demand.
			if (e.Page == ixsafenTabPage5)
			{
				PropTemplatesControl ctrl = null;

				// An empty page means this is the first visit. That same child count is the test
				// UpdateControls uses to decide whether a refresh is possible.
				if (ixsafenTabPage5.Controls.Count == 0)
				{														
					ctrl = new PropTemplatesControl();
					ctrl.Dock = System.Windows.Forms.DockStyle.Fill;
					ixsafenTabPage5.Controls.Add(ctrl);

				}
				else
				{
					// Later visits reuse the single child added on the first visit, which is why
					// index 0 is enough.
					ctrl = ixsafenTabPage5.Controls[0] as PropTemplatesControl;
				}

				var chapterElement = SelectedChapter as ChapterElement;
				// For a plain chapter the page is hidden and the editor is left with its previous
				// binding.
				if (chapterElement != null)
				{
					ctrl.SetObject(chapterElement.Properties, typeof(PropertyTemplate), chapterElement.Part.Config);
				}
			}
		}

		/// <summary>
		/// The link detail editor is created once, on the first selection change, and reused after
		/// that. With no link selected it is hidden instead of cleared.
		/// </summary>
		private void linkListControl1_SelectionChanged(object sender, EventArgs e)
		{
            // panel1 fills the space to the right of the link list, so the detail editor docked
            // Fill sits beside the list.
            if (linkTemplateControl == null)
            {
                linkTemplateControl = new LinkTemplateControl();
                linkTemplateControl.Dock = DockStyle.Fill;
                panel1.Controls.Add(linkTemplateControl);
            }

            if (linkListControl1.Selected != null)
            {
				linkTemplateControl.Visible = true;
                // The template is assigned before SetReadOnly, so enabled state is applied to the
                // editor that now holds this link.
                linkTemplateControl.LinkTemplate = linkListControl1.Selected;
				// The editor's enabled state follows the same chapter-based rule as the rest of
				// the panel.
				SetReadOnly(linkTemplateControl, true);
            }
            else
                linkTemplateControl.Visible = false;
        }

		/// <summary>
		/// Inverted mapping: unchecking sets InvertCaption and checking clears it, which matches
		/// the display in UpdateControls.
		/// </summary>
		private void ixsafenCheckBox8_CheckedChanged(object sender, EventArgs e)
		{
			// Worked case: the box is unchecked while InvertCaption is clear, so the OR sets
			// InvertCaption. Rechecking it removes the bit again through FlagExist and XOR.
			if (updateControls)
				return;

            if (!ixsafenCheckBox8.Checked)
        {
				SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags | BaseChapterFlagsEnum.InvertCaption;
        }
        else
            {
				if (FlagsEditor.FlagExist(SelectedChapter.BaseChapterFlags, BaseChapterFlagsEnum.InvertCaption))
					SelectedChapter.BaseChapterFlags = SelectedChapter.BaseChapterFlags ^ BaseChapterFlagsEnum.InvertCaption;
            }
        }

		/// <summary>
		/// Override rule shared by the Changed handlers below. An edit made while Alt is the only
		/// held modifier clears the override flag, so the value falls back to the inherited one.
		/// Any other edit sets the flag. In the system database the flag is left alone and only the
		/// display is refreshed. The handler casts to ChapterElement and relies on this field being
		/// shown only for elements.
		/// </summary>
		private void propertyTextBoxStatsSchema_Changed(object sender, EventArgs e)
		{
			// Worked case: an edit without Alt sets StatusSchema, so the field turns bold. An edit
			// with Alt clears the bit only if it was set, so the field turns regular. A second Alt
			// edit then finds the bit clear and leaves it.
			if (updateControls)
				return;

			if (!global::Service.ApplicationOptions.IsSystemDatabase)
			{
				if (ModifierKeys == Keys.Alt)
				{
					if ((SelectedChapter as ChapterElement).ChapterElementOverrides.HasFlag(ChapterElementOverrides.StatusSchema))
						(SelectedChapter as ChapterElement).ChapterElementOverrides = (SelectedChapter as ChapterElement).ChapterElementOverrides ^ ChapterElementOverrides.StatusSchema;
				}
				else
					(SelectedChapter as ChapterElement).ChapterElementOverrides = (SelectedChapter as ChapterElement).ChapterElementOverrides | ChapterElementOverrides.StatusSchema;
			}
			// This runs in the system database as well. There SetOverrides does nothing, so the
			// font stays as it was.
			SetOverrides((SelectedChapter as ChapterElement).ChapterElementOverrides.HasFlag(ChapterElementOverrides.StatusSchema), propertyTextBoxStatsSchema);
		}

		/// <summary>
		/// Same rule as the status-schema handler, applied to the HistoryMode bit of
		/// ChapterElementOverrides.
		/// </summary>
		private void propertyTextBoxHistoryMode_Changed(object sender, EventArgs e)
		{
			if (updateControls)
				return;

			if (!global::Service.ApplicationOptions.IsSystemDatabase)
			{
				if (ModifierKeys == Keys.Alt)
				{
					if ((SelectedChapter as ChapterElement).ChapterElementOverrides.HasFlag(ChapterElementOverrides.HistoryMode))
						(SelectedChapter as ChapterElement).ChapterElementOverrides = (SelectedChapter as ChapterElement).ChapterElementOverrides ^ ChapterElementOverrides.HistoryMode;
				}
				else
					(SelectedChapter as ChapterElement).ChapterElementOverrides = (SelectedChapter as ChapterElement).ChapterElementOverrides | ChapterElementOverrides.HistoryMode;
			}
			SetOverrides((SelectedChapter as ChapterElement).ChapterElementOverrides.HasFlag(ChapterElementOverrides.HistoryMode), propertyTextBoxHistoryMode);
		}

		/// <summary>
		/// Caption and edit mode also raise Changed so that the owner can refresh, for example a
		/// caption shown elsewhere. The element-option handlers above do not raise it.
		/// </summary>
		private void propertyTextBoxCaption_Changed(object sender, EventArgs e)
		{
			// Caption uses BaseChapter.Overrides, so no cast is needed. The rule applies to plain
			// chapters and elements alike.
			if (updateControls)
				return;

			if (!global::Service.ApplicationOptions.IsSystemDatabase)
			{
				if (ModifierKeys == Keys.Alt)
				{
					if (SelectedChapter.Overrides.HasFlag(BaseChapterOverrides.Caption))
						SelectedChapter.Overrides = SelectedChapter.Overrides ^ BaseChapterOverrides.Caption;
				}
				else
					SelectedChapter.Overrides = SelectedChapter.Overrides | BaseChapterOverrides.Caption;
			}
			SetOverrides(SelectedChapter.Overrides.HasFlag(BaseChapterOverrides.Caption), propertyTextBoxCaption);
			// Raised after the override bit and font are updated, so listeners see the final
			// flags.
			OnChanged();
        }

		/// <summary>
		/// Same override rule, for the ChapterEditMode bit of BaseChapter.Overrides. It also
		/// notifies listeners.
		/// </summary>
		private void propertyTextBoxChapterEditMode_Changed(object sender, EventArgs e)
		{
			if (updateControls)
				return;

			if (!global::Service.ApplicationOptions.IsSystemDatabase)
			{
				if (ModifierKeys == Keys.Alt)
				{
					if (SelectedChapter.Overrides.HasFlag(BaseChapterOverrides.ChapterEditMode))
						SelectedChapter.Overrides = SelectedChapter.Overrides ^ BaseChapterOverrides.ChapterEditMode;
				}
				else
					SelectedChapter.Overrides = SelectedChapter.Overrides | BaseChapterOverrides.ChapterEditMode;
			}
			SetOverrides(SelectedChapter.Overrides.HasFlag(BaseChapterOverrides.ChapterEditMode), propertyTextBoxChapterEditMode);
			OnChanged();
		}

		/// <summary>
		/// The UseEditor check box follows the text-box override rule and writes the UseEditor bit
		/// of ChapterElementOverrides. It does not raise Changed.
		/// </summary>
		private void propertyCheckBoxUseEditor_Changed(object sender, EventArgs e)
		{
			if (updateControls)
				return;

			if (!global::Service.ApplicationOptions.IsSystemDatabase)
			{
				if (ModifierKeys == Keys.Alt)
				{
					if ((SelectedChapter as ChapterElement).ChapterElementOverrides.HasFlag(ChapterElementOverrides.UseEditor))
						(SelectedChapter as ChapterElement).ChapterElementOverrides = (SelectedChapter as ChapterElement).ChapterElementOverrides ^ ChapterElementOverrides.UseEditor;
				}
				else
					(SelectedChapter as ChapterElement).ChapterElementOverrides = (SelectedChapter as ChapterElement).ChapterElementOverrides | ChapterElementOverrides.UseEditor;
			}
			SetOverrides((SelectedChapter as ChapterElement).ChapterElementOverrides.HasFlag(ChapterElementOverrides.UseEditor), propertyCheckBoxUseEditor);
		}

		/// <summary>
		/// Image and type have no override flag. They only notify listeners.
		/// </summary>
		private void propertyTextBoxImage_Changed(object sender, EventArgs e)
		{
			// This handler does not consult updateControls, so every Changed event from the image
			// box is forwarded.
			OnChanged();
		}

        private void propertyTextBoxType_Changed(object sender, EventArgs e)
        {
			OnChanged();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			// The components container holds the binding source and the tooltip controller, which
			// are created with it. Child controls, including the two lazily built editors once
			// they are added, belong to the Controls tree that base.Dispose handles.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the five pages in navigator order: general, additional, links, forms and events,
		/// properties. Page 5 gets no children here, which the lazy property-template check relies
		/// on. Only the boxes and text boxes whose Changed or CheckedChanged is wired here reach
		/// the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ixsafenNavigator1 = new Calculation.Controls.IxsafenNavigator();
			this.ixsafenTabPage2 = new Calculation.Controls.IxsafenTabPage();
			this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
			this.ixsafenGroupControl6 = new Calculation.BaseControls.IxsafenGroupControl();
			this.permissionsListControl1 = new Calculation.Configurator.Controls.PermissionsListControl();
			this.propertyTextBoxContext = new Calculation.BaseControls.PropertyTextBox();
			this.ixsafenGroupControl5 = new Calculation.BaseControls.IxsafenGroupControl();
			this.propertyTextBoxFilterLinks = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxFilter = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxDirection = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxSortName = new Calculation.BaseControls.PropertyTextBox();
			this.ixsafenGroupControl4 = new Calculation.BaseControls.IxsafenGroupControl();
			this.formulaControlCreationObjectScript = new Calculation.Controls.FormulaControl();
			this.propertyTextBoxCreeationObjectProperty = new Calculation.BaseControls.PropertyTextBox();
			this.ixsafenGroupControl3 = new Calculation.BaseControls.IxsafenGroupControl();
			this.formulaControlScriptEditorFormName = new Calculation.Configurator.Controls.FormulaControlScript();
			this.propertyCheckBoxUseEditor = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxChildRowsMode = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxSelectDate = new Calculation.BaseControls.PropertyCheckBox();
			this.ixsafenTabPage1 = new Calculation.Controls.IxsafenTabPage();
			this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
			this.ixsafenGroupControl8 = new Calculation.BaseControls.IxsafenGroupControl();
			this.pcbDocApplyCommited = new Calculation.BaseControls.PropertyCheckBox();
			this.pcbDocCanEditCommited = new Calculation.BaseControls.PropertyCheckBox();
			this.ixsafenGroupControl2 = new Calculation.BaseControls.IxsafenGroupControl();
			this.propertyCheckBoxCanSetPermissions = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCanSetParentObject = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCanLock = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCreateByDocuments = new Calculation.BaseControls.PropertyCheckBox();
			this.chaptersListControl1 = new Calculation.Configurator.Controls.ChaptersListControl();
			this.propertyCheckBoxCheckInChildRows = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCheckInLinks = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCheckInProperties = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxSaveFlags = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCustomTable = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCheckExistance = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBoxCache = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyTextBoxStatsSchema = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxHistoryMode = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxImage = new Calculation.BaseControls.PropertyTextBox();
			this.ixsafenGroupControl1 = new Calculation.BaseControls.IxsafenGroupControl();
			this.propertyCheckBoxCreateClone = new Calculation.BaseControls.PropertyCheckBox();
			this.ixsafenCheckBox7 = new Calculation.BaseControls.IxsafenCheckBox();
			this.ixsafenCheckBox6 = new Calculation.BaseControls.IxsafenCheckBox();
			this.ixsafenCheckBox5 = new Calculation.BaseControls.IxsafenCheckBox();
			this.ixsafenCheckBox8 = new Calculation.BaseControls.IxsafenCheckBox();
			this.ixsafenCheckBox4 = new Calculation.BaseControls.IxsafenCheckBox();
			this.ixsafenCheckBox3 = new Calculation.BaseControls.IxsafenCheckBox();
			this.ixsafenCheckBox2 = new Calculation.BaseControls.IxsafenCheckBox();
			this.ixsafenCheckBox1 = new Calculation.BaseControls.IxsafenCheckBox();
			this.propertyTextBoxCaption = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxChapterType = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxChapterEditMode = new Calculation.BaseControls.PropertyTextBox();
			this.propertyTextBoxType = new Calculation.BaseControls.PropertyTextBox();
			this.ixsafenTabPage3 = new Calculation.Controls.IxsafenTabPage();
			this.ixsafenPanel3 = new Calculation.Controls.IxsafenPanel();
			this.ixsafenGroupControl7 = new Calculation.BaseControls.IxsafenGroupControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.linkListControl1 = new Calculation.Configurator.Controls.LinkListControl();
			this.ixsafenTabPage4 = new Calculation.Controls.IxsafenTabPage();
			this.ixsafenPanel4 = new Calculation.Controls.IxsafenPanel();
			this.chaptersListControl2 = new Calculation.Configurator.Controls.ChaptersListControl();
			this.reportList = new Calculation.Configurator.Controls.ReportList();
			this.formList1 = new Calculation.Configurator.Controls.FormList();
			this.formulaControlCommitScript = new Calculation.Controls.FormulaControl();
			this.formulaControlAfterSave = new Calculation.Controls.FormulaControl();
			this.formulaControlBeforeSave = new Calculation.Controls.FormulaControl();
			this.formulaControlAfterDelete = new Calculation.Controls.FormulaControl();
			this.formulaControlBeforeDelete = new Calculation.Controls.FormulaControl();
			this.formulaControlAfterCreate = new Calculation.Controls.FormulaControl();
			this.formulaControlBeforeCreate = new Calculation.Controls.FormulaControl();
			this.formulaControlAfterCheckIn = new Calculation.Controls.FormulaControl();
			this.formulaControlBeforeCheckIn = new Calculation.Controls.FormulaControl();
			this.formulaControlAfterCalculate = new Calculation.Controls.FormulaControl();
			this.formulaControlBeforeCalculate = new Calculation.Controls.FormulaControl();
			this.formulaControlScriptScriptName = new Calculation.Configurator.Controls.FormulaControlScript();
			this.ixsafenTabPage5 = new Calculation.Controls.IxsafenTabPage();
			this.chapterElementBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
			this.ixsafenNavigator1.SuspendLayout();
			this.ixsafenTabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
			this.ixsafenPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl6)).BeginInit();
			this.ixsafenGroupControl6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl5)).BeginInit();
			this.ixsafenGroupControl5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl4)).BeginInit();
			this.ixsafenGroupControl4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl3)).BeginInit();
			this.ixsafenGroupControl3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxUseEditor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxChildRowsMode.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxSelectDate.Properties)).BeginInit();
			this.ixsafenTabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
			this.ixsafenPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl8)).BeginInit();
			this.ixsafenGroupControl8.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pcbDocApplyCommited.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pcbDocCanEditCommited.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl2)).BeginInit();
			this.ixsafenGroupControl2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanSetPermissions.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanSetParentObject.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanLock.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCreateByDocuments.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckInChildRows.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckInLinks.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckInProperties.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxSaveFlags.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCustomTable.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckExistance.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCache.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).BeginInit();
			this.ixsafenGroupControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCreateClone.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox7.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox6.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox5.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox8.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox4.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox3.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox2.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox1.Properties)).BeginInit();
			this.ixsafenTabPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).BeginInit();
			this.ixsafenPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl7)).BeginInit();
			this.ixsafenGroupControl7.SuspendLayout();
			this.ixsafenTabPage4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel4)).BeginInit();
			this.ixsafenPanel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chapterElementBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// ixsafenNavigator1
			// 
			this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenNavigator1.HeaderOrientation = DevExpress.XtraTab.TabOrientation.Horizontal;
			this.ixsafenNavigator1.Location = new System.Drawing.Point(0, 0);
			this.ixsafenNavigator1.Name = "ixsafenNavigator1";
			this.ixsafenNavigator1.SelectedIndex = 0;
			this.ixsafenNavigator1.SelectedPage = this.ixsafenTabPage1;
			this.ixsafenNavigator1.SelectedTabPage = this.ixsafenTabPage1;
			this.ixsafenNavigator1.Size = new System.Drawing.Size(917, 633);
			this.ixsafenNavigator1.TabIndex = 0;
			this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.ixsafenTabPage1,
            this.ixsafenTabPage2,
            this.ixsafenTabPage3,
            this.ixsafenTabPage4,
            this.ixsafenTabPage5});
			this.ixsafenNavigator1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.ixsafenNavigator1_SelectedPageChanged);
			// 
			// ixsafenTabPage2
			// 
			this.ixsafenTabPage2.Controls.Add(this.ixsafenPanel2);
			this.ixsafenTabPage2.Name = "ixsafenTabPage2";
			this.ixsafenTabPage2.Size = new System.Drawing.Size(911, 605);
			this.ixsafenTabPage2.Text = "Дополнительные настройки";
			this.ixsafenTabPage2.ToolTipTitle = "";
			this.ixsafenTabPage2.UniqueName = null;
			// 
			// ixsafenPanel2
			// 
			this.ixsafenPanel2.Controls.Add(this.ixsafenGroupControl6);
			this.ixsafenPanel2.Controls.Add(this.ixsafenGroupControl5);
			this.ixsafenPanel2.Controls.Add(this.ixsafenGroupControl4);
			this.ixsafenPanel2.Controls.Add(this.ixsafenGroupControl3);
			this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel2.Name = "ixsafenPanel2";
			this.ixsafenPanel2.Size = new System.Drawing.Size(911, 605);
			this.ixsafenPanel2.TabIndex = 0;
			// 
			// ixsafenGroupControl6
			// 
			this.ixsafenGroupControl6.Controls.Add(this.permissionsListControl1);
			this.ixsafenGroupControl6.Controls.Add(this.propertyTextBoxContext);
			this.ixsafenGroupControl6.Location = new System.Drawing.Point(15, 339);
			this.ixsafenGroupControl6.Name = "ixsafenGroupControl6";
			this.ixsafenGroupControl6.Size = new System.Drawing.Size(637, 226);
			this.ixsafenGroupControl6.TabIndex = 13;
			this.ixsafenGroupControl6.Text = "Разрешения";
			// 
			// permissionsListControl1
			// 
			this.permissionsListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.permissionsListControl1.List = null;
			this.permissionsListControl1.Location = new System.Drawing.Point(2, 40);
			this.permissionsListControl1.Name = "permissionsListControl1";
			this.permissionsListControl1.Object = null;
			this.permissionsListControl1.Size = new System.Drawing.Size(633, 184);
			this.permissionsListControl1.TabIndex = 0;
			// 
			// propertyTextBoxContext
			// 
			this.propertyTextBoxContext.Dock = System.Windows.Forms.DockStyle.Top;
			this.propertyTextBoxContext.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxContext.Location = new System.Drawing.Point(2, 20);
			this.propertyTextBoxContext.Name = "propertyTextBoxContext";
			this.propertyTextBoxContext.PropName = "Context";
			this.propertyTextBoxContext.Size = new System.Drawing.Size(633, 20);
			this.propertyTextBoxContext.TabIndex = 8;
			// 
			// ixsafenGroupControl5
			// 
			this.ixsafenGroupControl5.Controls.Add(this.propertyTextBoxFilterLinks);
			this.ixsafenGroupControl5.Controls.Add(this.propertyTextBoxFilter);
			this.ixsafenGroupControl5.Controls.Add(this.propertyTextBoxDirection);
			this.ixsafenGroupControl5.Controls.Add(this.propertyTextBoxSortName);
			this.ixsafenGroupControl5.Location = new System.Drawing.Point(15, 228);
			this.ixsafenGroupControl5.Name = "ixsafenGroupControl5";
			this.ixsafenGroupControl5.Size = new System.Drawing.Size(635, 105);
			this.ixsafenGroupControl5.TabIndex = 6;
			this.ixsafenGroupControl5.Text = "Данные";
			// 
			// propertyTextBoxFilterLinks
			// 
			this.propertyTextBoxFilterLinks.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxFilterLinks.Location = new System.Drawing.Point(321, 24);
			this.propertyTextBoxFilterLinks.Name = "propertyTextBoxFilterLinks";
			this.propertyTextBoxFilterLinks.PropName = "FilterLinks";
			this.propertyTextBoxFilterLinks.Size = new System.Drawing.Size(257, 20);
			this.propertyTextBoxFilterLinks.TabIndex = 9;
			// 
			// propertyTextBoxFilter
			// 
			this.propertyTextBoxFilter.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxFilter.Location = new System.Drawing.Point(7, 24);
			this.propertyTextBoxFilter.Name = "propertyTextBoxFilter";
			this.propertyTextBoxFilter.PropName = "Filter";
			this.propertyTextBoxFilter.Size = new System.Drawing.Size(266, 20);
			this.propertyTextBoxFilter.TabIndex = 8;
			// 
			// propertyTextBoxDirection
			// 
			this.propertyTextBoxDirection.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxDirection.Location = new System.Drawing.Point(7, 76);
			this.propertyTextBoxDirection.Name = "propertyTextBoxDirection";
			this.propertyTextBoxDirection.PropName = "Direction";
			this.propertyTextBoxDirection.Size = new System.Drawing.Size(361, 20);
			this.propertyTextBoxDirection.TabIndex = 7;
			// 
			// propertyTextBoxSortName
			// 
			this.propertyTextBoxSortName.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxSortName.Location = new System.Drawing.Point(5, 50);
			this.propertyTextBoxSortName.Name = "propertyTextBoxSortName";
			this.propertyTextBoxSortName.PropName = "SortName";
			this.propertyTextBoxSortName.Size = new System.Drawing.Size(361, 20);
			this.propertyTextBoxSortName.TabIndex = 6;
			// 
			// ixsafenGroupControl4
			// 
			this.ixsafenGroupControl4.Controls.Add(this.formulaControlCreationObjectScript);
			this.ixsafenGroupControl4.Controls.Add(this.propertyTextBoxCreeationObjectProperty);
			this.ixsafenGroupControl4.Location = new System.Drawing.Point(15, 137);
			this.ixsafenGroupControl4.Name = "ixsafenGroupControl4";
			this.ixsafenGroupControl4.Size = new System.Drawing.Size(635, 85);
			this.ixsafenGroupControl4.TabIndex = 5;
			this.ixsafenGroupControl4.Text = "Создание объектов";
			// 
			// formulaControlCreationObjectScript
			// 
			this.formulaControlCreationObjectScript.Hidded = false;
			this.formulaControlCreationObjectScript.Location = new System.Drawing.Point(7, 50);
			this.formulaControlCreationObjectScript.Name = "formulaControlCreationObjectScript";
			this.formulaControlCreationObjectScript.PropName = "CreationObjectScript";
			this.formulaControlCreationObjectScript.Size = new System.Drawing.Size(375, 22);
			this.formulaControlCreationObjectScript.TabIndex = 6;
			// 
			// propertyTextBoxCreeationObjectProperty
			// 
			this.propertyTextBoxCreeationObjectProperty.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxCreeationObjectProperty.Location = new System.Drawing.Point(7, 24);
			this.propertyTextBoxCreeationObjectProperty.Name = "propertyTextBoxCreeationObjectProperty";
			this.propertyTextBoxCreeationObjectProperty.PropName = "CreeationObjectProperty";
			this.propertyTextBoxCreeationObjectProperty.Size = new System.Drawing.Size(361, 20);
			this.propertyTextBoxCreeationObjectProperty.TabIndex = 5;
			// 
			// ixsafenGroupControl3
			// 
			this.ixsafenGroupControl3.Controls.Add(this.formulaControlScriptEditorFormName);
			this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxUseEditor);
			this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxChildRowsMode);
			this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxSelectDate);
			this.ixsafenGroupControl3.Location = new System.Drawing.Point(15, 15);
			this.ixsafenGroupControl3.Name = "ixsafenGroupControl3";
			this.ixsafenGroupControl3.Size = new System.Drawing.Size(635, 120);
			this.ixsafenGroupControl3.TabIndex = 4;
			this.ixsafenGroupControl3.Text = "Редактор";
			// 
			// formulaControlScriptEditorFormName
			// 
			this.formulaControlScriptEditorFormName.Hidded = false;
			this.formulaControlScriptEditorFormName.Location = new System.Drawing.Point(7, 74);
			this.formulaControlScriptEditorFormName.MultiName = false;
			this.formulaControlScriptEditorFormName.Name = "formulaControlScriptEditorFormName";
			this.formulaControlScriptEditorFormName.PropName = "EditorFormName";
			this.formulaControlScriptEditorFormName.Size = new System.Drawing.Size(391, 40);
			this.formulaControlScriptEditorFormName.TabIndex = 3;
			// 
			// propertyCheckBoxUseEditor
			// 
			this.propertyCheckBoxUseEditor.Location = new System.Drawing.Point(5, 24);
			this.propertyCheckBoxUseEditor.Name = "propertyCheckBoxUseEditor";
			this.propertyCheckBoxUseEditor.PropCaption = null;
			this.propertyCheckBoxUseEditor.Properties.Caption = "propertyCheckBox1";
			this.propertyCheckBoxUseEditor.Properties.ReadOnly = true;
			this.propertyCheckBoxUseEditor.PropName = "UseEditor";
			this.propertyCheckBoxUseEditor.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxUseEditor.TabIndex = 0;
			this.propertyCheckBoxUseEditor.Changed += new System.EventHandler(this.propertyCheckBoxUseEditor_Changed);
			// 
			// propertyCheckBoxChildRowsMode
			// 
			this.propertyCheckBoxChildRowsMode.Location = new System.Drawing.Point(283, 24);
			this.propertyCheckBoxChildRowsMode.Name = "propertyCheckBoxChildRowsMode";
			this.propertyCheckBoxChildRowsMode.PropCaption = null;
			this.propertyCheckBoxChildRowsMode.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxChildRowsMode.Properties.ReadOnly = true;
			this.propertyCheckBoxChildRowsMode.PropName = "ChildRowsMode";
			this.propertyCheckBoxChildRowsMode.Size = new System.Drawing.Size(231, 19);
			this.propertyCheckBoxChildRowsMode.TabIndex = 1;
			// 
			// propertyCheckBoxSelectDate
			// 
			this.propertyCheckBoxSelectDate.Location = new System.Drawing.Point(5, 49);
			this.propertyCheckBoxSelectDate.Name = "propertyCheckBoxSelectDate";
			this.propertyCheckBoxSelectDate.PropCaption = null;
			this.propertyCheckBoxSelectDate.Properties.Caption = "propertyCheckBox3";
			this.propertyCheckBoxSelectDate.Properties.ReadOnly = true;
			this.propertyCheckBoxSelectDate.PropName = "SelectDate";
			this.propertyCheckBoxSelectDate.Size = new System.Drawing.Size(231, 19);
			this.propertyCheckBoxSelectDate.TabIndex = 2;
			// 
			// ixsafenTabPage1
			// 
			this.ixsafenTabPage1.Controls.Add(this.ixsafenPanel1);
			this.ixsafenTabPage1.Name = "ixsafenTabPage1";
			this.ixsafenTabPage1.Size = new System.Drawing.Size(911, 605);
			this.ixsafenTabPage1.Text = "Общие настройки";
			this.ixsafenTabPage1.ToolTipTitle = "";
			this.ixsafenTabPage1.UniqueName = null;
			// 
			// ixsafenPanel1
			// 
			this.ixsafenPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.ixsafenPanel1.Appearance.Options.UseBackColor = true;
			this.ixsafenPanel1.Controls.Add(this.ixsafenGroupControl8);
			this.ixsafenPanel1.Controls.Add(this.ixsafenGroupControl2);
			this.ixsafenPanel1.Controls.Add(this.propertyTextBoxStatsSchema);
			this.ixsafenPanel1.Controls.Add(this.propertyTextBoxHistoryMode);
			this.ixsafenPanel1.Controls.Add(this.propertyTextBoxImage);
			this.ixsafenPanel1.Controls.Add(this.ixsafenGroupControl1);
			this.ixsafenPanel1.Controls.Add(this.propertyTextBoxCaption);
			this.ixsafenPanel1.Controls.Add(this.propertyTextBoxChapterType);
			this.ixsafenPanel1.Controls.Add(this.propertyTextBoxChapterEditMode);
			this.ixsafenPanel1.Controls.Add(this.propertyTextBoxType);
			this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel1.Name = "ixsafenPanel1";
			this.ixsafenPanel1.Size = new System.Drawing.Size(911, 605);
			this.ixsafenPanel1.TabIndex = 0;
			// 
			// ixsafenGroupControl8
			// 
			this.ixsafenGroupControl8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ixsafenGroupControl8.Controls.Add(this.pcbDocApplyCommited);
			this.ixsafenGroupControl8.Controls.Add(this.pcbDocCanEditCommited);
			this.ixsafenGroupControl8.Location = new System.Drawing.Point(3, 499);
			this.ixsafenGroupControl8.Name = "ixsafenGroupControl8";
			this.ixsafenGroupControl8.Size = new System.Drawing.Size(905, 59);
			this.ixsafenGroupControl8.TabIndex = 8;
			this.ixsafenGroupControl8.Text = "Настройки документа";
			// 
			// pcbDocApplyCommited
			// 
			this.pcbDocApplyCommited.Location = new System.Drawing.Point(307, 24);
			this.pcbDocApplyCommited.Name = "pcbDocApplyCommited";
			this.pcbDocApplyCommited.PropCaption = null;
			this.pcbDocApplyCommited.Properties.Caption = "propertyCheckBox2";
			this.pcbDocApplyCommited.Properties.ReadOnly = true;
			this.pcbDocApplyCommited.PropName = "ApplyCommited";
			this.pcbDocApplyCommited.Size = new System.Drawing.Size(246, 19);
			this.pcbDocApplyCommited.TabIndex = 5;
			// 
			// pcbDocCanEditCommited
			// 
			this.pcbDocCanEditCommited.Location = new System.Drawing.Point(5, 24);
			this.pcbDocCanEditCommited.Name = "pcbDocCanEditCommited";
			this.pcbDocCanEditCommited.PropCaption = null;
			this.pcbDocCanEditCommited.Properties.Caption = "propertyCheckBox2";
			this.pcbDocCanEditCommited.Properties.ReadOnly = true;
			this.pcbDocCanEditCommited.PropName = "CanEditCommited";
			this.pcbDocCanEditCommited.Size = new System.Drawing.Size(296, 19);
			this.pcbDocCanEditCommited.TabIndex = 4;
			// 
			// ixsafenGroupControl2
			// 
			this.ixsafenGroupControl2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCanSetPermissions);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCanSetParentObject);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCanLock);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCreateByDocuments);
			this.ixsafenGroupControl2.Controls.Add(this.chaptersListControl1);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCheckInChildRows);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCheckInLinks);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCheckInProperties);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxSaveFlags);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCustomTable);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCheckExistance);
			this.ixsafenGroupControl2.Controls.Add(this.propertyCheckBoxCache);
			this.ixsafenGroupControl2.Location = new System.Drawing.Point(3, 243);
			this.ixsafenGroupControl2.Name = "ixsafenGroupControl2";
			this.ixsafenGroupControl2.Size = new System.Drawing.Size(905, 250);
			this.ixsafenGroupControl2.TabIndex = 7;
			this.ixsafenGroupControl2.Text = "Оптимизация";
			// 
			// propertyCheckBoxCanSetPermissions
			// 
			this.propertyCheckBoxCanSetPermissions.Location = new System.Drawing.Point(284, 99);
			this.propertyCheckBoxCanSetPermissions.Name = "propertyCheckBoxCanSetPermissions";
			this.propertyCheckBoxCanSetPermissions.PropCaption = null;
			this.propertyCheckBoxCanSetPermissions.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCanSetPermissions.Properties.ReadOnly = true;
			this.propertyCheckBoxCanSetPermissions.PropName = "CanSetPermissions";
			this.propertyCheckBoxCanSetPermissions.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxCanSetPermissions.TabIndex = 13;
			// 
			// propertyCheckBoxCanSetParentObject
			// 
			this.propertyCheckBoxCanSetParentObject.Location = new System.Drawing.Point(284, 74);
			this.propertyCheckBoxCanSetParentObject.Name = "propertyCheckBoxCanSetParentObject";
			this.propertyCheckBoxCanSetParentObject.PropCaption = null;
			this.propertyCheckBoxCanSetParentObject.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCanSetParentObject.Properties.ReadOnly = true;
			this.propertyCheckBoxCanSetParentObject.PropName = "CanSetParentObject";
			this.propertyCheckBoxCanSetParentObject.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxCanSetParentObject.TabIndex = 11;
			// 
			// propertyCheckBoxCanLock
			// 
			this.propertyCheckBoxCanLock.Location = new System.Drawing.Point(284, 49);
			this.propertyCheckBoxCanLock.Name = "propertyCheckBoxCanLock";
			this.propertyCheckBoxCanLock.PropCaption = null;
			this.propertyCheckBoxCanLock.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCanLock.Properties.ReadOnly = true;
			this.propertyCheckBoxCanLock.PropName = "CanLock";
			this.propertyCheckBoxCanLock.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxCanLock.TabIndex = 10;
			// 
			// propertyCheckBoxCreateByDocuments
			// 
			this.propertyCheckBoxCreateByDocuments.Location = new System.Drawing.Point(284, 24);
			this.propertyCheckBoxCreateByDocuments.Name = "propertyCheckBoxCreateByDocuments";
			this.propertyCheckBoxCreateByDocuments.PropCaption = null;
			this.propertyCheckBoxCreateByDocuments.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCreateByDocuments.Properties.ReadOnly = true;
			this.propertyCheckBoxCreateByDocuments.PropName = "CreateByDocuments";
			this.propertyCheckBoxCreateByDocuments.Size = new System.Drawing.Size(203, 19);
			this.propertyCheckBoxCreateByDocuments.TabIndex = 9;
			// 
			// chaptersListControl1
			// 
			this.chaptersListControl1.Chapters = null;
			this.chaptersListControl1.Location = new System.Drawing.Point(544, 51);
			this.chaptersListControl1.Name = "chaptersListControl1";
			this.chaptersListControl1.PropName = "LoadedChapters";
			this.chaptersListControl1.Size = new System.Drawing.Size(356, 92);
			this.chaptersListControl1.TabIndex = 8;
			// 
			// propertyCheckBoxCheckInChildRows
			// 
			this.propertyCheckBoxCheckInChildRows.Location = new System.Drawing.Point(5, 99);
			this.propertyCheckBoxCheckInChildRows.Name = "propertyCheckBoxCheckInChildRows";
			this.propertyCheckBoxCheckInChildRows.PropCaption = null;
			this.propertyCheckBoxCheckInChildRows.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCheckInChildRows.Properties.ReadOnly = true;
			this.propertyCheckBoxCheckInChildRows.PropName = "CheckInChildRows";
			this.propertyCheckBoxCheckInChildRows.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxCheckInChildRows.TabIndex = 7;
			// 
			// propertyCheckBoxCheckInLinks
			// 
			this.propertyCheckBoxCheckInLinks.Location = new System.Drawing.Point(5, 124);
			this.propertyCheckBoxCheckInLinks.Name = "propertyCheckBoxCheckInLinks";
			this.propertyCheckBoxCheckInLinks.PropCaption = null;
			this.propertyCheckBoxCheckInLinks.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCheckInLinks.Properties.ReadOnly = true;
			this.propertyCheckBoxCheckInLinks.PropName = "CheckInLinks";
			this.propertyCheckBoxCheckInLinks.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxCheckInLinks.TabIndex = 6;
			// 
			// propertyCheckBoxCheckInProperties
			// 
			this.propertyCheckBoxCheckInProperties.Location = new System.Drawing.Point(5, 74);
			this.propertyCheckBoxCheckInProperties.Name = "propertyCheckBoxCheckInProperties";
			this.propertyCheckBoxCheckInProperties.PropCaption = null;
			this.propertyCheckBoxCheckInProperties.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCheckInProperties.Properties.ReadOnly = true;
			this.propertyCheckBoxCheckInProperties.PropName = "CheckInProperties";
			this.propertyCheckBoxCheckInProperties.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxCheckInProperties.TabIndex = 5;
			// 
			// propertyCheckBoxSaveFlags
			// 
			this.propertyCheckBoxSaveFlags.Location = new System.Drawing.Point(753, 24);
			this.propertyCheckBoxSaveFlags.Name = "propertyCheckBoxSaveFlags";
			this.propertyCheckBoxSaveFlags.PropCaption = null;
			this.propertyCheckBoxSaveFlags.Properties.Caption = "propertyCheckBoxSaveFlags";
			this.propertyCheckBoxSaveFlags.Properties.ReadOnly = true;
			this.propertyCheckBoxSaveFlags.PropName = "SaveFlags";
			this.propertyCheckBoxSaveFlags.Size = new System.Drawing.Size(147, 19);
			this.propertyCheckBoxSaveFlags.TabIndex = 4;
			// 
			// propertyCheckBoxCustomTable
			// 
			this.propertyCheckBoxCustomTable.Location = new System.Drawing.Point(5, 49);
			this.propertyCheckBoxCustomTable.Name = "propertyCheckBoxCustomTable";
			this.propertyCheckBoxCustomTable.PropCaption = null;
			this.propertyCheckBoxCustomTable.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCustomTable.Properties.ReadOnly = true;
			this.propertyCheckBoxCustomTable.PropName = "CustomTable";
			this.propertyCheckBoxCustomTable.Size = new System.Drawing.Size(246, 19);
			this.propertyCheckBoxCustomTable.TabIndex = 3;
			// 
			// propertyCheckBoxCheckExistance
			// 
			this.propertyCheckBoxCheckExistance.Location = new System.Drawing.Point(542, 24);
			this.propertyCheckBoxCheckExistance.Name = "propertyCheckBoxCheckExistance";
			this.propertyCheckBoxCheckExistance.PropCaption = null;
			this.propertyCheckBoxCheckExistance.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCheckExistance.Properties.ReadOnly = true;
			this.propertyCheckBoxCheckExistance.PropName = "CheckExistance";
			this.propertyCheckBoxCheckExistance.Size = new System.Drawing.Size(193, 19);
			this.propertyCheckBoxCheckExistance.TabIndex = 2;
			// 
			// propertyCheckBoxCache
			// 
			this.propertyCheckBoxCache.Location = new System.Drawing.Point(5, 24);
			this.propertyCheckBoxCache.Name = "propertyCheckBoxCache";
			this.propertyCheckBoxCache.PropCaption = null;
			this.propertyCheckBoxCache.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBoxCache.Properties.ReadOnly = true;
			this.propertyCheckBoxCache.PropName = "Cache";
			this.propertyCheckBoxCache.Size = new System.Drawing.Size(203, 19);
			this.propertyCheckBoxCache.TabIndex = 1;
			// 
			// propertyTextBoxStatsSchema
			// 
			this.propertyTextBoxStatsSchema.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxStatsSchema.Location = new System.Drawing.Point(3, 81);
			this.propertyTextBoxStatsSchema.Name = "propertyTextBoxStatsSchema";
			this.propertyTextBoxStatsSchema.PropName = "StatusSchema";
			this.propertyTextBoxStatsSchema.Size = new System.Drawing.Size(361, 20);
			this.propertyTextBoxStatsSchema.TabIndex = 5;
			this.propertyTextBoxStatsSchema.Changed += new System.EventHandler(this.propertyTextBoxStatsSchema_Changed);
			// 
			// propertyTextBoxHistoryMode
			// 
			this.propertyTextBoxHistoryMode.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxHistoryMode.Location = new System.Drawing.Point(3, 55);
			this.propertyTextBoxHistoryMode.Name = "propertyTextBoxHistoryMode";
			this.propertyTextBoxHistoryMode.PropName = "HistoryMode";
			this.propertyTextBoxHistoryMode.Size = new System.Drawing.Size(361, 20);
			this.propertyTextBoxHistoryMode.TabIndex = 5;
			this.propertyTextBoxHistoryMode.Changed += new System.EventHandler(this.propertyTextBoxHistoryMode_Changed);
			// 
			// propertyTextBoxImage
			// 
			this.propertyTextBoxImage.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxImage.Location = new System.Drawing.Point(3, 29);
			this.propertyTextBoxImage.Name = "propertyTextBoxImage";
			this.propertyTextBoxImage.PropName = "Image";
			this.propertyTextBoxImage.Size = new System.Drawing.Size(303, 20);
			this.propertyTextBoxImage.TabIndex = 4;
			this.propertyTextBoxImage.Changed += new System.EventHandler(this.propertyTextBoxImage_Changed);
			// 
			// ixsafenGroupControl1
			// 
			this.ixsafenGroupControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ixsafenGroupControl1.Controls.Add(this.propertyCheckBoxCreateClone);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox7);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox6);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox5);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox8);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox4);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox3);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox2);
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenCheckBox1);
			this.ixsafenGroupControl1.Location = new System.Drawing.Point(3, 106);
			this.ixsafenGroupControl1.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.ixsafenGroupControl1.Name = "ixsafenGroupControl1";
			this.ixsafenGroupControl1.Size = new System.Drawing.Size(905, 131);
			this.ixsafenGroupControl1.TabIndex = 2;
			this.ixsafenGroupControl1.Text = "Флаги";
			// 
			// propertyCheckBoxCreateClone
			// 
			this.propertyCheckBoxCreateClone.Location = new System.Drawing.Point(5, 99);
			this.propertyCheckBoxCreateClone.Name = "propertyCheckBoxCreateClone";
			this.propertyCheckBoxCreateClone.PropCaption = null;
			this.propertyCheckBoxCreateClone.Properties.Caption = "propertyCheckBox4";
			this.propertyCheckBoxCreateClone.Properties.ReadOnly = true;
			this.propertyCheckBoxCreateClone.PropName = "CreateClone";
			this.propertyCheckBoxCreateClone.Size = new System.Drawing.Size(231, 19);
			this.propertyCheckBoxCreateClone.TabIndex = 3;
			// 
			// ixsafenCheckBox7
			// 
			this.ixsafenCheckBox7.Location = new System.Drawing.Point(248, 99);
			this.ixsafenCheckBox7.Name = "ixsafenCheckBox7";
			this.ixsafenCheckBox7.Properties.Caption = "Запретить добавлять объекты вручную";
			this.ixsafenCheckBox7.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox7.TabIndex = 0;
			this.ixsafenCheckBox7.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox7_CheckedChanged);
			// 
			// ixsafenCheckBox6
			// 
			this.ixsafenCheckBox6.Location = new System.Drawing.Point(248, 74);
			this.ixsafenCheckBox6.Name = "ixsafenCheckBox6";
			this.ixsafenCheckBox6.Properties.Caption = "Запретить заменять объект";
			this.ixsafenCheckBox6.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox6.TabIndex = 0;
			this.ixsafenCheckBox6.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox6_CheckedChanged);
			// 
			// ixsafenCheckBox5
			// 
			this.ixsafenCheckBox5.Location = new System.Drawing.Point(248, 49);
			this.ixsafenCheckBox5.Name = "ixsafenCheckBox5";
			this.ixsafenCheckBox5.Properties.Caption = "Запретить устанавливать родителя";
			this.ixsafenCheckBox5.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox5.TabIndex = 0;
			this.ixsafenCheckBox5.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox5_CheckedChanged);
			// 
			// ixsafenCheckBox8
			// 
			this.ixsafenCheckBox8.Location = new System.Drawing.Point(493, 23);
			this.ixsafenCheckBox8.Name = "ixsafenCheckBox8";
			this.ixsafenCheckBox8.Properties.Caption = "Показывать дочерние разделы";
			this.ixsafenCheckBox8.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox8.TabIndex = 0;
			this.ixsafenCheckBox8.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox8_CheckedChanged);
			// 
			// ixsafenCheckBox4
			// 
			this.ixsafenCheckBox4.Location = new System.Drawing.Point(249, 24);
			this.ixsafenCheckBox4.Name = "ixsafenCheckBox4";
			this.ixsafenCheckBox4.Properties.Caption = "Автоматически брать на изменение";
			this.ixsafenCheckBox4.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox4.TabIndex = 0;
			this.ixsafenCheckBox4.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox4_CheckedChanged);
			// 
			// ixsafenCheckBox3
			// 
			this.ixsafenCheckBox3.Location = new System.Drawing.Point(5, 74);
			this.ixsafenCheckBox3.Name = "ixsafenCheckBox3";
			this.ixsafenCheckBox3.Properties.Caption = "Один клон";
			this.ixsafenCheckBox3.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox3.TabIndex = 0;
			this.ixsafenCheckBox3.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox3_CheckedChanged);
			// 
			// ixsafenCheckBox2
			// 
			this.ixsafenCheckBox2.Location = new System.Drawing.Point(5, 49);
			this.ixsafenCheckBox2.Name = "ixsafenCheckBox2";
			this.ixsafenCheckBox2.Properties.Caption = "Выбор дочерних объектов";
			this.ixsafenCheckBox2.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox2.TabIndex = 0;
			this.ixsafenCheckBox2.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox2_CheckedChanged);
			// 
			// ixsafenCheckBox1
			// 
			this.ixsafenCheckBox1.Location = new System.Drawing.Point(5, 24);
			this.ixsafenCheckBox1.Name = "ixsafenCheckBox1";
			this.ixsafenCheckBox1.Properties.Caption = "Документ";
			this.ixsafenCheckBox1.Size = new System.Drawing.Size(238, 19);
			this.ixsafenCheckBox1.TabIndex = 0;
			this.ixsafenCheckBox1.CheckedChanged += new System.EventHandler(this.ixsafenCheckBox1_CheckedChanged);
			// 
			// propertyTextBoxCaption
			// 
			this.propertyTextBoxCaption.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxCaption.Location = new System.Drawing.Point(312, 3);
			this.propertyTextBoxCaption.Name = "propertyTextBoxCaption";
			this.propertyTextBoxCaption.PropName = "Caption";
			this.propertyTextBoxCaption.Size = new System.Drawing.Size(297, 20);
			this.propertyTextBoxCaption.TabIndex = 1;
			this.propertyTextBoxCaption.Changed += new System.EventHandler(this.propertyTextBoxCaption_Changed);
			// 
			// propertyTextBoxChapterType
			// 
			this.propertyTextBoxChapterType.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxChapterType.Location = new System.Drawing.Point(312, 29);
			this.propertyTextBoxChapterType.Name = "propertyTextBoxChapterType";
			this.propertyTextBoxChapterType.PropName = "ChapterType";
			this.propertyTextBoxChapterType.Size = new System.Drawing.Size(297, 20);
			this.propertyTextBoxChapterType.TabIndex = 1;
			// 
			// propertyTextBoxChapterEditMode
			// 
			this.propertyTextBoxChapterEditMode.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxChapterEditMode.Location = new System.Drawing.Point(370, 55);
			this.propertyTextBoxChapterEditMode.Name = "propertyTextBoxChapterEditMode";
			this.propertyTextBoxChapterEditMode.PropName = "ChapterEditMode";
			this.propertyTextBoxChapterEditMode.Size = new System.Drawing.Size(358, 20);
			this.propertyTextBoxChapterEditMode.TabIndex = 1;
			this.propertyTextBoxChapterEditMode.Changed += new System.EventHandler(this.propertyTextBoxChapterEditMode_Changed);
			// 
			// propertyTextBoxType
			// 
			this.propertyTextBoxType.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Top;
			this.propertyTextBoxType.Location = new System.Drawing.Point(3, 3);
			this.propertyTextBoxType.Name = "propertyTextBoxType";
			this.propertyTextBoxType.PropName = "Type";
			this.propertyTextBoxType.Size = new System.Drawing.Size(303, 20);
			this.propertyTextBoxType.TabIndex = 1;
			this.propertyTextBoxType.Changed += new System.EventHandler(this.propertyTextBoxType_Changed);
			// 
			// ixsafenTabPage3
			// 
			this.ixsafenTabPage3.Controls.Add(this.ixsafenPanel3);
			this.ixsafenTabPage3.Name = "ixsafenTabPage3";
			this.ixsafenTabPage3.Size = new System.Drawing.Size(911, 605);
			this.ixsafenTabPage3.Text = "Разделы";
			this.ixsafenTabPage3.ToolTipTitle = "";
			this.ixsafenTabPage3.UniqueName = null;
			// 
			// ixsafenPanel3
			// 
			this.ixsafenPanel3.Controls.Add(this.ixsafenGroupControl7);
			this.ixsafenPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel3.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel3.Name = "ixsafenPanel3";
			this.ixsafenPanel3.Size = new System.Drawing.Size(911, 605);
			this.ixsafenPanel3.TabIndex = 0;
			// 
			// ixsafenGroupControl7
			// 
			this.ixsafenGroupControl7.Controls.Add(this.panel1);
			this.ixsafenGroupControl7.Controls.Add(this.linkListControl1);
			this.ixsafenGroupControl7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenGroupControl7.Location = new System.Drawing.Point(0, 0);
			this.ixsafenGroupControl7.Name = "ixsafenGroupControl7";
			this.ixsafenGroupControl7.Size = new System.Drawing.Size(911, 605);
			this.ixsafenGroupControl7.TabIndex = 9;
			this.ixsafenGroupControl7.Text = "Связи";
			// 
			// panel1
			// 
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(205, 20);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(704, 583);
			this.panel1.TabIndex = 1;
			// 
			// linkListControl1
			// 
			this.linkListControl1.Dock = System.Windows.Forms.DockStyle.Left;
			this.linkListControl1.Links = null;
			this.linkListControl1.Location = new System.Drawing.Point(2, 20);
			this.linkListControl1.Name = "linkListControl1";
			this.linkListControl1.Size = new System.Drawing.Size(203, 583);
			this.linkListControl1.TabIndex = 0;
			this.linkListControl1.SelectionChanged += new System.EventHandler(this.linkListControl1_SelectionChanged);
			// 
			// ixsafenTabPage4
			// 
			this.ixsafenTabPage4.Controls.Add(this.ixsafenPanel4);
			this.ixsafenTabPage4.Name = "ixsafenTabPage4";
			this.ixsafenTabPage4.Size = new System.Drawing.Size(911, 605);
			this.ixsafenTabPage4.Text = "Формы\\События";
			this.ixsafenTabPage4.ToolTipTitle = "";
			this.ixsafenTabPage4.UniqueName = null;
			// 
			// ixsafenPanel4
			// 
			this.ixsafenPanel4.Controls.Add(this.chaptersListControl2);
			this.ixsafenPanel4.Controls.Add(this.reportList);
			this.ixsafenPanel4.Controls.Add(this.formList1);
			this.ixsafenPanel4.Controls.Add(this.formulaControlCommitScript);
			this.ixsafenPanel4.Controls.Add(this.formulaControlAfterSave);
			this.ixsafenPanel4.Controls.Add(this.formulaControlBeforeSave);
			this.ixsafenPanel4.Controls.Add(this.formulaControlAfterDelete);
			this.ixsafenPanel4.Controls.Add(this.formulaControlBeforeDelete);
			this.ixsafenPanel4.Controls.Add(this.formulaControlAfterCreate);
			this.ixsafenPanel4.Controls.Add(this.formulaControlBeforeCreate);
			this.ixsafenPanel4.Controls.Add(this.formulaControlAfterCheckIn);
			this.ixsafenPanel4.Controls.Add(this.formulaControlBeforeCheckIn);
			this.ixsafenPanel4.Controls.Add(this.formulaControlAfterCalculate);
			this.ixsafenPanel4.Controls.Add(this.formulaControlBeforeCalculate);
			this.ixsafenPanel4.Controls.Add(this.formulaControlScriptScriptName);
			this.ixsafenPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel4.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel4.Name = "ixsafenPanel4";
			this.ixsafenPanel4.Size = new System.Drawing.Size(911, 605);
			this.ixsafenPanel4.TabIndex = 0;
			// 
			// chaptersListControl2
			// 
			this.chaptersListControl2.Chapters = null;
			this.chaptersListControl2.Location = new System.Drawing.Point(393, 151);
			this.chaptersListControl2.Name = "chaptersListControl2";
			this.chaptersListControl2.PropName = "DocumentName";
			this.chaptersListControl2.Size = new System.Drawing.Size(376, 92);
			this.chaptersListControl2.TabIndex = 15;
			// 
			// reportList
			// 
			this.reportList.FormName = null;
			this.reportList.Location = new System.Drawing.Point(393, 3);
			this.reportList.Name = "reportList";
			this.reportList.PropName = "ReportName";
			this.reportList.Size = new System.Drawing.Size(376, 142);
			this.reportList.TabIndex = 14;
			// 
			// formList1
			// 
			this.formList1.FormName = null;
			this.formList1.Location = new System.Drawing.Point(12, 3);
			this.formList1.Name = "formList1";
			this.formList1.PropName = "FormName";
			this.formList1.Size = new System.Drawing.Size(375, 142);
			this.formList1.TabIndex = 13;
			// 
			// formulaControlCommitScript
			// 
			this.formulaControlCommitScript.Hidded = false;
			this.formulaControlCommitScript.Location = new System.Drawing.Point(12, 466);
			this.formulaControlCommitScript.Name = "formulaControlCommitScript";
			this.formulaControlCommitScript.PropName = "CommitScript";
			this.formulaControlCommitScript.Size = new System.Drawing.Size(375, 22);
			this.formulaControlCommitScript.TabIndex = 12;
			// 
			// formulaControlAfterSave
			// 
			this.formulaControlAfterSave.Hidded = false;
			this.formulaControlAfterSave.Location = new System.Drawing.Point(12, 441);
			this.formulaControlAfterSave.Name = "formulaControlAfterSave";
			this.formulaControlAfterSave.PropName = "AfterSave";
			this.formulaControlAfterSave.Size = new System.Drawing.Size(375, 22);
			this.formulaControlAfterSave.TabIndex = 11;
			// 
			// formulaControlBeforeSave
			// 
			this.formulaControlBeforeSave.Hidded = false;
			this.formulaControlBeforeSave.Location = new System.Drawing.Point(12, 413);
			this.formulaControlBeforeSave.Name = "formulaControlBeforeSave";
			this.formulaControlBeforeSave.PropName = "BeforeSave";
			this.formulaControlBeforeSave.Size = new System.Drawing.Size(375, 22);
			this.formulaControlBeforeSave.TabIndex = 10;
			// 
			// formulaControlAfterDelete
			// 
			this.formulaControlAfterDelete.Hidded = false;
			this.formulaControlAfterDelete.Location = new System.Drawing.Point(12, 383);
			this.formulaControlAfterDelete.Name = "formulaControlAfterDelete";
			this.formulaControlAfterDelete.PropName = "AfterDelete";
			this.formulaControlAfterDelete.Size = new System.Drawing.Size(375, 22);
			this.formulaControlAfterDelete.TabIndex = 9;
			// 
			// formulaControlBeforeDelete
			// 
			this.formulaControlBeforeDelete.Hidded = false;
			this.formulaControlBeforeDelete.Location = new System.Drawing.Point(12, 355);
			this.formulaControlBeforeDelete.Name = "formulaControlBeforeDelete";
			this.formulaControlBeforeDelete.PropName = "BeforeDelete";
			this.formulaControlBeforeDelete.Size = new System.Drawing.Size(375, 22);
			this.formulaControlBeforeDelete.TabIndex = 8;
			// 
			// formulaControlAfterCreate
			// 
			this.formulaControlAfterCreate.Hidded = false;
			this.formulaControlAfterCreate.Location = new System.Drawing.Point(12, 327);
			this.formulaControlAfterCreate.Name = "formulaControlAfterCreate";
			this.formulaControlAfterCreate.PropName = "AfterCreate";
			this.formulaControlAfterCreate.Size = new System.Drawing.Size(375, 22);
			this.formulaControlAfterCreate.TabIndex = 7;
			// 
			// formulaControlBeforeCreate
			// 
			this.formulaControlBeforeCreate.Hidded = false;
			this.formulaControlBeforeCreate.Location = new System.Drawing.Point(12, 299);
			this.formulaControlBeforeCreate.Name = "formulaControlBeforeCreate";
			this.formulaControlBeforeCreate.PropName = "BeforeCreate";
			this.formulaControlBeforeCreate.Size = new System.Drawing.Size(375, 22);
			this.formulaControlBeforeCreate.TabIndex = 6;
			// 
			// formulaControlAfterCheckIn
			// 
			this.formulaControlAfterCheckIn.Hidded = false;
			this.formulaControlAfterCheckIn.Location = new System.Drawing.Point(12, 273);
			this.formulaControlAfterCheckIn.Name = "formulaControlAfterCheckIn";
			this.formulaControlAfterCheckIn.PropName = "AfterCheckIn";
			this.formulaControlAfterCheckIn.Size = new System.Drawing.Size(375, 22);
			this.formulaControlAfterCheckIn.TabIndex = 5;
			// 
			// formulaControlBeforeCheckIn
			// 
			this.formulaControlBeforeCheckIn.Hidded = false;
			this.formulaControlBeforeCheckIn.Location = new System.Drawing.Point(12, 245);
			this.formulaControlBeforeCheckIn.Name = "formulaControlBeforeCheckIn";
			this.formulaControlBeforeCheckIn.PropName = "BeforeCheckIn";
			this.formulaControlBeforeCheckIn.Size = new System.Drawing.Size(375, 22);
			this.formulaControlBeforeCheckIn.TabIndex = 4;
			// 
			// formulaControlAfterCalculate
			// 
			this.formulaControlAfterCalculate.Hidded = false;
			this.formulaControlAfterCalculate.Location = new System.Drawing.Point(12, 220);
			this.formulaControlAfterCalculate.Name = "formulaControlAfterCalculate";
			this.formulaControlAfterCalculate.PropName = "AfterCalculate";
			this.formulaControlAfterCalculate.Size = new System.Drawing.Size(375, 22);
			this.formulaControlAfterCalculate.TabIndex = 3;
			// 
			// formulaControlBeforeCalculate
			// 
			this.formulaControlBeforeCalculate.Hidded = false;
			this.formulaControlBeforeCalculate.Location = new System.Drawing.Point(12, 192);
			this.formulaControlBeforeCalculate.Name = "formulaControlBeforeCalculate";
			this.formulaControlBeforeCalculate.PropName = "BeforeCalculate";
			this.formulaControlBeforeCalculate.Size = new System.Drawing.Size(375, 22);
			this.formulaControlBeforeCalculate.TabIndex = 2;
			// 
			// formulaControlScriptScriptName
			// 
			this.formulaControlScriptScriptName.Hidded = false;
			this.formulaControlScriptScriptName.Location = new System.Drawing.Point(12, 151);
			this.formulaControlScriptScriptName.MultiName = false;
			this.formulaControlScriptScriptName.Name = "formulaControlScriptScriptName";
			this.formulaControlScriptScriptName.PropName = "ScriptName";
			this.formulaControlScriptScriptName.Size = new System.Drawing.Size(375, 22);
			this.formulaControlScriptScriptName.TabIndex = 1;
			// 
			// ixsafenTabPage5
			// 
			this.ixsafenTabPage5.Name = "ixsafenTabPage5";
			this.ixsafenTabPage5.Size = new System.Drawing.Size(911, 605);
			this.ixsafenTabPage5.Text = "Свойства";
			this.ixsafenTabPage5.ToolTipTitle = "";
			this.ixsafenTabPage5.UniqueName = null;
			// 
			// chapterElementBindingSource
			// 
			this.chapterElementBindingSource.DataSource = typeof(Calculation.Database.ChapterElement);
			//
			// toolTipController1
			//
			this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
			// 
			// ChapterPropertiesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ixsafenNavigator1);
			this.Name = "ChapterPropertiesControl";
			this.Size = new System.Drawing.Size(917, 633);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
			this.ixsafenNavigator1.ResumeLayout(false);
			this.ixsafenTabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
			this.ixsafenPanel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl6)).EndInit();
			this.ixsafenGroupControl6.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl5)).EndInit();
			this.ixsafenGroupControl5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl4)).EndInit();
			this.ixsafenGroupControl4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl3)).EndInit();
			this.ixsafenGroupControl3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxUseEditor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxChildRowsMode.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxSelectDate.Properties)).EndInit();
			this.ixsafenTabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
			this.ixsafenPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl8)).EndInit();
			this.ixsafenGroupControl8.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pcbDocApplyCommited.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pcbDocCanEditCommited.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl2)).EndInit();
			this.ixsafenGroupControl2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanSetPermissions.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanSetParentObject.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanLock.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCreateByDocuments.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckInChildRows.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckInLinks.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckInProperties.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxSaveFlags.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCustomTable.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckExistance.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCache.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).EndInit();
			this.ixsafenGroupControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCreateClone.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox7.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox6.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox5.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox8.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox4.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox3.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox2.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenCheckBox1.Properties)).EndInit();
			this.ixsafenTabPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel3)).EndInit();
			this.ixsafenPanel3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl7)).EndInit();
			this.ixsafenGroupControl7.ResumeLayout(false);
			this.ixsafenTabPage4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel4)).EndInit();
			this.ixsafenPanel4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chapterElementBindingSource)).EndInit();
			this.ResumeLayout(false);

        }
		#endregion
	}
}
