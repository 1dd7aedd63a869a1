/*
 * Carries data for an event about links: a list of links, an optional chapter, and Handled, Cancel
 * and CreateNew flags that handlers set and the raiser reads back. Link is a single-item view over
 * that list.
 */
using System;
using Calculation.Database;

namespace Calculation.Controls
{
    public class LinkDataControlEventArgs : EventArgs
    {
        private bool createNew;

        private Chapter chapter;

        private LinkList links = new LinkList();

        private bool handled = false;

        private bool cancel = false;

        public LinkDataControlEventArgs(BaseLink link)
        {
            Link = link;
        }

        public BaseLink Link
        {
            get
            {
                // Gives the first entry of Links, or null when the list is empty.
                if (links.Count > 0) return links[0];
                else return null;
            }
            set
            {
                // Replaces the list instead of appending, so afterwards Links holds exactly this
                // one value.
                links = new LinkList();
                links.Add(value);
            }
        }

        public bool Handled
        {
            get
            {
                return handled;
            }
            set
            {
                handled = value;
            }
        }

        public bool Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                cancel = value;
            }
        }

        public bool CreateNew { 
            get 
            { 
                return createNew; 
            } 
            set 
            { 
                createNew = value; 
            } 
        }

        /// <summary>
        /// Assigning a list here can carry several links, but Link still reports only the first.
        /// </summary>
        public LinkList Links { get => links; set => links = value; }
        public Chapter Chapter { get => chapter; set => chapter = value; }
    }
}
