/*
 * Deep-copies a graph of rows, their links and their object-valued properties, starting from one
 * row or from a list of links. Each public CreateClone resets the rows map and then walks the
 * graph through CreateFullClone, which recurses into links and properties. Every visited original
 * ObjectId is recorded against its result, so later visits to that row resolve to the same object
 * unless its chapter element carries CreateOneClone. Virtual hooks (Before/After, Find, Custom,
 * CreatePropertyClone, CopyProperties, AddLink) let subclasses reuse existing objects, supply
 * their own copies or refuse property copies. The base versions clone everything.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;
using System.Xml.Schema;

namespace Calculation.Database.Service
{
	public class CloneHelper
	{
		/// <summary>
		/// Maps each visited original row's ObjectId to the object that stands in for it in the
		/// copy, which is either a new clone or the original when it is reused. Both public
		/// CreateClone overloads replace it with an empty map before walking.
		/// </summary>
		protected Dictionary<Guid, ObjectBase> rows = null;

        /// <summary>
        /// Clones the child rows of a loose list of links, with ParentObject as the main row that
        /// new clones are attached to. clone is always passed as true here, so new rows get
        /// CloneVersion, and the isNew result of CloneLinks is discarded.
        /// </summary>
        public LinkList CreateClone(LinkList links, bool createLinks, bool createProps, bool createChildRows, Row ParentObject, bool ignoreParent)
        {
            rows = new Dictionary<Guid, ObjectBase>();
            bool isNew;
            return CloneLinks(links, ParentObject, out isNew, createLinks, createProps, createChildRows, ignoreParent, true);
        }

        /// <summary>
        /// Runs before the rows map is reset, so an override still sees the map left by the
        /// previous call.
        /// </summary>
        public virtual void BeforeCreateClone(Row BaseRow, Row ParentObject)
        {

        }

		/// <summary>
		/// Starts the recursion with BaseRow as both the row to copy and its new parent row, and
		/// ParentObject as the main row that fresh clones are attached to. Returns null when the
		/// result is not a Row.
		/// </summary>
		public Row CreateClone(Row BaseRow, bool createLinks, bool createProps, bool createChildRows, Row ParentObject, bool ignoreParent,bool clone)
		{
			Row res = null;
			try
			{
                BeforeCreateClone(BaseRow, ParentObject);
                rows = new Dictionary<Guid, ObjectBase>();
                bool isNew;
				res = CreateFullClone(ParentObject, null, BaseRow, BaseRow, out isNew, createLinks, createProps, createChildRows, ignoreParent, clone) as Row;
			}
			finally
			{

			}			
			return res;
		}

		protected virtual void CopyProperties(Row source, Row dest)
		{
			dest.CopyProperties(source, CopyFieldsMode.Copy, false);
		}
		protected virtual void CopyProperties(Link source, Link dest)
		{
			dest.CopyProperties(source, CopyFieldsMode.Copy, false);
		}

		/// <summary>
		/// Makes the bare link copy: the manual-change flag is cleared on every property template
		/// and the copy is tagged ImportedTemp. CreateFullClone copies property values into it
		/// afterwards through CopyProperties.
		/// </summary>
		protected virtual Link CreateClone(Link link)
		{
            BeforeCloneLink(link);
            var res = link.Clone(true, false) as Link;
			foreach (PropertyTemplate pt in res.PropertiesTemplates)
			{
				((IElementWithProperties)res).ResetPropertyFlag(pt.Name, PropertyFlags.ManualChanged);
			}
			res.SetFlag(LinkFlagsTemp.ImportedTemp);

			return res;
		}

		/// <summary>
		/// Same steps as the link overload: clone, clear manual-change flags on every template, tag
		/// the copy ImportedTemp.
		/// </summary>
		public virtual Row CreateClone(Row r)
		{
            BeforeCloneRow(r);
            var res = r.Clone(true, false) as Row;
			foreach (PropertyTemplate pt in res.PropertiesTemplates)
			{
				((IElementWithProperties)res).ResetPropertyFlag(pt.Name, PropertyFlags.ManualChanged);
			}
			res.SetFlag(ObjectFlagsTemp.ImportedTemp);
			return res;
		}

		protected virtual Link FindClonedLink(Row mainRow, Link oldLink, Row newParentRow, Row newChild, object tag)
		{
			return null;
		}


		/// <summary>
		/// Returns the earlier result for this row from the rows map. It returns null when the row
		/// was not seen, or when its chapter element has CreateOneClone set, and then the row is
		/// processed again. handled is never set here, so CreateFullClone always continues past the
		/// base version.
		/// </summary>
		protected virtual Row FindClonedRow(Row newParentRow, Row row, Link link, ref bool handled)
		{
			handled = false;
			Row res = null;

            if (rows.ContainsKey(row.ObjectId))
			{
                if (!row.ChapterElement.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.CreateOneClone))
                {
                    res = rows[row.ObjectId] as Row;
                    return res;
                }
			}
			return res;
		}

		/// <summary>
		/// Returning true makes CreateFullClone return newChild at once. Returning false with a
		/// non-null newChild makes that object the target that the original's properties are copied
		/// into, unless one of the reuse cases below applies first.
		/// </summary>
		protected virtual bool CustomCreateClone(Row mainRow, Link oldLink, Row newParentRow, Row childRow, out Row newChild)
		{
		    newChild = null;
			return false;
		}



		/// <summary>
		/// Resolves one row: childRow if given, else the child of oldLink, and null if neither
		/// exists. The order of checks is fixed. A row whose chapter element disables cloning comes
		/// back as is and is not registered. Then FindClonedRow runs, then CustomCreateClone, and a
		/// row already in the map returns its entry. The main row's own base row, or a row already
		/// owned by mainRow (unless ignoreParent is set), is reused unchanged. Otherwise a new
		/// clone is made, and isNew is true only in that case.
		/// </summary>
		protected virtual ObjectBase CreateFullClone(Row mainRow, Link oldLink, Row newParentRow, Row childRow, out bool isNew, bool createLinks, bool createProps, bool createChildRows, bool ignoreParent, bool clone)
		{
			isNew = false;
            
			Row child = childRow;
			if (child == null) child = oldLink.ChildRow as Row;
			Row res = null;

            if (child == null) return null;

			LogManager.Add("CREATECLONE " + child.Id.ToString()+" "+ child.ToString()+" "+ child.Chapter.Type, false);

            if (!child.ChapterElement.CreateClone) return child;

            bool handled = false;
			res = FindClonedRow(newParentRow, child, oldLink, ref handled);
			if (handled) return res;			
			
            if (res == null)
            {
				handled = CustomCreateClone(mainRow, oldLink, newParentRow, child, out res);
			    if (handled) return res;
            }

            // Returns early for a row already recorded, so its links and properties are not walked
            // a second time.
            if (res != null && rows.ContainsKey(child.ObjectId))
			{
                return res;
			}

			if (mainRow is ContentObjectRow && (mainRow as ContentObjectRow).BaseRow.Id == child.Id)
			{
				res = child;
			}
			else
			{
                if (mainRow != null && !ignoreParent && child.ParentObjId == mainRow.Id)
				{
					res = child;
				}
				else
				{
	                if (res == null)					
					{
						res = CreateClone(child);
						CopyProperties(child, res);
						isNew = true;
					}
					else
					{
						CopyProperties(child, res);
					}
				}
			}

			// Registered before links and properties are walked, so a path leading back to this
			// row finds it in the map instead of cloning it again.
			rows[child.ObjectId] = res;

			// Only fresh clones are re-homed: they are detached from the old parent, given mainRow
			// as owner, versioned by the clone flag, given mainRow's creation time when mainRow
			// exists, and given a cleared ReplacedId. Reused rows keep all of these values.
			if (isNew)
			{
                if (res.Parent != null) res.DeleteParent();
				res.ParentObject = mainRow;

                if (clone)
                    res.Version = VersionType.CloneVersion;
                else
                    res.Version = VersionType.BaseVersion;

				if (mainRow != null)
				  res.CreationTime = mainRow.CreationTime;
				res.ReplacedId = Guid.Empty;
			}
            
            if (createLinks)
			{
	            // Each link of the original is rebuilt on res, recursing with res as the new
	            // parent row. A link whose child resolves to null is skipped.
	            foreach (Link oldLinkChild in child.AllLinks)
				{

					LogManager.Add("CREATECLONELink " + oldLinkChild.Id.ToString(), false);

					bool isChildNew;
					ObjectBase newChildRow = CreateFullClone(mainRow, oldLinkChild, res, null, out isChildNew, createLinks, createProps, createChildRows, ignoreParent, clone);

					if (newChildRow != null)
					{
                        isChildNew = isChildNew||(newChildRow.ObjectId != oldLinkChild.ChildRow.ObjectId);

						Link link = FindClonedLink(mainRow, oldLinkChild, res, newChildRow as Row, null);

						// With the base FindClonedLink this branch always runs, so every link gets
						// a fresh copy even when its child row was reused as the original.
						if (link == null)
						{
							link = CreateClone(oldLinkChild);
							CopyProperties(oldLinkChild, link);
							link.ChildRow = newChildRow;

							AddLink(res, link);
						}
						else
						{
							CopyProperties(oldLinkChild, link);
						}
                        if (createProps)
                        {
                            foreach (PropertyTemplate pt in oldLinkChild.PropertiesTemplates)
                            {
                                // Object-valued link properties go through the same recursion, so
                                // a row they point to shares its clone with every other reference
                                // to it that resolves through the map.
                                if (oldLinkChild[pt.Name] is ObjectBase)
                                {
                                    if (CreatePropertyClone(link, oldLinkChild, pt.Name, child[pt.Name]))
                                    {
                                        LogManager.Add("CREATECLONEProp " + pt.Name, false);
                                        bool isPropNew;
                                        link[pt.Name] = CreateFullClone(mainRow, null, res, oldLinkChild[pt.Name] as Row, out isPropNew, createLinks, createProps, createChildRows, ignoreParent, clone);
                                    }
                                }
                            }
                        }
                        AfterCloneLink(oldLinkChild, link);
					}
				}
			}




			if (createProps)
			{
				foreach (PropertyTemplate pt in child.PropertiesTemplates)
				{
					if (child[pt.Name] is ObjectBase )
					{
                        // A property that points back at the main row keeps that reference instead
                        // of being cloned. A null mainRow or ignoreParent removes this exception.
                        if (mainRow==null || ignoreParent || (child[pt.Name] as ObjectBase).ObjectId != mainRow.ObjectId)
                        {
                            if (CreatePropertyClone(res, child, pt.Name, child[pt.Name]))
                            {

                                Row nv = child[pt.Name] as Row;

                                bool isPropNew;
                                res[pt.Name] = CreateFullClone(mainRow, null, res, nv, out isPropNew, createLinks, createProps, createChildRows, ignoreParent, clone);
                            }
                        }
					}
				}
			}

			// Reached only by rows that pass every early return, so rows settled by a hook, left
			// uncloned or found already in the map get no AfterCloneRow call.
			AfterCloneRow(child, res);
			return res;
		}

		public virtual bool CreatePropertyClone(Row newChild, Row oldChild, string propertyName, object propValue)
		{
			return true;
		}

		public virtual bool CreatePropertyClone(Link newLink, Link oldLink, string propertyName, object propValue)
		{
			return true;
		}

		protected virtual void AddLink(Row row, Link link)
		{
            row.AddLink(link);
		}

		protected virtual Link AddLink(Row row, Row childRow)
		{
			return row.AddLink(childRow);
		}

		protected virtual void AfterCloneRow(Row oldChild, Row newChild)
		{
		}

		protected virtual void AfterCloneLink(Link oldLink, Link newLink)
		{
		}

		protected virtual void BeforeCloneRow(Row oldChild)
		{
		}

		protected virtual void BeforeCloneLink(Link oldLink)
		{
		}

		/// <summary>
		/// Builds link clones and returns them in res; links whose child row yields no clone are
		/// not returned.
		/// </summary>
		private LinkList CloneLinks(LinkList links, Row mainRow, out bool isNew, bool createLinks, bool createProps, bool createChildRows, bool ignoreParent, bool clone)
		{
			LinkList res = new LinkList();
			isNew = false;
			foreach (Link oldLinkChild in links)
			{
				bool isChildNew;
				// newParentRow is null here, so the hooks get no new parent row for these
				// top-level links.
				ObjectBase newChildRow = CreateFullClone(mainRow, oldLinkChild, null, null, out isChildNew, createLinks, createProps, createChildRows, ignoreParent, clone);

				// A link counts as changed when its child was newly cloned or replaced by a
				// different object, and only then is the link copied.
				isChildNew = isChildNew || (newChildRow != null && newChildRow.ObjectId != oldLinkChild.ChildRow.ObjectId);
               
                
                // Defaults to the original link, so unchanged links are returned as they are.
                Link link = oldLinkChild;

				if (newChildRow != null)
				{
					if (isChildNew)
					{
						isNew = true;
						link = oldLinkChild.Clone(true, false) as Link;
                        link.ChildRow = newChildRow;
					}

                    // When the link was not copied, these assignments write into the original
                    // link.
                    if (createProps)
                    {
                        foreach (PropertyTemplate pt in oldLinkChild.PropertiesTemplates)
                        {
                            if (oldLinkChild[pt.Name] is ObjectBase)
                            {
                                bool isPropNew;
                                link[pt.Name] = CreateFullClone(mainRow, null, null, oldLinkChild[pt.Name] as Row, out isPropNew, createLinks, createProps, createChildRows, ignoreParent, clone);
                            }
                        }
                    }
                    res.Add(link);
                }
			}
            return res;
		}
	}
}
