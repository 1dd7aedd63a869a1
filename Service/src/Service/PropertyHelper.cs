/*
 * Holds fixed string values under constant names: three words for yes, no and ask, then a long
 * list of identifiers. Most values repeat their constant's name exactly. Where a value differs
 * from its name, the string value is what any comparing or storing code sees, not the name. These
 * are const, so each value is compiled into the code that uses it, and changing one means
 * rebuilding every calling assembly.
 */
namespace Service
{
    /// <summary>
    /// Every member is a const string, so the class holds no state.
    /// </summary>
    public class PropertyHelper
    {
        /// <summary>
        /// Yes, No and Ask hold Russian words rather than their own names, so code that matches
        /// them must use these constants, not English text.
        /// </summary>
        public const string Yes = "Да";
        public const string No = "Нет";
        public const string Ask = "Спросить";

        /// <summary>
        /// From here on, each value equals its constant's name unless noted. Renaming a constant
        /// alone therefore leaves the stored string unchanged.
        /// </summary>
        public const string DocumentRow = "DocumentRow";
        public const string BarCode = "BarCode";
        public const string Name = "Name";
        public const string OperName = "OperName";
        public const string Caption = "Caption";
        public const string Description = "Description";
        public const string LinkName = "LinkName";
        public const string LinkDescription = "LinkDescription";
        public const string Comment = "Comment";
        public const string Ed_Izm = "Ed_Izm";
        public const string Money_Type = "Money_Type";
        public const string Fix_Cena = "Fix_Cena";
        /// <summary>
        /// C1Code holds "Code", the same value as Code further down, so the two cannot be told
        /// apart by value. C1Ostatok likewise drops the C1 prefix, while C1Cena, C1SetAnalog and
        /// C1Prioretet keep it.
        /// </summary>
        public const string C1Code = "Code";
        public const string C1Cena = "C1Cena";
        public const string C1Ostatok = "Ostatok";
        public const string C1SetAnalog = "C1SetAnalog";
        public const string C1Prioretet = "C1Prioretet";
        public const string AutoUpdate = "AutoUpdate";
        public const string CanUpdate = "CanUpdate";

        public const string Cena = "Cena";
        public const string Kolvo = "Kolvo";
        public const string HasDocs = "HasDocs";
        public const string Summa = "Summa";
        /// <summary>
        /// Each F_ constant here and below is a separate string from its unprefixed partner, for
        /// example F_Summa and Summa, so the two never match each other.
        /// </summary>
        public const string F_Summa = "F_Summa";

        public const string LinkF_Cena = "LinkF_Cena";
        public const string LinkCena = "LinkCena";
        /// <summary>
        /// The Itogo_ constants, including the _Kolvo variants, all keep the value-equals-name
        /// pattern.
        /// </summary>
        public const string Itogo_Storon = "Itogo_Storon";
        public const string Itogo_Pocup = "Itogo_Pocup";
        public const string Itogo_Mater = "Itogo_Mater";
        public const string Itogo_MaterOsn = "Itogo_MaterOsn";
        public const string Itogo_MaterVs = "Itogo_MaterVs";
        public const string Itogo_Mater_Kolvo = "Itogo_Mater_Kolvo";
        public const string Itogo_MaterVs_Kolvo = "Itogo_MaterVs_Kolvo";
        public const string Itogo_MaterOsn_Kolvo = "Itogo_MaterOsn_Kolvo";
        public const string Itogo_Othodi = "Itogo_Othodi";
        public const string Itogo_All_Mater = "Itogo_All_Mater";
        public const string Itogo_All_Priobret = "Itogo_All_Priobret";
        public const string Itogo_All_Mater_Kolvo = "Itogo_All_Mater_Kolvo";
        public const string Itogo_Sb = "Itogo_Sb";
        public const string Itogo_Det = "Itogo_Det";
        public const string Itogo_F_Sb = "Itogo_F_Sb";
        public const string Itogo_F_Det = "Itogo_F_Det";
        public const string Itogo_Trud = "Itogo_Trud";
        public const string Itogo_Oper1 = "Itogo_Oper1";
        public const string Itogo_Oper2 = "Itogo_Oper2";
        public const string Razryd = "Razryd";
        public const string RazrydCoef = "RazrydCoef";
        public const string NomerOper = "NomerOper";
        public const string Trud = "Trud";
        public const string TPz = "TPz";
        public const string TSh = "TSh";
        public const string TPzPlan = "TPzPlan";
        public const string TShPlan = "TShPlan";
        public const string KolIzd = "KolIzd";
        public const string Coef = "Coef";
        public const string OperCena1 = "OperCena1";
        public const string OperSumma1 = "OperSumma1";
        public const string OperCena2 = "OperCena2";
        public const string OperSumma2 = "OperSumma2";
        public const string Nalog_Energia = "Nalog_Energia";
        public const string Nalog_Osn_Zarplata = "Nalog_Osn_Zarplata";
        public const string Nalog_Dop_Zarplata = "Nalog_Dop_Zarplata";
        public const string Nalog_Nachisl = "Nalog_Nachisl";
        public const string Nalog_Naklad_Rashod = "Nalog_Naklad_Rashod";
        public const string Nalog_ObHoz_Rashod = "Nalog_ObHoz_Rashod";
        public const string Nalog_Proch_Viplati = "Nalog_Proch_Viplati";
        public const string Nalog_Premia = "Nalog_Premia";
        public const string Nalog_Kommerch_rashodi = "Nalog_Kommerch_rashodi";
        public const string Sebestoim = "Sebestoim";
        public const string Poln_Sebestoim = "Poln_Sebestoim";
        public const string F_Poln_Sebestoim = "F_Poln_Sebestoim";
        public const string Pribil = "Pribil";
        public const string F_Pribil = "F_Pribil";
        public const string Pribil_Proc = "Pribil_Proc";
        public const string F_Pribil_Proc = "F_Pribil_Proc";
        public const string Opt_Cena = "Opt_Cena";
        public const string F_Opt_Cena = "F_Opt_Cena";
        public const string Nalog_Edplatej = "Nalog_Edplatej";
        public const string F_Nalog_Edplatej = "F_Nalog_Edplatej";

        public const string F_Cena = "F_Cena";
        public const string Storon_Izd = "Storon_Izd";
        public const string StoronType = "StoronType";
        public const string Subst_From = "Subst_From";
        public const string Subst_To = "Subst_To";
        public const string Izdelie = "Izdelie";
        public const string OperCena = "OperCena";
        public const string Oper = "Oper";
        public const string Applyed = "Applyed";
        /// <summary>
        /// DocumentNumber holds "DocNumber", which is shorter than the constant name, so code that
        /// uses the literal must write "DocNumber".
        /// </summary>
        public const string DocumentNumber = "DocNumber";
        public const string IsStoron = "IsStoron";
        public const string FIO = "FIO";
        public const string TabelNomer = "TabelNomer";
        public const string WorkerRazryd = "WorkerRazryd";
        public const string Worker = "Worker";
        public const string Code = "Code";
        public const string NarydDate = "NarydDate";
        public const string NarydOper = "NarydOper";
        public const string NarydPos = "NarydOper";
        public const string InvNomer = "InvNomer";
        public const string ModelStanok = "ModelStanok";
        public const string RabMesto = "RabMesto";

        public const string OperType = "OperType";

        public const string OperBegin = "OperBegin";
        public const string OperLength = "OperLength";
        /// <summary>
        /// IsDocApplyed holds "ItemApplied". That value follows the naming of ItemAppliedBy,
        /// ItemAppliedDate and ItemAppliedTime below, not its own constant name.
        /// </summary>
        public const string IsDocApplyed = "ItemApplied";
        public const string ItemAppliedBy = "ItemAppliedBy";
        public const string ItemAppliedDate = "ItemAppliedDate";
        public const string ItemAppliedTime = "ItemAppliedTime";
        public const string ItemSavedBy = "ItemSavedBy";
        public const string Status = "Status";
    }
}
