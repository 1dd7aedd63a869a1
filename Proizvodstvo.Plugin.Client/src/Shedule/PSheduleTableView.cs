/*
 * Builds the control's view and registers its commands on the host graphic form. The constructor
 * creates three parent commands: "Сменные задания" and "Заменить материал" and "Заменить раб.
 * место", plus a "Выделение" group. Plan actions and selection filters are attached as children
 * through their parent's GetContextMenuButton(). The other commands get a null parent. Form is
 * assigned before any AddCommand1 call, because each command is registered through it. Each parent
 * is created before its children so that its menu button exists to receive them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Service;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Interfaces;
using Proizvodstvo.Plugin.Client;
using DevExpress.XtraBars;
using Proizvodstvo.Plugin.Server;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
        ShedullerGraphicForm form;
        DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo downHitInfo = null;
        bool autoSave = true;
        /// <summary>
        /// Declared dynamic, so member access on it is resolved at run time and not checked at
        /// compile time.
        /// </summary>
        internal dynamic tableView = null;
        internal FormObjectGrid grid = null;
        
        /// <summary>
        /// Maps a Guid key to a database Row; each key can hold only one row at a time.
        /// </summary>
        Dictionary<Guid, Calculation.Database.Row> emptyItems = new Dictionary<Guid, Row>();
        private System.ComponentModel.IContainer components = null;

        public PSheduleTableView(ShedullerGraphicForm form)
        {
            InitializeComponent();
            Form = form;
            SetTableView();
            // Resource-name prefix; file names such as "addd.png" are appended to it to load
            // embedded images relative to GetType().
            String sPath = "Proizvodstvo.Plugin.Client.Resources.PShedulleTableView.";// вспомогательный путь для изображений
            Image image_replacerabmesto = Service.ImageHelper.LoadImage(GetType(), sPath + "addd.png");
            // Parent command for plan actions, using the DocDayPlane chapter's image cast to
            // Image; if that image is not an Image, the cast yields null.
            Command planesCMD = Form.AddCommand1("PTableView.Planes", "Сменные задания", Calculation.Database.Part.GetChapter("DocDayPlane").Image as Image, true, false, null, true, null, false, null, this);
            Command justreadCMD = Form.AddCommand1("PTableView.CreateDocDayPlanes", "Добавить в сменное задание", Service.ImageHelper.LoadImage(GetType(), sPath + "addd.png"), false, null, true, planesCMD.GetContextMenuButton(), false, null, this);
            // BeginGroup is set while justreadCMD still refers to the CreateDocDayPlanes command,
            // so only that first child starts a new group. The variable is reassigned below, so it
            // ends up holding only the last command.
            justreadCMD.BeginGroup = true;
            justreadCMD = Form.AddCommand1("PTableView.RemoveFromPlane", "Исключить из сменного задания", Service.ImageHelper.LoadImage(GetType(), sPath + "delete2.png"), false, null, true, planesCMD.GetContextMenuButton(), false, null, this);
            justreadCMD = Form.AddCommand1("PTableView.OpenPlane", "Открыть сменное задание", Service.ImageHelper.LoadImage(GetType(), sPath + "View.png"), false, null, true, planesCMD.GetContextMenuButton(), false, null, this);
            justreadCMD = Form.AddCommand1("PTableView.ZakazCompliting", "Готовность заказов", null, false, null, true, planesCMD.GetContextMenuButton(), false, null, this);
            justreadCMD = Form.AddCommand1("PTableView.PShedulleRabMestaReport", "Отчет по позициям", null, false, null, true, planesCMD.GetContextMenuButton(), false, null, this);

            // Parent for the selection filters; the three "Check" commands that follow attach to
            // its context-menu button.
            Command checkControlCMD = Form.AddCommand1("PTableView.Checking", "Выделение", Service.ImageHelper.LoadImage(GetType(), sPath + "check2.png"), false, null, true, null, false, null, this);
            justreadCMD = Form.AddCommand1("PTableView.Check.Today", "Можно сделать сегодня", null, false, null, true, checkControlCMD.GetContextMenuButton(), false, null, this);
            justreadCMD = Form.AddCommand1("PTableView.Check.CreatedToday", "Сделанные сегодня", null, false, null, true, checkControlCMD.GetContextMenuButton(), false, null, this);
            justreadCMD = Form.AddCommand1("PTableView.Check.NotFinished", "Не выполненные в составе планов", null, false, null, true, checkControlCMD.GetContextMenuButton(), false, null, this);
            // Passing null as the parent button puts this command at the top level rather than in
            // a group menu.
            justreadCMD = Form.AddCommand1("PTableView.SplitTime", "Распределить время выполнения", null, false, null, true, null, false, null, this);

            Command replaceRabMestoCMD = Form.AddCommand1("PTableView.ReplaceMaterial", "Заменить материал", null, true, false, null, true, null, false, null, this);
            Command notHaveMaterialCMD = Form.AddCommand1("PTableView.NotHaveMaterial", "Отсутствует материал", null, false, null, true, null, false, null, this);
            Command haveMaterialCMD = Form.AddCommand1("PTableView.HaveMaterial", "Материал появился", null, false, null, true, null, false, null, this);

            // Reuses replaceRabMestoCMD, so after this line the ReplaceMaterial command is no
            // longer referenced by the variable.
            replaceRabMestoCMD = Form.AddCommand1("PTableView.ReplaceRabMesto", "Заменить раб. место", null, true, false, null, true, null, false, null, this);
            Command replaceRabMestoInOperCMD = Form.AddCommand1("PTableView.ReplaceRabMestoInOper", "Заменить раб. место в ТП", null, false, null, true, null, false, null, this);
        }
    }
}
