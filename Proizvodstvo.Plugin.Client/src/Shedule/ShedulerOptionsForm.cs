/*
 * Ordering rules for the scheduler, plus an empty placeholder form. ShedullerRabMestoOpersComparer
 * ranks two candidate operations for one work place through Compare1. It applies a chain of
 * tie-breakers: schedule row order, product-party priority, operation priority, readiness time,
 * material and changeover grouping relative to a reference operation, and finally step order or
 * processing length. ShedullerPartiaComparer ranks product parties within a composition by a
 * shorter chain of the same kind. Both comparers read the ShedulerData and ShedulerOptions given
 * to their constructors and keep no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using GanttChart;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    /// <summary>
    /// Compares operations competing for the work place in mesto; the options in SO decide which
    /// tie-breakers are active.
    /// </summary>
    public class ShedullerRabMestoOpersComparer
    {
        protected Proizvodstvo.Plugin.Client.ShedulerData SD;
        protected ShedulerOptions SO;
        /// <summary>
        /// Read whenever grouping by material or minimal changeover is on, and in the final
        /// step/length tie-breaker, so it must be non-null for any full tie.
        /// </summary>
        protected PRabMesto mesto = null;
        /// <summary>
        /// Сравниватель операций всех рабочих мест
        /// </summary>
        /// <param name="sd"></param>
        /// <param name="so"></param>
        public ShedullerRabMestoOpersComparer(Proizvodstvo.Plugin.Client.ShedulerData sd, ShedulerOptions so, PRabMesto mesto)
        {
            SD = sd;
            SO = so;
            this.mesto = mesto;
        }

        /// <summary>
        /// Сравниватетель для массива операций для рабочего места
        /// </summary>
        List<POper> opers;


        public List<POper> Opers
        {
            get { return opers; }
            set
            {
                opers = value;
            }
        }

        /// <summary>
        /// Operation-level priority; callers compare these ascending, so the smaller value ranks
        /// first.
        /// </summary>
        public int GetPrioretet(POper oper)
        {
            return oper.FullPrioretet;
        }
        private int CompareCompleted(POper x, POper y)
        {
            return 0;
        }

        /// <summary>
        /// Party-level priority is computed by ProizvodstvoHandler from the party together with the
        /// shared data and options.
        /// </summary>
        public int GetPrioretet(PIzdPartia partia)
        {
            return ProizvodstvoHandler.Instance.GetFullPrioritet(partia, SD, SO);
        }

        /// <summary>
        /// Breaks ties between the parties of two operations by the length mode in SO.Prioretet.
        /// With MaxSum, a party total of 120 against 80 gives CompareTo 1, negated to -1, so x
        /// ranks first. MaxOper is likewise longest first, MinOper is shortest first, and any other
        /// mode yields 0.
        /// </summary>
        public int CompareIzdPrioretet(POper x, POper y)
        {
            PIzdPartia px = x.Partia;
            PIzdPartia py = y.Partia;

            int result = 0;
            if (SO.Prioretet == IzdPrioretetEnum.MaxSum)
            {
                result = -px.PSumOperLength.CompareTo(py.PSumOperLength);
            }
            if (SO.Prioretet == IzdPrioretetEnum.MaxOper)
            {
                result = -px.OperLength.CompareTo(py.OperLength);
            }
            if (SO.Prioretet == IzdPrioretetEnum.MinOper)
            {
                result = px.OperLength.CompareTo(py.OperLength);
            }
            return result;
        }


        //Сравнение
        public virtual int Compare1(POper last, POper x, POper min)
        {
            // x is compared against min, the current best candidate; last serves only as the
            // reference operation for the material and changeover grouping below.
            POper y = min;
            int result = 0;
            // In StepByStep product mode, the order of the rows in the loaded schedule dominates
            // every later rule; with no schedule or another mode this step leaves 0.
            if (SD.PSchedule != null && SO.Prioretet == IzdPrioretetEnum.StepByStep)
            {
                result = SD.PSchedule.GetIndex(x.Row).CompareTo(SD.PSchedule.GetIndex(y.Row));
            }
            if (result == 0)
            {
                //прошедшие операции идут первыми вне зависимости от приоритетов
                result = CompareCompleted(x, y);

                //перед первой операцией внутри изделия сначала отсортируем по порядку загрузки изделий в расписание
                if (x.IsFirstOper || y.IsFirstOper)
                {
                    PIzdPartia px = x.Partia;
                    PIzdPartia py = y.Partia;
                    // Different products are ordered by party priority, then by operation priority
                    // when enabled, then by the earlier EndBeforeOper.
                    if (x.PIzdelie != y.PIzdelie)
                    {
                        result = GetPrioretet(px).CompareTo(GetPrioretet(py));
                        if (result == 0)
                        {
                            if (SO.UseOperPrioretet)
                            {
                                int xp = GetPrioretet(x);
                                int yp = GetPrioretet(y);
                                result = xp.CompareTo(yp);
                            }
                            if (result == 0)
                            {
                                result = x.EndBeforeOper.CompareTo(y.EndBeforeOper);
                            
                                {
                                    if (result == 0)
                                    {
                                        // On a non-common work place with material grouping, the
                                        // method returns here and skips all later rules. Two
                                        // operations sharing a main material are ordered by party
                                        // length. Otherwise the one sharing last's material goes
                                        // first, and failing that the party-length rule decides.
                                        // Operations flagged IsStoron never count as a material
                                        // match.
                                        if (SO.GroupMaterials && !mesto.IsCommon)
                                        {
                                            if (!x.IsStoron && !y.IsStoron && (ObjectBase)x.PIzdelie.MainMaterial == (ObjectBase)y.PIzdelie.MainMaterial)
                                            { 
                                                return CompareIzdPrioretet(x, y);
                                            }
                                            if (last != null)
                                            {
                                                if (!x.IsStoron && !last.IsStoron && (ObjectBase)x.PIzdelie.MainMaterial == (ObjectBase)last.PIzdelie.MainMaterial)
                                                { 
                                                    return -1;
                                                }
                                                if (!y.IsStoron && !last.IsStoron && (ObjectBase)y.PIzdelie.MainMaterial == (ObjectBase)last.PIzdelie.MainMaterial)
                                                { 
                                                    return 1;
                                                }
                                            }
                                            { 
                                                return CompareIzdPrioretet(x, y);
                                            }
                                        }
                                        else
                                        {
                                            // Without material grouping, party length decides,
                                            // then the product row Id. Two different products
                                            // therefore tie only if their Ids are equal.
                                            if (result == 0)
                                            {
                                                result = CompareIzdPrioretet(x, y);
                                                if (result == 0) result = x.PIzdelie.Row.Id.CompareTo(y.PIzdelie.Row.Id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Operations of the same product follow the launch order of their parties
                        // within the composition.
                        result = px.ItemIndex.CompareTo(py.ItemIndex);// - отсортируем по порядковому номеру запуска в составе
                        
                    }
                }

                // This point is reached when neither operation opens a product or the earlier
                // rules tied; operation priority comes next.
                if (result == 0)
                {
                    {
                        int xp = GetPrioretet(x);
                        int yp = GetPrioretet(y);
                        result = xp.CompareTo(yp);
                        if (result == 0)
                        {
                            // Minimal changeover, on non-common places only. Two operations of the
                            // same parent product with equal PTPz and PTSh on this place count as
                            // equal. Otherwise the one matching last's parent product and both
                            // times is pulled ahead with -1 or +1.
                            if (SO.MinPerenalad && !mesto.IsCommon)
                            {
                                if (!x.IsStoron && !y.IsStoron && x.PIzdelie.ParentIzdelieGuid == y.PIzdelie.ParentIzdelieGuid)
                                {
                                    if (x.PTPz(mesto) == y.PTPz(mesto) && x.PTSh(mesto) == y.PTSh(mesto))
                                    {
                                        return 0;
                                    }
                                }
                                if (last != null)
                                {
                                    if (!x.IsStoron && !last.IsStoron && x.PIzdelie.ParentIzdelieGuid == last.PIzdelie.ParentIzdelieGuid)
                                    {
                                        if (x.PTPz(mesto) == last.PTPz(mesto) && x.PTSh(mesto) == last.PTSh(mesto))
                                        {
                                            return -1;
                                        }
                                    }
                                    if (!y.IsStoron && !last.IsStoron && y.PIzdelie.ParentIzdelieGuid == last.PIzdelie.ParentIzdelieGuid)
                                    {
                                        if (y.PTPz(mesto) == last.PTPz(mesto) && y.PTSh(mesto) == last.PTSh(mesto))
                                        {
                                            return 1;
                                        }
                                    }
                                }
                            }
                            // The earlier EndBeforeOper wins outright; only equal values continue
                            // to grouping.
                            result = x.EndBeforeOper.CompareTo(y.EndBeforeOper);
                            if (result != 0) return result;
                            // Unlike the first-operation branch, when last is null and the
                            // materials differ this falls through to the step/length rule instead
                            // of the party-length rule.
                            if (SO.GroupMaterials && !mesto.IsCommon)
                            {
                                if (!x.IsStoron && !y.IsStoron && (ObjectBase)x.PIzdelie.MainMaterial == (ObjectBase)y.PIzdelie.MainMaterial)
                                {
                                    return CompareIzdPrioretet(x,y);
                                }
                                if (last != null)
                                {
                                    if (!x.IsStoron && !last.IsStoron && (ObjectBase)x.PIzdelie.MainMaterial == (ObjectBase)last.PIzdelie.MainMaterial)
                                    {
                                        return -1;
                                    }
                                    if (!y.IsStoron && !last.IsStoron && (ObjectBase)y.PIzdelie.MainMaterial == (ObjectBase)last.PIzdelie.MainMaterial)
                                    {
                                        return 1;
                                    }
                                    return CompareIzdPrioretet(x, y);
                                }
                            }
                            //ООП
                            if (SO.PrioretetOper == OperPrioretetEnum.StepByStep)
                            {
                                result = x.Step1RabMesta[mesto].Start.CompareTo(y.Step1RabMesta[mesto].Start);
                                if (result == 0)
                                {
                                    result = x.Step1RabMesta[mesto].Index.CompareTo(y.Step1RabMesta[mesto].Index);
                                }
                            }
                            else
                            {
                                // Total time on this place is PTPz + PTSh × Kolvo, with the larger
                                // total first. For x: 10 + 2×5 = 20 and y: 30, CompareTo gives -1,
                                // negated to 1, so y ranks first. MinOper flips the sign back to
                                // -1, so x ranks first.
                                result = -(x.PTPz(mesto) + x.PTSh(mesto) * x.Kolvo).CompareTo(y.PTPz(mesto) + y.PTSh(mesto) * y.Kolvo);
                                if (SO.PrioretetOper == OperPrioretetEnum.MinOper)
                                {
                                    result = -result;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }

    //Сравниватель изделий в составе
    class ShedullerPartiaComparer : ISorter<PIzdPartia>
    {
        /// <summary>
        /// Shared scheduler data; its PSchedule supplies row order in StepByStep mode.
        /// </summary>
        private Proizvodstvo.Plugin.Client.ShedulerData SD;
        private ShedulerOptions SO;
        bool checkOperTimes;

        /// <summary>
        /// Same party priority source as the operation comparer, so both orderings agree on it.
        /// </summary>
        public int GetPrioretet(PIzdPartia partia)
        {
            return ProizvodstvoHandler.Instance.GetFullPrioritet(partia, SD, SO);
        }

        //Сравниватель изделий в составе
        public ShedullerPartiaComparer(Proizvodstvo.Plugin.Client.ShedulerData sd, ShedulerOptions so)
        {
            SD = sd;
            SO = so;
        }


        //Сравнение
        public int Compare(IList list, int posX, int posY, PIzdPartia x, PIzdPartia y)
        {
            int result = 0;
            // StepByStep mode orders by schedule row index first, as in Compare1.
            if (SD.PSchedule != null && SO.Prioretet == IzdPrioretetEnum.StepByStep)
            {
                result = SD.PSchedule.GetIndex(x.Row).CompareTo(SD.PSchedule.GetIndex(y.Row));
            }
            // Parties of different products are ordered by full priority, then their own Prioretet
            // when UseIzdPrioretet is set, then the length mode, then the product row Id.
            if (result == 0 && x.PIzdelie != y.PIzdelie)
            {
                if (result == 0)
                {
                    if (result == 0)
                    {
                        result = GetPrioretet(x).CompareTo(GetPrioretet(y));
                        if (result == 0)
                        {
                            if (result == 0)
                            {
                                if (SO.UseIzdPrioretet)
                                {
                                    result = x.Prioretet.CompareTo(y.Prioretet);
                                }
                                if (result == 0)
                                {
                                    if (SO.Prioretet == IzdPrioretetEnum.MaxSum)
                                    {
                                        result = -x.PSumOperLength.CompareTo(y.PSumOperLength);
                                    }
                                    if (SO.Prioretet == IzdPrioretetEnum.MaxOper)
                                    {
                                        result = -x.OperLength.CompareTo(y.OperLength);
                                    }
                                    if (SO.Prioretet == IzdPrioretetEnum.MinOper)
                                    {
                                        result = x.OperLength.CompareTo(y.OperLength);
                                    }
                                    if (result == 0) result = x.PIzdelie.Row.Id.CompareTo(y.PIzdelie.Row.Id);
                                }
                            }
                        }
                    }
                }
            }
            else if (result == 0)
            {
                // Reached only on a tie for parties of the same product, which are then ordered by
                // their launch index within the composition.
                result = x.ItemIndex.CompareTo(y.ItemIndex);// - отсортируем по порядковому номеру запуска в составе
            }
            return result;
        }
    }

    /// <summary>
    /// An empty placeholder form with the same minimal setup and disposal as ShedulerInfoForm.
    /// </summary>
    public class SelectIzdelieForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public SelectIzdelieForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "SelectIzdelieForm";
        }
    }
}
