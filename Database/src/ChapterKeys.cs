/*
 * Declares two string constants and ReportNameStruct. Its Create splits a report reference into a
 * name, backslash-separated arguments and a caption. The caption comes from a braced part of the
 * name, or from the DocCaption of the report that IReportManager returns.
 */
using System;

namespace Calculation.Database
{
	public class ChapterKeys
	{
		public const string System="System";
		public const string User="User";
		public ChapterKeys()
		{
		}
	}

	public class ReportNameStruct
	{
		public string Name
		{
			get{return this.name;}
			set{this.name=value;}
		}

		public System.Collections.Generic.List<string> Args
		{
			get{return args;}
			set{ args = value;}
		}

		public string Caption
		{
			get{return this.caption;}
			set{this.caption=value;}
		}

		public static ReportNameStruct Create(string name)
		{
			ReportNameStruct rs = new ReportNameStruct();
			int indx=name.IndexOf('\\');
			if (indx==-1)
			{
				rs.Name=name;
			}
			else
			{
				string first=name.Substring(0,indx).Trim();
				rs.Name=first;
				// Keeps the text from the first backslash on; splitting it gives an empty first
				// piece, which the empty check drops. For "Rep{Title}\a\ b" the name is
				// "Rep{Title}" and Args becomes a and b.
				string all=name.Substring(indx,name.Length-indx);
				string[] args=all.Split('\\');
                foreach (var var in args)
                {
					string stmp=var.Trim();
					if (stmp!=string.Empty)
					{
						rs.Args.Add(stmp);
					}
				}
			}
			string caption;
			caption=null;
			if (caption==null)
			{
				string s=rs.Name;
				int ind= s.IndexOf("{");
				if (ind!=-1)
				{
					int indend=s.IndexOf("}");
					if (indend!=-1)
					{
						// Continuing the example, Title becomes the caption and Name is cut to
						// Rep.
						s=s.Substring(ind+1,indend-ind-1);
						rs.Name=rs.Name.Substring(0,ind).Trim();
						caption=s;
					}
				}

				string oldcaption=null;
				#region Отчеты
				IReportManager irep = global::Service.ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
				if (irep != null)
				{
                        Document cr=irep.GetReportObject(rs.Name) as Document;
						if (cr!=null)
					{
						oldcaption=((Document)irep.GetReportObject(rs.Name)).DocCaption;
						s=oldcaption;
						ind= s.IndexOf("{");
						if (ind!=-1)
						{
							int indend=s.IndexOf("}");
							if (indend!=-1)
							{
								s=s.Substring(ind+1,indend-ind-1);
								// A braced part of the report's DocCaption overrides the caption
								// taken from the name.
								caption=s;
							}
						}
					}
				}
				#endregion

				if (string.IsNullOrEmpty(caption))
				{
					// With no caption found, the whole DocCaption is used, or null when no report
					// was found.
					caption=oldcaption;
				}
			}
			rs.Caption=caption;
			return rs;
		}

        private System.Collections.Generic.List<string> args = new System.Collections.Generic.List<string>();

        private string caption = null;

		private string name;
	}
}
