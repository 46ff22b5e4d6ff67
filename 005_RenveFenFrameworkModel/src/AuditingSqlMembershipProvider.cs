/*
 * Wraps the stock SQL membership provider so that account changes also write an audit record via
 * Audit.NET's AuditScope.Log. Each override calls the base method first and then logs, so a base
 * call that throws produces no audit entry. Most overrides log only when the base result signals
 * success. Secrets are replaced with "(hidden)" or left out of the logged payload.
 */
using System.Web.Security;
using Audit.Core;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
	public class AuditingSqlMembershipProvider: SqlMembershipProvider
	{

		public override bool ChangePassword(string username, string oldPassword, string newPassword)
		{
			// The base call runs first; the audit record is written only when it returns true, so
			// a rejected old password leaves no entry.
			bool result= base.ChangePassword(username, oldPassword, newPassword);
      if (result)
        AuditScope.Log("aspnet_membership:ChangePassword", new { username = username, oldPassword = "(hidden)", newPassword = "(hidden)" });
				
      return result;
		}

		public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
		{
			// A null user means creation failed, and the reason is in status; only a non-null user
			// is audited, so the logged status is the successful one.
			MembershipUser user= base.CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, providerUserKey, out status);
      if(user!=null)
        AuditScope.Log("aspnet_membership:CreateUser", new { username = username, password = "(hidden)", email = email, passwordQuestion = "(hidden)", passwordAnswer = "(hidden)", isApproved = isApproved, providerUserKey = providerUserKey, status = status});
				
      return user;
		}
		
    [TraceMethod]
    public override bool DeleteUser(string username, bool deleteAllRelatedData)
    {
      var result= base.DeleteUser(username, deleteAllRelatedData);
      if (result)
        AuditScope.Log("aspnet_membership:DeleteUser", new {username = username, deleteAllRelatedData = deleteAllRelatedData});
      return result;
    }

    public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
    {
      var result= base.ChangePasswordQuestionAndAnswer(username, password, newPasswordQuestion, newPasswordAnswer);
      // Only the username is recorded; the password and the new question and answer are never put
      // in the payload.
      if (result)
        AuditScope.Log("aspnet_membership:ChangePasswordQuestionAndAnswer", new {username = username});
      return result;
    }

    public override string ResetPassword(string username, string passwordAnswer)
    {
      var result= base.ResetPassword(username, passwordAnswer);
      // Unlike the other overrides, this one logs whenever the base call returns normally, with no
      // check on the returned value.
      AuditScope.Log("aspnet_membership:ResetPassword", new {username = username});
      return result;
    }

    [TraceMethod]
    public override bool UnlockUser(string username)
    {
      var result= base.UnlockUser(username);
      if (result)
        AuditScope.Log("aspnet_membership:UnlockUser", new { username = username });
      return result;
    }

    [TraceMethod]
    public override void UpdateUser(MembershipUser user)
    {
      base.UpdateUser(user);
      // The whole MembershipUser object is passed as the audit payload, so whatever fields it
      // exposes end up in the record.
      AuditScope.Log("aspnet_membership:UpdateUser", user);
    }
		
	}
}
