/*
 * Finds, for a child row that has just been cloned under a new parent row, which of the parent's
 * own links should stand for the cloned link. The search depends on the child's chapter type. Each
 * type uses its own matching rules: the child row, the IzdelieLink value, the operation, the
 * position, the material, or OldMaterial. Any link found is then flagged before it is returned.
 */
using Calculation.Database;
using Calculation.Database.Service;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Controls;

namespace Proizvodstvo.Plugin.Client {
	public partial class ZakazCloneHelper : CloneHelper {
		/// <summary>
		/// Returns null when no branch matches. Because the flagging sits in the finally block, it
		/// also runs on the early returns inside the try.
		/// </summary>
		override protected Link FindClonedLink( Row mainRow, Link oldLink, Row newParentRow, Row newChild, Object tag ) {
			Link result = null;
			try {
				// This branch is skipped when there is no new parent row.
				if ( ( newChild.ChapterElement as BaseChapter ).Type == "Izdelie" && newParentRow != null ) {
					LinkList payment1 = newParentRow.OwnLinks.FindChapterLinks( "Izdelie" );
					LinkList alllinks;
					if ( oldLink != null ) {
						// Keeps only links to newChild that carry a non-empty IzdelieLink. If any
						// exist, the match must be on IzdelieLink equal to the old link's
						// ObjectId.
						alllinks = new LinkList( ( from x in payment1
										where ( x as Link ).ChildRow == newChild && ( x as IElementWithProperties ).GetLinkValue( "IzdelieLink" ) != Guid.Empty
										select x as Link ) as IEnumerable<DBObject> );
						if ( alllinks.Count > 0 ) {
							alllinks = new LinkList( ( from x in alllinks
											  where ( x as IElementWithProperties ).GetLinkValue( "IzdelieLink" ) == oldLink.ObjectId
											  select x as Link ) as IEnumerable<DBObject> );
							if ( alllinks.Count > 0 )
								result = alllinks.First as Link;
							// Returns even when the IzdelieLink filter left nothing, so the
							// child-row and OldMaterial fallbacks below are never tried in that
							// case.
							return result;
						}
					}
					if ( result == null ) {
						// Without IzdelieLink candidates, takes the first link to newChild.
						// Failing that, it takes a link whose dynamically resolved OldMaterial is
						// newChild.
						result = payment1.Find( x => (x as Link).ChildRow == newChild ) as Link;
						if ( result == null )
							result = payment1.Find( x => (x as dynamic).OldMaterial == newChild ) as Link;
					}
				}
				// The Oper, RabMestoNorma, Tool and TechProcess branches simply take the first
				// link to newChild in the matching chapter.
				if ( ( newChild.ChapterElement as BaseChapter ).Type == "Oper" ) {
					result = (from x in(newParentRow.OwnLinks.FindChapterLinks( "Oper" )) where( x as Link ).ChildRow == newChild select x).FirstOrDefault() as Link;
				}
				if ( ( newChild.ChapterElement as BaseChapter ).Type == "RabMestoNorma" ) {
					result = (from x in(newParentRow.OwnLinks.FindChapterLinks( "RabMestoNorma" )) where( x as Link ).ChildRow == newChild select x).FirstOrDefault() as Link;
				}
				if ( ( newChild.ChapterElement as BaseChapter ).Type == "Tool" ) {
					result = (from x in newParentRow.OwnLinks.FindChapterLinks( "Tool" ) where( x as Link ).ChildRow == newChild select x).FirstOrDefault() as Link;
				}
				if ( ( newChild.ChapterElement as BaseChapter ).Type == "TechProcess" ) {
					result = (from x in newParentRow.OwnLinks.FindChapterLinks( "TechProcess" ) where ( x as Link ).ChildRow == newChild select x).FirstOrDefault() as Link;
				}
				if ( ( newChild.ChapterElement as BaseChapter ).Type == "AllPocup" ) {
					LinkList payment1 = newParentRow.OwnLinks.FindChapterLinks( "AllPocup" );
					
					// сначала пробуем найти связь по ссылке на объект. Если найдено несколько - берем по детали, для которой создается операция
					if ( oldLink != null ) {
						LinkList alllinks = new LinkList( ( from x in payment1
										where ( x as Link ).ChildRow == newChild && ( x as IElementWithProperties ).GetLinkValue( "IzdelieLink" ) != Guid.Empty
										select x as Link ) as IEnumerable<DBObject> );
						if ( alllinks.Count > 0 ) {
							alllinks = new LinkList( ( from x in alllinks
											  where ( x as IElementWithProperties ).GetLinkValue( "IzdelieLink" ) == oldLink.ObjectId
											  select x as Link ) as IEnumerable<DBObject> );
							if ( alllinks.Count > 0 )
								result = alllinks.First as Link;
							return result;
						}
					}

					// если не нашли по объекту - ищем по позиции и
					if ( result == null && oldLink != null && oldLink.Row.Chapter.IChapter.Type == "Oper" ) {
						Row newoper = tag as Row;
						result = payment1.Find( x => (x as Link).ChildRow == newChild && (x as dynamic).Oper == newoper ) as Link;
						if ( result == null )
							result = payment1.Find( x => (x as Link).ChildRow == newChild && (x as dynamic).Oper == null ) as Link;
					} else {
						// A null oldLink drops the position test. Otherwise, an old Position of 3
						// matches only candidates at position 3, first among those without an
						// operation, then among any.
						result = payment1.Find( x => (x as Link).ChildRow == newChild && (x as dynamic).Oper == null && ( oldLink == null || (x as dynamic).Position == (oldLink as dynamic).Position ) ) as Link;
						if ( result == null )
							result = payment1.Find( x => (x as Link).ChildRow == newChild && ( oldLink == null || (x as dynamic).Position == (oldLink as dynamic).Position ) ) as Link;
					}
					if ( result == null ) {
						result = payment1.Find( x => (x as dynamic).OldMaterial == newChild ) as Link;
					}
				}
				if ( ( newChild.ChapterElement as BaseChapter ).Type == "Waste" ) {
					// For waste, tag is the material row. When it is given, the link's Material
					// must match it as well.
					Row material = tag as Row;
					if (material != null)
						result = newParentRow.OwnLinks.FindChapterLinks( "Waste" ).Find( x => ( x as Link ).ChildRow == newChild && ( x as dynamic ).Material == material ) as Link;
					else
						result = (from x in(newParentRow.OwnLinks.FindChapterLinks( "Waste" )) where ( x as Link ).ChildRow == newChild select x).FirstOrDefault() as Link;
				}
			} finally {
				if ( result != null ) {
					result.SetFlag( LinkFlagsTemp.NotModifyed );
					// CloneIndependently and UseOwnPosition are set only when ImportedIzdelie is
					// false.
					if ( !ImportedIzdelie ) {
						result.SetFlag( LinkFlags.CloneIndependently );
						result.SetFlag( LinkFlags.UseOwnPosition );
					}
				}
			}
			return result;
		}
	}
}
