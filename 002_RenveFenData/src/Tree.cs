/*
 * A binary tree node that holds a value and left and right child links. The properties pass values
 * straight through with no ordering or balancing.
 */
namespace RenveFen.Data {
	#region ***** Tree<T> *****
	public class Tree<T> {
		#region Fields
		private Tree<T> _Left;
		private Tree<T> _Right;
		private T _Data;
		#endregion Fields

		#region Properties
		public Tree<T> Left {
			get {
				return _Left; 
			}
			set {
				_Left = value; 
			}
		}
		public Tree<T> Right {
			get {
				return _Right; 
			}
			set {
				_Right = value; 
			}
		}
		public T Data {
			get {
				return _Data; 
			}
			set {
				_Data = value; 
			}
		}
		#endregion Properties

		#region Constructor
		/// <summary>
		/// A new node starts with null children and default(T) data.
		/// </summary>
		public Tree() {
		}
		#endregion Constructor
	}
	#endregion Tree<T>
}
