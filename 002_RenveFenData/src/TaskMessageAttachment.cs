/*
 * Holds an attachment record: a Guid ID, sequence, name, size and two dates; the constructor
 * passes "tskMsgAtt" to XmlObject.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	public class TaskMessageAttachment : XmlObject
	{
		public Guid ID;
		public int Sequence;
		public string Name;
		public long Size;
		public DateTime CreationDate;
		public DateTime ModificationDate;

		public TaskMessageAttachment() : base("tskMsgAtt") { }
	}
}
