/*
 * Wraps a production batch operation and carries per-run scheduling state on top of its database
 * base class. Scheduling code brackets its work with BeforeShedulle and AfterShedulle. While
 * IsShedulle is true, the time limits, schedule options and workplace are read from cached fields;
 * outside that window they are recomputed on each read. Time limits come from a fallback chain:
 * the operation's own schedule entry or fields, then the batch, then the sub-order, or the order
 * when there is no sub-order. Time slots are kept in a list that tracks each slot's index, are
 * mirrored into the scheduler's per-workplace data, and virtual slots are also registered in a
 * dictionary on the schedule or order.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;

using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;

using Proizvodstvo.ObjectTypes;
using PartNamespace2;
using Service;

namespace Proizvodstvo.Plugin.Client
{
  /// <summary>
  /// ShedulerData must be assigned before ScheduleOptions, the time-limit properties or
  /// PKolvoForUse are read, because their getters dereference it directly.
  /// </summary>
  public class POper : DBW_Oper
  {
    /// <summary>
    /// Shared by every instance that has no OperOptions of its own; DefaultPOperOptions creates it
    /// on first use.
    /// </summary>
    private static POperOptions defpOperOptions;

    /// <summary>
    /// Built on the first read of POperOptions and kept for the object's lifetime.
    /// </summary>
    private POperOptions pOperOptions;
    /// <summary>
    /// While not scheduling, this is refreshed on every read of ScheduleOptions; while scheduling,
    /// a non-null value is reused.
    /// </summary>
    private ScheduleVirtualRow scheduleOptions;

    /// <summary>
    /// Guid.Empty means not yet resolved; ParentOperId fills it on the first read that finds a
    /// ParentOper.
    /// </summary>
    private Guid parentOperId;
    public POper(IElementWithProperties elem, PIzdPartia partia) : base(elem)
    {
      Partia = partia;
    }

    private Step1RabMestoClass mainStep1RabMesto;

    #region Shedulling properties
    private bool isshedulle = false;
    private DateTime completedDateTime = DateTime.MinValue;
    /// <summary>
    /// -1 means no explicit value, so FullPrioretet asks ProizvodstvoHandler instead.
    /// </summary>
    private int fullPrioretet = -1;
    private int maxPrioretet = -1;
    private bool stepCompleted = false;
    /// <summary>
    /// GetStart and GetEnd return this value when there are no time slots to take the range from.
    /// </summary>
    private DateTime startOnStep1 = DateTime.MaxValue;
    private bool inSelectedOpers = false;
    private bool isFirstOper = false;
    private bool isLastOper = false;

    /// <summary>
    /// Null means not computed. AfterShedulle resets startAfterOper only; the two end caches keep
    /// their values but are ignored until IsShedulle is true again.
    /// </summary>
    private DateTime? endBeforeOper = null;
    private DateTime? endAfterOper = null;
    private DateTime? startAfterOper = null;

    private PSbor pSbor = null;
    private PIzdelie izd = null;
    private PIzdPartia partia = null;

    private Dictionary<Guid, PRabMestoNorma> rabMestaNormi1 = new Dictionary<Guid, PRabMestoNorma>();
    private List<PRabMestoNorma> rabMestaNormi = new List<PRabMestoNorma>();
    private List<POperTime> operTimes = new List<POperTime>();

    private List<OperItem> tempOperItems = new List<OperItem>();

    private ShedulerData sd = null;
    /// <summary>
    /// NaN marks "not read yet"; the PRabMestoNorma setter puts both values back to NaN when the
    /// norma changes.
    /// </summary>
    private double ptpz = double.NaN;
    private double pTSh = double.NaN;
    /// <summary>
    /// Cached workplace row for PRabMesto; it is cleared when PRabMestoNorma changes.
    /// </summary>
    private Row pRabMesto = null;

    private bool hasRabmesta = true;

    private List<Proizvodstvo.Plugin.Client.CreatedCount> tempCreatedCount = null;

    /// <summary>
    /// Per-workplace step-one windows; AfterShedulle sets it to null and Dispose clears it.
    /// </summary>
    private Dictionary<PRabMesto, POper.Step1RabMestoClass> step1RabMesta = null;
    /// <summary>
    /// Turning the flag on makes the cached getters reuse values computed earlier in the same run.
    /// </summary>
    internal void BeforeShedulle()
    {
      IsShedulle = true;
    }
    /// <summary>
    /// TempOperItems becomes null here, so AddTempOperItem recreates the list on its next call.
    /// </summary>
    internal void AfterShedulle()
    {
      IsShedulle = false;
      TempOperItems = null;
      Step1RabMesta = null;
      startAfterOper = null;
    }
    public bool IsShedulle
    {
      get { return isshedulle; }
      set { isshedulle = value; }
    }
    /// <summary>
    /// Adds TimeBetweenOperations when the previous operation's calculated workplace differs from
    /// this one's; otherwise, or with no previous operation, the time is returned unchanged.
    /// Example: time 10:00 with a 15-minute gap and different workplaces gives 10:15.
    /// DateTime.MaxValue passes through untouched, so nothing is added to it.
    /// </summary>
    internal DateTime GetTimeStartAfterPrevOper(POper prevOper, DateTime time)
    {
      DateTime result = time;
      if (result < DateTime.MaxValue)
      {
        if (prevOper != null)
        {
          bool samerabmesto = false;
          RabMesto trabmesto = prevOper.GetRabMestoCalculated();
          RabMesto rabmesto = GetRabMestoCalculated();
          // The flag becomes true when the two workplaces compare unequal with !=, which includes
          // the case where one of them is null.
          if (trabmesto != rabmesto)
          {
            samerabmesto = true;
          }
          if (samerabmesto)
            result = result + sd.SO.TimeBetweenOperations;
        }
      }
      return result;
    }
    /// <summary>
    /// Mirror of GetTimeStartAfterPrevOper for stepping backwards: it subtracts the same gap when
    /// the calculated workplaces differ.
    /// </summary>
    internal DateTime GetTimeStartBeforeNextOper(POper prevOper, DateTime time)
    {
      DateTime result = time;
      if (result < DateTime.MaxValue)
      {
        if (prevOper != null)
        {
          bool samerabmesto = false;
          RabMesto trabmesto = prevOper.GetRabMestoCalculated();
          RabMesto rabmesto = GetRabMestoCalculated();
          if (trabmesto != rabmesto)
          {
            samerabmesto = true;
          }
          if (samerabmesto)
            result = result - sd.SO.TimeBetweenOperations;
        }
      }
      return result;
    }
    /// <summary>
    /// The workplace comes from the base class's calculated norma; the result is null when there is
    /// no norma or the casts do not match.
    /// </summary>
    public RabMesto GetRabMestoCalculated()
    {
      if (RabMestoNormaCalculated != null)
        return (RabMestoNormaCalculated as RabMestoNorma).RabMesto as RabMesto;
      return null;
    }
    /// <summary>
    /// Follows the chain workplace → section → department, and returns null at the first missing
    /// link.
    /// </summary>
    public Podrazd GetPodrazd()
    {
      Uchastok uch = GetUchastok();
      if (uch != null)
        return uch.Podrazd as Podrazd;
      return null;
    }
    public Uchastok GetUchastok()
    {
      RabMesto rabMesto = GetRabMestoCalculated();
      if (rabMesto != null)
        return rabMesto.Uchastok as Uchastok;
      return null;
    }
    public RabMestoGroup GetRabMestoGroup()
    {
      RabMesto rabMesto = GetRabMestoCalculated();
      if (rabMesto != null)
        return rabMesto.RabMestoGroup as RabMestoGroup;
      return null;
    }
    /// <summary>
    /// Adds the gap in every case except DateTime.MaxValue, whatever item is passed in.
    /// </summary>
    internal DateTime GetTimeStartAfterIzdelie(PIzdelie izd, DateTime time)
    {
      DateTime result = time;
      if (result < DateTime.MaxValue)
        result = result + sd.SO.TimeBetweenOperations;
      return result;
    }
    internal DateTime GetTimeStartBeforeIzdelie(PIzdelie izd, DateTime time)
    {
      DateTime result = time;
      if (result < DateTime.MaxValue)
        result = result - sd.SO.TimeBetweenOperations;
      return result;
    }
    /// <summary>
    /// Delegates to the POper overload when the previous slot has an operation; otherwise the time
    /// is returned as it is.
    /// </summary>
    internal DateTime GetTimeStartRabMesto(POperTime prevOperTime, DateTime time, bool add)
    {
      DateTime result = time;
      if (result < DateTime.MaxValue)
      {
        if (prevOperTime != null && prevOperTime.POper != null)
          result = GetTimeStartRabMesto(prevOperTime.POper, time, add);
      }
      return result;
    }
    /// <summary>
    /// The workplace gap applies only when the previous operation belongs to a different parent
    /// item (the ParentIzdelieGuid values differ). The add flag picks the direction: for example,
    /// 08:00 with a 30-minute gap and add false gives 07:30.
    /// </summary>
    internal DateTime GetTimeStartRabMesto(POper prevOper, DateTime time, bool add)
    {
      DateTime result = time;
      if (result < DateTime.MaxValue)
      {
        if (prevOper != null && prevOper.PIzdelie.ParentIzdelieGuid != PIzdelie.ParentIzdelieGuid)
        {
          if (add)
            result = result + sd.SO.TimeBetweenOperationsOnRabMesto;
          else
            result = result - sd.SO.TimeBetweenOperationsOnRabMesto;
        }
      }
      return result;
    }
    public DateTime CompletedDateTime
    {
      get { return completedDateTime; }
      set { completedDateTime = value; }
    }
    /// <summary>
    /// Returns -1 without a batch. An explicitly set value wins; otherwise ProizvodstvoHandler
    /// computes the value on every read, because the result is not stored.
    /// </summary>
    public int FullPrioretet
    {
      get 
      {
        if (partia == null)
          return -1;
        if (fullPrioretet != -1)
          return fullPrioretet;
        return ProizvodstvoHandler.Instance.GetFullPrioritet(this);
      }
      set { fullPrioretet = value; }
    }
    public int MaxPrioretet
    {
      get { return maxPrioretet; }
      set { maxPrioretet = value; }
    }
    /// <summary>
    /// Created once from a new OperOptions object flagged Virtual. Because the instance is static,
    /// any change to it affects every operation that falls back to it.
    /// </summary>
    public static POperOptions DefaultPOperOptions
    {
      get
      {
        if (defpOperOptions == null)
        {
          defpOperOptions = new POperOptions(Objects.OperOptions.CreateObject() as Row);
          defpOperOptions.Row.SetFlag(ObjectFlags.Virtual);
        }
        return defpOperOptions;
      }
    }
    /// <summary>
    /// When OperOptions is null at the first read, the shared default is kept even if OperOptions
    /// is set later.
    /// </summary>
    public POperOptions POperOptions
    {
      get
      {
        if (pOperOptions == null)
        {
          if (OperOptions != null)
          {
            pOperOptions = new POperOptions(OperOptions);
          }
          else
            pOperOptions = DefaultPOperOptions;
        }
        return pOperOptions;
      }
    }
    /// <summary>
    /// If PSchedule is null, the previous field value is returned, which may itself be null. While
    /// scheduling, a null result is looked up again on the next read.
    /// </summary>
    public ScheduleVirtualRow ScheduleOptions
    {
      get
      {
        if (scheduleOptions == null || !IsShedulle)
        {
          if (sd.PSchedule != null)
          {
            scheduleOptions = sd.PSchedule.FindVirtualRowByOper(Row);
          }
        }
        return scheduleOptions;
      }
    }
    public DateTime StartOnStep1
    {
      get { return startOnStep1; }
      set { startOnStep1 = value; }
    }
    public bool InSelectedOpers
    {
      get { return inSelectedOpers; }
      set { inSelectedOpers = value; }
    }
    /// <summary>
    /// With no ParentOper, this logs the order, item and operation captions and returns Guid.Empty
    /// without caching it, so every later read repeats both the lookup and the log entry.
    /// </summary>
    internal Guid ParentOperId
    {
      get
      {
        if (parentOperId == Guid.Empty)
        {
          if (ParentOper == null)
          {
            LogManager.Add(Zakaz.Caption + " " + Izdelie.Caption + " " + Caption, false);
            return parentOperId;
          }
          parentOperId = ParentOper.ObjectId;
        }
        return parentOperId;
      }
    }
    public bool IsFirstOper
    {
      get { return isFirstOper; }
      set { isFirstOper = value; }
    }
    public bool IsLastOper
    {
      get { return isLastOper; }
      set { isLastOper = value; }
    }
    /// <summary>
    /// A date from the schedule for this row takes precedence over the operation's own StartBefore.
    /// When neither is set, IxsafenDateTime.MinValue is returned as the "no limit" value.
    /// </summary>
    public DateTime StartBeforeOper
    {
      get
      {
        DateTime result = DateTime.MaxValue;
        // A schedule entry equal to IxsafenDateTime.MinValue counts as absent, so only then is the
        // operation's own StartBefore field consulted. Starting from MaxValue lets any real date
        // pass the "< result" test.
        if (sd.PSchedule != null && sd.PSchedule.GetStartBefore(Row.ObjectId) != IxsafenDateTime.MinValue)
        {
          DateTime date = sd.PSchedule.GetStartBefore(Row.ObjectId);
          if (date != IxsafenDateTime.MinValue && date < result)
          {
            result = date;
          }
        }
        else
        {
          if (StartBefore != IxsafenDateTime.MinValue && StartBefore < result)
          {
            result = StartBefore;
          }
        }
        if (result == DateTime.MaxValue)
          result = IxsafenDateTime.MinValue;
        return result;
      }
    }
    /// <summary>
    /// Each level of the chain prefers its schedule entry over the entity's own EndBefore field,
    /// and a lower level is consulted only while result is still MaxValue. Example: the operation
    /// has no limit and the batch has EndBefore on day D, so day D is returned and the sub-order
    /// and order are never read.
    /// </summary>
    public DateTime EndBeforeOper
    {
      get
      {
        // Once computed, the value is cached, but the cache is used only while scheduling.
        // AfterShedulle does not clear this cache.
        if (endBeforeOper.HasValue && IsShedulle)
        {
          return endBeforeOper.Value;
        }
        DateTime result = DateTime.MaxValue;
        if (sd.PSchedule != null && sd.PSchedule.GetEndBefore(Row.ObjectId) != IxsafenDateTime.MinValue)
        {
          DateTime date = sd.PSchedule.GetEndBefore(Row.ObjectId);
          if (date != IxsafenDateTime.MinValue && date < result)
          {
            result = date;
          }
        }
        else
        {
          if (EndBefore != IxsafenDateTime.MinValue && EndBefore < result)
          {
            result = EndBefore;
          }
        }
        if (result == DateTime.MaxValue)
        {
          if (Partia != null && sd.PSchedule != null && sd.PSchedule.GetEndBefore(Partia.Row.ObjectId) != IxsafenDateTime.MinValue)
          {
            DateTime date = sd.PSchedule.GetEndBefore(Partia.Row.ObjectId);
            if (date != IxsafenDateTime.MinValue && date < result)
            {
              result = date;
            }
          }
          else
          {
            if (Partia != null && Partia.EndBefore != IxsafenDateTime.MinValue && Partia.EndBefore < result)
            {
              result = Partia.EndBefore;
            }
          }
        }
        if (result == DateTime.MaxValue)
        {
          if (result == DateTime.MaxValue)
          {
            // When the batch has a sub-order, only the sub-order is checked; the order's limit is
            // reached only when there is no sub-order.
            if (Partia != null && Partia.PSubZakaz != null)
            {
              if (sd.PSchedule != null && sd.PSchedule.GetEndBefore(Partia.PSubZakaz.Row.ObjectId) != IxsafenDateTime.MinValue)
              {
                DateTime date = sd.PSchedule.GetEndBefore(Partia.PSubZakaz.Row.ObjectId);
                if (date != IxsafenDateTime.MinValue && date < result)
                {
                  result = date;
                }
              }
              else
                if (Partia.PSubZakaz.EndBefore != IxsafenDateTime.MinValue && Partia.PSubZakaz.EndBefore < result)
                  result = Partia.PSubZakaz.EndBefore;
            }
            else
            {
              if (PIzdelie != null && PIzdelie.PZakaz != null)
              {
                if (sd.PSchedule != null && sd.PSchedule.GetEndBefore(PIzdelie.PZakaz.Row.ObjectId).IsNotNull())
                {
                  DateTime date = sd.PSchedule.GetEndBefore(PIzdelie.PZakaz.Row.ObjectId);
                  if (date.IsNotNull() && date < result)
                  {
                    result = date;
                  }
                }
                else
                  if (PIzdelie.PZakaz.EndBefore.IsNotNull() && PIzdelie.PZakaz.EndBefore < result)
                    result = PIzdelie.PZakaz.EndBefore;
              }
            }
          }
        }
        if (result == DateTime.MaxValue)
          result = IxsafenDateTime.MinValue;
        // The value is stored even outside scheduling, but it is read back only while IsShedulle
        // is true.
        endBeforeOper = result;
        return result;
      }
    }
    /// <summary>
    /// Same fallback chain as EndBeforeOper, but it starts from DateTime.MinValue and accepts dates
    /// later than the current result.
    /// </summary>
    public DateTime EndAfterOper
    {
      get 
      {
        if (endAfterOper.HasValue && IsShedulle)
        {
          return endAfterOper.Value;
        }
        DateTime result = DateTime.MinValue;
        if (sd.PSchedule != null && sd.PSchedule.GetEndAfter(Row.ObjectId) != IxsafenDateTime.MinValue)
        {
          DateTime date = sd.PSchedule.GetEndAfter(Row.ObjectId);
          if (date != IxsafenDateTime.MinValue && date > result)
          {
            result = date;
          }
        }
        else
        {
          if (EndAfter != IxsafenDateTime.MinValue && EndAfter > result)
          {
            result = EndAfter;
          }
        }
        if (result == DateTime.MinValue)
        {
          if (Partia != null && sd.PSchedule != null && sd.PSchedule.GetEndAfter(Partia.Row.ObjectId) != IxsafenDateTime.MinValue)
          {
            DateTime date = sd.PSchedule.GetEndAfter(Partia.Row.ObjectId);
            if (date != IxsafenDateTime.MinValue && date > result)
            {
              result = date;
            }
          }
          else
          {
            if (Partia != null && Partia.EndAfter != IxsafenDateTime.MinValue && Partia.EndAfter > result)
            {
              result = Partia.EndAfter;
            }
          }
        }
        if (result == DateTime.MinValue)
        {
          if (Partia != null && Partia.PSubZakaz != null)
          {
            if (sd.PSchedule != null && sd.PSchedule.GetEndAfter(Partia.PSubZakaz.Row.ObjectId) != IxsafenDateTime.MinValue)
            {
              DateTime date = sd.PSchedule.GetEndAfter(Partia.PSubZakaz.Row.ObjectId);
              if (date != IxsafenDateTime.MinValue && date > result)
              {
                result = date;
              }
            }
            else
              if (Partia.PSubZakaz.EndAfter != IxsafenDateTime.MinValue && Partia.PSubZakaz.EndAfter > result)
                result = Partia.PSubZakaz.EndAfter;
          }
          else
          {
            if (PIzdelie != null && PIzdelie.PZakaz != null)
            {
              if (sd.PSchedule != null && sd.PSchedule.GetEndAfter(PIzdelie.PZakaz.Row.ObjectId).IsNotNull())
              {
                DateTime date = sd.PSchedule.GetEndAfter(PIzdelie.PZakaz.Row.ObjectId);
                if (date.IsNotNull() && date > result)
                {
                  result = date;
                }
              }
              else
                if (PIzdelie.PZakaz.EndAfter.IsNotNull() && PIzdelie.PZakaz.EndAfter > result)
                  result = PIzdelie.PZakaz.EndAfter;
            }
          }
        }
        if (result == DateTime.MaxValue)
          result = IxsafenDateTime.MinValue;
        endAfterOper = result;
        return result;
      }
    }
    /// <summary>
    /// The shedulle argument decides whether schedule entries are consulted; with false, only the
    /// entities' own StartAfter fields are read. When a cached value exists during scheduling, the
    /// chain is skipped and only the temporary limits below can raise result.
    /// </summary>
    DateTime GetStartAfter(bool shedulle)
    {
      DateTime result = DateTime.MinValue;
      try
      {
        if (!startAfterOper.HasValue || !IsShedulle)
        {
          if (shedulle && sd.PSchedule != null && sd.PSchedule.GetStartAfter(Row.ObjectId) != IxsafenDateTime.MinValue)
          {
            DateTime date = sd.PSchedule.GetStartAfter(Row.ObjectId);
            if (date != IxsafenDateTime.MinValue && date > result)
            {
              result = date;
            }
          }
          else
          {
            if (StartAfter != IxsafenDateTime.MinValue && StartAfter > result)
            {
              result = StartAfter;
            }
          }
          if (result == DateTime.MinValue)
          {
            if (shedulle && Partia != null && sd.PSchedule != null && sd.PSchedule.GetStartAfter(Partia.Row.ObjectId) != IxsafenDateTime.MinValue)
            {
              DateTime date = sd.PSchedule.GetStartAfter(Partia.Row.ObjectId);
              if (date != IxsafenDateTime.MinValue && date > result)
              {
                result = date;
              }
            }
            else
            {
              if (Partia != null && Partia.StartAfter != IxsafenDateTime.MinValue && Partia.StartAfter > result)
              {
                result = Partia.StartAfter;
              }
            }
          }
          if (result == DateTime.MinValue)
          {
            if (Partia != null && Partia.PSubZakaz != null)
            {
              if (shedulle && sd.PSchedule != null && sd.PSchedule.GetStartAfter(Partia.PSubZakaz.Row.ObjectId) != IxsafenDateTime.MinValue)
              {
                DateTime date = sd.PSchedule.GetStartAfter(Partia.PSubZakaz.Row.ObjectId);
                if (date != IxsafenDateTime.MinValue && date > result)
                {
                  result = date;
                }
              }
              else
                if (Partia.PSubZakaz.StartAfter != IxsafenDateTime.MinValue && Partia.PSubZakaz.StartAfter > result)
                  result = Partia.PSubZakaz.StartAfter;
            }
            else
            {
              if (PIzdelie != null && PIzdelie.PZakaz != null)
              {
                if (shedulle && sd.PSchedule != null && sd.PSchedule.GetStartAfter(PIzdelie.PZakaz.Row.ObjectId).IsNotNull())
                {
                  DateTime date = sd.PSchedule.GetStartAfter(PIzdelie.PZakaz.Row.ObjectId);
                  if (date.IsNotNull() && date > result)
                  {
                    result = date;
                  }
                }
                else
                  if (PIzdelie.PZakaz.StartAfter.IsNotNull() && PIzdelie.PZakaz.StartAfter > result)
                    result = PIzdelie.PZakaz.StartAfter;
              }
            }
          }
          if (result == DateTime.MaxValue)
            result = IxsafenDateTime.MinValue;
        }
        // A temporary start limit can only push the result later. Example: the chain gives day 5
        // and the sub-order's temporary value is day 7, so day 7 is returned; a temporary value of
        // day 3 leaves day 5. The order's temporary value is used whenever the sub-order has none,
        // even if a sub-order exists. PIzdelie and its PZakaz must be non-null here.
        if (Partia != null && Partia.PSubZakaz != null && Partia.PSubZakaz.TempStartAfter.HasValue)
        {
          if (Partia.PSubZakaz.TempStartAfter.Value > result)
          {
            result = Partia.PSubZakaz.TempStartAfter.Value;
          }
        }
        else
        {
          if (PIzdelie.PZakaz.TempStartAfter.HasValue)
          {
            if (PIzdelie.PZakaz.TempStartAfter.Value > result)
            {
              result = PIzdelie.PZakaz.TempStartAfter.Value;
            }
          }
        }
        
      }
      finally
      { 
        
      }
      return result;
    }
    /// <summary>
    /// Any temporary start limit on the order or sub-order discards the cache for this read. If
    /// reading with schedule entries yields nothing, a second pass ignores the schedule so the
    /// entity fields are read at every level.
    /// </summary>
    public DateTime StartAfterOper
    {
      get
      {
        bool tempDateTime = false;
        if (PIzdelie.PZakaz.TempStartAfter.HasValue || (Partia != null && 
          Partia.PSubZakaz != null && Partia.PSubZakaz.TempStartAfter.HasValue))
        {
          tempDateTime = true;
          startAfterOper = null;
        }
        if (startAfterOper.HasValue && !tempDateTime && IsShedulle)
        {
          return startAfterOper.Value;
        }
        DateTime result = GetStartAfter(true);
        if (result == DateTime.MinValue)
        {
          result = GetStartAfter(false);
        }
        startAfterOper = result;
        return result;
      }
    }
    public bool StepCompleted
    {
      get { return stepCompleted; }
      set { stepCompleted = value; }
    }

    /// <summary>
    /// Needs PIzdelie and its order to be non-null.
    /// </summary>
    public override string ToString()
    {
      return Name + " " + PIzdelie.ToString() + "  " + PIzdelie.PZakaz.ToString() + "  " + Row.ObjectId;
    }
    #endregion

    #region Svoistva
    public PSbor PSbor
    {
      get { return pSbor; }
      set { pSbor = value; }
    }
    public PZakaz PZakaz
    {
      get { return PIzdelie.PZakaz; }
    }
    /// <summary>
    /// An explicitly assigned item wins; otherwise the item comes from the batch, and the result is
    /// null when neither exists.
    /// </summary>
    public PIzdelie PIzdelie
    {
      get
      {
        if (izd != null || Partia == null)
          return izd;
        return Partia.PIzdelie;
      }
      set { izd = value; }
    }
    public PIzdPartia Partia
    {
      get { return partia; }
      set { partia = value; }
    }
    public bool HasRabMesta
    {
      get { return hasRabmesta; }
      set { hasRabmesta = value; }
    }
    internal List<CreatedCount> TempCreatedCount
    {
      get { return tempCreatedCount; }
      set { tempCreatedCount = value; }
    }
    /// <summary>
    /// The assembly's slots take precedence whenever it has any. The earliest TimeStart is
    /// returned, or StartOnStep1 when there are no slots.
    /// </summary>
    public DateTime GetStart()
    {
      List<POperTime> opertimes = operTimes;
      if (PSbor != null && PSbor.OperTimes.Count > 0)
      {
        opertimes = PSbor.OperTimes;
      }
      if (opertimes.Count > 0)
      {
        return opertimes.Min(x => x.TimeStart);
      }
      else
      {
        return StartOnStep1;
      }
    }
    /// <summary>
    /// Returns the latest TimeEnd, with the same assembly precedence; when there are no slots it
    /// also returns StartOnStep1.
    /// </summary>
    public DateTime GetEnd()
    {
      List<POperTime> opertimes = operTimes;
      if (PSbor != null && PSbor.OperTimes.Count > 0)
      {
        opertimes = PSbor.OperTimes;
      }
      if (opertimes.Count > 0)
      {
        return opertimes.Max(x => x.TimeEnd);
      }
      else
      {
        return StartOnStep1;
      }
    }
    #endregion

    /// <summary>
    /// Each norma is tested in this order: same ObjectId, same Name, then the same non-blank group
    /// code when workplace groups are enabled or rabMesto is this operation's own workplace. The
    /// first norma in list order that matches anything wins, so an earlier name match beats a later
    /// id match. Members are resolved through dynamic at runtime, and rabMesto must be non-null.
    /// </summary>
    public PRabMestoNorma GetNorma(Row rabMesto)
    {
      for (int i = 0; i < RabMestaNormi.Count; i++)
      {
        PRabMestoNorma norma = RabMestaNormi[i];
        if (norma.RabMesto.ObjectId == rabMesto.ObjectId)
        {
          return norma;
        }
        if (((dynamic)norma.RabMesto).Name == ((dynamic)rabMesto).Name)
        {
          return norma;
        }
        if (!string.IsNullOrWhiteSpace(((dynamic)rabMesto).RabMestoGroupCode))
        {
          if (((dynamic)norma.RabMesto).RabMestoGroupCode == ((dynamic)rabMesto).RabMestoGroupCode)
          {
            if ((ShedulerData != null && ShedulerData.SO != null && ShedulerData.SO.UseRabMestaGroups) || (PRabMesto != null && PRabMesto == rabMesto))
            {
              return norma;
            }
          }
        }
      }
      // As a last resort, this operation's own workplace gets the first norma; the result is null
      // when the list is empty or the workplace is a different one.
      if (PRabMesto != null && PRabMesto == rabMesto)
      {
        return RabMestaNormi.FirstOrDefault();
      }
      return null;
    }
    /// <summary>
    /// A schedule value of 0 or more overrides the norma, so a negative value means "not set"; the
    /// method returns 0 when neither source has a value.
    /// </summary>
    public double GetTPz(PRabMesto rabMesto)
    {
      if (ScheduleOptions != null && ScheduleOptions.TPz >= 0)
      {
        return ScheduleOptions.TPz;
      }
      else
      {
        PRabMestoNorma rabMestoNorma = GetNorma(rabMesto.Row);
        if (rabMestoNorma != null)
          return rabMestoNorma.TPz;
      }
      return 0;
    }
    /// <summary>
    /// Same rule as GetTPz, applied to the TSh value.
    /// </summary>
    public double GetTSh(PRabMesto rabMesto)
    {
      if (ScheduleOptions != null && ScheduleOptions.TSh >= 0)
      {
        return ScheduleOptions.TSh;
      }
      else
      {
        PRabMestoNorma rabMestoNorma = GetNorma(rabMesto.Row);
        if (rabMestoNorma != null)
          return rabMestoNorma.TSh;
      }
      return 0;
    }
    /// <summary>
    /// GetT is resolved on the row at runtime and receives the operation's Kolvo.
    /// </summary>
    public double GetT()
    {
      return ((dynamic)Row).GetT(Kolvo);
    }
    #region Peregenerirovanie
    public Dictionary<PRabMesto, Step1RabMestoClass> Step1RabMesta
    {
      get { return step1RabMesta; }
      set { step1RabMesta = value; }
    }
    public Step1RabMestoClass MainStep1RabMesto
    {
      get { return mainStep1RabMesto; }
      set { mainStep1RabMesto = value; }
    }
    public Dictionary<Guid, PRabMestoNorma> RabMestaNormi1
    {
      get { return rabMestaNormi1; }
      set { rabMestaNormi1 = value; }
    }
    public List<PRabMestoNorma> RabMestaNormi
    {
      get { return rabMestaNormi; }
      set { rabMestaNormi = value; }
    }
    public List<POperTime> OperTimes
    {
      get { return operTimes; }
      set { operTimes = value; }
    }
    public List<OperItem> TempOperItems
    {
      get { return tempOperItems; }
      set { tempOperItems = value; }
    }
    public void AddTempOperItem(OperItem item)
    {
      if (tempOperItems == null)
        tempOperItems = new List<OperItem>();
      tempOperItems.Add(item);
    }
    public void RemoveTempOperItem(OperItem item)
    {
      if (tempOperItems != null)
        tempOperItems.Remove(item);
    }
    /// <summary>
    /// Items are matched to the workplace with ==; the result is a new list, so changing it leaves
    /// the temporary items untouched.
    /// </summary>
    public List<OperItem> GetOperItems(PRabMesto mesto)
    {
      List<OperItem> result = new List<OperItem>();
      if (tempOperItems != null)
      {
        foreach (OperItem item in tempOperItems)
        {
          if (item.RabMesto == mesto)
          {
            result.Add(item);
          }
        }
      }
      return result;
    }
    public void RemoveTempOperItems(PRabMesto mesto)
    {
      if (tempOperItems != null)
      {
        // The loop runs backwards so that RemoveAt does not shift items that have not been visited
        // yet.
        for (int i = tempOperItems.Count - 1; i >= 0; i--)
        {
          if (tempOperItems[i].RabMesto == mesto)
          {
            tempOperItems.RemoveAt(i);
          }
        }
      }
    }
    /// <summary>
    /// Only slots flagged TempCalculated are returned, and they are matched on the id of the
    /// workplace row.
    /// </summary>
    public List<POperTime> GetTempOperTimes1(PRabMesto mesto)
    {
      List<POperTime> result = new List<POperTime>();
      foreach (POperTime pt in OperTimes)
      {
        if (pt.TempCalculated)
        {
          if (pt.RabMesto != null && pt.RabMesto.ObjectId == mesto.Row.ObjectId)
          {
            result.Add(pt);
          }
        }
      }
      return result;
    }
    public void RemoveTempOperTimes1(PRabMesto mesto)
    {
      // FindAll takes a snapshot first, because RemoveOperTime changes operTimes during the loop.
      List<POperTime> remove = OperTimes.FindAll(x => x.RabMestoGuid == mesto.Row.ObjectId && x.TempCalculated);
      foreach (POperTime time in remove)
      {
        RemoveOperTime(time);
      }
    }
    #endregion
    #region ShedullePOper methods
    public ShedulerData ShedulerData
    {
      get { return sd; }
      set { sd = value; }
    }
    /// <summary>
    /// With a norma row assigned, its TPz field is read once and cached until the norma changes,
    /// and the mesto argument is then ignored. Without a norma, GetTPz runs on every call and
    /// nothing is cached.
    /// </summary>
    public double PTPz(PRabMesto mesto)
    {
      if (PRabMestoNorma != null)
      {
        if (Double.IsNaN(ptpz))
        {
          ptpz = Convert.ToDouble(PRabMestoNorma["TPz"]);
        }
      }
      else
      {
        return GetTPz(mesto);
      }
      return ptpz;
    }
    /// <summary>
    /// Sums Kolvo over every slot, whether completed or not.
    /// </summary>
    public double PKolvoCalculated
    {
      get
      {
        double result = 0;
        foreach (POperTime time in OperTimes)
        {
          result += time.Kolvo;
        }
        return result;
      }
    }
    public double PKolvoCreated
    {
      get
      {
        double result = 0;
        foreach (POperTime time in OperTimes)
        {
          if (time.Completed)
            result += time.Kolvo;
        }
        return result;
      }
    }
    /// <summary>
    /// Example: a scheduled count of 10, GetFromSklad 2 and SetToSklad 3 give 10 + 2 - 3 = 9.
    /// Without a schedule, the operation's own Kolvo is used as the count.
    /// </summary>
    public double PKolvoForUse
    {
      get
      {
        int kolvoCalc = 0;
        if (sd.PSchedule == null)
          kolvoCalc = Kolvo;
        else
          kolvoCalc = sd.PSchedule.GetCount1(this);
        return GetFromSklad + kolvoCalc - SetToSklad;
      }
    }
    public double PTSh(PRabMesto mesto)
    {
      if (PRabMestoNorma != null)
      {
        if (Double.IsNaN(pTSh))
        {
          pTSh = Convert.ToDouble(PRabMestoNorma["TSh"]);
        }
      }
      else
      {
        return GetTSh(mesto);
      }
      return pTSh;
    }
    /// <summary>
    /// Assigning a different norma invalidates the cached TSh, TPz and workplace; assigning the
    /// same norma keeps them.
    /// </summary>
    public Row PRabMestoNorma
    {
      get { return RabMestoNorma; }
      set
      {
        if (value != RabMestoNorma)
        {
          RabMestoNorma = value;
          pTSh = double.NaN;
          ptpz = double.NaN;
          pRabMesto = null;
        }
      }
    }
    /// <summary>
    /// The getter reads the linked row's id, or Guid.Empty when there is no link; the setter writes
    /// the raw Guid through SetDBValue.
    /// </summary>
    public Guid RabMestoGuid
    {
      get
      {
        Row rm = Row["RabMesto"] as Row;
        if (rm != null)
          return rm.ObjectId;
        return Guid.Empty;
      }
      set
      {
        Row.SetDBValue("RabMesto", value);
      }
    }
    /// <summary>
    /// A workplace from the schedule wins. Otherwise it is taken from the norma row, but only when
    /// the RabMestoNorma property is flagged Loaded. If neither applies, the previous field value
    /// is kept.
    /// </summary>
    public Row PRabMesto
    {
      get
      {
        if (pRabMesto == null || !IsShedulle)
        {
          if (ScheduleOptions != null && ScheduleOptions.RabMesto != null)
          {
            pRabMesto = ScheduleOptions.RabMesto;
          }
          else
          {
            if (PRabMestoNorma != null)
            {
              if (Row.PropertyFlagExist("RabMestoNorma", PropertyFlags.Loaded))
              {
                pRabMesto = PRabMestoNorma["RabMesto"] as Row;
              }
            }
          }
        }
        return pRabMesto;
      }
    }
    POperTime podrazdOperTime;
    /// <summary>
    /// Setting a non-null slot calls LockChanged on its row; the explicit cast throws if the row
    /// does not implement ILockChanged.
    /// </summary>
    public POperTime PodrazdOperTime
    {
      get { return podrazdOperTime; }
      set 
      {
        podrazdOperTime = value;
        if (podrazdOperTime != null)
          ((global::Calculation.Interfaces.ILockChanged)podrazdOperTime.Row).LockChanged();
      }
    }
    #endregion

    /// <summary>
    /// Does nothing without a batch or a slot element. When a schedule exists, an uncompleted slot
    /// is dropped if neither its Schedule link nor its DocumentID matches the schedule. A
    /// department day-plan row becomes PodrazdOperTime instead of joining the list. Every other
    /// slot is inserted, has its operIndex recorded for RemoveOperTime, and is registered with the
    /// scheduler's entry for its workplace.
    /// </summary>
    public void AddOperTime(POperTime time, bool checkVirtual, bool sort)
    {
      if (Partia == null)
        return;
      if (time == null || time.Element == null)
        return;
      PShedulle schedule = PIzdelie.PZakaz.SD.PSchedule;
      if (schedule != null)
      {
        Guid id = schedule.Row.ObjectId;
        Row tschedule = time.Schedule;
        if (!time.Completed && time.Row.GetLinkValue("Schedule") != id && time.Row.DocumentID != id)
        {
          return;
        }
      }
      bool isVirtual = time.Row.FlagExist(ObjectFlags.Virtual);
      if (checkVirtual)
      {
        if (isVirtual)
        {
          if (schedule != null)
          {
            // Virtual slots are registered by row id on the schedule when one exists, otherwise on
            // the order, so RemoveOperTime can find and remove them there.
            schedule.virtualOperTimes[time.Row.ObjectId] = time;
          }
          else
          {
            PIzdelie.PZakaz.virtualOperTimes[time.Row.ObjectId] = time;
          }
        }
      }
      time.POper = this;
      if (time.Row.DocumentType == GuidHelper.PodrazdDocDayPlane && time.Row.DocumentID == time.Row.GetLinkValue("DayPlaneRow"))
      {
        PodrazdOperTime = time;
      }
      else
      {
        int add = 0;
        if (sort)
        {
          //добавляем элемент сразу на позицию в соответствии с его датой старта
          add = operTimes.BinarySearch(time, new PRabMesto.POperTimeTimeComparer());
          // BinarySearch returns the bitwise complement of the insertion point when no equal
          // element exists; for example, -3 becomes 2. It assumes the list is already sorted by
          // the same comparer, so earlier unsorted appends would put later sorted inserts in the
          // wrong place.
          if (add < 0)
            add = ~add;
          operTimes.Insert(add, time);
          UpdateOperTimeIndexes(add, operTimes.Count - 1);
        }
        else
        {
          operTimes.Add(time);
          add = operTimes.Count - 1;
        }
        // For non-virtual slots of an operation that cannot be split, CompletedDateTime only ever
        // grows to the latest slot end.
        if (!isVirtual && !POperOptions.CanSplitOper)
        {
          if (CompletedDateTime < time.TimeEnd)
            CompletedDateTime = time.TimeEnd;
        }
        time.operIndex = add;
        Row rabMesto = time.RabMesto;
        // An uncompleted slot without a workplace is filed under this operation's workplace.
        if (rabMesto == null && !time.Completed)
          rabMesto = PRabMesto;
        if (rabMesto != null)
        {
          if (ShedulerData.RabMesta.ContainsKey(rabMesto.ObjectId))
          {
            ShedulerData.RabMesta[rabMesto.ObjectId].AddOperTime(time);
          }
        }
      }
    }
    /// <summary>
    /// The range is inclusive at both ends, so operIndex stays equal to each slot's list position
    /// after an insert or a removal.
    /// </summary>
    void UpdateOperTimeIndexes(int start, int end)
    {
      //обновляем индексы
      for (int i = start; i <= end; i++)
      {
        POperTime t = operTimes[i];
        t.operIndex = i;
      }
    }
    /// <summary>
    /// Removal relies on operIndex matching the slot's current position in operTimes. A virtual
    /// slot's id is removed from the schedule or order dictionary, and from the order's dictionary
    /// in either case.
    /// </summary>
    public void RemoveOperTime(POperTime time)
    {
      if (time == null || time.Element == null)
        return;
      int index = time.operIndex;
      operTimes.RemoveAt(index);
      UpdateOperTimeIndexes(index, operTimes.Count - 1);
      if (time.Row.DocumentType == GuidHelper.PodrazdDocDayPlane && time.Row.DocumentID == time.Row.GetLinkValue("DayPlaneRow"))
      {
        PodrazdOperTime = null;
      }
      if (time.Row.FlagExist(ObjectFlags.Virtual))
      {
        PShedulle schedule = PIzdelie.PZakaz.SD.PSchedule;
        if (schedule != null)
        {
          if (schedule.virtualOperTimes.ContainsKey(time.Row.ObjectId))
            schedule.virtualOperTimes.Remove(time.Row.ObjectId);
        }
        else
        {
          if (PIzdelie.PZakaz.virtualOperTimes.ContainsKey(time.Row.ObjectId))
            PIzdelie.PZakaz.virtualOperTimes.Remove(time.Row.ObjectId);
        }
        //для случая когда генерация идет на сервере
        if (PIzdelie.PZakaz.virtualOperTimes.ContainsKey(time.Row.ObjectId))
          PIzdelie.PZakaz.virtualOperTimes.Remove(time.Row.ObjectId);
      }
      Row rabMesto = time.RabMesto;
      // Unlike AddOperTime, a slot without a workplace falls back to this operation's workplace
      // even when the slot is completed.
      if (rabMesto == null)
        rabMesto = PRabMesto;
      if (rabMesto != null)
      {
        if (ShedulerData.RabMesta.ContainsKey(rabMesto.ObjectId))
        {
          ShedulerData.RabMesta[rabMesto.ObjectId].RemoveOperTime(time);
        }
      }
    }

    /// <summary>
    /// Slots and norms are disposed before their lists are cleared; the step-one map is only
    /// cleared.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
      foreach (POperTime time in operTimes)
      {
        time.Dispose();
      }
      operTimes.Clear();
      podrazdOperTime = null;
      foreach (PRabMestoNorma norma in rabMestaNormi)
      {
        norma.Dispose();
      }
      rabMestaNormi.Clear();
      if (step1RabMesta != null)
        step1RabMesta.Clear();
    }

    /// <summary>
    /// Holds one workplace's step-one window; Index starts at -1, which means it has not been
    /// assigned.
    /// </summary>
    public class Step1RabMestoClass
    {
      private DateTime end, start;
      private int index = -1;
      private bool closed = false;
      private bool main = false;
      private PRabMesto mesto;

      public DateTime End
      {
        get { return end; }
        set
        {
          end = value;
        }
      }

      public DateTime Start
      {
        get { return start; }
        set
        {
          start = value;
        }
      }

      public int Index
      {
        get { return index; }
        set { index = value; }
      }

      public bool Closed
      {
        get { return closed; }
        set { closed = value; }
      }

      public bool Main
      {
        get { return main; }
        set { main = value; }
      }

      public PRabMesto Mesto
      {
        get { return mesto; }
        set { mesto = value; }
      }
    }
    public class POpersSorter : IComparer<DBObject>
    {
      #region IComparer<DBObject> Members

      /// <summary>
      /// Orders links by the NomerOper string of their child rows, using a string comparison, so
      /// "10" sorts before "9". Ties are broken by row Id. Both arguments must be BaseLink
      /// instances; otherwise ChildRow is read through a null reference.
      /// </summary>
      int IComparer<DBObject>.Compare(DBObject x, DBObject y)
      {
        BaseLink bx = x as BaseLink;
        BaseLink by = y as BaseLink;
        dynamic valx = bx.ChildRow;
        dynamic valy = by.ChildRow;
        int res = ((string)valx.NomerOper).CompareTo(valy.NomerOper);
        if (res == 0)
        {
          res = (valx as Row).Id.CompareTo((valy as Row).Id);
        }
        return res;
      }

      #endregion
    }
  }
}
