using System.Windows.Forms;
using Calculation.Interfaces;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.CommonControls
{
	public class AppWindow : IxsafenToolWindow
	{
		public AppWindow ( BaseForm form ): base(form)
		{
		}
		public AppWindow ()
		{
		}

		Control child;
		public Control Child
		{
			get
			{
				return child;
			}

			// Each assignment adds the control and fills the window with it. A caption control
			// also supplies the window's image, text and tab text; any other control its own text.
			set
			{
				child = value;
				Controls.Add ( child );
				child.Dock = DockStyle.Fill;

				if ( child is ICaptionControl )
				{
					Image = ( child as ICaptionControl ).Image;
					Text = ( child as ICaptionControl ).GetCaption ();
					TabText = ( child as ICaptionControl ).GetCaption ();
				}
				else
				{
					Text = TabText = child.Text;
				}
			}
		}

		/// <summary>
		/// Commands go to the child when it is a command manager, otherwise to the base window.
		/// </summary>
		public override bool Execute ( ICommand sender )
		{
			if ( child is ICommandManager )
			{
				return ( child as ICommandManager ).Execute ( sender );
			}
			return base.Execute ( sender );
		}

		public override bool Status ( ICommand sender )
		{
			if ( child is ICommandManager )
			{
				return ( child as ICommandManager ).Status ( sender );
			}
			return base.Status ( sender );
		}

		public override bool CanShowInContextMenu ( ICommand sender )
		{
			if ( child is ICommandManager )
			{
				return ( child as ICommandManager ).CanShowInContextMenu ( sender );
			}
			return base.CanShowInContextMenu ( sender );
		}
	}
}
