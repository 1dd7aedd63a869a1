using System;
using System.ComponentModel;

namespace Calculation.Database
{
	/// <summary>
	/// Permissions of one user or group on the links of one link template.
	/// </summary>
	[Serializable]
	public class LinkPermissions : ObjectPermissions
	{
		private LinkTemplate linkTemplate;

		public LinkPermissions()
		{
		}

		public LinkPermissions(LinkTemplate linkTemplate, User user)
			: base(null, user, true)
		{
			this.linkTemplate = linkTemplate;
		}

		protected LinkPermissions(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		[Browsable(false)]
		public LinkTemplate LinkTemplate
		{
			get { return linkTemplate; }
			set { linkTemplate = value; }
		}

		public override Permissions Clone()
		{
			LinkPermissions p = base.Clone() as LinkPermissions;
			p.LinkTemplate = LinkTemplate;
			return p;
		}
	}
}
