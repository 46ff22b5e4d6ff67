/*
 * Holds one review comment with its text, author ID and name, and time, passing a fixed key to the
 * base constructor.
 */
using System;
using System.Data.Common;
using RenveFen.Utilities;

namespace RenveFen.Data {
	#region ***** ReviewCommentItem *****
	public class ReviewCommentItem : XmlObject {
		#region Fields
		public long ID;
		public string Comment;
		public int UserID;
		public string UserName;
		public DateTime CommentTime;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ReviewCommentItem() : base("revCmtItm") {
		}
		#endregion Constructor
	}
	#endregion ReviewCommentItem

}
