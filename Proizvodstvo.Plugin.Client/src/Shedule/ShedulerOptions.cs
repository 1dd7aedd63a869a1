/*
 * Holds the settings for one scheduling run: a date window, forward or backward direction,
 * ordering rules for items, operations and workplaces, material and completion checks, gap and
 * split times, and a table of PrioretetOptions keyed by ProizvodstvoHandler.GetRealPrioretet(0) to
 * GetRealPrioretet(9). The constructor seeds that table and replaces the gap and split defaults
 * with coefficients of Part.ActivePart, so that part must be reachable before an instance is made.
 * GetAsText turns the settings into a readable report. The IRemotable Write and Read pair stream
 * the values in one fixed order, and Read skips trailing values that a lower readVersion does not
 * contain.
 */
using System;
using System.Collections.Generic;
using Service;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public class ShedulerOptions : IRemotable
    {
        private bool recalculateCalculated = true;
        private bool useRabMestaGroups = false;
        private bool checkPrevCompleted = true;
        private bool сheckNotThisShedulleCompleted = true;
        private bool loadMaterials = false;
        private bool checkMaterials = false;
        /// <summary>
        /// Only takes effect together with checkMaterials; see how CheckMaterialsDeficit combines
        /// the two.
        /// </summary>
        private bool checkMaterialsDef = true;
        /// <summary>
        /// The window starts open at both ends, from IxsafenDateTime.MinValue to
        /// IxsafenDateTime.MaxTime, until a setter or Read narrows it.
        /// </summary>
        private DateTime startDate = IxsafenDateTime.MinValue;
        private DateTime endDate = IxsafenDateTime.MaxTime;

        private bool useIzdPrioretet = true;
        private IzdPrioretetEnum prioretet = IzdPrioretetEnum.MaxSum;
        private RabMestoPrioretetEnum rprioretet = RabMestoPrioretetEnum.Max;
        private bool calcNotActiveZakaz = true;

        private bool useOperPrioretet = true;
        private bool groupMaterials = false;
        private bool minPerenalad = false;

        private OperPrioretetEnum prioretetOper = OperPrioretetEnum.StepByStep;
        private bool backward = false;

        /// <summary>
        /// The constructor always overwrites these 120-second gaps and 30 split thresholds with the
        /// active part's coefficients, so these initial values never reach a finished instance.
        /// </summary>
        private TimeSpan timeBetweenOperationsOnRabMesto = new TimeSpan(0, 0, 120);
        private TimeSpan timeBetweenOperations = new TimeSpan(0, 0, 120);
        private double timeToSplitOper = 30;
        private double timeToSplitOperRabMesto = 30;

        /// <summary>
        /// Seeds one PrioretetOptions for each priority from 0 to 9. Each entry is keyed by
        /// GetRealPrioretet of that number, while its Prioretet property keeps the raw number.
        /// Write and Read look the entries up by the same keys, so these entries must stay in
        /// place.
        /// </summary>
        public ShedulerOptions()
        {
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(0)] = new PrioretetOptions() { Prioretet = 0 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(1)] = new PrioretetOptions() { Prioretet = 1 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(2)] = new PrioretetOptions() { Prioretet = 2 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(3)] = new PrioretetOptions() { Prioretet = 3 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(4)] = new PrioretetOptions() { Prioretet = 4 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(5)] = new PrioretetOptions() { Prioretet = 5 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(6)] = new PrioretetOptions() { Prioretet = 6 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(7)] = new PrioretetOptions() { Prioretet = 7 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(8)] = new PrioretetOptions() { Prioretet = 8 };
           this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(9)] = new PrioretetOptions() { Prioretet = 9 };

            // Coefficients are taken as whole seconds, so a value of 90 gives a TimeSpan of 1
            // minute 30 seconds. If Convert.ToInt32 cannot convert a value, it throws here and no
            // instance is created.
            int time = Convert.ToInt32(Calculation.Database.Part.ActivePart.Coefficients["TimeBetweenOperations"]);
            this.TimeBetweenOperations = new TimeSpan(0, 0, time);
            time = Convert.ToInt32(Calculation.Database.Part.ActivePart.Coefficients["TimeBetweenOperationsOnRabMesto"]);
            this.TimeBetweenOperationsOnRabMesto = new TimeSpan(0, 0, time);

            // The split thresholds pass through Convert.ToInt32 before they are stored in a
            // double, so the values set here are always whole numbers.
            double tt = Convert.ToInt32(Calculation.Database.Part.ActivePart.Coefficients["TimeToSplitOper"]);
            this.TimeToSplitOper = tt;
            tt = Convert.ToInt32(Calculation.Database.Part.ActivePart.Coefficients["TimeToSplitOperRabMesto"]);
            this.TimeToSplitOperRabMesto = tt;
        }

        public bool CheckPrevCompleted
        {
            get
            {
                return this.checkPrevCompleted;
            }
            set
            {
                this.checkPrevCompleted = value;
            }
        }

        public bool RecalculateCalculated
        {
            get
            {
                return this.recalculateCalculated;
            }
            set
            {
                this.recalculateCalculated = value;
            }
        }

        public bool UseRabMestaGroups
        {
            get
            {
                return this.useRabMestaGroups;
            }
            set
            {
                this.useRabMestaGroups = value;
            }
        }

        public bool CheckNotThisShedulleCompleted
        {
            get
            {
                return this.сheckNotThisShedulleCompleted;
            }
            set
            {
                this.сheckNotThisShedulleCompleted = value;
            }
        }

        public bool LoadMaterials
        {
            get
            {
                return this.loadMaterials;
            }
            set
            {
                this.loadMaterials = value;
            }
        }

        public bool CheckMaterialsExist
        {
            get
            {
                return this.checkMaterials;
            }
            set
            {
                this.checkMaterials = value;
            }
        }
        /// <summary>
        /// Reads true only when both the stored deficit flag and CheckMaterialsExist are true, but
        /// the setter stores just the deficit flag. For example, setting it to true while
        /// CheckMaterialsExist is false still reads false, and it turns true once
        /// CheckMaterialsExist is switched on.
        /// </summary>
        public bool CheckMaterialsDeficit
        {
            get
            {
                return this.checkMaterialsDef && this.CheckMaterialsExist;
            }
            set
            {
                this.checkMaterialsDef = value;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                this.endDate = value;
            }
        }
        public bool UseIzdPrioretet
        {
            get
            {
                return this.useIzdPrioretet;
            }
            set
            {
                this.useIzdPrioretet = value;
            }
        }

        public IzdPrioretetEnum Prioretet
        {
            get
            {
                return this.prioretet;
            }
            set
            {
                this.prioretet = value;
            }
        }

        public RabMestoPrioretetEnum RabMestoPrioretet
        {
            get
            {
                return this.rprioretet;
            }
            set
            {
                this.rprioretet = value;
            }
        }

        public bool CalcNotActiveZakaz
        {
            get
            {
                return this.calcNotActiveZakaz;
            }
            set
            {
                this.calcNotActiveZakaz = value;
            }
        }

        public bool UseOperPrioretet
        {
            get
            {
                return this.useOperPrioretet;
            }
            set
            {
                this.useOperPrioretet = value;
            }
        }

        public bool GroupMaterials
        {
            get
            {
                return this.groupMaterials;
            }
            set
            {
                this.groupMaterials = value;
            }
        }

        public bool MinPerenalad
        {
            get
            {
                return this.minPerenalad;
            }
            set
            {
                this.minPerenalad = value;
            }
        }
        
        /// <summary>
        /// Builds a multi-line report in Russian with one label and value per line and dashed lines
        /// between the groups. Booleans go through CustomBooleanConverter, and the two dates use
        /// DateTime.ToString, so their format follows the current culture.
        /// </summary>
        public string GetAsText()
        {
            string ret = "";

            ret += "Время начала расчета: " + this.StartDate.ToString() + Environment.NewLine;
            ret += "Время окончания расчета: " + this.EndDate.ToString() + Environment.NewLine;
            if (!this.Backward)
            {
                ret += "Порядок расчета: прямой" + Environment.NewLine;
            }
            else
            {
                ret += "Порядок расчета: обратный" + Environment.NewLine;
            }
            ret += "-----------------------------------------" + Environment.NewLine;
            string orderText = "";
            // Only MaxOper and MinOper get text here. Any other item order, including the MaxSum
            // default, leaves the value after the label empty.
            switch (this.Prioretet)
            {
                case IzdPrioretetEnum.MaxOper: orderText = "Максимальное время выполнения"; break;
                case IzdPrioretetEnum.MinOper: orderText = "Минимальное время выполнения"; break;
            }
            ret += "Порядок выполнения изделий: " + orderText + Environment.NewLine;
            CustomBooleanConverter cbv = new CustomBooleanConverter();
            ret += "Учитывать приоритет изделий: " + cbv.ConvertToString(this.UseIzdPrioretet) + Environment.NewLine;

            orderText = "";
            // Values other than Max, Same and Min leave the workplace order text empty.
            switch (this.RabMestoPrioretet)
            {
                case RabMestoPrioretetEnum.Max: orderText = "Максимальная загрузка"; break;
                case RabMestoPrioretetEnum.Same: orderText = "Равномерная загрузка"; break;
                case RabMestoPrioretetEnum.Min: orderText = "Минимальная загрузка"; break;
            }
            ret += "-----------------------------------------" + Environment.NewLine;
            ret += "Порядок выбора рабочих мест: " + orderText + Environment.NewLine;

            orderText = "";
            switch (this.PrioretetOper)
            {
                case OperPrioretetEnum.MaxOper: orderText = "Максимальное время выполнения"; break;
                case OperPrioretetEnum.MinOper: orderText = "Минимальное время выполнения"; break;
                case OperPrioretetEnum.StepByStep: orderText = "В порядки подачи на рабочее место"; break;
            }
            ret += "-----------------------------------------" + Environment.NewLine;
            ret += "Порядок выполнения операций: " + orderText + Environment.NewLine;
            ret += "Учитывать приоритет операций: " + cbv.ConvertToString(this.UseOperPrioretet) + Environment.NewLine;
            ret += "Минимум переналадок: " + cbv.ConvertToString(this.MinPerenalad) + Environment.NewLine;

            ret += "-----------------------------------------" + Environment.NewLine;
            ret += "Группировать по материалам: " + cbv.ConvertToString(this.GroupMaterials) + Environment.NewLine;
            ret += "Учитывать наличие материалов: " + cbv.ConvertToString(this.CheckMaterialsExist) + Environment.NewLine;
            ret += "Рассчитывать дефицит материалов: " + cbv.ConvertToString(this.CheckMaterialsDeficit) + Environment.NewLine;
            ret += "Учитывать окончена ли операция на предыдущем участке: " + cbv.ConvertToString(this.CheckNotThisShedulleCompleted) + Environment.NewLine;
            ret += "Учитывать окончена ли операция на текущем участке: " + cbv.ConvertToString(this.CheckPrevCompleted) + Environment.NewLine;
            ret += "Учитывать группы рабочих мест: " + cbv.ConvertToString(this.UseRabMestaGroups) + Environment.NewLine;
            ret += "Пересчитывать выданное: " + cbv.ConvertToString(this.RecalculateCalculated) + Environment.NewLine;
            ret += "Расчитывать неактивные заказы: " + cbv.ConvertToString(this.CalcNotActiveZakaz) + Environment.NewLine;
          return ret;
        }

        public OperPrioretetEnum PrioretetOper
        {
            get
            {
                return this.prioretetOper;
            }
            set
            {
                this.prioretetOper = value;
            }
        }

        public bool Backward
        {
            get
            {
                return backward;
            }
            set
            {
                backward = value;
            }
        }
        public TimeSpan TimeBetweenOperationsOnRabMesto
        {
            get { return this.timeBetweenOperationsOnRabMesto; }
            set { this.timeBetweenOperationsOnRabMesto = value; }
        }

        public TimeSpan TimeBetweenOperations
        {
            get { return this.timeBetweenOperations; }
            set { this.timeBetweenOperations = value; }
        }

        public double TimeToSplitOper
        {
            get { return timeToSplitOper; }
            set { this.timeToSplitOper = value; }
        }

        public double TimeToSplitOperRabMesto
        {
            get { return timeToSplitOperRabMesto; }
            set { this.timeToSplitOperRabMesto = value; }
        }

        /// <summary>
        /// Read branches on this value. It stays -1 until something sets it through the interface.
        /// </summary>
        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
            set
            {
                readVersion = value;
            }
        }
        private int readVersion = -1;
        /// <summary>
        /// Read understands every value written in this layout, since its last branch needs a
        /// readVersion above 8.
        /// </summary>
        int IRemotable.Version
        {
            get
            {
                return 9;
            }
        }
        /// <summary>
        /// Always writes every value in the version 9 layout. Values carry no names, so this order
        /// must match Read exactly. TimeBetweenOperations, TimeBetweenOperationsOnRabMesto and the
        /// two split thresholds are not written, so a reader keeps its own constructor values for
        /// them.
        /// </summary>
        void IRemotable.Write(SerializationWriter writer)
        {
            writer.Write(this.StartDate);
            writer.Write(this.Backward);
            writer.Write(this.MinPerenalad);
            writer.Write((int)this.Prioretet);
            writer.Write((int)this.PrioretetOper);
            writer.Write((int)this.RabMestoPrioretet);
            writer.Write(this.UseIzdPrioretet);
            writer.Write(this.UseOperPrioretet);

            // Writes four values per priority, looked up by GetRealPrioretet(i). If PrioretetDict
            // lacks any of these keys, the Dictionary indexer throws KeyNotFoundException.
            for (int i = 0; i < 10; i++)
            {
                writer.Write((int)this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].NextOper);
                writer.Write((int)this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].StartOper);
                writer.Write(this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].RabMestoCount);
                writer.Write(this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].Prioretet);
            }

            writer.Write(this.CheckMaterialsExist);
            // Writes the combined getter value, so when CheckMaterialsExist is false the deficit
            // flag goes out as false and a reader restores it as false.
            writer.Write(this.CheckMaterialsDeficit);
            writer.Write(this.CheckNotThisShedulleCompleted);
            writer.Write(this.GroupMaterials);
            writer.Write(this.CheckPrevCompleted);
            writer.Write(this.UseRabMestaGroups);
            writer.Write(this.RecalculateCalculated);
            writer.Write(this.EndDate);
            writer.Write(this.CalcNotActiveZakaz);
        }

        /// <summary>
        /// Reads the first eight values unconditionally, then each later group only if readVersion
        /// is above that group's threshold. Any value not read keeps what the constructor gave it.
        /// </summary>
        void IRemotable.Read(SerializationReader reader)
        {
            this.StartDate = reader.ReadDateTime();
            this.Backward = reader.ReadBoolean();
            this.MinPerenalad = reader.ReadBoolean();
            this.Prioretet = (IzdPrioretetEnum)reader.ReadInt32();
            this.PrioretetOper = (OperPrioretetEnum)reader.ReadInt32();
            this.RabMestoPrioretet = (RabMestoPrioretetEnum)reader.ReadInt32();
            this.UseIzdPrioretet = reader.ReadBoolean();
            this.UseOperPrioretet = reader.ReadBoolean();

            // For example, with readVersion 5 the priority table, the three material and
            // completion flags, GroupMaterials and CheckPrevCompleted are read. UseRabMestaGroups,
            // RecalculateCalculated, EndDate and CalcNotActiveZakaz then keep their defaults. With
            // the initial -1, none of these blocks run.
            if (this.readVersion > 1)
            {
                // Updates the existing entries in place, so PrioretetDict must already hold the
                // same ten keys that Write uses.
                for (int i = 0; i < 10; i++)
                {
                    this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].NextOper = (Proizvodstvo.Enums.Enum_NextOper)reader.ReadInt32();
                    this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].StartOper = (Proizvodstvo.Enums.Enum_StartOper)reader.ReadInt32();
                    this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].RabMestoCount = reader.ReadInt32();
                    this.PrioretetDict[ProizvodstvoHandler.GetRealPrioretet(i)].Prioretet = reader.ReadInt32();
                }
            }
            if (this.readVersion > 2)
            {
                this.CheckMaterialsExist = reader.ReadBoolean();
                this.CheckMaterialsDeficit = reader.ReadBoolean();
                this.CheckNotThisShedulleCompleted = reader.ReadBoolean();
            }
            if (this.readVersion > 3)
            {
                this.GroupMaterials = reader.ReadBoolean();
            }

            if (this.readVersion > 4)
            {
                this.CheckPrevCompleted = reader.ReadBoolean();
            }

            if (this.readVersion > 5)
            {
                this.UseRabMestaGroups = reader.ReadBoolean();
            }
            if (this.readVersion > 6)
            {
                this.RecalculateCalculated = reader.ReadBoolean();
            }
            if (this.readVersion > 7)
            {
                this.EndDate = reader.ReadDateTime();
            }
            if (this.readVersion > 8)
            {
                this.CalcNotActiveZakaz = reader.ReadBoolean();
            }
        }

         /// <summary>
         /// The constructor fills this dictionary. The setter replaces the whole dictionary, and
         /// the replacement must still hold every key from GetRealPrioretet(0) to
         /// GetRealPrioretet(9) for Write and Read to work.
         /// </summary>
         private Dictionary<int, PrioretetOptions> prioretetDict = new Dictionary<int, PrioretetOptions>();
         public Dictionary<int, PrioretetOptions> PrioretetDict
         {
             get { return this.prioretetDict; }
             set { this.prioretetDict = value; }
         }
    }

    /// <summary>
    /// Options for one priority, stored in ShedulerOptions.PrioretetDict and streamed in the order
    /// NextOper, StartOper, RabMestoCount, Prioretet. The ShedulerOptions constructor replaces the
    /// default Prioretet of -1 with 0 to 9.
    /// </summary>
    public class PrioretetOptions
    {
        private int prioretet = -1;
        public int Prioretet
        {
            get { return this.prioretet; }
            set { this.prioretet = value; }
        }

        private Proizvodstvo.Enums.Enum_StartOper startOper = Proizvodstvo.Enums.Enum_StartOper.BeginDetail;
        public Proizvodstvo.Enums.Enum_StartOper StartOper
        {
            get { return this.startOper; }
            set { this.startOper = value; }
        }

        private Proizvodstvo.Enums.Enum_NextOper nextOper = Proizvodstvo.Enums.Enum_NextOper.AsBlank;
        public Proizvodstvo.Enums.Enum_NextOper NextOper
        {
            get { return this.nextOper; }
            set { this.nextOper = value; }
        }

        private int rabMestoCount = 3;
        public int RabMestoCount
        {
            get { return this.rabMestoCount; }
            set { this.rabMestoCount = value; }
        }


    }



    /// <summary>
    /// Passes its constructor arguments to the base class, and Compare1 delegates to the base
    /// unchanged, so operations are ordered exactly as the base comparer orders them.
    /// </summary>
    internal class ShedullerRabMestoOpersComparerBackward : ShedullerRabMestoOpersComparer
    {
        public ShedullerRabMestoOpersComparerBackward(ShedulerData sd, ShedulerOptions so, PRabMesto mesto) : base(sd, so, mesto)
        {
        }

        public override int Compare1(POper last, POper x, POper min)
        {
            return base.Compare1(last, x, min);
        }
    }

}
