using Moq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Tests.Logic
{
    /// <summary>An IRenveFenDbContext holding in-memory sets for the tables the tested logic touches.</summary>
    internal static class TestDb
    {
        public static Mock<IRenveFenDbContext> Create()
        {
            var db = new Mock<IRenveFenDbContext>();
            db.SetupAllProperties();
            db.Object.Lock = new FakeDbSet<Lock>("LockID");
            db.Object.LoginRef = new FakeDbSet<LoginRef>("LoginRefID");
            db.Object.Group = new FakeDbSet<Group>("GroupID");
            db.Object.User = new FakeDbSet<User>("UserID");
            db.Object.SystemAdminWebServiceSettings = new FakeDbSet<SystemAdminWebServiceSettings>("ID");
            db.Setup(x => x.SaveChangesAsync()).ReturnsAsync(1);
            db.Setup(x => x.SaveChanges()).Returns(1);
            return db;
        }
    }
}
