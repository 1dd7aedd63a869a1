/*
 * Turns a SELECT command string into a Query object. Parse stores the tokenizer, object type and
 * parameter values in fields and starts the parse. SelectExpression then resolves the FROM target,
 * calls WhereClause and SortClause when their keywords appear, and fills the shared Query field.
 * WhereClause consumes the '?' parameters in order. Finally Parse calls Query.Update and builds
 * QueryText with the parameters written inline. Each Parse call replaces these per-call fields, so
 * one instance holds the state of one parse at a time.
 */
using System;
using System.Collections.Generic;

namespace Calculation.Database
{
	internal class QueryParser
	{
		[NonSerialized]
		private IDatabaseConnector connector;

		public QueryParser(IDatabaseConnector connector)
		{
			Connector = connector;
		}
		Tokenizer tokenizer;
		ObjectType type;
		object[] values;
		Query Query;

		/// <summary>
		/// The field list accepts only a single '*'. Any other token is left in place for the FROM
		/// match.
		/// </summary>
		void FieldList()
		{
			if (tokenizer.Token == "*") // wildcard
				tokenizer.Match("*");
		}
		/// <summary>
		/// Each sort item is a name or a Type.name pair. The token after the item is always
		/// consumed, whether or not it is DESC. Items repeat until the tokenizer returns an empty
		/// token, so ORDER BY must come last in the command.
		/// </summary>
		void SortClause()
		{
			tokenizer.Match("ORDER");
			tokenizer.Match("BY");
			List<SortCondition> SortConditions = new List<SortCondition>();
			do
			{
				string name = tokenizer.Token;
				string typeName = null;
				tokenizer.GetToken();

				if (tokenizer.Token == ".")
				{
					typeName = name;
					tokenizer.GetToken();
					name = tokenizer.Token;
					tokenizer.GetToken();
				}

				SortOrders order = SortOrders.ASC;
				if (tokenizer.Token == "DESC")
				{
					order = SortOrders.DESC;
				}
				tokenizer.GetToken();
			
				Fields field = new Fields();
				SortCondition sortCond = null;
				// A name that parses as a Fields member becomes a field sort; any other name
				// becomes a sort by property name.
				bool isSortField = Enum.TryParse<Fields>(name, out field);
				typeName = GetTypeName(typeName);
				if (isSortField)
				{
					sortCond = new SortCondition(field, order);
				}
				else
				{
					sortCond = new SortCondition(name, order);
				}
				sortCond.TableName = typeName;
				SortConditions.Add(sortCond);
			} while (tokenizer.Token != "");
			Query.sortConditions = SortConditions.ToArray();
		}
		/// <summary>
		/// Reads conditions of the form [AND|OR] (... [Type.]name op value ...) for as long as AND
		/// or OR follows. For example, 'WHERE (Name = ? OR Code = 5)' yields two conditions. The
		/// first is Name with logical NONE, one opening group and the first parameter. The second
		/// is Code with OR, the literal "5" and one closing group.
		/// </summary>
		void WhereClause()
		{
			tokenizer.Match("WHERE");
			List<FieldCondition> fieldConditions = new List<FieldCondition>();
			List<PropertyCondition> propConditions = new List<PropertyCondition>();
			List<CustomPropertyCondition> customPropConditions = new List<CustomPropertyCondition>();
			// cur points to the next unused parameter value. index numbers the conditions from 1
			// in the order they are read.
			int cur = 0;
			int index = 0;
			do
			{
				string logicalOp = tokenizer.Token;
				LogicalOperators logical = GetLogicalOperator(logicalOp);
				if (logical != LogicalOperators.NONE)
					tokenizer.GetToken();

				int beginGroup = 0, endGroup = 0;
				while (tokenizer.Token == "(") {
					beginGroup++;
					tokenizer.GetToken(); 
				}
				string name = tokenizer.Token;
				if (name != "")
				{
					string typeName = null;
					tokenizer.GetToken();
					if (tokenizer.Token == ".")
					{
						typeName = name;
						tokenizer.GetToken();
						name = tokenizer.Token;
						tokenizer.GetToken();
					}
				

					string op = tokenizer.Token;
					tokenizer.GetToken();
					// NOT is joined with the following word, so that 'NOT START', 'NOT END' and
					// 'NOT CONTAIN' map to the negated operators in GetRelOperator.
					if (op == "NOT") {
						op = op + " " + tokenizer.Token;
						tokenizer.GetToken();
					}
					string value = tokenizer.Token;
					// parameter
					object val = value;
					if (value == "?")
					{
						// When there are more '?' placeholders than supplied values, a
						// QuerySyntaxException is thrown.
						if (cur >= values.Length)
						{
							throw new QuerySyntaxException("Недостаточно параметров");
						}
						val = values[cur];
						cur++;
					}

					tokenizer.GetToken();
					while (tokenizer.Token == ")") {
						endGroup++;
						tokenizer.GetToken();
					}
                    
					index++;
					// field condition
					bool isField = false;

					Fields field = Fields.ObjectData;
					LinkFields linkField = LinkFields.ObjectData;
					// A missing or unrecognized prefix gives ConditionType.Objects.
					ConditionType objType = GetObjectType(typeName);

                    // Enum.TryParse is case-sensitive as called here, so this spelling is mapped
                    // to the enum member's name.
                    if (name == "DocumentId") name = "DocumentID";
						
					// Under a Links prefix the name is checked against LinkFields; under any other
					// prefix it is checked against Fields.
					if (objType == ConditionType.Links)
					{
						isField = Enum.TryParse<LinkFields>(name, out linkField);
					}
					else
					{
						isField = Enum.TryParse<Fields>(name, out field);
                    }

					// A known field with no prefix, or with one of these five prefixes, becomes a
					// FieldCondition. A condition with any other prefix goes into neither list.
					if (isField &&
						(typeName == null || typeName == "Objects" || typeName == "Links" || typeName == "Parent" || typeName == "Object"))
					{
						if (isField)
						{
							FieldCondition cond = null;
							if (objType == ConditionType.Links)
							{
								cond = new FieldCondition(linkField, GetLogicalOperator(logicalOp), GetRelOperator(op), val);
							}
							else
							{
								cond = new FieldCondition(field, GetLogicalOperator(logicalOp), GetRelOperator(op), val);
							}
							cond.BeginGroupCount = beginGroup;
                            cond.EndGroupCount = endGroup;
							cond.Index = index;
							cond.Type = objType;
							// A condition whose CanUse returns false is still read but is not
							// kept, and index has already advanced past it.
							if (cond.CanUse())
								fieldConditions.Add(cond);
						}
					}
					// Names that are not fields become property conditions under the same set of
					// prefixes.
					if ((typeName == "Objects" || typeName == "Links" || typeName == "Parent" || typeName == "Object" || typeName == null) && !(isField))
					{
						{
							ConditionType propType = GetObjectType(typeName);
							PropertyCondition propCond = new PropertyCondition(name, val, GetLogicalOperator(logicalOp), GetRelOperator(op));
							propCond.BeginGroupCount = beginGroup;
							propCond.EndGroupCount = endGroup;
							propCond.Index = index;
							propCond.Type = propType;
							if (propCond.CanUse())
								propConditions.Add(propCond);
						}
					}
				}
			} while (tokenizer.Token == "AND" || tokenizer.Token == "OR");
			Query.fieldConditions = fieldConditions.ToArray();
			Query.propConditions = propConditions.ToArray();
			// Nothing in this method adds to customPropConditions, so it is stored as an empty
			// array.
			Query.customPropConditions = customPropConditions.ToArray();
		}
		string GetTypeName(string s)
		{
			if (s == null)
				return null;
			ConditionType st = ConditionType.Objects;
			if (!Enum.TryParse<ConditionType>(s, out st))
				st = ConditionType.Objects;
			string res = st.ToString();
			return s;
		}

		ConditionType GetObjectType(string s)
		{
			ConditionType st = ConditionType.Objects;
			if (!Enum.TryParse<ConditionType>(s, out st))
				st = ConditionType.Objects;
			return st;
		}
		/// <summary>
		/// Operator text that matches no case falls back to Equal.
		/// </summary>
		RelationalOperators GetRelOperator(string s)
		{
			
			RelationalOperators x = RelationalOperators.Equal;
			switch (s)
			{
				case "=": x = RelationalOperators.Equal; break;
				case "<>": x = RelationalOperators.NotEqual; break;
				case ">": x = RelationalOperators.Greater; break;
				case ">=": x = RelationalOperators.GreaterOrEqual; break;
				case "<": x = RelationalOperators.Less; break;
				case "<=": x = RelationalOperators.LessOrEqual; break;
				case "IN": x = RelationalOperators.In; break;
				case "END": x = RelationalOperators.EndString; break;
				case "START": x = RelationalOperators.StartString; break;
				case "NOT END": x = RelationalOperators.NotEndString; break;
				case "NOT START": x = RelationalOperators.NotStartString; break;
				case "CONTAIN": x = RelationalOperators.Substring; break;
				case "NOT CONTAIN": x = RelationalOperators.NotSubstring; break;
			}
			return x;
		}
		/// <summary>
		/// Any token other than AND or OR gives NONE, which is what the first condition gets.
		/// </summary>
		LogicalOperators GetLogicalOperator(string s)
		{
			LogicalOperators x = LogicalOperators.NONE;
			switch (s)
			{
				case "AND": x = LogicalOperators.AND; break;
				case "OR": x = LogicalOperators.OR; break;
			}
			return x;
		}
		public  IDatabaseConnector Connector
		{
			get
			{
				return connector;
			}
			set { connector = value; }
		}
		/// <summary>
		/// Parses SELECT [*] FROM [(partId)][.]Chapter[.ChildChapter] [WHERE ...] [ORDER BY ...]
		/// and resolves chapter names within the chosen part.
		/// </summary>
		void SelectExpression()
		{
			tokenizer.Match("SELECT");
			Query = new Query();
			FieldList();
			tokenizer.Match("FROM");

			Part targetPart = Connector.CurrentPart;
			// '(5)' selects part 5 from DataSchema, and both the id and the closing bracket are
			// skipped. Without it the connector's current part is used. A non-numeric id makes
			// int.Parse throw.
			if (tokenizer.Token == "(")
			{
				tokenizer.GetToken();
				string PartIdString = tokenizer.Token;
				targetPart = DataSchema.Instance.Parts.FindById(int.Parse(PartIdString)) as Part;
				tokenizer.GetToken();
				tokenizer.GetToken();
			}
			if (tokenizer.Token == ".")
				tokenizer.GetToken();

			string chapterName = tokenizer.Token;

			ChapterElement ch = null;
			if (targetPart != null)
				ch = targetPart.FindChapter(chapterName) as ChapterElement;

			// If the chapter is not found, the query keeps no chapter, and no chapter filter is
			// added further down.
			if (ch != null)
			{
				Query.PartId = targetPart.Id;
				Query.ChapterGuid = ch.IChapter.ProductId;
				Query.ChildChapter = ch;
			}
			else
			{
			}
            Query.ObjectType = type;
       
			tokenizer.GetToken();
			// A second, dotted name makes the first chapter the parent and the second the child.
			// The child must appear among the parent's consisted chapters; otherwise an
			// ArgumentException is thrown.
			if (tokenizer.Token == ".")
			{
				Query.ParentChapterGuid = Query.ChapterGuid;
				Query.ParentChapter = ch;
				tokenizer.GetToken();
                string childChapterName = tokenizer.Token;
                if (targetPart != null)
                {
                    ch = targetPart.FindChapter(tokenizer.Token) as ChapterElement;
                    if (ch != null)
                    {
                        Query.ChapterGuid = ch.IChapter.ProductId;
                        Query.ChildChapter = ch;
                        if (Query.ParentChapter != null && ch != null)
                        {
                            LinkTemplate lt = (Query.ParentChapter as ChapterElement).ConsistedChapters.FindByChildChapterId(ch.ProductId, true);
                            if(lt != null)
                                Query.LinkTemplate =  lt;
                            else throw new ArgumentException(string.Format("Раздел '{0}' в составе раздела '{1}' не найден", childChapterName, chapterName));
                        }
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("Раздел '{0}' не найден", childChapterName));
                    }
                }
				
				tokenizer.GetToken();
			}

			if (tokenizer.Token == "WHERE")
			{
				WhereClause();
			}
            
            // When there is no parent chapter, the query is limited to the chapter and its sub
            // chapters. For a chapter with two sub chapters this adds ChapterId = chapter (AND,
            // first), then OR sub1, then OR sub2 (last), and finally AND PartId.
            if (Query.ParentChapterGuid == Guid.Empty)
            {
                if (ch != null)
                {
                    BaseChapterList allEl = new BaseChapterList();

                    allEl = ch.GetChildChapters();
                    allEl.Insert(0, ch);
                    BaseChapterList chs = new BaseChapterList();
                    foreach (BaseChapter bch in allEl)
                    {
                        // Descendants that implement IChapter but not ISubChapter are skipped. The
                        // chapter itself and descendants that are not IChapter are kept.
                        if (bch != ch && bch is IChapter)
                        {
                            if (!(bch is ISubChapter))
                                continue;
                        }
                        chs.Add(bch);
                    }
                    for (int i = 0; i < chs.Count; i++)
                    {
                        BaseChapter bc = chs[i];
                        LogicalOperators lo = LogicalOperators.OR;
                        bool first = false;
                        bool last = false;
                        if (i == 0)
                        {
                            lo = LogicalOperators.AND;
                            first = true;
                        }
                        if (i == chs.Count - 1)
                        {
                            last = true;
                        }
                        FieldCondition fc = new FieldCondition(Fields.ChapterId, lo, RelationalOperators.Equal, bc.ProductId,null, first, last, i);
                        Query.AddFieldCondition(fc);
                    }
                    FieldCondition fcPart = new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, ch.Config.Part.Id);
                    Query.AddFieldCondition(fcPart);
                }
            }

            if (tokenizer.Token == "ORDER") // order by clause
			{
				SortClause();
			}
		}

		void Expression()
		{
			if (tokenizer.Token == "SELECT")
			{
				SelectExpression();
			}
			else
			{
				throw new QuerySyntaxException("Syntax Error: Expected \"select\" clause");
			}
		}
		/// <summary>
		/// Returns the parsed Query with QueryText set to the command, where each '?' is replaced
		/// in order by its quoted parameter. A Row parameter contributes its ObjectId. For example,
		/// 'WHERE Code = ?' with the value 5 becomes "WHERE Code = '5'".
		/// </summary>
		public Query Parse(string command, ObjectType objType, params object[] values)
		{
			tokenizer = new Tokenizer(command);
			type = objType;
			this.values = values;
			Expression();
			Query.Update();
            string str = command;
            int i = 0;
            int start = 0;
            while (str.IndexOf('?', start) != -1)
            {
                int j = str.IndexOf('?', start);
				object t = "";
				if (values[i] is Row) {
					t = (values[i] as Row).ObjectId;
				}
				else {
					t = Convert.ToString(values[i]);
				}
                string inserted = "'" + t + "'";
                str = str.Substring(0, j) + inserted + str.Substring(j + 1, str.Length - (j + 1));
                // Resuming the search after the inserted text means a '?' inside a substituted
                // value is not replaced again.
                start = j + inserted.Length;
                i++;
            }
            Query.QueryText = str;
			return Query;
		}
	}
}
