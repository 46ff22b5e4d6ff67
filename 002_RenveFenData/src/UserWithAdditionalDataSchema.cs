/*
 * Extends User with one string field and passes "userWithSchema" to User's constructor.
 */
namespace RenveFen.Data
{
	public class UserWithAdditionalDataSchema : User
	{
		public string AdditionalDataSchema;

		public UserWithAdditionalDataSchema() : base("userWithSchema")
		{
		}
	}
}
